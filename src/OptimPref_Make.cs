/*
 * Links one Make list prefab to its sprite, button and lock item.
 */
using UnityEngine;
using Pet;

public class OptimPref_Make : OptimPref_Par
{
    public UI2DSprite ui2dSprite;
    public Mode4_Button mode4Button;
    public CustomCurrencyLI lockItem;
}
