/*
 * Builds a hub scene in code and drives it through a test host, frame by frame, to check several
 * things: select screens, catalogue locks, slime loading and deformation, coin and bonus payouts,
 * sounds, the piano preset, menu start-up, toasts and interstitial gating. HubScene.Build wires
 * the components' references under one root and keeps handles to the ones tests inspect. Start
 * then activates that root and steps a frame, so a test may seed PlayerPrefs or change fields
 * between the two calls. Each test calls Host.Reset first. Playing adds a simulated cell click so
 * a slime game is running, and Touch with Host.Run or Host.Step supplies input and time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The hub as its scene holds it: the select screens, the game, the slime and the currency controllers.</summary>
internal sealed class HubScene
{
    public GameObject root;
    public Camera cam;
    public BroGame game;
    public BroSelect select;
    public SlimeSettings settings;
    public MeshDeformer slime;
    public SwimmingObjectsController swim;
    public RewardedVideoController rvc;
    public Pet.CustomCurrencyData crystals;
    public SlimeMaker maker;
    public TimeCounter counter;
    public Optim_Select basic;
    /// <summary>
    /// Filled in the order money (Video), crystal, coin, so bonuses[2] is the coin star the X2 coin
    /// test clicks.
    /// </summary>
    public BonusStar[] bonuses;
    public Material basicMat;
    /// <summary>
    /// The same array is given to the swimming controller as sprites2d, so a test can check spawned
    /// items against items2d[5] by reference.
    /// </summary>
    public Sprite[] items2d;
    public AudioSource ambient;

    /// <summary>
    /// Passing false to SetParent keeps the new object's local transform at identity under its
    /// parent instead of preserving a world pose. Every object Build makes goes through here or
    /// Add.
    /// </summary>
    public static GameObject Go(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Shorthand for a child object that carries one component, returning that component so its
    /// fields can be set inline.
    /// </summary>
    public static T Add<T>(string name, Transform parent) where T : Component => Go(name, parent).AddComponent<T>();

    /// <summary>A UI2DSprite with a Tab (or TabMode) and a button, as the tab buttons hold them.</summary>
    public static T TabButton<T>(string name, Transform parent) where T : Component
    {
        // The UI2DSprite is the component whose sprite2D the tests read to see whether a tab shows
        // its "on" or "off" sprite.
        GameObject go = Go(name, parent);
        go.AddComponent<UI2DSprite>();
        go.AddComponent<UIButton>();
        return go.AddComponent<T>();
    }

    public static GameObject Prefab(string name, params System.Type[] types)
    {
        // Adds the given component types in order to a fresh object from SceneKit.Inactive; the
        // swimming items, coins, boards and catalogue cells are built from it.
        GameObject go = SceneKit.Inactive(name);
        foreach (System.Type t in types) go.AddComponent(t);
        return go;
    }

    /// <summary>A flat 3x3 grid of vertices half a unit apart, in the mesh's xy plane.</summary>
    public static Mesh GridMesh()
    {
        // Worked layout: vertex index is y*3+x, so vertex 0 is at (-0.5,-0.5), vertex 4 is the
        // centre (0,0) and vertex 8 is (0.5,0.5).
        var mesh = new Mesh { name = "slime" };
        var v = new Vector3[9];
        for (int y = 0; y < 3; y++)
            for (int x = 0; x < 3; x++)
                v[y * 3 + x] = new Vector3((x - 1) * 0.5f, (y - 1) * 0.5f, 0);
        mesh.vertices = v;
        var t = new System.Collections.Generic.List<int>();
        // Each of the four cells adds triangles (a, a+3, a+4) and (a, a+4, a+1); for a=0 that is
        // 0,3,4 and 0,4,1. Eight triangles, 24 indices. Each diagonal runs from a to a+4, so
        // vertex 4 shares edges with 0,1,3,5,7,8 but not 2 or 6. PlaySlime asserts exactly these
        // neighbour counts.
        for (int y = 0; y < 2; y++)
            for (int x = 0; x < 2; x++)
            {
                int a = y * 3 + x;
                t.AddRange(new[] { a, a + 3, a + 4, a, a + 4, a + 1 });
            }
        mesh.triangles = t.ToArray();
        return mesh;
    }

    /// <summary>
    /// Every preset shares springForce 20, followFinger 150 and cloth distance 0.5 and differs only
    /// by name and mesh index. PlaySlime and the slider test check against these numbers.
    /// </summary>
    public static SlimeSetting Preset(string name, int meshNumber = 0) => new SlimeSetting
    {
        name = name, springForce = 20, followFinger = 150, cloth_Distance = 0.5f, meshNumber = meshNumber, forceOffset = 0f
    };

    /// <summary>
    /// Returns the scene wired but not yet woken; callers either chain Start or adjust fields
    /// first, as the catalogue-unlock and piano tests do.
    /// </summary>
    public static HubScene Build()
    {
        var h = new HubScene();
        h.root = SceneKit.Inactive("Hub");
        Transform r = h.root.transform;

        // The camera sits at z=10 and is turned 180 degrees about y, so it looks down -z at the
        // slime under the root at the origin.
        GameObject camGo = Go("Main Camera", r);
        camGo.tag = "MainCamera";
        h.cam = camGo.AddComponent<Camera>();
        camGo.transform.position = new Vector3(0, 0, 10);
        camGo.transform.rotation = Quaternion.Euler(0, 180, 0);

        // Currency controllers
        GameObject ui = Go("UI Root", r);
        // noLockItems is set on the rewarded-video controller before any catalogue wakes.
        h.rvc = ui.AddComponent<RewardedVideoController>();
        h.rvc.noLockItems = true;
        h.rvc.currencyLabel = Add<UILabel>("Coins", Go("CurrencyPanel", ui.transform).transform);
        h.rvc.rewardAmountLabel = Add<UILabel>("RewardAmount", ui.transform);
        h.rvc.rewardAmountLabelFree = Add<UILabel>("RewardAmountFree", ui.transform);
        h.rvc.currentLockItemPriceLabel = Add<UILabel>("LockPrice", ui.transform);
        h.rvc.buyPriceLabel = Add<UILabel>("BuyPrice", ui.transform);
        // Seven inactive dialog objects are handed out by the two tuple assignments below in a
        // fixed order. Index 2 is the coin bonus dialog and index 3 the crystal one, which the
        // bonus tests expect to open on a star click.
        GameObject[] dialogs = Enumerable.Range(0, 7).Select(i => Go("Dialog" + i, ui.transform)).ToArray();
        foreach (GameObject d in dialogs) d.SetActive(false);
        (h.rvc.rewardDialogUI, h.rvc.rewardDialogUIFree, h.rvc.bonusDialogUI_Coin, h.rvc.bonusDialogUI_Crystal) = (dialogs[0], dialogs[1], dialogs[2], dialogs[3]);
        (h.rvc.simpleLockDialogUI, h.rvc.shopLockDialogUI, h.rvc.noMoneyDialogUI) = (dialogs[4], dialogs[5], dialogs[6]);
        // Its currentValue is the crystal balance the coin and bonus tests read.
        h.crystals = Add<Pet.CustomCurrencyData>("Crystals", r);
        Pet.CustomCurrencyController ccc = Add<Pet.CustomCurrencyController>("CrystalController", r);
        // Two sprites named by currency, one for the ordinary coin and one for the crystal.
        ccc.defaultCurrencyIconSprite = new Sprite { name = "coin" };
        ccc.customCurrencyIconSprite = new Sprite { name = "crystal" };
        ccc.noCrystalsDialogUI = Go("NoCrystalsDialog", ui.transform);
        Add<RewardManager>("RewardManager", r);
        h.counter = Add<TimeCounter>("TimeCounter", r);
        Add<OsuController>("Osu", r).gameWidgetUI = Go("OsuWidget", r);

        // The slime: MeshDeformer, Grid, Cloth, SkinnedMeshRenderer and its box collider
        GameObject slimeGo = Go("Slime", r);
        // The starting material is named "start"; PlaySlime expects it replaced by the catalogue's
        // "basic0" once a game loads.
        slimeGo.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "start" };
        slimeGo.AddComponent<BoxCollider>();
        Cloth cloth = slimeGo.AddComponent<Cloth>();
        // Cloth starts disabled; PlaySlime expects it enabled within 0.1 seconds of play.
        cloth.enabled = false;
        h.slime = slimeGo.AddComponent<MeshDeformer>();
        // The deformer is pointed at the hub root's transform.
        h.slime.tr = r;
        // The per-vertex arrays start empty. PlaySlime expects displacedVertices to hold nine
        // entries once the grid mesh is loaded.
        h.slime.isVertexUnderFinger = new bool[0];
        h.slime.isVertexBorder = new bool[0];
        h.slime.displacedVertices = new Vector3[0];
        slimeGo.AddComponent<Grid>();
        // The select controller's meshCenter points at this child of the slime.
        Transform meshCenter = Go("MeshCenter", slimeGo.transform).transform;
        Add<MeshDeformerInput>("Input", r);

        h.settings = Add<SlimeSettings>("SlimeSettings", r);
        h.settings.currentSettings = new SlimeSetting();
        // The only mesh entry: the 3x3 grid with a 2x2x1 box collider and per-vertex arrays sized
        // to its nine vertices. PlaySlime asserts that collider size on the slime.
        var ms = new MeshSettings
        {
            name = "grid", mesh = GridMesh(), tr_rotation = Quaternion.identity, tr_scale = Vector3.one,
            boxColliderSize = new Vector3(2, 2, 1), cloth_maxDistance = Enumerable.Repeat(1f, 9).ToArray(),
            cloth_collisionSphereDistance = new float[9], isVertexBorder = new bool[9]
        };
        h.settings.meshSettings = new[] { ms };
        // 110 identical presets named preset0 onward. Index 0 is the one PlaySlime expects as
        // currentSettings; the coin test later gives index 1 a different mesh.
        h.settings.slimeSettings = Enumerable.Range(0, 110).Select(i => Preset("preset" + i)).ToArray();

        // The floating items, coins and crystals
        h.swim = Add<SwimmingObjectsController>("SwimmingObjects", r);
        // 2D and 3D items spawn under separate parents, so the tests count each kind by
        // childCount.
        h.swim.parent2dItems = Go("Items2d", h.swim.transform).transform;
        h.swim.parent3dItems = Go("Items3d", h.swim.transform).transform;
        h.swim.prefab2d = Prefab("Item2d", typeof(SpriteRenderer), typeof(SwimmingObject));
        h.swim.prefabs3d = new[] { Prefab("Item3d", typeof(SwimmingObject)) };
        h.items2d = Enumerable.Range(0, 10).Select(i => new Sprite { name = "item" + i }).ToArray();
        h.swim.sprites2d = h.items2d;
        // The two mini sprites and the random colours serve the -3 item code; the test expects
        // "mini1" and a colour from this pair.
        h.swim.miniItemSprites = new[] { new Sprite { name = "mini0" }, new Sprite { name = "mini1" } };
        h.swim.sprites3d = new[] { new Sprite { name = "item3d0" } };
        h.swim.randomColors = new[] { Color.red, Color.green };
        h.swim.coinPrefab = Prefab("Coin", typeof(SwimmingObject), typeof(Coin));
        h.swim.crystalPrefab = Prefab("Crystal", typeof(SwimmingObject), typeof(Coin));
        // Coin and crystal come from the same component types and differ only by this flag, which
        // the tests use to tell them apart.
        h.swim.crystalPrefab.GetComponent<Coin>().isCrystal = true;
        h.swim.coinSound = Add<AudioSource>("CoinSound", r);

        // The maker, which the select screens and presets consult
        h.maker = Add<SlimeMaker>("SlimeMaker", r);
        // Maker0 asks for 20 2D and 5 3D items. The item-code test expects these counts: twenty 2D
        // items for code 5, five 3D items for code 100.
        h.maker.settingsForMakeMode = new[]
        {
            new SettingsForMakeMode { makerContainer = Go("Maker0", r), countSpawnItems2d = 20, countSpawnItems3d = 5 },
            new SettingsForMakeMode { makerContainer = Go("Maker1", r), countSpawnItems2d = 10, countSpawnItems3d = 3 },
        };
        h.maker.progressBar = Go("ProgressBar", r);
        // The maker's progress bar carries a UI2DSprite that Build hands to the maker as
        // progressBarUI.
        h.maker.progressBarUI = h.maker.progressBar.AddComponent<UI2DSprite>();

        // The game
        h.game = Add<BroGame>("BroGame", r);
        BroGame g = h.game;
        // The game's active item is the slime object itself.
        g.activeGameItem = slimeGo;
        g.BonusPanel = Go("BonusPanel", r);
        g.btnChangeColor = Go("BtnChangeColor", r);
        g.colorPanel = Go("ColorPanel", r);
        g.windowSounds = Go("WindowSounds", r);
        g.windowSettings = Go("WindowSettings", r);
        // Two field-of-view values are given, 60 for the basic view and 40 for mode 4.
        g.basicFOV = 60;
        g.mode4FOV = 40;
        g.slimeSounds = Enumerable.Range(0, 3).Select(i => new AudioClip { name = "squish" + i }).ToArray();
        // Three squish buttons, each numbered by NUM and carrying a Tab with on and off sprites.
        // The sound test clicks button 2 and expects its sprite to turn "on" while button 0 shows
        // "off".
        g.btnsSlimeSound = Enumerable.Range(0, 3).Select(i =>
        {
            BtnSlimeSound b = TabButton<BtnSlimeSound>("BtnSound" + i, g.windowSounds.transform);
            b.NUM = i;
            Tab tab = b.gameObject.AddComponent<Tab>();
            tab.spriteOn = new Sprite { name = "on" };
            tab.spriteOff = new Sprite { name = "off" };
            return b;
        }).ToArray();
        g.slimeSoundSource = Add<AudioSource>("SlimeSound", r);
        g.bonusIcon = Go("BonusIcon", r);
        g.bonusBar = Add<UI2DSprite>("BonusBar", r);
        g.X2_Spawn_Coin_Icon = Go("X2CoinIcon", r);
        g.X2_Spawn_Coin_Progress = Add<UI2DSprite>("X2CoinBar", r);
        g.X2_Spawn_Crystal_Icon = Go("X2CrystalIcon", r);
        g.X2_Spawn_Crystal_Progress = Add<UI2DSprite>("X2CrystalBar", r);
        // The three settings sliders live under the settings window; the slider test drives
        // slider_1 and slider_3.
        g.slider_1 = Add<UISlider>("Slider1", g.windowSettings.transform);
        g.slider_2 = Add<UISlider>("Slider2", g.windowSettings.transform);
        g.slider_3 = Add<UISlider>("Slider3", g.windowSettings.transform);
        g.objectsDeleteInMiniGames = new GameObject[0];
        // Each star gets its reward type and a distinct item index (900, 901, 902), and is its own
        // star object. They sit beside the bonus panel under its parent, so they are not children
        // of the panel.
        h.bonuses = new[] { ("Bro_Bonus_Money", TypeOfReward.Video), ("Bro_Bonus_Crystal", TypeOfReward.Bonus_Crystal), ("Bro_Bonus_Coin", TypeOfReward.Bonus_Coin) }
            .Select((b, i) =>
            {
                BonusStar star = Add<BonusStar>(b.Item1, g.BonusPanel.transform.parent);
                star.rewardType = b.Item2;
                star.itemIndex = 900 + i;
                star.star = star.gameObject;
                return star;
            }).ToArray();
        g.bonuses = h.bonuses;

        // The select screens
        h.select = Add<BroSelect>("BroSelect", r);
        BroSelect s = h.select;
        // The select container holds every select screen, so showing the game container and hiding
        // this one is what PlaySlime checks after a pick.
        s.selectContainer = Go("SelectContainer", r);
        s.gameContainer = Go("GameContainer", r);
        s.selectBackGround = Go("SelectBackground", r);
        s.select_1 = Go("Select1", s.selectContainer.transform);
        s.select_3 = Go("Select3", s.selectContainer.transform);
        s.select_4 = Go("Select4", s.selectContainer.transform);
        s.select_5 = Go("Select5", s.selectContainer.transform);
        s.select_10 = Go("Select10", s.selectContainer.transform);
        s.selectContainer_3 = Go("SelectContainer3", s.selectContainer.transform);
        s.gamesSelectContainer_9 = Go("Games9", s.selectContainer.transform);
        // The select controller shares Maker0's container with the maker rather than getting its
        // own.
        s.makerContainer = h.maker.settingsForMakeMode[0].makerContainer;
        s.meshCenter = meshCenter;
        s.btnDrawUI = Add<UI2DSprite>("BtnDraw", r);
        s.btnTakePhoto = Go("BtnTakePhoto", r);
        s.tabsParent = Go("Tabs", r);
        // Ten mode tabs; index 9 stands for screen 10, which is why the reopen test expects
        // tabs[9] "on".
        s.tabs = Enumerable.Range(0, 10).Select(i => TabButton<TabMode>("TabMode" + i, s.tabsParent.transform)).ToArray();
        foreach (TabMode t in s.tabs) { t.spriteOn = new Sprite { name = "on" }; t.spriteOff = new Sprite { name = "off" }; }
        h.ambient = Add<AudioSource>("Ambient", r);
        s.ambientAudioSource = h.ambient;
        s.ambientSounds = new AudioClip[0];
        // The music toggle is a Tab whose sprite the sound test expects to switch between
        // "music_off" and "music_on".
        Tab musicTab = TabButton<Tab>("BtnMusic", r);
        musicTab.spriteOn = new Sprite { name = "music_on" };
        musicTab.spriteOff = new Sprite { name = "music_off" };
        s.btnAmbientMusicUI = musicTab.gameObject;
        s.gridsUI = new UIGrid[0];
        // Board and shadow grids for screen 4 sit under select_4.
        s.boards_parent = Add<UIGrid>("Boards", s.select_4.transform).transform;
        s.shadows_parent = Add<UIGrid>("Shadows", s.select_4.transform).transform;
        s.select4_board = Prefab("Board");
        s.select4_shadow = Prefab("Shadow");

        // Mode 1's catalogue tabs: "basic" with its Optim_Select, "cosmic" without items yet
        h.basicMat = new Material(Shader.Find("Standard")) { name = "basic0" };
        // Registered at the resource path the basic tab combines from resourceSpritesPath and
        // materialsName, so loading item 0 can find the "basic0" material.
        Host.AddResource("Slimes/Basic/basic0", h.basicMat);
        h.basic = Catalogue("Basic_Select", s.select_1.transform);
        // Only the basic tab has an optimSelectInfo. The inner-tab test expects a saved index
        // pointing at the cosmic tab, which has none, to fall back to index 0.
        var basicTab = new InnerTab { name = "basic", tabGameObjects = new[] { h.basic.gameObject }, optimSelectInfo = h.basic, materials = new Material[0], resourceSpritesPath = "Slimes/Basic/", materialsName = new[] { "basic0" } };
        GameObject cosmicGo = Go("CosmicTab", s.select_1.transform);
        var cosmicTab = new InnerTab { name = "cosmic", tabGameObjects = new[] { cosmicGo }, materials = new Material[0], resourceSpritesPath = "Slimes/Cosmic/", materialsName = new string[0] };
        // Entry 0 ("none") has no inner tabs and entry 1 ("slimes") has two. Its saved index lives
        // under "InnerTab_slimes_lastIndex".
        s.innerTabsSettings = new[]
        {
            new InnerTabs { name = "none", innerTab = new InnerTab[0] },
            new InnerTabs { name = "slimes", innerTab = new[] { basicTab, cosmicTab } },
        };
        return h;
    }

    /// <summary>An Optim_Select over four items: its grid, its boards and the cell prefab it fills.</summary>
    public static Optim_Select Catalogue(string category, Transform parent)
    {
        // The category name doubles as the object name and as the prefix of the PlayerPrefs keys
        // the catalogue tests read, such as "Basic_Select_firststart" and "items_Basic_Select_3".
        Optim_Select o = Add<Optim_Select>(category, parent);
        o.categoryName = category;
        o.resourceSpritesPath = "Icons/";
        o.sceneObjects = new System.Collections.Generic.List<OptimPref_Par>();
        o.listBoards = new System.Collections.Generic.List<GameObject>();
        o.gridItems = Add<UIGrid>("Grid", o.transform);
        o.gridBoards = Add<UIGrid>("Boards", o.transform);
        o.gridItemsSettings = new UIGridSettings();
        o.gridBoardsSettings = new UIGridSettings();
        o.boardPrefab = Prefab("Board");
        // Four enabled mode-1 items priced 100 to 103, all on preset 0, with item code -1. Item
        // 3's price is the "103" the lock label is expected to show.
        o.info = Enumerable.Range(0, 4).Select(i => new OptimItemInfo_Select
        {
            IsEnableItem = true, nameSprite = "icon" + i, mode = 1, NUM = i, settingsNum = 0, itemsNum = -1, price = 100 + i
        }).ToList();

        // One cell template: its sprite, a SelectLizun the test reads NUM from, a "New" marker and
        // a lock.
        GameObject cell = Prefab("Cell");
        OptimPref_Select pref = cell.AddComponent<OptimPref_Select>();
        pref.ui2dSprite = cell.AddComponent<UI2DSprite>();
        pref.selectLizun = cell.AddComponent<SelectLizun>();
        pref.iconNew = Go("New", cell.transform);
        pref.lockItem = Lock(cell.transform);
        o.sceneObjectPrefab = cell;
        // One icon sprite per item under "Icons/", matching o.resourceSpritesPath plus each
        // nameSprite, so a filled cell shows e.g. "icon2" for item 2.
        for (int i = 0; i < 4; i++) Host.AddResource("Icons/icon" + i, new Sprite { name = "icon" + i });
        return o;
    }

    /// <summary>A catalogue cell's lock with its own lock overlay and price.</summary>
    public static Pet.CustomCurrencyLI Lock(Transform cell)
    {
        // The lock uses its own overlay (useGlobalLock false). The catalogue test expects that
        // overlay shown and the price label filled on a locked cell.
        GameObject lockGo = Go("Lock", cell);
        Pet.CustomCurrencyLI li = lockGo.AddComponent<Pet.CustomCurrencyLI>();
        li.useGlobalLock = false;
        li.localLockUI = Go("LockUI", lockGo.transform);
        li.priceLabel = Add<UILabel>("Price", Go("PriceBox", lockGo.transform).transform);
        li.currencyIcon = Add<UI2DSprite>("CurrencyIcon", lockGo.transform);
        return li;
    }

    /// <summary>Wakes the scene and runs its first frame.</summary>
    public HubScene Start()
    {
        // Activating the root wakes everything Build added beneath it. A single Host.Step then
        // runs the first frame, so assertions right after Start see start-up results.
        root.SetActive(true);
        Host.Step();
        return this;
    }

    /// <summary>One finger on the screen's middle, or none.</summary>
    public static void Touch(bool down)
    {
        // A touch at the exact screen centre, or an empty array on release. The mouse position is
        // set to the centre either way, and the squish test moves it from there.
        Input.touches = down ? new[] { new Touch { fingerId = 0, position = new Vector2(Screen.width / 2f, Screen.height / 2f) } } : new Touch[0];
        Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
    }
}

/// <summary>
/// Each fact resets the host, seeds any PlayerPrefs it needs, builds the hub and asserts on object
/// activity, saved prefs, counts and values after stepping time.
/// </summary>
public class HubTests
{
    [Fact]
    public void Select_ReopensTheLastScreenAndRemembersTheInnerTab()
    {
        Host.Reset();
        // A saved last screen of 10 should reopen screen 10 at start instead of screen 1.
        PlayerPrefs.SetInt("LastSelect", 10);
        HubScene h = HubScene.Build().Start();

        Assert.True(h.select.select_10.activeSelf);
        Assert.False(h.select.select_1.activeSelf);
        Assert.Equal("on", h.select.tabs[9].GetComponent<UI2DSprite>().sprite2D.name);
        Assert.Equal("off", h.select.tabs[0].GetComponent<UI2DSprite>().sprite2D.name);
        Assert.True(h.basic.gameObject.activeSelf);

        // A standalone inner-tab button for mode 1, tab 1 (cosmic); its click should hide the
        // basic catalogue and save index 1.
        BtnInnerTab btn = SceneKit.Make<BtnInnerTab>("BtnCosmic", b => { b.mode = 1; b.tabIndex = 1; });
        btn.gameObject.SendMessage("OnClick");
        Assert.False(h.basic.gameObject.activeSelf);
        Assert.True(h.select.innerTabsSettings[1].innerTab[1].tabGameObjects[0].activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("InnerTab_slimes_lastIndex"));

        // Switching screens rewrites "LastSelect": 1 for screen 1, then 3 for the mode-3
        // container.
        h.select.ShowSelect_01();
        Assert.True(h.select.select_1.activeSelf);
        Assert.False(h.select.select_10.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("LastSelect"));

        h.select.OpenSelectContainer_Mode3();
        Assert.True(h.select.selectContainer_3.activeSelf);
        Assert.Equal(3, PlayerPrefs.GetInt("LastSelect"));
    }

    [Fact]
    public void InnerTabs_ASavedTabWithoutCatalogueFallsBackToTheFirst()
    {
        Host.Reset();
        // Index 1 points at the cosmic tab, which has no catalogue. The test expects start-up to
        // activate tab 0 and write 0 back.
        PlayerPrefs.SetInt("InnerTab_slimes_lastIndex", 1);
        HubScene h = HubScene.Build().Start();
        Assert.True(h.select.innerTabsSettings[1].innerTab[0].isTabActive);
        Assert.Equal(0, PlayerPrefs.GetInt("InnerTab_slimes_lastIndex"));

        // An index past the two tabs, applied through Init again, should leave both the basic
        // catalogue and the cosmic tab inactive.
        PlayerPrefs.SetInt("InnerTab_slimes_lastIndex", 5);
        h.select.innerTabsSettings[1].Init();
        Assert.False(h.basic.gameObject.activeSelf);
        Assert.False(h.select.innerTabsSettings[1].innerTab[1].isTabActive);
    }

    [Fact]
    public void Catalogue_FillsItsCellsFromTheCategoryFileWithEachLock()
    {
        Host.Reset();
        HubScene h = HubScene.Build().Start();
        // One more frame after Start before the grid is counted.
        Host.Step();

        // Four items give four cells, and the test expects two boards for them.
        Assert.Equal(4, h.basic.gridItems.transform.childCount);
        Assert.Equal(2, h.basic.gridBoards.transform.childCount);
        // On a first start each item's row is saved as category, item number, enabled flag and
        // lock type; the firststart flag is then set to 1.
        Assert.Equal("Basic_Select,3,True,Shop", PlayerPrefs.GetString("items_Basic_Select_3"));
        Assert.Equal(1, PlayerPrefs.GetInt("Basic_Select_firststart"));
        var cells = h.basic.sceneObjects.Cast<OptimPref_Select>().ToArray();
        Assert.Equal("icon2", cells[2].ui2dSprite.sprite2D.name);
        Assert.Equal(2, cells[2].selectLizun.NUM);
        // Item 0 is expected unlocked while item 3 shows its lock with price 103 and lock type
        // Shop.
        Assert.False(cells[0].lockItem.gameObject.activeSelf);
        Assert.True(cells[3].lockItem.gameObject.activeSelf);
        Assert.True(cells[3].lockItem.localLockUI.activeSelf);
        Assert.Equal("103", cells[3].lockItem.priceLabel.text);
        Assert.Equal(TypeOfLock.Shop, h.basic.info[3].typeLock);
    }

    [Fact]
    public void Catalogue_AnUnlockedItemLosesItsLockAndLaterLoadsUseTheSavedRows()
    {
        Host.Reset();
        // A 1 under "Basic_Select_3" marks item 3 unlocked. With firststart already 1, the saved
        // rows are expected to be used as they are, and row 0 now says Simple.
        PlayerPrefs.SetInt("Basic_Select_3", 1);
        PlayerPrefs.SetInt("Basic_Select_firststart", 1);
        PlayerPrefs.SetString("items_Basic_Select_0", "Basic_Select,0,True,Simple");
        for (int i = 1; i < 4; i++) PlayerPrefs.SetString("items_Basic_Select_" + i, "Basic_Select," + i + ",True,Shop");
        HubScene h = HubScene.Build();
        // A fifth item added before Start has no saved row and should keep its lock.
        h.basic.info.Add(new OptimItemInfo_Select { IsEnableItem = true, IsEnableLockItem = true }); // no saved row
        h.Start();

        var cells = h.basic.sceneObjects.Cast<OptimPref_Select>().ToArray();
        Assert.True(cells[4].lockItem.gameObject.activeSelf);
        Assert.False(h.basic.info[3].IsEnableLockItem);
        Assert.False(cells[3].lockItem.gameObject.activeSelf);
        Assert.True(cells[0].lockItem.gameObject.activeSelf);
        Assert.Equal(TypeOfLock.Simple, h.basic.info[0].typeLock);
    }

    /// <summary>
    /// Starts the hub and clicks a standalone mode-1 cell for item 0 and preset 0 with the given
    /// item code, then runs a frame so the game is playing. The default -1 spawns no items.
    /// </summary>
    static HubScene Playing(int itemsNum = -1)
    {
        HubScene h = HubScene.Build().Start();
        SelectLizun cell = SceneKit.Make<SelectLizun>("Cell", c => { c.mode = 1; c.NUM = 0; c.settingsNum = 0; c.itemsNum = itemsNum; });
        cell.gameObject.SendMessage("OnClick");
        Host.Step();
        return h;
    }

    [Fact]
    public void PlaySlime_LoadsTheChosenMaterialPresetAndItems()
    {
        Host.Reset();
        HubScene h = Playing(itemsNum: 5);

        // Picking the cell saves mode 1, swaps the select container for the game container and
        // shows the slime.
        Assert.Equal(1, PlayerPrefs.GetInt("mode"));
        Assert.True(h.select.gameContainer.activeSelf);
        Assert.False(h.select.selectContainer.activeSelf);
        Assert.True(h.slime.gameObject.activeSelf);
        Assert.True(h.game.isStarted);
        Assert.True(h.game.btnChangeColor.activeSelf);
        Assert.Equal("basic0", h.slime.GetComponent<SkinnedMeshRenderer>().sharedMaterial.name);
        Assert.Equal(TimeCounterType.InSlimeGame, h.counter.type);

        // SlimeSettings → Grid → MeshDeformer
        Assert.Same(h.settings.slimeSettings[0], h.settings.currentSettings);
        Assert.Equal(20f, h.slime.springForce);
        Assert.Equal(9, h.slime.displacedVertices.Length);
        Assert.Equal(new Vector3(2, 2, 1), h.slime.GetComponent<BoxCollider>().size);
        Assert.Equal(0.5f, h.slime.GetComponent<Cloth>().coefficients[4].maxDistance);
        // Vertex 4 shares an edge with six vertices in GridMesh; its second ring holds only 2 and
        // 6, the corners its diagonals skip, and its third ring is empty. Corner 0 touches 1, 3
        // and 4.
        Assert.Equal(6, h.slime.vertexNeighbors[4].neighborsIndexes.Length);
        Assert.Equal(new[] { 2, 6 }, h.slime.vertexNeighbors_2[4].neighborsIndexes.OrderBy(i => i));
        Assert.Empty(h.slime.vertexNeighbors_3[4].neighborsIndexes);
        Assert.Equal(3, h.slime.vertexNeighbors[0].neighborsIndexes.Length);
        Assert.Equal(0.72f, h.slime.transform.localScale.x, 3);
        Assert.Equal(0.5f, h.game.slider_3.value, 3);

        // Item code 5 spawns Maker0's twenty 2D items, each showing items2d[5].
        Assert.Equal(20, h.swim.parent2dItems.childCount);
        Assert.All(h.swim.parent2dItems.GetComponentsInChildren<SpriteRenderer>(), sr => Assert.Same(h.items2d[5], sr.sprite));

        // Cloth is expected to switch on within a tenth of a second.
        Host.Run(0.1f);
        Assert.True(h.slime.GetComponent<Cloth>().enabled);
    }

    [Fact]
    public void PlaySlime_ItemCodesChooseNoneMiniOr3dItems()
    {
        Host.Reset();
        HubScene h = Playing(itemsNum: -1);
        Assert.Equal(0, h.swim.parent2dItems.childCount + h.swim.parent3dItems.childCount);

        // LoadGame takes the same four values the cell click carries: mode, item, preset, item
        // code. Code -3 is expected to give 300 mini items using "mini1" and one of the two random
        // colours.
        h.select.LoadGame(1, 0, 0, -3);
        Assert.Equal(300, h.swim.parent2dItems.childCount);
        SpriteRenderer mini = h.swim.parent2dItems.GetChild(0).GetComponent<SpriteRenderer>();
        Assert.Equal("mini1", mini.sprite.name);
        Assert.Contains(mini.color, h.swim.randomColors);

        // Code 100 is expected to clear the 2D items and spawn Maker0's five 3D items, switching
        // the controller to 3D.
        h.select.LoadGame(1, 0, 0, 100);
        Assert.Equal(0, h.swim.parent2dItems.childCount);
        Assert.Equal(5, h.swim.parent3dItems.childCount);
        Assert.False(h.swim.selectedIs2d);
        Assert.Equal(5, h.swim.GetCountItems());

        // Back to -1: nothing spawns.
        h.select.LoadGame(1, 0, 0, -1);
        Assert.Equal(0, h.swim.parent2dItems.childCount + h.swim.parent3dItems.childCount);
    }

    [Fact]
    public void Poke_DentsTheVerticesUnderTheFingerAndSpringsThemBack()
    {
        Host.Reset();
        HubScene h = Playing();

        // A centred finger held for 0.2 seconds should mark the mesh touched and push vertex 1
        // past 0.3 in z. The renderer's shared mesh must carry the same displaced value.
        HubScene.Touch(true);
        Host.Run(0.2f);
        Assert.True(h.slime.MeshTouched());
        Assert.True(h.slime.displacedVertices[1].z > 0.3f);
        Assert.Equal(h.slime.displacedVertices[1].z, h.slime.GetComponent<SkinnedMeshRenderer>().sharedMesh.vertices[1].z);

        // After three seconds without a finger, vertex 1's finger slot should read -1 and its z
        // should have sprung back to 0 within two decimals.
        HubScene.Touch(false);
        Host.Run(3f);
        Assert.False(h.slime.MeshTouched());
        Assert.Equal(-1, h.slime.fingerId[1]);
        Assert.Equal(0f, h.slime.displacedVertices[1].z, 2);
    }

    [Fact]
    public void Poke_TouchesOffTheSlimeOrDuringACustomVideoDoNothing()
    {
        Host.Reset();
        HubScene h = Playing();
        // A touch near the screen corner at (5,5) should not reach the slime.
        Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(5, 5) } };
        Host.Run(0.1f);
        Assert.False(h.slime.MeshTouched());

        // With deforming turned off on the input singleton, even a centred touch should leave the
        // mesh untouched.
        MeshDeformerInput.Instance.canDeform = false;
        HubScene.Touch(true);
        Host.Run(0.1f);
        Assert.False(h.slime.MeshTouched());
    }

    static int CoinsAfterTouching(HubScene h, float seconds)
    {
        // Pushing both spawn timers to 1000 and removing existing coins means only coins paid for
        // touching itself count. The return value is the currency gain over the run.
        h.game.timer_SpawnCoin = h.game.timer_SpawnCrystal = 1000;
        foreach (Coin c in h.swim.GetComponentsInChildren<Coin>()) Object.DestroyImmediate(c.gameObject);
        int before = h.rvc.currency;
        HubScene.Touch(true);
        Host.Run(seconds);
        HubScene.Touch(false);
        Host.Step();
        return h.rvc.currency - before;
    }

    [Fact]
    public void Coins_TouchingPaysOverTimeAndTheBonusDoublesIt()
    {
        Host.Reset();
        HubScene h = Playing();
        // Two seconds of touching is expected to pay 6 to 8 and save the balance under
        // "shopcurrency".
        int plain = CoinsAfterTouching(h, 2f);
        Assert.InRange(plain, 6, 8);
        Assert.Equal(h.rvc.currency, PlayerPrefs.GetInt("shopcurrency"));

        // With the bonus on, the same two seconds should pay about double: between 2*plain-3 and
        // 2*plain+1, so a plain 7 allows 11 to 15.
        h.game.ActivateBonus();
        int doubled = CoinsAfterTouching(h, 2f);
        Assert.InRange(doubled, 2 * plain - 3, 2 * plain + 1);
    }

    [Fact]
    public void Coins_FloatingCoinsAndCrystalsPayWhenTouchedAndVanishLater()
    {
        Host.Reset();
        HubScene h = Playing();
        // One more frame so the first coin and crystal have spawned; each should sit exactly on
        // the displaced vertex it was given.
        Host.Step();
        Coin coin = h.swim.GetComponentsInChildren<Coin>().Single(c => !c.isCrystal);
        Assert.Single(h.swim.GetComponentsInChildren<Coin>(), c => c.isCrystal);
        Assert.Equal(coin.transform.localPosition, h.slime.displacedVertices[coin.GetComponent<SwimmingObject>().numberOfVertex]);
        // Long timers stop new coins from appearing while the existing ones are touched.
        h.game.timer_SpawnCoin = h.game.timer_SpawnCrystal = h.game.baseTimeSpawnCoin = 1000;

        int coins = h.rvc.currency;
        HubScene.Touch(true);
        Host.Step();
        Host.Step();
        // Over two frames of touching, the expected currency gain is eleven. Collecting the
        // crystal also adds one, both sounds play and no coins are left.
        Assert.Equal(10, h.rvc.currency - coins - 1);
        Assert.Equal(1, h.crystals.currentValue);
        Assert.Contains(h.game.slimeSounds[0], h.game.slimeSoundSource.played);
        Assert.NotEmpty(h.swim.coinSound.played);
        Assert.Empty(h.swim.GetComponentsInChildren<Coin>());

        HubScene.Touch(false);
        // A zero timer spawns one coin on the next frame; it should disappear once timeDestroyCoin
        // has passed.
        h.game.timer_SpawnCoin = 0;
        Host.Step();
        Assert.Single(h.swim.GetComponentsInChildren<Coin>());
        Host.Run(h.game.timeDestroyCoin + 0.1f);
        Assert.Empty(h.swim.GetComponentsInChildren<Coin>());

        // A coin on the last vertex when a slime of three vertices loads goes with the old slime
        h.game.timer_SpawnCoin = 0;
        Host.Step();
        // The new coin is pinned to vertex 8, which has no counterpart in the three-vertex mesh
        // preset 1 loads next; the coin is expected gone after the reload.
        Assert.Single(h.swim.GetComponentsInChildren<Coin>()).GetComponent<SwimmingObject>().numberOfVertex = 8;
        Host.Step();
        var small = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
        h.settings.meshSettings = h.settings.meshSettings.Append(new MeshSettings { mesh = small, tr_rotation = Quaternion.identity, tr_scale = Vector3.one, cloth_maxDistance = new float[3], cloth_collisionSphereDistance = new float[3] }).ToArray();
        h.settings.slimeSettings[1].meshNumber = 1;
        h.select.LoadGame(1, 0, 1, -1);
        Host.Run(0.1f);
        Assert.Empty(h.swim.GetComponentsInChildren<Coin>());
    }

    [Fact]
    public void Coins_NoneSpawnWhilePaintingOrInOsu()
    {
        Host.Reset();
        HubScene h = HubScene.Build().Start();
        // Loaded straight through LoadGame rather than a click; in modes 3 and 7 half a second
        // each should spawn no coins.
        h.select.LoadGame(1, 0, 0, -1);
        h.game.mode = 3;
        Host.Run(0.5f);
        h.game.mode = 7;
        Host.Run(0.5f);
        Assert.Empty(h.swim.GetComponentsInChildren<Coin>());
    }

    [Fact]
    public void Bonus_AStarOfferStartsX2CoinsThatEndOnTime()
    {
        Host.Reset();
        HubScene h = Playing();
        // Index 2 is the Bonus_Coin star; clicking it opens the coin dialog and accepting starts
        // X2 coins and hides the star.
        BonusStar coinStar = h.bonuses[2];
        Assert.True(coinStar.gameObject.activeSelf);

        coinStar.gameObject.SendMessage("OnClick");
        Assert.True(h.rvc.bonusDialogUI_Coin.activeSelf);
        h.rvc.RewardDialogYes();
        Host.Step();

        Assert.True(h.game.X2_Spawn_Coin);
        Assert.True(h.game.X2_Spawn_Coin_Icon.activeSelf);
        Assert.False(coinStar.gameObject.activeSelf);
        Assert.False(h.rvc.bonusDialogUI_Coin.activeSelf);

        // After 60 seconds the bar is expected at half and the remaining time saved. After 61 more
        // the bonus ends and the saved timer reads 0.
        Host.Run(60f, 0.5f);
        Assert.Equal(0.5f, h.game.X2_Spawn_Coin_Progress.fillAmount, 1);
        Assert.True(PlayerPrefs.GetFloat("BroGame_X2_Spawn_Coin_timer") > 0);
        Host.Run(61f, 1f);
        Assert.False(h.game.X2_Spawn_Coin);
        Assert.False(h.game.X2_Spawn_Coin_Icon.activeSelf);
        Assert.Equal(0f, PlayerPrefs.GetFloat("BroGame_X2_Spawn_Coin_timer"));
    }

    [Fact]
    public void Bonus_CrystalAndMoneyBonusesPayAndShowTheirStarAgainWhenDone()
    {
        Host.Reset();
        HubScene h = Playing();
        // The crystal star (index 1) pays ten crystals on accepting. The money star (index 0)
        // switches on the general bonus and its icon.
        h.bonuses[1].gameObject.SendMessage("OnClick");
        Assert.True(h.rvc.bonusDialogUI_Crystal.activeSelf);
        h.rvc.RewardDialogYes();
        Host.Step();
        Assert.True(h.game.X2_Spawn_Crystal);
        Assert.False(h.bonuses[1].gameObject.activeSelf);
        Assert.Equal(10, h.crystals.currentValue);

        h.bonuses[0].gameObject.SendMessage("OnClick");
        h.rvc.RewardDialogYes();
        Host.Step();
        Assert.True(h.game.isBonusActivate);
        Assert.True(h.game.bonusIcon.activeSelf);
        Assert.False(h.bonuses[0].gameObject.activeSelf);

        // After 121 seconds both bonuses should have ended, their stars shown again and the saved
        // bonus timer zeroed.
        Host.Run(121f, 1f);
        Assert.False(h.game.X2_Spawn_Crystal);
        Assert.False(h.game.isBonusActivate);
        Assert.True(h.bonuses[0].gameObject.activeSelf);
        Assert.True(h.bonuses[1].gameObject.activeSelf);
        Assert.Equal(0f, PlayerPrefs.GetFloat("BroGame_Timer_Bonus"));
    }

    [Fact]
    public void Bonus_SavedTimersResumeWhenTheGameOpensAndHideTheirStars()
    {
        Host.Reset();
        // Saved timers of 30 and 60 seconds should restart the general bonus and X2 crystals on
        // opening and hide their stars, while the coin star stays shown. A bar of 0.25 for 30
        // seconds fits a fill of remaining seconds over 120, as does the coin test's 0.5 after 60.
        PlayerPrefs.SetFloat("BroGame_Timer_Bonus", 30f);
        PlayerPrefs.SetFloat("BroGame_X2_Spawn_Crystal_timer", 60f);
        HubScene h = Playing();
        Assert.True(h.game.isBonusActivate);
        Assert.Equal(0.25f, h.game.bonusBar.fillAmount, 2);
        Assert.True(h.game.X2_Spawn_Crystal);
        Assert.False(h.game.X2_Spawn_Coin);
        Assert.False(h.bonuses[0].gameObject.activeSelf);
        Assert.False(h.bonuses[1].gameObject.activeSelf);
        Assert.True(h.bonuses[2].gameObject.activeSelf);
    }

    [Fact]
    public void Sound_PickedSquishIsSavedAndMusicToggles()
    {
        Host.Reset();
        HubScene h = Playing();
        // Picking squish 2 saves its number, sets it as the source's clip and flips the tab
        // sprites.
        h.game.btnsSlimeSound[2].gameObject.SendMessage("OnClick");
        Assert.Equal(2, PlayerPrefs.GetInt("SlimeGame_SlimeSoundNum"));
        Assert.Same(h.game.slimeSounds[2], h.game.slimeSoundSource.clip);
        Assert.Equal("on", h.game.btnsSlimeSound[2].GetComponent<UI2DSprite>().sprite2D.name);
        Assert.Equal("off", h.game.btnsSlimeSound[0].GetComponent<UI2DSprite>().sprite2D.name);

        // The first toggle turns ambient music off and shows "music_off"; the second plays it
        // again.
        h.game.BtnMusic();
        Assert.False(h.ambient.gameObject.activeSelf);
        Assert.Equal("music_off", h.select.btnAmbientMusicUI.GetComponent<UI2DSprite>().sprite2D.name);
        h.game.BtnMusic();
        Assert.True(h.ambient.isPlaying);
        Assert.Equal("music_on", h.select.btnAmbientMusicUI.GetComponent<UI2DSprite>().sprite2D.name);
    }

    [Fact]
    public void Sound_TheSavedSquishIsLoadedAndPausesWhileTheFingerRests()
    {
        Host.Reset();
        PlayerPrefs.SetInt("SlimeGame_SlimeSoundNum", 1);
        HubScene h = Playing();
        Assert.Same(h.game.slimeSounds[1], h.game.slimeSoundSource.clip);

        // A finger resting still for 0.3 seconds should leave the squish silent. Fifteen frames of
        // 5-pixel moves should start it and set isTouchAndMove, and releasing should stop it
        // within two frames.
        HubScene.Touch(true);
        Host.Run(0.3f);
        Assert.False(h.game.slimeSoundSource.isPlaying);
        for (int i = 0; i < 15; i++)
        {
            Input.mousePosition += new Vector3(5, 0, 0);
            Host.Step();
        }
        Assert.True(h.game.slimeSoundSource.isPlaying);
        Assert.True(h.game.isTouchAndMove);
        HubScene.Touch(false);
        Host.Step();
        Host.Step();
        Assert.False(h.game.slimeSoundSource.isPlaying);
    }

    [Fact]
    public void Settings_SlidersChangeTheSlimeAndShowThePresetsValues()
    {
        Host.Reset();
        HubScene h = Playing();
        // The first slider opens at 1 for the default preset. Moving it to 0.5 and slider 3 to 0,
        // then applying, is expected to give a spring force of 5 on both the slime and the current
        // preset.
        Assert.Equal(1f, h.game.slider_1.value);
        h.game.slider_1.value = 0.5f;
        h.game.slider_3.value = 0f;
        h.game.UpdateSettings();
        Assert.Equal(5f, h.slime.springForce);
        Assert.Equal(3f, h.slime.sqrMagn_stopFollowToFingerLength, 3);
        Assert.Equal(5f, h.settings.currentSettings.springForce);
    }

    [Fact]
    public void Piano_EachKeyUnderAFingerPlaysOncePerPress()
    {
        Host.Reset();
        HubScene h = HubScene.Build();
        GameObject pianoGo = HubScene.Go("Piano", h.root.transform);
        VertexValueHelper vvh = pianoGo.AddComponent<VertexValueHelper>();
        // Vertex-to-key map: vertex 0 plays key 0, centre vertex 4 plays key 1, vertex 8 plays key
        // 2, and -1 marks a vertex with no key.
        vvh.clothDistanceValues = new[] { 1, 2, 3 };
        vvh.arrayVertexValues = new[] { 0, -1, -1, -1, 1, -1, -1, -1, 2 };
        Piano piano = pianoGo.AddComponent<Piano>();
        piano.sounds = Enumerable.Range(0, 3).Select(i => new PianoSound { audioSource = HubScene.Add<AudioSource>("Key" + i, pianoGo.transform) }).ToArray();
        AdditionalSettings adds = HubScene.Add<AdditionalSettings>("PianoSettings", h.root.transform);
        adds.IsPiano = true;
        SlimeSetting preset = HubScene.Preset("piano");
        preset.additionalSettings = adds;
        // Preset 1 carries the piano settings; the piano starts disabled and should switch on only
        // when that preset loads.
        h.settings.slimeSettings = new[] { HubScene.Preset("basic"), preset };
        piano.enabled = false;
        h.Start();
        h.select.LoadGame(1, 0, 1, -1);
        Host.Step();

        Assert.True(piano.enabled);
        Assert.Equal(0.3f, h.slime.sqrMagn_FingerRadius);
        // Key 2's pitch is two equal-tempered semitones up, 2^(2/12) or about 1.1225. A finger
        // radius of 0.3 is expected while the piano preset is active.
        Assert.Equal(Mathf.Pow(2f, 2 / 12f), piano.sounds[2].audioSource.pitch, 4);

        // A finger on the middle vertex (key 1) only
        HubScene.Touch(true);
        // A centred finger should sound key 1 once however long it rests, and again only after a
        // release and a new press.
        Host.Run(0.2f);
        Assert.Single(piano.sounds[1].audioSource.played);
        Assert.Empty(piano.sounds[0].audioSource.played);
        HubScene.Touch(false);
        Host.Step();
        HubScene.Touch(true);
        Host.Step();
        Assert.Equal(2, piano.sounds[1].audioSource.played.Count);

        // Loading preset 0 disables the piano and restores a finger radius of 2. Giving preset 1
        // other additional settings keeps the piano off even when that preset loads.
        h.select.LoadGame(1, 0, 0, -1);
        Assert.False(piano.enabled);
        Assert.Equal(2f, h.slime.sqrMagn_FingerRadius);
        h.select.LoadGame(1, 0, 1, -1);
        preset.additionalSettings = HubScene.Add<AdditionalSettings>("Other", h.root.transform);
        h.select.LoadGame(1, 0, 1, -1);
        Assert.False(piano.enabled);
    }

    [Fact]
    public void Menu_TheMenuPresetAndTheSlimeComeUpAfterAFewFrames()
    {
        Host.Reset();
        GameObject root = SceneKit.Inactive("Menu");
        GameObject slimeGo = HubScene.Go("Slime", root.transform);
        slimeGo.AddComponent<SkinnedMeshRenderer>();
        slimeGo.AddComponent<BoxCollider>();
        Cloth cloth = slimeGo.AddComponent<Cloth>();
        cloth.enabled = false;
        MeshDeformer slime = slimeGo.AddComponent<MeshDeformer>();
        slime.tr = root.transform;
        slime.enabled = false;
        slimeGo.AddComponent<Grid>();
        HubScene.Add<MeshDeformerInput>("Input", root.transform);
        SlimeMaker maker = HubScene.Add<SlimeMaker>("Maker", root.transform);
        maker.progressBar = HubScene.Go("Bar", root.transform);
        maker.progressBarUI = maker.progressBar.AddComponent<UI2DSprite>();
        SlimeSettings settings = HubScene.Add<SlimeSettings>("Settings", root.transform);
        // In the menu scene the start index picks preset 1 ("menu", spring force 33) instead of
        // preset 0.
        settings.isSceneMenu = true;
        settings.startSettingsIndex = 1;
        settings.currentSettings = new SlimeSetting();
        settings.meshSettings = new[] { new MeshSettings { mesh = HubScene.GridMesh(), tr_position = new Vector3(0, 1, 0), tr_rotation = Quaternion.identity, tr_scale = Vector3.one * 2, cloth_maxDistance = new float[9], cloth_collisionSphereDistance = new float[9] } };
        settings.slimeSettings = new[] { HubScene.Preset("basic"), HubScene.Preset("menu") };
        settings.slimeSettings[1].springForce = 33;
        // The activator holds a reference to the deformer, which starts disabled; the test expects
        // it and the cloth enabled within 0.06 seconds.
        HubScene.Add<Menu_ActiveSlimeOnStart>("Activator", root.transform).slime = slime;
        root.SetActive(true);
        Host.Step();

        Assert.Same(settings.slimeSettings[1], settings.currentSettings);
        Assert.Equal(33f, slime.springForce);
        // The mesh entry's position and scale are expected on the slime's transform, and every
        // vertex should be marked as border.
        Assert.Equal(new Vector3(0, 1, 0), slimeGo.transform.position);
        Assert.Equal(Vector3.one * 2, slimeGo.transform.localScale);
        Assert.All(slime.isVertexBorder, Assert.True);
        Assert.False(slime.enabled);
        Host.Run(0.06f);
        Assert.True(slime.enabled);
        Assert.True(cloth.enabled);
    }

    [Fact]
    public void SoundLibrary_PlaysLoopsAndStopsClipsByName()
    {
        Host.Reset();
        // A one-second clip, also registered under "Sounds/squish" so AudioPlayer can find it by
        // name.
        var squish = new AudioClip { name = "squish", length = 1f };
        Host.AddResource("Sounds/squish", squish);
        GameObject go = SceneKit.Inactive("Sound");
        SoundPlayer player = go.AddComponent<SoundPlayer>();
        player.oneShotSoundsSource = go.AddComponent<AudioSource>();
        player.loopSoundSource = go.AddComponent<AudioSource>();
        AudioPlayer audio = go.AddComponent<AudioPlayer>();
        audio.oneShotSoundsSource = player.oneShotSoundsSource;
        audio.loopSoundSource = HubScene.Add<AudioSource>("Loop", go.transform);
        go.SetActive(true);
        Menu_SlimeSound menu = SceneKit.Make<Menu_SlimeSound>("MenuSlime", m => m.slimeSound = squish);

        // The menu slime's touch should loop its sound on the player's loop source, and release
        // should stop it.
        menu.Touch();
        Assert.True(player.loopSoundSource.isPlaying);
        Assert.True(player.loopSoundSource.loop);
        menu.DontTuch();
        Assert.False(player.loopSoundSource.isPlaying);

        // A one-shot runs on a child named after the clip, which should be gone 2.1 seconds later.
        // A named loop gets a "LoopSoundObject_" child that StopLoopSound should remove by the
        // next frame.
        player.PlaySound(squish);
        Assert.Contains(squish, go.transform.Find("OneShotObject_squish").GetComponent<AudioSource>().played);
        Host.Run(2.1f);
        Assert.True(go.transform.Find("OneShotObject_squish") == null);
        player.PlayLoopSound(squish, 0f, "bg");
        Assert.True(go.transform.Find("LoopSoundObject_bg").GetComponent<AudioSource>().isPlaying);
        player.StopLoopSound("bg");
        Host.Step();
        Assert.True(go.transform.Find("LoopSoundObject_bg") == null);

        // With a 0.5 delay the unnamed loop is expected to be playing after 0.6 seconds.
        player.PlayLoopSound(squish, 0.5f);
        Host.Run(0.6f);
        Assert.True(player.loopSoundSource.isPlaying);

        audio.PlaySound("squish");
        // An unknown name should log a message naming it instead of playing anything.
        audio.PlaySound("missing");
        Assert.Contains(squish, audio.oneShotSoundsSource.played);
        Assert.Contains(Host.Log, l => l.Contains("missing"));
        audio.PlayLoopSound(squish);
        Assert.True(audio.loopSoundSource.isPlaying);
        audio.StopLoopSound();
        Assert.Null(audio.loopSoundSource.clip);
    }

    [Fact]
    public void Toast_ShowsItsTextAndFadesAway()
    {
        Host.Reset();
        GameObject go = SceneKit.Inactive("Toast");
        go.AddComponent<UILabel>();
        Toast toast = go.AddComponent<Toast>();
        go.SetActive(true);
        toast.SetText("saved");
        Host.Step();
        Host.Run(0.5f);
        Assert.Equal("saved", go.GetComponent<UILabel>().text);
        // Half a second after its text is set the label is expected near half alpha, and after 0.6
        // more the object is destroyed. UnityEngine.Object's equality reports a destroyed object
        // as null.
        Assert.Equal(0.5f, go.GetComponent<UILabel>().alpha, 1);
        Host.Run(0.6f);
        Assert.True(go == null);
    }

    [Fact]
    public void Interstitial_ShowsOnlyInTheGameAndWithNoWindowOpen()
    {
        Host.Reset();
        HubScene h = HubScene.Build().Start();
        // Outside a running game no interstitial should show. In a game it shows only once the
        // sounds window is closed.
        h.game.ShowIntBanner();
        Assert.Equal(0, GoogleMobileAds.Api.InterstitialAd.shownCount);

        h.select.LoadGame(1, 0, 0, -1);
        h.game.OpenSounds();
        h.game.ShowIntBanner();
        Assert.Equal(0, GoogleMobileAds.Api.InterstitialAd.shownCount);
        h.game.CloseSounds();
        h.game.ShowIntBanner();
        Assert.Equal(1, GoogleMobileAds.Api.InterstitialAd.shownCount);
    }
}
