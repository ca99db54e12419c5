/*
 * Optim_Mode3 fills the scene's list of color buttons from its info list, the same way Optim_Make
 * does for Make buttons, and adds color data. Load_Cor sets each visible button's color and type
 * and resizes its sprite when both item sizes are set. It also registers the button with
 * PainterGame's Up or Down color list. The context-menu tools bulk-edit sprites, lock data,
 * prices, colors and color types.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Optim_Mode3 : Optim_Par
{

    [Header("INFO")]


    public List<OptimItemInfo_Mode3> info;

    /// <summary>
    /// fe_colorsArray is read only by Set_ColorsFromArray.
    /// </summary>
    [Header("For Editor")]

    public Color[] fe_colorsArray;

    public override void Load()
    {
        StartCoroutine(Load_Cor());
    }
    private IEnumerator Load_Cor()
    {
        FindAllItemsOnScene();

        // 8 entries and 5 found objects ask CreateMoreObjects for 3, since sceneObjects is indexed
        // by entry position.
        if (info.Count > sceneObjects.Count)
        {
            CreateMoreObjects(info.Count - sceneObjects.Count);
        }

        SetGridSettings(gridItems, gridItemsSettings);

        RepositionScrollView();

        for (int i = 0; i < info.Count; i++)
        {
            // Yields before entries 1, 7, 13 and so on; entry 0 is built in the same frame as the
            // setup above.
            if (i % 6 == 1)
            {
                gridItems.enabled = true;
                yield return new WaitForEndOfFrame();
            }

            if (info[i].IsEnableItem)
            {
                sceneObjects[i].gameObject.SetActive(true);

                UI2DSprite ui2dSprite = (sceneObjects[i] as OptimPref_Mode3).ui2dSprite;
                if (!string.IsNullOrEmpty(info[i].customPath))
                {
                    ui2dSprite.sprite2D = ResourcesLoader.LoadSprite(info[i].customPath);
                }
                else
                {
                    if (!string.IsNullOrEmpty(info[i].nameSprite))
                    {
                        ui2dSprite.sprite2D = ResourcesLoader.LoadSprite(resourceSpritesPath + info[i].nameSprite);
                    }
                }
                

                // The size override needs both itemsSizeX and itemsSizeY to be non-zero; otherwise
                // the sprite keeps its current size.
                if (itemsSizeX != 0 && itemsSizeY != 0)
                {
                    ui2dSprite.width = itemsSizeX;
                    ui2dSprite.height = itemsSizeY;
                }

                Mode3_SelectColor mode3_SelectColor = (sceneObjects[i] as OptimPref_Mode3).mode3_SelectColor;
                mode3_SelectColor.color = info[i].color;
                mode3_SelectColor.type = info[i].type;
                // UpdateColor runs only after both color and type are assigned.
                mode3_SelectColor.UpdateColor();

                // Additional colors are added to neither PainterGame list.
                if (mode3_SelectColor.type == Mode3_SelectColor_Type.Up)
                {
                    PainterGame.Instance.colorsUP.Add(mode3_SelectColor);
                }
                else if (mode3_SelectColor.type == Mode3_SelectColor_Type.Down)
                {
                    PainterGame.Instance.colorsDown.Add(mode3_SelectColor);
                }

                Pet.CustomCurrencyLI lockItem = (sceneObjects[i] as OptimPref_Mode3).lockItem;

                // Same lock setup as in Optim_Make: the fields are copied first, then InitLockItem
                // is called.
                if (info[i].IsEnableLockItem)
                {
                    lockItem.gameObject.SetActive(true);

                    lockItem.categoryName = categoryName;
                    lockItem.typeLock = info[i].typeLock;
                    lockItem.currencyType = info[i].currencyType;
                    lockItem.lockOnStart = info[i].lockOnStart;
                    lockItem.useGlobalLock = info[i].useGlobalLock;
                    lockItem.itemIndex = info[i].itemIndex;
                    lockItem.price = info[i].price;
                    lockItem.InitLockItem();


                }
                else
                {
                    lockItem.gameObject.SetActive(false);
                }
            }
            else
            {
                // Hidden entries are not registered with PainterGame.
                sceneObjects[i].gameObject.SetActive(false);
            }
        }

        // Grid and scroll view are set again once visibility is final, and then unused assets are
        // released.
        SetGridSettings(gridItems, gridItemsSettings);
        RepositionScrollView();

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Copies fe_sprites into selectSprite by position up to the shorter length; a size mismatch
    /// only logs an error.
    /// </summary>
    [ContextMenu("Set_Sprites")]
    public void Set_Sprites()
    {
        if (info.Count != fe_sprites.Length)
        {
            Debug.LogError("Careful : Array sizes do not match");
        }


        for (int i = 0; i < fe_sprites.Length && i < info.Count; i++)
        {
            if (fe_sprites[i] != null)
            {
                info[i].selectSprite = fe_sprites[i];
            }
        }

    }



    [ContextMenu("Set_LockItemIndex")]
    public void Set_LockItemIndex()
    {
        // Keeps info[0].itemIndex and numbers the rest upward, so 12 gives 13, 14, 15. An empty
        // info throws at info[0].
        int startIndex = info[0].itemIndex;

        for (int i = 1; i < info.Count; i++)
        {
            startIndex++;

            info[i].itemIndex = startIndex;
        }
    }

    [ContextMenu("Set_Prices_StartAndAdditional")]
    public void Set_Prices_StartAndAdditional()
    {
        for (int i = 0; i < info.Count; i++)
        {
            // The price grows by fe_additionalPrice per position: a start of 20 and an additional
            // 5 give 20, 25, 30.
            info[i].price = fe_startPrice + fe_additionalPrice * i;
        }
    }

    [ContextMenu("Set_PricesFromArray")]
    public void Set_PricesFromArray()
    {

        if (info.Count != fe_pricesArray.Length)
        {
            Debug.LogError("Careful : Array sizes do not match");
        }


        for (int i = 0; i < fe_pricesArray.Length; i++)
        {
            // Zero or negative array values leave that entry's price unchanged.
            if (fe_pricesArray[i] > 0)
                info[i].price = fe_pricesArray[i];
        }
    }

    /// <summary>
    /// Sets every entry's typeLock to Simple; the Shop tool below does the same with Shop.
    /// </summary>
    [ContextMenu("Set_LockItemType_Simple")]
    public void Set_LockItemType_Simple()
    {
        for (int i = 0; i < info.Count; i++)
        {
            info[i].typeLock = TypeOfLock.Simple;
        }
    }

    [ContextMenu("Set_LockItemType_Shop")]
    public void Set_LockItemType_Shop()
    {
        for (int i = 0; i < info.Count; i++)
        {
            info[i].typeLock = TypeOfLock.Shop;
        }
    }

    /// <summary>
    /// Sets every entry's currencyType to Money.
    /// </summary>
    public void Set_CurrencyType_Money()
    {
        for (int i = 0; i < info.Count; i++)
        {
            info[i].currencyType = Pet.CurrencyType.Money;
        }
    }
    [ContextMenu("Set_CurrencyType_Crystals")]
    public void Set_CurrencyType_Crystals()
    {
        for (int i = 0; i < info.Count; i++)
        {
            info[i].currencyType = Pet.CurrencyType.Crystals;
        }
    }

    [ContextMenu("Set_ColorsFromArray")]
    public void Set_ColorsFromArray()
    {
        // A size mismatch only logs an error, and copying still runs.
        if (info.Count != fe_colorsArray.Length)
        {
            Debug.LogError("Careful : Array sizes do not match");
        }


        // Assigns by position, up to the shorter of the colour array and info.
        for (int i = 0; i < fe_colorsArray.Length && i < info.Count; i++)
        {
            info[i].color = fe_colorsArray[i];
        }
    }

    [ContextMenu("Set_AllColorsUp")]
    public void Set_AllColorsUp()
    {
        // Up and Down decide which PainterGame list Load_Cor adds the button to.
        for (int i = 0; i < info.Count; i++)
        {
            info[i].type = Mode3_SelectColor_Type.Up;
        }
    }

    [ContextMenu("Set_AllColorsDown")]
    public void Set_AllColorsDown()
    {
        for (int i = 0; i < info.Count; i++)
        {
            info[i].type = Mode3_SelectColor_Type.Down;
        }
    }

    [ContextMenu("Set_AllColorsAdditional")]
    public void Set_AllColorsAdditional()
    {
        // Additional buttons are shown but are added to neither PainterGame list.
        for (int i = 0; i < info.Count; i++)
        {
            info[i].type = Mode3_SelectColor_Type.Additional;
        }
    }

    [ContextMenu("Set_SpriteNames")]
    public void Set_SpriteNames()
    {
        // Stores each sprite's asset name for Load_Cor's resourceSpritesPath lookup; it must run
        // before Set_DeleteAllSprites clears the references.
        for (int i = 0; i < info.Count; i++)
        {
            if (info[i].selectSprite != null)
            {
                info[i].nameSprite = info[i].selectSprite.name;
            }
        }
    }


    [ContextMenu("Set_DeleteAllSprites")]
    public void Set_DeleteAllSprites()
    {
        // Only selectSprite is cleared; nameSprite and customPath, which Load_Cor uses, are kept.
        for (int i = 0; i < info.Count; i++)
        {
            info[i].selectSprite = null;
        }
    }

    [ContextMenu("CheckAllSprites")]
    public void CheckAllSprites()
    {
        // Loads each entry's sprite with Load_Cor's precedence, customPath before nameSprite, and
        // discards the result.
        for (int i = 0; i < info.Count; i++)
        {
            if (!string.IsNullOrEmpty(info[i].customPath))
            {
                ResourcesLoader.LoadSprite(info[i].customPath);
            }
            else
            {
                if (!string.IsNullOrEmpty(info[i].nameSprite))
                {
                    ResourcesLoader.LoadSprite(resourceSpritesPath + info[i].nameSprite);
                }
            }
        }
    }
}
