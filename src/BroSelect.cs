/*
 * Runs the menu flow between the mode selection screens and the play screen, and turns a chosen
 * mode and item into a configured game item before play starts. Start reopens the screen saved
 * under the LastSelect preference. Each selection method calls ShowSelect to reset the shared UI
 * and CloseSelects to hide every panel, then enables one panel and its tab. Choosing an item
 * reaches a LoadGame overload, which sets the active item's material, SlimeSettings preset and
 * floating objects, logs an analytics event, and ends in the parameterless LoadGame to open
 * BroGame and show the game container. The context-menu methods keep material name arrays in step
 * with editor references, because runtime loads go by resource path plus name.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BroSelect : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so other scripts and the LoadGame overloads reach this component without
    /// holding a reference; it is null until Awake has run.
    /// </summary>
    public static BroSelect Instance;
    public GameObject selectContainer;
    public GameObject gameContainer;
    /// <summary>
    /// Item chosen for the current game. Modes 1 and 10 encode it as category times 100 plus
    /// material slot, modes 6 to 8 use it as a direct index into their name arrays, and modes 3, 4
    /// and 5 pass -1.
    /// </summary>
    public int itemIndex;
    [Header("Selects")]
    public GameObject select_1;
    public GameObject select_3;
    public GameObject select_4;
    public GameObject select_5;
    public GameObject select_10;
    public GameObject selectContainer_3;
    public GameObject gamesSelectContainer_9;
    [Header("Mode_1")]
    public InnerTabs[] innerTabsSettings;
    [Header("Mode_3")]
    public Material material_Lizun_mode_3;
    public Transform meshCenter;
    public UI2DSprite btnDrawUI;
    public GameObject mode3_simpleColors;
    public GameObject mode3_mixingGame;
    [Header("Mode_4")]
    public GameObject selectBackGround;
    public GameObject makerContainer;
    public Material[] materials_Lizun_White_mode_4;
    /// <summary>
    /// Concatenated directly with a name from materialsNames_WhiteMode4, so any separator between
    /// folder and name has to be part of one of the two strings.
    /// </summary>
    public string resourcePath_mode_4_Materials;
    public string[] materialsNames_WhiteMode4;
    public Sprite[] sprites_Lizun_White_mode_4;
    public string resourcePath_mode_4_Sprites;
    public string[] spritesNames_WhiteMode4;
    [Header("Mode_4_")]
    public GameObject select4_board;
    public Transform boards_parent;
    public GameObject select4_shadow;
    public Transform shadows_parent;
    [Header("TabsModes")]
    public GameObject tabsParent;
    /// <summary>
    /// The selection methods index this as mode number minus one (tabs[0] for mode 1 up to tabs[9]
    /// for mode 10), so it needs at least ten entries.
    /// </summary>
    public TabMode[] tabs;
    [Header("Mode_5_Photo")]
    public Material slimePhotoMaterial;
    public GameObject btnTakePhoto;
    /// <summary>
    /// Set only by LoadGame_Mode5 from its argument; OpenMaker and any LoadGame call with a mode
    /// other than 5 reset it to false.
    /// </summary>
    public bool isCanChangeTextureInSettings;
    public GameObject windowChangeTextureInSettings;
    [Header("Mode_6")]
    public Material[] material_Lizun_mode_6;
    public string resourceMaterialPath_mode_6;
    public string[] materialNames_Lizun_mode_6;
    [Header("Mode_7")]
    public Material[] material_Lizun_mode_7;
    public string resourceMaterialPath_mode_7;
    public string[] materialNames_Lizun_mode_7;

    [Header("Mode_8")]
    public Material[] material_Lizun_mode_8;
    public string resourceMaterialPath_mode_8;
    public string[] materialNames_Lizun_mode_8;
    public AudioClip[] ambientSounds;
    public AudioSource ambientAudioSource;

    public GameObject btnAmbientMusicUI;

    [Header("GameUIGrids")]
    public UIGrid[] gridsUI;

    [Header("Other")]
    public GameObject btnSlimeSound;


    [Header("InApps")]
    public GameObject inAppContainer;
    public void OpenInApps() {
        inAppContainer.gameObject.SetActive(true);
    }
    public void CloseInApps() {
        inAppContainer.gameObject.SetActive(false);
    }

    void Awake() {
        Instance = this;
    }
    void Start() {
        // LastSelect is written by the selection methods for 1, 4, 9 and 10 and by
        // OpenSelectContainer_Mode3 for 3. A missing key or any other value, such as 5, falls back
        // to the first selection screen.
        int lastSelected = PlayerPrefs.GetInt("LastSelect", 1);
        switch (lastSelected) {
            case 1:
                ShowSelect_01();
                break;
            case 3:
                OpenSelectContainer_Mode3();
                break;
            case 4:
                ShowSelect_04();
                break;
            case 9:
                OpenSelectContainer();
                break;
            case 10:
                ShowSelect_10();
                break;
            default:
                ShowSelect_01();
                break;
        }
        // The coroutine calls InitTabs before its first yield, so the inner tabs are initialised
        // during Start, right after the selection screen is chosen.
        StartCoroutine(InitTabs_Cor());
    }
    IEnumerator InitTabs_Cor() {
        InitTabs();
        yield return new WaitForEndOfFrame();
    }
    void InitTabs() {
        for (int i = 0; i < innerTabsSettings.Length; i++) {
            innerTabsSettings[i].Init();
        }
    }
    /// <summary>
    /// Resets the shared menu state. It shows the selection and background containers and the
    /// currency label's parent, hides the game container and the active game item, and switches
    /// every mode tab off so the caller can then switch one on.
    /// </summary>
    public void ShowSelect() {
        selectContainer.SetActive(true);
        selectBackGround.SetActive(true);
        RewardedVideoController.Instance.currencyLabel.transform.parent.gameObject.SetActive(true);
        //setActive false for game container
        gameContainer.SetActive(false);
        BroGame.Instance.activeGameItem.SetActive(false);
        tabsParent.SetActive(true);
        foreach (TabMode tab in tabs) {
            tab.TabSetActive(false);

        }
    }
    public void ShowGame() {
        //select container select setActive false for all (temporary solution)
        selectContainer.SetActive(false);
        CloseSelects();
        //setActive true for game container
        gameContainer.SetActive(true);
    }
    /// <summary>
    /// Hides every selection panel and every maker container assigned in SlimeMaker's per-mode
    /// settings. Callers enable the panel they need afterwards, because a call made after showing a
    /// panel would hide it again.
    /// </summary>
    public void CloseSelects() {
        select_1.SetActive(false);
        select_3.SetActive(false);
        select_4.SetActive(false);
        select_5.SetActive(false);
        select_10.SetActive(false);

        selectContainer_3.SetActive(false);
        gamesSelectContainer_9.SetActive(false);
        for (int i = 0; i < SlimeMaker.Instance.settingsForMakeMode.Length; i++) {
            if (SlimeMaker.Instance.settingsForMakeMode[i].makerContainer != null) {
                SlimeMaker.Instance.settingsForMakeMode[i].makerContainer.SetActive(false);
            }
        }
    }


    /// <summary>
    /// The selection methods share one order: ShowSelect, then CloseSelects, then one panel and its
    /// tab. Most also store their number in LastSelect for the next Start.
    /// </summary>
    public void ShowSelect_01() {
        ShowSelect();
        CloseSelects();
        select_1.SetActive(true);
        tabs[0].TabSetActive(true);
        PlayerPrefs.SetInt("LastSelect", 1);
    }

    public void ShowSelect_03_JustDraw() {
        ShowSelect_03(false);
    }
    public void ShowSelect_03_MixingColors() {
        ShowSelect_03(true);
    }
    /// <summary>
    /// LoadGame_Mode3 runs first and ends in ShowGame, which hides the selection container and all
    /// panels. select_3 is enabled only afterwards, so it stays visible over the game.
    /// </summary>
    void ShowSelect_03(bool isMixingGame) {
        LoadGame_Mode3(isMixingGame);
        selectContainer.SetActive(false);
        CloseSelects();
        select_3.SetActive(true);
        tabs[2].TabSetActive(true);
        // The mixing variant opens PainterGame's mixing game, while the plain drawing variant
        // clears the picture to white.
        if (isMixingGame) {
            PainterGame.Instance.OpenMixingGame();
        } else {
            PictureManager.Instance.ClearMainTexture_White();
        }
    }
    /// <summary>
    /// Toggles the drawing panel based on its current visibility. Closing it also turns the draw
    /// tab off and, when an AchieveManager exists, adds one level to both drawing achievements.
    /// Opening it turns the tab on and sends SetCanDraw with 2 to PainterGame.
    /// </summary>
    public void BtnDrawing() {
        if (select_3.activeSelf) {
            select_3.SetActive(false);
            btnDrawUI.GetComponent<Tab>().TabSetActive(false);
            if (AchieveManager.Instance != null) {
                AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.DrawOnSlime, 1);
                AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.Daily_DrawOnSlime, 1);
            }
        } else {
            select_3.SetActive(true);
            btnDrawUI.GetComponent<Tab>().TabSetActive(true);
            PainterGame.Instance.SendMessage("SetCanDraw", 2);
        }
    }
    public void ShowSelect_04() {
        // Returns early when the panel is already shown, so repeated presses do not rerun
        // ShowSelect or call LoadUserSlimes again.
        if (select_4.activeSelf) {
            return;
        }
        ShowSelect();
        CloseSelects();
        select_4.SetActive(true);
        tabs[3].TabSetActive(true);


        SlimeMaker.Instance.LoadUserSlimes(MakeMode.M0_JustSlime);

        PlayerPrefs.SetInt("LastSelect", 4);
    }
    /// <summary>
    /// Unlike the other selection methods, this enables no panel or tab and leaves LastSelect
    /// unchanged. It only resets the menu and calls LoadUserSlimes for the helix-ball make mode.
    /// </summary>
    public void ShowSelectHelixBall() {
        ShowSelect();
        CloseSelects();
        SlimeMaker.Instance.LoadUserSlimes(MakeMode.M1_HelixBall);
    }
    public void ShowSelect_05() {
        ShowSelect();
        CloseSelects();
        select_5.SetActive(true);
        tabs[4].TabSetActive(true);
        // ShowSelect has just shown the currency label's parent, so this hides it again for this
        // screen. This screen is not saved to LastSelect.
        RewardedVideoController.Instance.currencyLabel.transform.parent.gameObject.SetActive(false);
    }

    public void OpenSelectContainer() {
        ShowSelect();
        CloseSelects();
        gamesSelectContainer_9.SetActive(true);
        tabs[8].TabSetActive(true);

        PlayerPrefs.SetInt("LastSelect", 9);
    }
    public void OpenSelectContainer_Mode3() {
        ShowSelect();
        CloseSelects();
        selectContainer_3.SetActive(true);
        tabs[2].TabSetActive(true);

        PlayerPrefs.SetInt("LastSelect", 3);
    }
    public void ShowSelect_10() {
        ShowSelect();
        CloseSelects();
        select_10.SetActive(true);
        tabs[9].TabSetActive(true);

        PlayerPrefs.SetInt("LastSelect", 10);
    }


    /// <summary>
    /// Switches from selection to the maker. It clears the photo-texture flag, hides panels, tabs
    /// and background, sets the main camera's field of view from BroGame, and starts making through
    /// SlimeMaker.
    /// </summary>
    public void OpenMaker() {
        isCanChangeTextureInSettings = false;
        CloseSelects();
        tabsParent.SetActive(false);
        selectBackGround.SetActive(false);
        // CloseSelects has hidden all maker containers, so the container at settings index 0 and
        // the one for the current make mode are shown again here.
        SlimeMaker.Instance.settingsForMakeMode[0].makerContainer.SetActive(true);
        SlimeMaker.Instance.settingsForMakeMode[(int)SlimeMaker.Instance.currentMakeMode].makerContainer.SetActive(true);

        Camera.main.fieldOfView = BroGame.Instance.mode4FOV;
        if (SlimeMaker.Instance.currentMakeMode == MakeMode.M1_HelixBall) {
            SlimeMaker.Instance.makerSelectBackground.SetActive(false);
        }

        // BtnMakeSlime runs before HelixGame.OpenMaker, so in helix mode the helix maker opens
        // after SlimeMaker's make step.
        SlimeMaker.Instance.BtnMakeSlime();
        if (SlimeMaker.Instance.currentMakeMode == MakeMode.M1_HelixBall) {
            HelixGame.Instance.OpenMaker();
        }
        // Analytics are logged only when the Analytics singleton exists; make modes other than the
        // two cases below log nothing.
        if (Pet.Analytics.Instance) {
            switch (SlimeMaker.Instance.currentMakeMode) {
                case MakeMode.M0_JustSlime:
                    Pet.Analytics.Instance.AddLog(new Pet.AnalitycsEvent(Pet.AnalitycsEventType.GameModeClick.ToString(), new Firebase.Analytics.Parameter("GameMode", "MakeSlime")));

                    break;
                case MakeMode.M1_HelixBall:
                    Pet.Analytics.Instance.AddLog(new Pet.AnalitycsEvent(Pet.AnalitycsEventType.HelixGame + "MakeHelixBall"));
                    break;
            }
        }
    }
    /// <summary>
    /// Final step of every LoadGame overload: it opens BroGame, swaps the selection UI for the game
    /// container, and switches the time counter to in-game time when one exists.
    /// </summary>
    public void LoadGame() {
        BroGame.Instance.Open();
        ShowGame();
        if (TimeCounter.Instance != null) {
            TimeCounter.Instance.ChangeType(TimeCounterType.InSlimeGame);
        }
    }
    /// <summary>
    /// Stretches the mesh horizontally by the screen aspect ratio. For example, 1920 by 1080 gives
    /// an x scale of 1.28 × 1.777 ≈ 2.28, with y at 1.28.
    /// </summary>
    public void ResizeSlime() {
        MeshDeformer.Instance.transform.localScale = new Vector3(1.28f * ((float)Screen.width / (float)Screen.height), 1.28f, 1f);
        // The parent swap lets meshCenter's local x and y be zeroed while carrying the mesh with
        // it. SetParent keeps world positions, so the mesh is shifted until the meshCenter point
        // sits at the parent's origin in x and y, and meshCenter then goes back under the mesh.
        meshCenter.SetParent(MeshDeformer.Instance.transform.parent);
        MeshDeformer.Instance.transform.SetParent(meshCenter);
        meshCenter.transform.localPosition = new Vector3(0, 0, meshCenter.transform.localPosition.z);
        MeshDeformer.Instance.transform.SetParent(meshCenter.parent);
        meshCenter.SetParent(MeshDeformer.Instance.transform);
        // The swimming objects are moved to the mesh's new world position so they follow the
        // recentred mesh.
        SwimmingObjectsController.Instance.transform.position = MeshDeformer.Instance.transform.position;
    }
    /// <summary>
    /// Configures the active game item before play. It records the mode in BroGame and the mode
    /// preference, resets buttons and the camera background, applies the mode's material and
    /// settings, spawns floating items from _itemsNum, logs one analytics event, and calls
    /// LoadGame(). Modes without a case, such as 4, keep the material already on the item.
    /// </summary>
    public void LoadGame(int _mode, int _itemIndex, int _settingsNum, int _itemsNum = -1)
    {
        BroGame.Instance.mode = _mode;
        PlayerPrefs.SetInt("mode", _mode);
        // Only the photo mode keeps the flag that LoadGame_Mode5 set before this call.
        if (_mode != 5) {
            isCanChangeTextureInSettings = false;
        }

        itemIndex = _itemIndex;
        // All mode buttons are hidden and the background is reset to white first, so each case
        // only turns on what its mode needs.
        BroGame.Instance.btnChangeColor.SetActive(false);
        btnDrawUI.gameObject.SetActive(false);
        btnAmbientMusicUI.SetActive(false);
        Camera.main.backgroundColor = Color.white;
        btnTakePhoto.SetActive(false);

        Pet.AnalitycsEvent e = new Pet.AnalitycsEvent(Pet.AnalitycsEventType.GameModeClick.ToString());

        switch (_mode) {
            case 1:
                // The item index splits into a tab category and a material slot read from
                // innerTabsSettings[1]; for example, 512 gives category 5 and slot 12. Category 0
                // also shows the colour button, and category 5 adds a Lava component.
                int category = Mathf.FloorToInt(itemIndex / 100f);
                int matIndex = itemIndex % 100;

                BroGame.Instance.activeGameItem.GetComponent<SkinnedMeshRenderer>().material = ResourcesLoader.LoadMaterial(Instance.innerTabsSettings[_mode].innerTab[category].resourceSpritesPath + Instance.innerTabsSettings[_mode].innerTab[category].materialsName[matIndex]);
                SlimeSettings.Instance.SetSettings(_settingsNum);

                if (category == 0) {
                    BroGame.Instance.btnChangeColor.SetActive(true);
                }
          
                if (category == 5) // Is Sun Slime because need to add Lava
                {
                    BroGame.Instance.activeGameItem.AddComponent<Lava>();
                }
                e.AddParameter(new Firebase.Analytics.Parameter("GameMode", "Slime1"));
                e.AddParameter(new Firebase.Analytics.Parameter("Category", innerTabsSettings[1].innerTab[category].name));
                e.AddParameter(new Firebase.Analytics.Parameter("SelectedItemIndex", _itemIndex));

                break;
            case 3:
                // Uses the single paint material and SlimeSettings preset 59 whatever the item and
                // settings arguments are. It shows the draw button, which LoadGame_Mode3 may hide
                // again afterwards.
                BroGame.Instance.activeGameItem.GetComponent<SkinnedMeshRenderer>().material = Instance.material_Lizun_mode_3;
                SlimeSettings.Instance.SetSettings(59);
                btnDrawUI.gameObject.SetActive(true);
                e.AddParameter(new Firebase.Analytics.Parameter("GameMode", "PaintSlime"));

                break;
            case 5:
                // LoadGame_Mode5 sets the material and texture before calling this, so only
                // settings preset 0 is applied here.
                btnTakePhoto.SetActive(false);
                SlimeSettings.Instance.SetSettings(0);
                e.AddParameter(new Firebase.Analytics.Parameter("GameMode", "PhotoSlime"));

                break;
            case 6:
                // Modes 6 to 8 use itemIndex directly as an index into their name arrays, so it
                // must lie within the array built by Set_MaterialsNames_Mode_6_7_8.
                BroGame.Instance.activeGameItem.GetComponent<SkinnedMeshRenderer>().material = ResourcesLoader.LoadMaterial(resourceMaterialPath_mode_6 + materialNames_Lizun_mode_6[itemIndex]);
                SlimeSettings.Instance.SetSettings(_settingsNum);
                e.AddParameter(new Firebase.Analytics.Parameter("GameMode", "Slime2"));
                e.AddParameter(new Firebase.Analytics.Parameter("SelectedItemIndex", _itemIndex));

                break;
            case 7:
                BroGame.Instance.activeGameItem.GetComponent<SkinnedMeshRenderer>().material = ResourcesLoader.LoadMaterial(resourceMaterialPath_mode_7 + materialNames_Lizun_mode_7[itemIndex]);
                SlimeSettings.Instance.SetSettings(_settingsNum);
                e.AddParameter(new Firebase.Analytics.Parameter("GameMode", "Slime3d"));
                e.AddParameter(new Firebase.Analytics.Parameter("SelectedItemIndex", _itemIndex));
                // Modes 7 and 8 switch the camera background to black and add a Lava component to
                // the item.
                Camera.main.backgroundColor = Color.black;
                BroGame.Instance.activeGameItem.AddComponent<Lava>();
                break;
            case 8:
                BroGame.Instance.activeGameItem.GetComponent<SkinnedMeshRenderer>().material = ResourcesLoader.LoadMaterial(resourceMaterialPath_mode_8 + materialNames_Lizun_mode_8[itemIndex]);
                SlimeSettings.Instance.SetSettings(_settingsNum);
                e.AddParameter(new Firebase.Analytics.Parameter("GameMode", "SlimeHalloween"));
                e.AddParameter(new Firebase.Analytics.Parameter("SelectedItemIndex", _itemIndex));
                Camera.main.backgroundColor = Color.black;
                BroGame.Instance.activeGameItem.AddComponent<Lava>();
                // A random ambient clip plays only when clips are assigned. Random.Range with int
                // arguments excludes the upper bound, so the chosen index is always within the
                // array.
                if (ambientSounds.Length > 0) {
                    ambientAudioSource.clip = ambientSounds[Random.Range(0, ambientSounds.Length)];
                    ambientAudioSource.Play();
                }
                break;
            case 10:
                // Uses the same hundreds encoding as mode 1, but reads from innerTabsSettings[2].
                int category2 = Mathf.FloorToInt(itemIndex / 100f);
                int matIndex2 = itemIndex % 100;

                BroGame.Instance.activeGameItem.GetComponent<SkinnedMeshRenderer>().material = ResourcesLoader.LoadMaterial(Instance.innerTabsSettings[2].innerTab[category2].resourceSpritesPath + Instance.innerTabsSettings[2].innerTab[category2].materialsName[matIndex2]);
                SlimeSettings.Instance.SetSettings(_settingsNum);

                e.AddParameter(new Firebase.Analytics.Parameter("GameMode", "Slime10_crystals"));
                e.AddParameter(new Firebase.Analytics.Parameter("Category", innerTabsSettings[2].innerTab[category2].name));
                e.AddParameter(new Firebase.Analytics.Parameter("SelectedItemIndex", _itemIndex));

                break;
        }
        // _itemsNum encodes the floating items. -1 spawns none. 0 to 99 calls SetItem with the
        // value and true and spawns the make mode's countSpawnItems2d. Other negatives pass the
        // value with true and spawn 300. Exactly 130 passes 30 with false and spawns 60. Any other
        // value of 100 or more passes the value minus 100 with false (105 gives 5) and spawns
        // countSpawnItems3d.
        if (_itemsNum != -1) {
            if (_itemsNum < 100) {
                if (_itemsNum >= 0) {
                    SwimmingObjectsController.Instance.SetItem(_itemsNum, true);
                    SwimmingObjectsController.Instance.CreateObjects(SlimeMaker.Instance.settingsForMakeMode[(int)SlimeMaker.Instance.currentMakeMode].countSpawnItems2d);
                } else {
                    SwimmingObjectsController.Instance.SetItem(_itemsNum, true);
                    SwimmingObjectsController.Instance.CreateObjects(300);
                }
            }
            else if (_itemsNum == 130) {
                SwimmingObjectsController.Instance.SetItem(_itemsNum - 100, false);
                SwimmingObjectsController.Instance.CreateObjects(60);
            }
            else {
                SwimmingObjectsController.Instance.SetItem(_itemsNum - 100, false);
                SwimmingObjectsController.Instance.CreateObjects(SlimeMaker.Instance.settingsForMakeMode[(int)SlimeMaker.Instance.currentMakeMode].countSpawnItems3d);
            }
        }
        // The event is sent only if the Analytics singleton exists; modes without a case send it
        // with no parameters.
        if (Pet.Analytics.Instance) {
            Pet.Analytics.Instance.AddLog(e);
        }
        foreach (var item in gridsUI) {
            item.enabled = true;
        }

        Instance.itemIndex = itemIndex;

        Instance.LoadGame();
    }
    /// <summary>
    /// LoadGame runs first because its mode 3 case shows the draw button. The following lines then
    /// choose between the simple-colour and mixing panels, and hide the draw button for mixing.
    /// </summary>
    public void LoadGame_Mode3(bool isMixingGame) {
        LoadGame(3, -1, 0, -1);// _numItems: -1
        mode3_simpleColors.SetActive(!isMixingGame);
        mode3_mixingGame.SetActive(isMixingGame);
        btnDrawUI.gameObject.SetActive(!isMixingGame);
    }
    /// <summary>
    /// The photo texture goes onto slimePhotoMaterial before LoadGame(5, ...). The mode 5 case
    /// there leaves the material alone and keeps isCanChangeTextureInSettings as set here.
    /// </summary>
    public void LoadGame_Mode5(Texture tex, bool _isCanChangeTextureInSettings = true) {
        isCanChangeTextureInSettings = _isCanChangeTextureInSettings;
        SlimeMaker.Instance.ChangeTab_Textures(2);
        // When texture changes are allowed, the settings window opens and each LockItem under its
        // first UIGrid is initialised; children without one are skipped.
        if (isCanChangeTextureInSettings) {
            windowChangeTextureInSettings.SetActive(true);
            var item = windowChangeTextureInSettings.GetComponentInChildren<UIGrid>().transform;
            for (int i = 0; i < item.childCount; i++) {
                var li = item.GetChild(i).GetComponentInChildren<LockItem>();
                if (li != null) {
                    li.InitLockItem();
                }
            }
        }
        BroGame.Instance.activeGameItem.GetComponent<SkinnedMeshRenderer>().material = Instance.slimePhotoMaterial;
        BroGame.Instance.activeGameItem.GetComponent<SkinnedMeshRenderer>().material.mainTexture = tex;
        LoadGame(5, -1, 0, -1);// _numItems: -1
    }
    /// <summary>
    /// Builds the game item from maker choices, then calls LoadGame(4, ...). Mode 4 has no case
    /// there and the call passes -1 for items, so the material and floating items set here are
    /// kept.
    /// </summary>
    public void LoadGame_Mode4(int _texture, int _color, int _items, int _settings)
    {
        BroGame.Instance.activeGameItem.GetComponent<SkinnedMeshRenderer>().material = GetMaterialLizunWhiteMode4(_texture);
        SlimeSettings.Instance.SetSettings(_settings);

        // Colour indices past the plain colours select a gradient; for example, with 10 colours,
        // _color 12 gives gradient 2. The gradient texture replaces the main texture and the tint
        // is set to white, so the gradient shows unchanged.
        if (_color < SlimeMaker.Instance.S2_colors.Length)
        {
            BroGame.Instance.activeGameItem.GetComponent<SkinnedMeshRenderer>().material.color = SlimeMaker.Instance.S2_colors[_color];
        }
        else
        {
            BroGame.Instance.activeGameItem.GetComponent<SkinnedMeshRenderer>().material.mainTexture = SlimeMaker.Instance.GetS2Gradient(_color - SlimeMaker.Instance.S2_colors.Length).texture;
            BroGame.Instance.activeGameItem.GetComponent<SkinnedMeshRenderer>().material.color = new Color(1, 1, 1, 1);
        }
        // The blend mode is forced to opaque after the colour step, on the same material.
        StandardShaderUtils.ChangeRenderMode(BroGame.Instance.activeGameItem.GetComponent<SkinnedMeshRenderer>().material, StandardShaderUtils.BlendMode.Opaque);

        // Uses the same item encoding as the _itemsNum branch in LoadGame.
        if (_items != -1) {
            if (_items < 100) {
                if (_items >= 0) {
                    SwimmingObjectsController.Instance.SetItem(_items, true);
                    SwimmingObjectsController.Instance.CreateObjects(SlimeMaker.Instance.settingsForMakeMode[(int)SlimeMaker.Instance.currentMakeMode].countSpawnItems2d);
                } else {
                    SwimmingObjectsController.Instance.SetItem(_items, true);
                    SwimmingObjectsController.Instance.CreateObjects(300);
                }
               
            }
            else if (_items == 130) // LevelMiner
            {
                SwimmingObjectsController.Instance.SetItem(_items - 100, false);
                SwimmingObjectsController.Instance.CreateObjects(60);
            }
            else {
                SwimmingObjectsController.Instance.SetItem(_items - 100, false);
                SwimmingObjectsController.Instance.CreateObjects(SlimeMaker.Instance.settingsForMakeMode[(int)SlimeMaker.Instance.currentMakeMode].countSpawnItems3d);
            }
        }

        LoadGame(4, -1, 0, -1);
    }

    /// <summary>
    /// Opens an inner tab of the given mode and counts consecutive openings of tab 5; opening any
    /// other tab resets the count. From the sixteenth opening in a row onward, the preference
    /// lockitem_32 is set to 1.
    /// </summary>
    public void OpenTab(int _mode, int tabIndex) {// Call from Tabs Buttons
        innerTabsSettings[_mode].OpenInnerTab(tabIndex);

        // Cheat Menu
        if (tabIndex == 5) {
            cheatCounter++;
        } else {
            cheatCounter = 0;
        }
        if (cheatCounter >= 16) {
            PlayerPrefs.SetInt("lockitem_" + 32, 1);
        }
    }
    private int cheatCounter;

    /// <summary>
    /// Loads by resource path plus stored name, so materialsNames_WhiteMode4 must be filled by
    /// Set_MaterialsNames_Mode_4 and stays valid after the direct references are cleared.
    /// </summary>
    public Material GetMaterialLizunWhiteMode4(int index) {
        return ResourcesLoader.LoadMaterial(resourcePath_mode_4_Materials + materialsNames_WhiteMode4[index]);
    }
    public Sprite GetSpriteLizunWhiteMode4(int index) {
        return ResourcesLoader.LoadSprite(resourcePath_mode_4_Sprites + spritesNames_WhiteMode4[index]);
    }
    #region ------- Contex Menu ---------------------
    /// <summary>
    /// Editor helper that rebuilds each inner tab's name array with one slot per material, leaving
    /// null slots unnamed. It must run before Set_DeleteMaterials_InnerTabs, because afterwards the
    /// materials arrays are empty and the names would be rebuilt empty.
    /// </summary>
    [ContextMenu("Set_MaterialsNames_InnerTabs")]
    public void Set_MaterialsNames_InnerTabs() {
        for (int i = 0; i < innerTabsSettings.Length; i++) {
            for (int j = 0; j < innerTabsSettings[i].innerTab.Length; j++) {
                innerTabsSettings[i].innerTab[j].materialsName = new string[innerTabsSettings[i].innerTab[j].materials.Length];
                for (int n = 0; n < innerTabsSettings[i].innerTab[j].materials.Length; n++) {
                    if (innerTabsSettings[i].innerTab[j].materials[n] != null) {
                        innerTabsSettings[i].innerTab[j].materialsName[n] = innerTabsSettings[i].innerTab[j].materials[n].name;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Drops the direct material references and leaves the name arrays for loading through
    /// ResourcesLoader.
    /// </summary>
    [ContextMenu("Set_DeleteMaterials_InnerTabs")]
    public void Set_DeleteMaterials_InnerTabs() {
        for (int i = 0; i < innerTabsSettings.Length; i++) {
            for (int j = 0; j < innerTabsSettings[i].innerTab.Length; j++) {
                innerTabsSettings[i].innerTab[j].materials = new Material[0];
            }
        }
    }

    /// <summary>
    /// Rebuilds the names for modes 6, 7 and 8 in the same way; it has to run before
    /// Set_DeleteMaterials_Mode_6_7_8.
    /// </summary>
    [ContextMenu("Set_MaterialsNames_Mode_6_7_8")]
    public void Set_MaterialsNames_Mode_6_7_8() {
        materialNames_Lizun_mode_6 = new string[material_Lizun_mode_6.Length];
        for (int i = 0; i < material_Lizun_mode_6.Length; i++) {
            if (material_Lizun_mode_6[i] != null) {
                materialNames_Lizun_mode_6[i] = material_Lizun_mode_6[i].name;
            }
        }
        materialNames_Lizun_mode_7 = new string[material_Lizun_mode_7.Length];
        for (int i = 0; i < material_Lizun_mode_7.Length; i++) {
            if (material_Lizun_mode_7[i] != null) {
                materialNames_Lizun_mode_7[i] = material_Lizun_mode_7[i].name;
            }
        }
        materialNames_Lizun_mode_8 = new string[material_Lizun_mode_8.Length];
        for (int i = 0; i < material_Lizun_mode_8.Length; i++) {
            if (material_Lizun_mode_8[i] != null) {
                materialNames_Lizun_mode_8[i] = material_Lizun_mode_8[i].name;
            }
        }
    }
    /// <summary>
    /// Fills both mode 4 name arrays, which GetMaterialLizunWhiteMode4 and GetSpriteLizunWhiteMode4
    /// read.
    /// </summary>
    [ContextMenu("Set_MaterialsNames_Mode_4")]
    public void Set_MaterialsNames_Mode_4() {
        materialsNames_WhiteMode4 = new string[materials_Lizun_White_mode_4.Length];
        for (int i = 0; i < materials_Lizun_White_mode_4.Length; i++) {
            if (materials_Lizun_White_mode_4[i] != null) {
                materialsNames_WhiteMode4[i] = materials_Lizun_White_mode_4[i].name;
            }
        }
        spritesNames_WhiteMode4 = new string[sprites_Lizun_White_mode_4.Length];
        for (int i = 0; i < sprites_Lizun_White_mode_4.Length; i++) {
            if (sprites_Lizun_White_mode_4[i] != null) {
                spritesNames_WhiteMode4[i] = sprites_Lizun_White_mode_4[i].name;
            }
        }
    }

    [ContextMenu("Set_DeleteMaterials_Mode_4")]
    public void Set_DeleteMaterials_Mode_4() {
        materials_Lizun_White_mode_4 = new Material[0];
        sprites_Lizun_White_mode_4 = new Sprite[0];
    }
    [ContextMenu("Set_DeleteMaterials_Mode_6_7_8")]
    public void Set_DeleteMaterials_Mode_6_7_8() {
        material_Lizun_mode_6 = new Material[0];
        material_Lizun_mode_7 = new Material[0];
        material_Lizun_mode_8 = new Material[0];
    }

    /// <summary>
    /// Loads every named mode 4 material and sprite, mode 6 material and inner-tab material once,
    /// so each path is exercised. The inner-tab pass is bounded by the materials arrays, so it
    /// covers only tabs whose references are still assigned.
    /// </summary>
    [ContextMenu("CheckAllMaterials")]
    public void CheckAllMaterials() {
        for (int i = 0; i < materialsNames_WhiteMode4.Length; i++) {
            ResourcesLoader.LoadMaterial(resourcePath_mode_4_Materials + materialsNames_WhiteMode4[i]);
        }
        for (int i = 0; i < spritesNames_WhiteMode4.Length; i++) {
            ResourcesLoader.LoadSprite(resourcePath_mode_4_Sprites + spritesNames_WhiteMode4[i]);
        }
        for (int i = 0; i < materialNames_Lizun_mode_6.Length; i++) {
            ResourcesLoader.LoadMaterial(resourceMaterialPath_mode_6 + materialNames_Lizun_mode_6[i]);
        }
        for (int i = 0; i < innerTabsSettings.Length; i++) {
            for (int j = 0; j < innerTabsSettings[i].innerTab.Length; j++) {
                for (int n = 0; n < innerTabsSettings[i].innerTab[j].materials.Length; n++) {
                    ResourcesLoader.LoadMaterial(innerTabsSettings[i].innerTab[j].resourceSpritesPath + innerTabsSettings[i].innerTab[j].materialsName[n]);
                }
            }
        }
    }
    #endregion
}
