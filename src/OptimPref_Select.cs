/*
 * Links one Select list prefab to its sprite, selector and lock.
 */
using UnityEngine;
using Pet;

public class OptimPref_Select : OptimPref_Par
{
    public UI2DSprite ui2dSprite;
    public SelectLizun selectLizun;
    public CustomCurrencyLI lockItem;


}
