/*
 * Runs a three-stage slime builder (texture, color, items), where each stage finishes when a
 * progress bar fills. The expected order is BtnMakeSlime, a choice through ChangeTexture,
 * ChangeColor or ChangeItems, and then StartProgress. Update then fills the bar, and
 * ProgressIsComplete moves to the next stage. Finished slimes are appended to PlayerPrefs under
 * UserSlime_{index}_ keys plus a CountUserSlimes counter. LoadUserSlimes rebuilds the selection
 * grid for one make mode from those keys. Selling marks an index as no longer existing instead of
 * removing its keys, so indices stay stable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SlimeMaker : MonoBehaviour
{
    public static SlimeMaker Instance;

    [Header("MakeMode")]
    public MakeMode currentMakeMode;

    [Header("Mode_4_Settings For Make Mode")]
    public SettingsForMakeMode[] settingsForMakeMode;

    [Header("Progress")]
    public GameObject progressBar;
    public UI2DSprite progressBarUI;
    public bool isProgress;

    [Header("Stage")]
    public StageMaking stage;
    private float __progress;
    /// <summary>
    /// The setter clamps to 0 to 1 and mirrors the value into the bar's fill amount; for example,
    /// assigning 1.3 stores and shows 1.
    /// </summary>
    private float progress
    {
        get { return __progress; }
        set
        {
            __progress = value;
            __progress = Mathf.Clamp01(__progress);
            progressBarUI.fillAmount = __progress;
        }
    }

    [Header("Global")]
    public GameObject globalContainer;

    [Header("S1_ChangeTexture")]
    public GameObject S1_container;
    public MakeTab[] tabs_textures;
    public GameObject finger;
    /// <summary>
    /// Upper end of the spring force interpolation in stage S1; at progress 1 the deformer reaches
    /// this value.
    /// </summary>
    [HideInInspector] public float endSpringForce;

    [Header("S2_ChangeColor")]
    public GameObject S2_container;
    public MakeTab[] tabs_colors;
    public Color[] S2_colors;
    public Sprite[] S2_gradients;
    public string resourceSpritesPath_S2_gradients;
    public string[] S2_gradientsNames;
    public string[] S2_selectGradiensPaths;

    [Header("S3_AddObjects")]
    public GameObject S3_container;
    public MakeTab[] tabs_items;

    [Header("Current Slime")]
    public int currentTexture;
    public int currentColor;
    public int currentItems;
    public int currentSetting;

    [Header("Color")]
    private Gradient grad;

    [Header("End")]
    public GameObject btnPlay;

    [Header("Selling")]
    public GameObject sellWindow;
    public UILabel sellCostLabelUI;

    private UserSlime sellingNowSlime;
    private int sellingNowCost;

    [Header("MaxUserSlimes")]
    public int maxUserSlimes;

    [Header("Other")]
    public GameObject makerSelectBackground;

    public float speedProgressFill_Base = 0.05f;
    /// <summary>
    /// At the defaults, the bar fills in 20 seconds without touch (0.05 per second). While touching
    /// and moving, it fills in 5 seconds (0.05 + 0.15 per second).
    /// </summary>
    public float speedProgressFill_Touch = 0.15f;
    public float startSpringForce = 50f;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        progress = 0;
        progressBar.SetActive(false);
        stage = StageMaking.S0_DontStart;
    }




    void Update()
    {
        if (isProgress)
        {
            progress += speedProgressFill_Base * Time.deltaTime ;
            if (BroGame.Instance.isTouchAndMove)
            {
                progress += speedProgressFill_Touch * Time.deltaTime;
            }

            if (stage == StageMaking.S1_ChangeTexture)
            {
                // Spring force moves linearly with progress from startSpringForce to
                // endSpringForce; halfway between 50 and 10 gives 30.
                MeshDeformer.Instance.springForce = Mathf.Lerp(Instance.startSpringForce, endSpringForce, progress);
            }

            if (stage == StageMaking.S2_ChangeColor)
            {
                // grad is only built in ChangeColor, so a color must be chosen before progress
                // runs in this stage.
                BroGame.Instance.activeGameItem
                    .GetComponent<SkinnedMeshRenderer>().material.color = grad.Evaluate(progress);
            }

            if (stage == StageMaking.S3_AddObjects)
            {
                if (currentItems != -1)
                {
                    int countItemsInCurrentProgress;


                    if (SwimmingObjectsController.Instance.selectedIs2d)
                    {
                        // The target count grows in proportion to progress; with countSpawnItems2d
                        // of 40 and progress 0.5, the target is 20.
                        countItemsInCurrentProgress 
                            = (int) (progress * settingsForMakeMode[(int) currentMakeMode].countSpawnItems2d);
                        

                        if (SwimmingObjectsController.Instance.IsNewMiniItems(currentItems, true))
                        {
                            // For this kind of item, the target ignores the per-mode setting and
                            // scales up to 300 at full progress.
                            countItemsInCurrentProgress = (int)(progress * 300);
                        }
                    }
                    else
                    {
                        countItemsInCurrentProgress 
                            = (int)(progress * settingsForMakeMode[(int) currentMakeMode].countSpawnItems3d);
                    }


                    // Only the difference is spawned; with a target of 20 and 12 existing objects,
                    // 8 are created, so counts never exceed the target.
                    if (countItemsInCurrentProgress > SwimmingObjectsController.Instance.GetCountItems())
                    {
                        SwimmingObjectsController.Instance.CreateObjects(
                        countItemsInCurrentProgress - SwimmingObjectsController.Instance.GetCountItems());
                    }
                }
            }

            // ProgressIsComplete resets progress to 0 and calls NextStage, so this check fires
            // only once per stage.
            if (progress >= 1)
            {
                ProgressIsComplete();
            }
        }
    }







    public void BtnMakeSlime()
    {
        stage = StageMaking.S1_ChangeTexture;

        globalContainer.SetActive(true);
        S1_container.SetActive(true);
        S2_container.SetActive(false);
        S3_container.SetActive(false);
        ChangeTab_Textures(0);

        btnPlay.SetActive(false);
    }







    public void NextStage()
    {
        switch (stage)
        {
            case StageMaking.S1_ChangeTexture:
                stage = StageMaking.S2_ChangeColor;
                S2_container.SetActive(true);
                globalContainer.SetActive(true);
                ChangeTab_Colors(0);
                break;
            case StageMaking.S2_ChangeColor:
                stage = StageMaking.S3_AddObjects;
                S3_container.SetActive(true);
                globalContainer.SetActive(true);
                ChangeTab_Items(0);

                StandardShaderUtils.ChangeRenderMode(BroGame.Instance.activeGameItem
                    .GetComponent<SkinnedMeshRenderer>().material, StandardShaderUtils.BlendMode.Opaque);

                break;
            case StageMaking.S3_AddObjects:
                stage = StageMaking.S4_Finished;
                // Saves the current choices before the play button is shown.
                SaveNewSlime(currentTexture, currentColor, currentItems, currentSetting);

                if(AchieveManager.Instance != null)
                {
                    switch(currentMakeMode)
                    {
                        case MakeMode.M0_JustSlime:
                            // Achievements count only for plain slimes; helix balls add nothing,
                            // and nothing is counted when no AchieveManager exists.
                            AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.MakeSlime, 1);
                            AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.Daily_MakeSlime, 1);
                        break;
                        case MakeMode.M1_HelixBall:
                            
                        break;
                    }
                }


                btnPlay.SetActive(true);
                break;
        }
    }






    /// <summary>
    /// Children are gathered first and destroyed afterwards, because DestroyImmediate removes each
    /// child at once and would shift the indices of the loop.
    /// </summary>
    private void DestroyChildren(Transform tr, int indexFrom)
    {
        List<Transform> allTr = new List<Transform>();

        for (int i = indexFrom; i < tr.childCount; i++)
        {
            allTr.Add(tr.GetChild(i));
        }

        for (int i = 0; i < allTr.Count; i++)
        {
            DestroyImmediate(allTr[i].gameObject);
        }
    }

    public void LoadUserSlimes(MakeMode _makeMode)
    {
        currentMakeMode = _makeMode;

        // Children before firstIndexForDeleteChildrenInGrid are kept; everything after is rebuilt
        // from the saved data.
        DestroyChildren(settingsForMakeMode[(int)currentMakeMode].userSlimesParent, 
            settingsForMakeMode[(int)currentMakeMode].firstIndexForDeleteChildrenInGrid   );

        int countSaveSlimes = PlayerPrefs.GetInt("CountUserSlimes", 0);


        for (int i = 0; i < settingsForMakeMode[(int)currentMakeMode].countMakeNewPrefabs; i++)
        {
            Instantiate(settingsForMakeMode[(int)currentMakeMode].cupSlime_MakeNew_prefab,
                    Vector3.zero, Quaternion.identity, settingsForMakeMode[(int)currentMakeMode].userSlimesParent);
        }

        int totalSlimes = 0;

        for (int i = 0; i < countSaveSlimes; i++)
        {
            int savedMakeMode = PlayerPrefs.GetInt("UserSlime_" + i + "_MakeMode", 0);
            if (savedMakeMode != (int)currentMakeMode)
            {
                continue;
            }

            // SaveNewSlime never writes IsExist, so a missing key means the slime exists; only
            // SellSlime writes 0.
            int isExist = PlayerPrefs.GetInt("UserSlime_" + i + "_IsExist", 1);
            if (isExist == 0)
            {
                continue;
            }

            int savedTexture = PlayerPrefs.GetInt("UserSlime_" + i + "_Texture", 0);
            int savedColor = PlayerPrefs.GetInt("UserSlime_" + i + "_Color", 0);
            int savedItem = PlayerPrefs.GetInt("UserSlime_" + i + "_Item", 0);
            int savedSetting = PlayerPrefs.GetInt("UserSlime_" + i + "_Settings", 0);
            // Passes the PlayerPrefs index i so a later sale can mark exactly this record.
            AddSlimeInSelect(savedTexture, savedColor, savedItem, savedSetting, i);
            totalSlimes++;
        }

        // Re-enabling the UIGrid components makes them lay out the newly added children.
        settingsForMakeMode[(int)currentMakeMode].userSlimesParent.GetComponent<UIGrid>().enabled = true;

        NGUITools.DestroyChildren(BroSelect.Instance.boards_parent);

        // One board for every two slimes plus one; for example, 5 slimes give CeilToInt(2.5) + 1 =
        // 4 boards.
        for (int i = 0; i < Mathf.CeilToInt((float)totalSlimes / 2) + 1; i++)
        {
            Instantiate(BroSelect.Instance.select4_board, 
                        BroSelect.Instance.boards_parent);
        }
        BroSelect.Instance.boards_parent.GetComponent<UIGrid>().enabled = true;

        NGUITools.DestroyChildren(BroSelect.Instance.shadows_parent);
        // One shadow for every slime plus two; 5 slimes give 7 shadows.
        for (int i = 0; i < totalSlimes + 2; i++)
        {
            Instantiate(BroSelect.Instance.select4_shadow,
                        BroSelect.Instance.shadows_parent);
        }
        BroSelect.Instance.shadows_parent.GetComponent<UIGrid>().enabled = true;
    }

    void AddSlimeInSelect(int _texture, int _color, int _items, int _settings, int _indexPP)
    {
        GameObject cupSlime = Instantiate(settingsForMakeMode[(int)currentMakeMode].cupSlime_prefab,
            Vector3.zero, Quaternion.identity, settingsForMakeMode[(int)currentMakeMode].userSlimesParent);

        Color clr;
        // Color indices below S2_colors.Length are plain colors; larger ones select a gradient at
        // index minus that length. With 30 colors, index 32 selects gradient 2.
        if (_color < S2_colors.Length)
        {
            clr = S2_colors[_color];
        }
        else
        {
            if (currentMakeMode != MakeMode.M1_HelixBall)
            {
                cupSlime.GetComponent<UserSlime>().SetGradient(GetS2Gradient(_color - S2_colors.Length));
                clr = Color.white;
            }
            else
            {
                // Helix balls take their gradient sprite from the select paths list, which
                // CheckAllMaterials expects to line up with the gradient names.
                cupSlime.GetComponent<UserSlime>().SetGradient(GetS2Gradient_Select(_color - S2_colors.Length));
                clr = Color.white;
            }
        }


        Sprite sItem = null;
        if(_items != -1)
        {
            // Items use one encoding: -1 means none, values below 100 are 2D items, and 100 plus n
            // is 3D item n, as written by ChangeItems.
            if (_items < 100)
            {
                sItem = SwimmingObjectsController.Instance.Get2dSprite(_items);
            }
            else
            {
                sItem = SwimmingObjectsController.Instance.Get3dSprite(_items - 100);
            }
        }

        cupSlime.GetComponent<UserSlime>().SetSlimeSettings(_texture, _color, _items, _settings, _indexPP);

        cupSlime.GetComponent<UserSlime>().SetSlime(BroSelect.Instance.GetSpriteLizunWhiteMode4(_texture), clr, 
            sItem, SwimmingObjectsController.Instance.IsNewMiniItems(_items, true));

    }

    void SaveNewSlime(int _texture, int _color, int _items, int _settings)
    {
        // GetInt without a default returns 0 when the key is missing, so the first slime goes to
        // index 0.
        int countSaveSlimes = PlayerPrefs.GetInt("CountUserSlimes");

        PlayerPrefs.SetInt("UserSlime_" + countSaveSlimes + "_MakeMode", (int)currentMakeMode);

        PlayerPrefs.SetInt("UserSlime_" + countSaveSlimes + "_Texture", _texture);
        PlayerPrefs.SetInt("UserSlime_" + countSaveSlimes + "_Color", _color);
        PlayerPrefs.SetInt("UserSlime_" + countSaveSlimes + "_Item", _items);
        PlayerPrefs.SetInt("UserSlime_" + countSaveSlimes + "_Settings", _settings);



        // The record is appended at the old count and the counter is bumped afterwards, so indices
        // are never reused, even after a sale.
        countSaveSlimes++;

        PlayerPrefs.SetInt("CountUserSlimes", countSaveSlimes);
    }



    public void ChangeTexture(int num)
    {
        currentTexture = num;

        BroGame.Instance.activeGameItem.GetComponent<SkinnedMeshRenderer>().material =
            BroSelect.Instance.GetMaterialLizunWhiteMode4(num);

        // Starts the slime at a neutral grey, which is the start color of the plain-color gradient
        // in ChangeColor.
        BroGame.Instance.activeGameItem.GetComponent<SkinnedMeshRenderer>().material.color =
            new Color(0.7f, 0.7f, 0.7f, 1);
    }


    public void ChangeColor(int num)
    {
        currentColor = num;

        grad = new Gradient();


        if (num < S2_colors.Length)
        {
            GradientColorKey[] colors = new GradientColorKey[2];
            colors[0] = new GradientColorKey(new Color(0.7f, 0.7f, 0.7f, 1), 0f);
            colors[1] = new GradientColorKey(S2_colors[num], 1f);

            GradientAlphaKey[] alphas = new GradientAlphaKey[0];
            grad.SetKeys(colors, alphas);
        }
        else
        {
            // Gradient choices swap in the gradient sprite's texture, and progress then fades the
            // material alpha from 0.5 to 1 while keeping it white.
            BroGame.Instance.activeGameItem.GetComponent<SkinnedMeshRenderer>().material.mainTexture =
                GetS2Gradient(num - S2_colors.Length).texture;


            GradientColorKey[] colors = new GradientColorKey[2];
            colors[0] = new GradientColorKey(new Color(1, 1, 1, 1), 0f);
            colors[1] = new GradientColorKey(new Color(1, 1, 1, 1), 1f);

            GradientAlphaKey[] alphas = new GradientAlphaKey[2];
            alphas[0] = new GradientAlphaKey(0.5f, 0f);
            alphas[1] = new GradientAlphaKey(1f, 1f);

            grad.SetKeys(colors, alphas);
        } 
    }


    public void ChangeItems(int num, bool _is2d)
    {
        if (num != -1)
        {
            if (_is2d == true)
            {
                currentItems = num;
            }
            else
            {
                currentItems = 100 + num;
            }

            SwimmingObjectsController.Instance.SetItem(num, _is2d);

            if(AchieveManager.Instance != null)
            {
                AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.Make_AddItems, 1);
                AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.Daily_Make_AddItems, 1);
            }
        }
        else
        {
            currentItems = -1;
            // Choosing no item fills the bar immediately. StartProgress does not reset progress,
            // so once it runs, the next Update completes the stage.
            progress = 1;
        }
    }



    public void StartProgress()
    {
        S1_container.SetActive(false);
        S2_container.SetActive(false);
        S3_container.SetActive(false);

        globalContainer.SetActive(false);

        isProgress = true;
        progressBar.SetActive(true);
        // Moves the bar only when this make mode provides a position; otherwise it stays where it
        // was.
        if(settingsForMakeMode[(int)currentMakeMode].progressBarPosition != null)
            progressBar.transform.position = 
                settingsForMakeMode[(int) currentMakeMode].progressBarPosition.position;
    }

    public void ProgressIsComplete()
    {
        isProgress = false;
        progressBar.SetActive(false);
        progress = 0;
        NextStage();
    }

    public void BtnPlay()
    {
        switch (currentMakeMode)
        {
            case MakeMode.M0_JustSlime:
                // Plain slimes load game mode 4 through BroSelect; helix balls hand the chosen
                // texture, color and item straight to HelixGame.
                BroSelect.Instance.LoadGame(4, -1, 0, -1);
                break;
            case MakeMode.M1_HelixBall:
                HelixGame.Instance.BtnPlayInMaker(currentTexture, currentColor, currentItems);
                break;
        }

        // Hides the maker container of every make mode, skipping modes that have none.
        for (int i = 0; i < settingsForMakeMode.Length ; i++)
        {
            if (settingsForMakeMode[i].makerContainer != null)
            {
                settingsForMakeMode[i].makerContainer.SetActive(false);
            }
        }
    }


    [ContextMenu("Clear Player Prefs")]
    public void ClearPlayerPrefs()
    {
        // DeleteAll removes every PlayerPrefs key, not only slime records.
        PlayerPrefs.DeleteAll();
    }


    public void OpenWindowSelling(UserSlime userSlime)
    {
        sellWindow.SetActive(true);

        // Textures 31 to 36 have a flat base of 50. Other textures add 4 per index, and colors
        // from 30 on restart their count at 0. For example, texture 10, color 3 and an item give
        // 50 + 40 + 12 + 25 = 127, which rounds to 130.
        if(userSlime.currentTexture >= 31 && userSlime.currentTexture <= 36)
        {
            sellingNowCost = 50;
        }
        else
        {
            sellingNowCost = 50 + userSlime.currentTexture * 4;
        }

        if(userSlime.currentColor < 30)
        {
            sellingNowCost += userSlime.currentColor * 4;
        }
        else
        {
            sellingNowCost += (userSlime.currentColor - 30) * 4;
        }
        

        if(userSlime.currentItems != -1)
        {
            sellingNowCost += 25;
        }

        sellingNowCost = Mathf.RoundToInt(sellingNowCost / 10f) * 10;

        sellCostLabelUI.text = sellingNowCost + "";
        sellingNowSlime = userSlime;
    }

    /// <summary>
    /// Relies on OpenWindowSelling having set sellingNowSlime and sellingNowCost. The record is
    /// marked as sold before the currency is granted.
    /// </summary>
    public void BtnSell_Yes()
    {
        SellSlime(sellingNowSlime.currentIndexPP);
        sellingNowSlime.SlimeWasSell();
        RewardedVideoController.Instance.AddCurrency(sellingNowCost, true);

        sellWindow.SetActive(false);
        sellingNowSlime = null;
    }

    public void BtnSell_No()
    {
        sellWindow.SetActive(false);
        sellingNowSlime = null;
    }

    void SellSlime(int _indexPP)
    {
        PlayerPrefs.SetInt("UserSlime_" + _indexPP + "_IsExist", 0);
    }





    public void ChangeTab_Textures(int _tabIndex)
    {
        // Closes every tab first so only the requested tab stays active.
        CLoseAllTabs_Textures();
        tabs_textures[_tabIndex].TabSetActive(true);
    }
    void CLoseAllTabs_Textures()
    {
        for (int i = 0; i < tabs_textures.Length; i++)
        {
            tabs_textures[i].TabSetActive(false);
        }
    }

    public void ChangeTab_Colors(int _tabIndex)
    {
        CLoseAllTabs_Colors();
        tabs_colors[_tabIndex].TabSetActive(true);
    }
    void CLoseAllTabs_Colors()
    {
        for (int i = 0; i < tabs_colors.Length; i++)
        {
            tabs_colors[i].TabSetActive(false);
        }
    }

    public void ChangeTab_Items(int _tabIndex)
    {
        CLoseAllTabs_Items();
        tabs_items[_tabIndex].TabSetActive(true);
    }
    void CLoseAllTabs_Items()
    {
        for (int i = 0; i < tabs_items.Length; i++)
        {
            tabs_items[i].TabSetActive(false);
        }
    }


    public int GetCountUserSlimes()
    {
        int countSaveSlimes = PlayerPrefs.GetInt("CountUserSlimes", 0);

        int result = 0;

        // Counts existing slimes across all make modes, because the loop does not check the
        // MakeMode key.
        for (int i = 0; i < countSaveSlimes; i++)
        {
            int isExist = PlayerPrefs.GetInt("UserSlime_" + i + "_IsExist", 1);

            if (isExist == 1)
            {
                result++;
            }
            
        }

        return result;
    }

    public bool IsCanMakeNewSlimes()
    {
        // New slimes are allowed only while the count of existing slimes is below maxUserSlimes.
        if(GetCountUserSlimes() < maxUserSlimes)
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    public Sprite GetS2Gradient(int index)
    {
        // Gradient sprites are loaded by path prefix plus stored name, so the names array must
        // stay in the same order as the color indices above S2_colors.Length.
        return ResourcesLoader.LoadSprite(resourceSpritesPath_S2_gradients + S2_gradientsNames[index]);
    }

    public Sprite GetS2Gradient_Select(int index)
    {
        return ResourcesLoader.LoadSprite(S2_selectGradiensPaths[index]);
    }

    [ContextMenu("Set_SpritesNames_S2_gradient")]
    public void Set_SpritesNames_S2_gradient()
    {
        // Records the sprite names so the sprites can be cleared with
        // Set_DeleteSprites_S2_gradients and still be loaded by name; null entries leave a null
        // name.
        S2_gradientsNames = new string[S2_gradients.Length];

        for (int i = 0; i < S2_gradients.Length; i++)
        {
            if(S2_gradients[i] != null)
                S2_gradientsNames[i] = S2_gradients[i].name;
        }
    }

    [ContextMenu("Set_DeleteSprites_S2_gradients")]
    public void Set_DeleteSprites_S2_gradients()
    {
        S2_gradients = new Sprite[0];
    }


    [ContextMenu("CheckAllMaterials")]
    public void CheckAllMaterials()
    {
        // AddSlimeInSelect uses the same offset into both lists, so differing lengths are logged
        // as an error.
        if(S2_gradientsNames.Length != S2_selectGradiensPaths.Length)
        {
            Debug.LogError("Can be a problems in helix select");
        }

        for (int i = 0; i < S2_gradientsNames.Length; i++)
        {
            // Loads every stored path once so each one is exercised from the context menu.
            ResourcesLoader.LoadSprite(resourceSpritesPath_S2_gradients + S2_gradientsNames[i]);
        }

        for (int i = 0; i < S2_selectGradiensPaths.Length; i++)
        {
            ResourcesLoader.LoadSprite(S2_selectGradiensPaths[i]);
        }
    }

}



/// <summary>
/// Per-mode settings, indexed by the integer value of MakeMode throughout SlimeMaker.
/// </summary>
[Serializable]
public class SettingsForMakeMode
{
    public GameObject makerContainer;

    [Header("Creating")]
    public GameObject cupSlime_prefab;
    public GameObject cupSlime_MakeNew_prefab;
    public Transform userSlimesParent;
    /// <summary>
    /// Grid children before this index are kept when LoadUserSlimes rebuilds the list.
    /// </summary>
    public int firstIndexForDeleteChildrenInGrid;
    public int countMakeNewPrefabs;

    [Header("Count Spawn Items")]
    public int countSpawnItems2d;
    public int countSpawnItems3d;

    [Header("Positions")]
    public Transform progressBarPosition;
}
