/*
 * Optim_Make fills the scene's list of Make buttons from its info list and offers editor
 * context-menu tools that bulk-edit that list. Load starts a coroutine that makes sure there are
 * enough scene objects. For each entry it then shows or hides the object, loads its sprite, copies
 * the Mode4_Button settings and either sets up or hides its lock item, yielding every six items.
 * The Set_ tools write numbering, prices, lock and currency types, sprite names and paths into
 * info. Set_TryCopySettingsFromOldObjects rebuilds info from older hand-made objects.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pet;

/// <summary>
/// One list entry, whose Mode4_Button values Load_Cor copies onto the matching scene button.
/// </summary>
[Serializable]
public class OptimItemInfo_Make : OptimItemInfo_Par
{
    [Header("Make.cs")]

    public Mode4_TypeBtn type;
    public int NUM;
    public int settingsNum;
    public bool isNeedEnableAdditionalSettings;
}

public class Optim_Make : Optim_Par
{

    [Header("INFO")]


    public List<OptimItemInfo_Make> info;

    /// <summary>
    /// fe_mode4Type, fe_isNEAS and customPaths are read only by the editor Set_ tools below.
    /// </summary>
    [Header("For Editor")]

    public Mode4_TypeBtn fe_mode4Type;
    public bool fe_isNEAS;
    public string[] customPaths;

    public override void Load()
    {
        StartCoroutine(Load_Cor());
    }
    private IEnumerator Load_Cor()
    {
        FindAllItemsOnScene();

        // sceneObjects is indexed by entry position, so it needs at least info.Count items: 10
        // entries and 7 found objects ask CreateMoreObjects for 3.
        if (info.Count > sceneObjects.Count)
        {
            CreateMoreObjects(info.Count - sceneObjects.Count);
        }

        SetGridSettings(gridItems, gridItemsSettings);

        RepositionScrollView();

        for (int i = 0; i < info.Count; i++)
        {
            // Yields before entries 0, 6, 12 and so on, re-enabling the grid each time, so a long
            // list is built over several frames.
            if (i % 6 == 0)
            {
                gridItems.enabled = true;
                yield return new WaitForEndOfFrame();
            }

            if (info[i].IsEnableItem)
            {
                sceneObjects[i].gameObject.SetActive(true);

                // Each scene object must be an OptimPref_Make; otherwise the as cast gives null
                // and the field read throws.
                UI2DSprite ui2dSprite = (sceneObjects[i] as OptimPref_Make).ui2dSprite;

                // customPath takes precedence over resourceSpritesPath plus nameSprite; when both
                // are empty the sprite keeps its previous value.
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
                

                Mode4_Button mode4Button = (sceneObjects[i] as OptimPref_Make).mode4Button;

                mode4Button.type = info[i].type;
                mode4Button.NUM = info[i].NUM;
                mode4Button.settingsNum = info[i].settingsNum;
                mode4Button.isNeedEnableAdditionalSettings = info[i].isNeedEnableAdditionalSettings;

                CustomCurrencyLI lockItem = (sceneObjects[i] as OptimPref_Make).lockItem;

                // All seven lock fields are copied before InitLockItem is called.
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
                // Disabled entries hide their object, and scene objects past info.Count are left
                // as they were.
                sceneObjects[i].gameObject.SetActive(false);
            }
        }

        // Grid and scroll view are set again once the visible set has changed, and then unused
        // assets are released through Resources.UnloadUnusedAssets.
        SetGridSettings(gridItems, gridItemsSettings);
        RepositionScrollView();

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// The context-menu tools run from the component's inspector menu and edit info directly. This
    /// one copies fe_sprites into selectSprite by position, skipping null slots.
    /// </summary>
    [ContextMenu("Set_Sprites")]
    public void Set_Sprites()
    {
        // Only a warning; copying stops at the shorter of fe_sprites and info.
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

    [ContextMenu("Set_NUM")]
    public void Set_NUM()
    {
        // Keeps info[0].NUM and numbers the rest upward, so 5 gives 6, 7, 8. An empty info throws
        // at info[0], as it does in the other numbering tools.
        int startNum = info[0].NUM;

        for (int i = 1; i < info.Count; i++)
        {
            startNum++;

            info[i].NUM = startNum;
        }
    }
    [ContextMenu("Set_NUM_Inverse")]
    public void Set_NUM_Inverse()
    {
        // Same as Set_NUM but counting down, so 5 gives 4, 3, 2.
        int startNum = info[0].NUM;

        for (int i = 1; i < info.Count; i++)
        {
            startNum--;

            info[i].NUM = startNum;
        }
    }

    [ContextMenu("Set_IsNEAS")]
    public void Set_IsNEAS()
    {
        for (int i = 0; i < info.Count; i++)
        {
            info[i].isNeedEnableAdditionalSettings = fe_isNEAS;
        }
    }

    [ContextMenu("Set_settingsNum")]
    public void Set_settingsNum()
    {
        // Gives consecutive settingsNum values starting from the first entry, as Set_NUM does.
        int startNum = info[0].settingsNum;

        for (int i = 1; i < info.Count; i++)
        {
            startNum++;

            info[i].settingsNum = startNum;
        }
    }

    [ContextMenu("Set_Mode4Type")]
    public void Set_Mode4Type()
    {
        for (int i = 0; i < info.Count; i++)
        {
            info[i].type = fe_mode4Type;
        }
    }

    [ContextMenu("Set_LockItemIndex")]
    public void Set_LockItemIndex()
    {
        // Gives consecutive itemIndex values. OptimHelper builds the "lockitem_" pref key from
        // these, so renumbering changes which saved unlock an entry reads.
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
            // Linear prices: a start of 100 and an additional 50 give 100, 150, 200.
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
            // Only positive values overwrite; zero or less keeps the existing price.
            if (fe_pricesArray[i] > 0)
                info[i].price = fe_pricesArray[i];
        }
    }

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
            info[i].currencyType = CurrencyType.Money;
        }
    }
    [ContextMenu("Set_CurrencyType_Crystals")]
    public void Set_CurrencyType_Crystals()
    {
        for (int i = 0; i < info.Count; i++)
        {
            info[i].currencyType = CurrencyType.Crystals;
        }
    }

    [ContextMenu("Set_CopySettingsFromOldObjects")]
    public void Set_TryCopySettingsFromOldObjects()
    {
        // A size mismatch replaces info with fresh default entries, one per old object, and
        // discards all current entry data.
        if (info.Count != fe_oldObjects.Length)
        {
            info = new List<OptimItemInfo_Make>();
            for (int i = 0; i < fe_oldObjects.Length; i++)
            {
                info.Add(new OptimItemInfo_Make());
            }
        }


        for (int i = 0; i < fe_oldObjects.Length; i++)
        {
            if (i >= info.Count)
                break;


            // Null slots keep default values, and IsEnableItem follows the old object's active
            // state.
            if (fe_oldObjects[i] != null)
            {
                info[i].IsEnableItem = fe_oldObjects[i].activeSelf;

                UI2DSprite ui2dSprite = fe_oldObjects[i].GetComponent<UI2DSprite>();
                if (ui2dSprite != null)
                {
                    info[i].selectSprite = ui2dSprite.sprite2D;
                }

                Mode4_Button mode4Button = fe_oldObjects[i].GetComponent<Mode4_Button>();
                if (mode4Button != null)
                {
                    info[i].type = mode4Button.type;
                    info[i].NUM = mode4Button.NUM;
                    info[i].settingsNum = mode4Button.settingsNum;
                    info[i].isNeedEnableAdditionalSettings = mode4Button.isNeedEnableAdditionalSettings;
                }
                else
                {
                    Debug.LogError("SelectLizun  Dont found");
                }

                // The search includes inactive children, so a hidden lock object is still found;
                // its active state becomes IsEnableLockItem.
                CustomCurrencyLI customCurrencyLI = fe_oldObjects[i].GetComponentInChildren<CustomCurrencyLI>(true);

                if (customCurrencyLI != null)
                {
                    info[i].IsEnableLockItem = customCurrencyLI.gameObject.activeSelf;
                    info[i].typeLock = customCurrencyLI.typeLock;
                    info[i].itemIndex = customCurrencyLI.itemIndex;
                    info[i].lockOnStart = customCurrencyLI.lockOnStart;
                    info[i].useGlobalLock = customCurrencyLI.useGlobalLock;

                    info[i].price = customCurrencyLI.price;
                }
                else
                {
                    info[i].IsEnableLockItem = false;

                    Debug.Log("LockItem  Dont found");
                }



            }
        }
    }

    [ContextMenu("Set_SpriteNames")]
    public void Set_SpriteNames()
    {
        // Stores each assigned sprite's asset name, which Load_Cor appends to resourceSpritesPath;
        // entries without a sprite keep their old name.
        for (int i = 0; i < info.Count; i++)
        {
            if (info[i].selectSprite != null)
            {
                info[i].nameSprite = info[i].selectSprite.name;
            }
        }
    }


    [ContextMenu("Set_CustomPaths")]
    public void Set_CustomPaths()
    {
        for (int i = 0; i < info.Count; i++)
        {
            // Copies customPaths by position; customPath overrides nameSprite in Load_Cor.
            info[i].customPath = customPaths[i];
        }
    }

    [ContextMenu("Set_DeleteAllSprites")]
    public void Set_DeleteAllSprites()
    {
        // Load_Cor reads only names and paths, not selectSprite, so clearing the references does
        // not change what it shows. Run Set_SpriteNames first, since it derives the names from
        // these references.
        for (int i = 0; i < info.Count; i++)
        {
            info[i].selectSprite = null;
        }
    }

   [ContextMenu("CheckAllSprites")]
    public void CheckAllSprites()
    {
        // Loads every entry's sprite with the same path precedence as Load_Cor and discards each
        // result.
        for (int i = 0; i < info.Count; i++)
        {
            if(!string.IsNullOrEmpty(info[i].customPath))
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
