/*
 * A serializable item entry that adds a color and a Mode3_SelectColor_Type to the shared item
 * fields.
 */
using UnityEngine;

using Pet;

[System.Serializable]
public class OptimItemInfo_Mode3 : OptimItemInfo_Par
{
	[Header("OptimPref_Mode3.cs")]
	public Color color;
	public Mode3_SelectColor_Type type;
}
