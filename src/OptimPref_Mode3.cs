/*
 * Links one Mode3 color prefab to its sprite, color selector and lock.
 */
using UnityEngine;

public class OptimPref_Mode3 : OptimPref_Par
{
    public UI2DSprite ui2dSprite;
    public Mode3_SelectColor mode3_SelectColor;
    public Pet.CustomCurrencyLI lockItem;
}
