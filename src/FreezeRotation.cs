/*
 * Resets the object's world rotation to identity every frame, so it never shows any rotation.
 */
using UnityEngine;

public class FreezeRotation : MonoBehaviour
{
	void Update()
	{
		transform.rotation = Quaternion.identity;
	}
}
