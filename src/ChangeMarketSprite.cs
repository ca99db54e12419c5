/*
 * On Awake, sets the renderer's sprite to the second entry of sprites, so the array needs at least
 * two items.
 */
using UnityEngine;

public class ChangeMarketSprite : MonoBehaviour {

    public Sprite[] sprites;
    public SpriteRenderer spriteRend;

    void Awake()
    {
        spriteRend.sprite = sprites[1];
    }

}
