/*
 * Static shortcuts for Resources.Load; paths are relative to a Resources folder, and a missing
 * asset gives null.
 */
using UnityEngine;

public class ResourcesLoader : MonoBehaviour
{
	public static Sprite LoadSprite(string path)
	{
		return Resources.Load<Sprite>(path);
	}
	
	public static Material LoadMaterial(string path)
	{
		return Resources.Load<Material>(path);
	}
	
	public static GameObject LoadGameObject(string path)
	{
		return Resources.Load<GameObject>(path);
	}
}
