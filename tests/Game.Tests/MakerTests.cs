/*
 * These tests cover the hub's slime maker, the saved-slime shelf and selling, painting and colour
 * mixing, photos, gallery import, webcam switching and picture sets. Build takes the hub from
 * HubScene.Build, wires every field the maker, painter, photo and Helix components use, and
 * registers the resources they load by path. Only then does it call the hub's Start. Saved slimes
 * live in PlayerPrefs under "UserSlime_<index>_<field>" keys, with "CountUserSlimes" as their
 * count, and achievement progress under "achieve_level_<type>". SaveSlime and Achieved use those
 * keys directly, so state can be seeded before Build and checked afterwards. Every test begins
 * with Host.Reset.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MakerTests
{
    static GameObject Go(string name, Transform parent) => HubScene.Go(name, parent);
    static T Add<T>(string name, Transform parent) where T : Component => HubScene.Add<T>(name, parent);

    /// <summary>
    /// Holds the pieces Build creates, so tests reach the catalogues, painter, photo, Helix and the
    /// 34 white materials without searching the scene.
    /// </summary>
    sealed class Maker
    {
        public HubScene h;
        public SlimeMaker m;
        public Optim_Make textures, colors, items;
        public PainterGame painter;
        public PainterBrush brush;
        public PictureManager pictures;
        public Optim_Mode3 up, down, third;
        public GameScript_Photo photo;
        public HelixGame helix;
        public Material[] white;
    }

    /// <summary>
    /// A make catalogue of four enabled, unlocked items numbered 0 to 3, each using its own number
    /// as settingsNum. Its cell prefab carries the sprite, button and lock that each item cell
    /// gets.
    /// </summary>
    static Optim_Make MakeCatalogue(string name, Transform parent, Mode4_TypeBtn type)
    {
        Optim_Make o = Add<Optim_Make>(name, parent);
        o.sceneObjects = new List<OptimPref_Par>();
        o.gridItems = Add<UIGrid>("Grid", o.transform);
        o.gridItemsSettings = new UIGridSettings();
        o.info = Enumerable.Range(0, 4).Select(i => new OptimItemInfo_Make { IsEnableItem = true, IsEnableLockItem = false, type = type, NUM = i, settingsNum = i }).ToList();
        GameObject cell = HubScene.Prefab("MakeCell");
        OptimPref_Make pref = cell.AddComponent<OptimPref_Make>();
        pref.ui2dSprite = cell.AddComponent<UI2DSprite>();
        pref.mode4Button = cell.AddComponent<Mode4_Button>();
        pref.lockItem = HubScene.Lock(cell.transform);
        o.sceneObjectPrefab = cell;
        return o;
    }

    /// <summary>
    /// A tab named by type and index, with its own container; a tab whose catalogue is null still
    /// swaps containers when clicked, as the texture-tab steps show.
    /// </summary>
    static MakeTab Tab(MakeTab.TypeMakeTab type, int index, Transform parent, Optim_Make optim)
    {
        MakeTab t = HubScene.TabButton<MakeTab>("MakeTab" + type + index, parent);
        t.type = type;
        t.tabIndex = index;
        t.container = Go("TabContainer", parent);
        t.optim_Make = optim;
        return t;
    }

    /// <summary>
    /// One colour cell per colour given, all of one type; the "Selected" child is the marker the
    /// tests check to see which cell is picked.
    /// </summary>
    static Optim_Mode3 ColourCatalogue(string name, Transform parent, Mode3_SelectColor_Type type, params Color[] colours)
    {
        Optim_Mode3 o = Add<Optim_Mode3>(name, parent);
        o.sceneObjects = new List<OptimPref_Par>();
        o.gridItems = Add<UIGrid>("Grid", o.transform);
        o.gridItemsSettings = new UIGridSettings();
        o.info = colours.Select(c => new OptimItemInfo_Mode3 { IsEnableItem = true, IsEnableLockItem = false, color = c, type = type }).ToList();
        GameObject cell = HubScene.Prefab("ColourCell");
        OptimPref_Mode3 pref = cell.AddComponent<OptimPref_Mode3>();
        pref.ui2dSprite = cell.AddComponent<UI2DSprite>();
        pref.mode3_SelectColor = cell.AddComponent<Mode3_SelectColor>();
        pref.mode3_SelectColor.sprite = pref.ui2dSprite;
        pref.mode3_SelectColor.activeColorSprite = Go("Selected", cell.transform);
        pref.lockItem = HubScene.Lock(cell.transform);
        o.sceneObjectPrefab = cell;
        return o;
    }

    /// <summary>Achievements kept by an AchieveManager that has woken (its window is not built).</summary>
    static void Achievements(Transform parent, params AchieveManager.TypeAchive[] types)
    {
        AchieveManager am = Add<AchieveManager>("Achievements", parent);
        // Disabled so it does nothing on its own, while its entries still exist for making, photos
        // and drawing to advance.
        am.enabled = false;
        am.achieves_Daily = new Achieve[0];
        am.achieves = types.Select(t =>
        {
            GameObject go = Go("Achieve" + t, parent);
            go.SetActive(false);
            Achieve a = go.AddComponent<Achieve>();
            a.type = t;
            // One level of 10 with reward 100; tests read only stored progress, which reaches 1
            // after a single make, photo or drawing.
            a.levels = new[] { 10f };
            a.rewards = new[] { 100 };
            a.btnGet = Go("Get", go.transform);
            a.rewardAmount = Add<UILabel>("Reward", go.transform);
            a.label = Add<UILabel>("Label", go.transform);
            a.statusFill = Add<UI2DSprite>("Fill", go.transform);
            a.dots = new GameObject[0];
            return a;
        }).ToArray();
    }

    /// <summary>The hub with its maker, painter, photo and Helix parts, as the scene holds them.</summary>
    static Maker Build()
    {
        // The returned handles point into the hub scene that HubScene.Build makes; everything
        // below is attached under its root.
        var k = new Maker { h = HubScene.Build() };
        HubScene h = k.h;
        Transform r = h.root.transform;
        BroSelect s = h.select;
        SlimeMaker m = k.m = h.maker;

        m.globalContainer = Go("MakerGlobal", r);
        m.S1_container = Go("S1", r);
        m.S2_container = Go("S2", r);
        m.S3_container = Go("S3", r);
        m.finger = Go("Finger", r);
        m.btnPlay = Go("BtnPlay", r);
        m.makerSelectBackground = Go("MakerBackground", r);
        m.sellWindow = Go("SellWindow", r);
        m.sellCostLabelUI = Add<UILabel>("SellCost", m.sellWindow.transform);
        // Three slots: once slots 0 to 2 are saved, the make-new button dims to alpha 0.45 and a
        // click no longer starts making.
        m.maxUserSlimes = 3;
        m.S2_colors = new[] { Color.red, Color.green, Color.blue };
        m.resourceSpritesPath_S2_gradients = "Gradients/";
        m.S2_gradientsNames = new[] { "grad0" };
        m.S2_selectGradiensPaths = new[] { "Gradients/grad0" };
        // Registered at the path listed in S2_selectGradiensPaths. A saved colour index past the
        // three plain colours picks a gradient: colour 3 shows gradient 0 on its cup and as the
        // slime's texture.
        Host.AddResource("Gradients/grad0", Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero));
        Transform optims = m.settingsForMakeMode[0].makerContainer.transform;
        k.textures = MakeCatalogue("Textures", optims, Mode4_TypeBtn.Texture);
        k.colors = MakeCatalogue("Colours", optims, Mode4_TypeBtn.Color);
        m.tabs_textures = new[] { Tab(MakeTab.TypeMakeTab.textures, 0, m.S1_container.transform, k.textures), Tab(MakeTab.TypeMakeTab.textures, 1, m.S1_container.transform, null), Tab(MakeTab.TypeMakeTab.textures, 2, m.S1_container.transform, null) };
        m.tabs_colors = new[] { Tab(MakeTab.TypeMakeTab.colors, 0, m.S2_container.transform, k.colors) };
        m.tabs_items = new[] { Tab(MakeTab.TypeMakeTab.items, 0, m.S3_container.transform, null) };
        k.items = m.tabs_items[0].optim_Make = MakeCatalogue("Items", m.tabs_items[0].container.transform, Mode4_TypeBtn.Item_2d);
        // Both make modes, 0 (plain slime) and 1 (Helix ball), get a cup prefab, one make-new cell
        // per shelf and their own shelf grid under select_4.
        for (int i = 0; i < 2; i++)
        {
            GameObject cup = HubScene.Prefab("Cup");
            UserSlime us = cup.AddComponent<UserSlime>();
            us.spriteUI = Add<UI2DSprite>("Texture", cup.transform);
            us.gradientSpriteUI = Add<UI2DSprite>("Gradient", cup.transform);
            us.itemsUI = new[] { Add<UI2DSprite>("Item0", cup.transform), Add<UI2DSprite>("Item1", cup.transform) };
            us.tweenSell = cup.AddComponent<TweenAlpha>();
            SettingsForMakeMode mode = m.settingsForMakeMode[i];
            mode.cupSlime_prefab = cup;
            mode.cupSlime_MakeNew_prefab = HubScene.Prefab("MakeNew");
            mode.userSlimesParent = Add<UIGrid>("UserSlimes" + i, s.select_4.transform).transform;
            mode.countMakeNewPrefabs = 1;
        }

        s.resourcePath_mode_4_Materials = "Mode4/";
        s.resourcePath_mode_4_Sprites = "Mode4Icons/";
        // Names white0 to white33, each registered as a material and an icon under the two
        // resource paths. Texture n loads white n, so 33 is the highest valid texture.
        s.materialsNames_WhiteMode4 = s.spritesNames_WhiteMode4 = Enumerable.Range(0, 34).Select(i => "white" + i).ToArray();
        k.white = s.materialsNames_WhiteMode4.Select(n => new Material(Shader.Find("Standard")) { name = n }).ToArray();
        foreach (Material mat in k.white)
        {
            Host.AddResource("Mode4/" + mat.name, mat);
            Host.AddResource("Mode4Icons/" + mat.name, new Sprite { name = mat.name });
        }
        // The settings texture window starts hidden; a photo capture opens it.
        s.windowChangeTextureInSettings = Go("ChangeTextureWindow", r);
        Add<UIGrid>("Grid", s.windowChangeTextureInSettings.transform);
        s.windowChangeTextureInSettings.SetActive(false);
        // Named materials let tests tell from the name what the slime wears: "photo" after a
        // capture, "paint" in draw mode.
        s.slimePhotoMaterial = new Material(Shader.Find("Standard")) { name = "photo" };
        s.material_Lizun_mode_3 = new Material(Shader.Find("Standard")) { name = "paint" };
        s.mode3_simpleColors = Go("SimpleColours", r);
        s.mode3_mixingGame = Go("MixingGame", r);
        s.btnSlimeSound = Go("BtnSlimeSound", r);
        s.btnDrawUI.gameObject.AddComponent<Tab>();
        h.game.btnSettingsUI = Go("BtnSettings", r);

        // The painter: PainterGame with its brush, the picture, the colour catalogues
        GameObject painterGo = Go("Painter", r);
        k.painter = painterGo.AddComponent<PainterGame>();
        k.brush = painterGo.AddComponent<PainterBrush>();
        k.pictures = painterGo.AddComponent<PictureManager>();
        // A 192 by 256 canvas; point1 and point2 take the mixing game's up and down colours and
        // point3 the third colour, and (96,128) is where the simulated touch paints.
        k.pictures.drawTexture = new Texture2D(192, 256);
        k.pictures.point1 = new Vector2(40, 128);
        k.pictures.point2 = new Vector2(150, 128);
        k.pictures.point3 = new Vector2(96, 220);
        k.pictures.maxDistance = 30;
        PainterGame p = k.painter;
        // One empty array shared by three fields, so those lists switch nothing.
        p.webcamControls = p.paintControls = p.switchoffObjects = new GameObject[0];
        p.colorsUP = new List<Mode3_SelectColor>();
        p.colorsDown = new List<Mode3_SelectColor>();
        // Up holds red then yellow, down blue then green. Mixing starts with the first of each, so
        // red and blue are placed, and the brush mixes them to 0.5 red and 0.5 blue.
        k.up = ColourCatalogue("Up", painterGo.transform, Mode3_SelectColor_Type.Up, Color.red, Color.yellow);
        k.down = ColourCatalogue("Down", painterGo.transform, Mode3_SelectColor_Type.Down, Color.blue, Color.green);
        p.selectColors = new[] { k.up, k.down };
        p.thirdColorSelect = Go("ThirdColour", painterGo.transform);
        // The third-colour catalogue offers only black and sits under a holder hidden until
        // OpenThirdColorSelect.
        k.third = ColourCatalogue("Third", p.thirdColorSelect.transform, Mode3_SelectColor_Type.Additional, Color.black);
        p.thirdColorSelect.SetActive(false);
        p.selectMode3 = k.third;
        p.btnOpenThirdColorSelect = Go("BtnThirdColour", r);
        p.btnBack = Go("BtnBack", r);
        p.toastContainer = Go("Toasts", r);
        p.toastPrefab = HubScene.Prefab("Toast", typeof(UILabel), typeof(Toast));
        p.productName = "Slime";

        // Photo, sound library and UIScript
        GameObject sound = Go("Sound", r);
        SoundPlayer player = sound.AddComponent<SoundPlayer>();
        // One AudioSource serves one-shots and loops, and AudioPlayer shares it, so a capture
        // sound appears in its played list whichever player starts it.
        player.oneShotSoundsSource = player.loopSoundSource = sound.AddComponent<AudioSource>();
        AudioPlayer audio = sound.AddComponent<AudioPlayer>();
        audio.oneShotSoundsSource = audio.loopSoundSource = player.oneShotSoundsSource;
        // The same clip is registered under Sounds/capture and given to the photo component; tests
        // compare played clips with this instance.
        var capture = new AudioClip { name = "capture", length = 0.5f };
        Host.AddResource("Sounds/capture", capture);
        Add<UIScript>("UIScript", r);
        k.photo = Add<GameScript_Photo>("Photo", r);
        k.photo.captureSound = capture;
        k.photo.productName = "Slime";
        k.photo.toastPrefab = p.toastPrefab;
        k.photo.switchoffObjects = new[] { Go("PhotoUI", r) };
        k.photo.btnTakePicture = Add<UIButton>("BtnTakePicture", r);
        // Layer 2 is Unity's built-in Ignore Raycast layer; the collider is what a capture
        // switches off and restores 0.2 s later.
        k.photo.btnTakePicture.gameObject.layer = 2;
        k.photo.btnTakePicture.gameObject.AddComponent<BoxCollider>();

        // Helix, which takes the made balls; it waits in the scene (its game is not started)
        HelixHelper helper = Add<HelixHelper>("HelixHelper", r);
        helper.makeContainers = new GameObject[0];
        // Helper, game and ball stay disabled so Helix waits. Playing a Helix-ball slime sets
        // isStarted, colours model 0 and puts an item sprite on each of the two sphere points.
        helper.enabled = false;
        k.helix = Add<HelixGame>("Helix", r);
        k.helix.enabled = false;
        GameObject ballGo = Go("Ball", r);
        HelixBall ball = ballGo.AddComponent<HelixBall>();
        ball.enabled = false;
        ball.rb = ballGo.AddComponent<Rigidbody>();
        GameObject model = Go("Model0", ballGo.transform);
        model.AddComponent<MeshRenderer>();
        model.SetActive(false);
        ball.models = new[] { model };
        k.helix.ball = ball;
        k.helix.transformForSwimmingObjectsController = Go("HelixItems", r).transform;
        k.helix.ballSelect = Go("BallSelect", r);
        k.helix.makeContainers = new GameObject[0];
        k.helix.pointsOnSphere = new[] { Go("Point0", ballGo.transform).transform, Go("Point1", ballGo.transform).transform };

        // Four types are created; the tests check the make, add-items, photo and drawing progress.
        Achievements(r, AchieveManager.TypeAchive.MakeSlime, AchieveManager.TypeAchive.Make_AddItems, AchieveManager.TypeAchive.PhotoSlime, AchieveManager.TypeAchive.DrawOnSlime);
        // Start is called only after every field above is wired.
        h.Start();
        return k;
    }

    /// <summary>
    /// Cells are spawned by the catalogue, so tests step a frame after opening a stage before
    /// clicking; this returns the button on cell i.
    /// </summary>
    static Mode4_Button Cell(Optim_Make o, int i) => ((OptimPref_Make)o.sceneObjects[i]).mode4Button;

    /// <summary>
    /// Writes one slime as the game stores it; sold sets IsExist to 0. The count becomes i + 1, so
    /// slots must be saved in rising order to leave the right count.
    /// </summary>
    static void SaveSlime(int i, MakeMode mode, int texture, int color, int item, int settings = 0, bool sold = false)
    {
        PlayerPrefs.SetInt("UserSlime_" + i + "_MakeMode", (int)mode);
        PlayerPrefs.SetInt("UserSlime_" + i + "_Texture", texture);
        PlayerPrefs.SetInt("UserSlime_" + i + "_Color", color);
        PlayerPrefs.SetInt("UserSlime_" + i + "_Item", item);
        PlayerPrefs.SetInt("UserSlime_" + i + "_Settings", settings);
        if (sold) PlayerPrefs.SetInt("UserSlime_" + i + "_IsExist", 0);
        PlayerPrefs.SetInt("CountUserSlimes", i + 1);
    }

    /// <summary>
    /// A key never written reads as 0, so an achievement never advanced reads 0.
    /// </summary>
    static float Achieved(AchieveManager.TypeAchive type) => PlayerPrefs.GetFloat("achieve_level_" + type);

    [Fact]
    public void Make_TextureColourAndItemsFillStageByStageAndTheSlimeIsSaved()
    {
        Host.Reset();
        Maker k = Build();
        // Making afterwards must still replace the photo material with a white one and reset the
        // camera.
        k.photo.CapturePicture(); // a photo slime was played before
        Host.Step();
        // The button's own sprite is its parentSprite, whose alpha shows whether a new slime may
        // be made.
        BtnMakeNewSlime btn = SceneKit.Make<BtnMakeNewSlime>("BtnMakeNew", b => b.parentSprite = b.gameObject.AddComponent<UI2DSprite>());
        btn.gameObject.SendMessage("OnClick");
        Host.Step();

        // Stage 1 shows the mode-0 maker, hides the mode tabs and narrows the camera to 40
        // degrees.
        Assert.Equal(StageMaking.S1_ChangeTexture, k.m.stage);
        Assert.True(k.m.settingsForMakeMode[0].makerContainer.activeSelf);
        Assert.False(k.h.select.tabsParent.activeSelf);
        Assert.Equal(40f, k.h.cam.fieldOfView);
        Assert.True(k.m.S1_container.activeSelf);
        Assert.Equal(4, k.textures.gridItems.transform.childCount);
        // Tab 1 has no catalogue but still swaps containers; switching back and stepping a frame
        // lets tab 0's four cells exist before a click.
        k.m.tabs_textures[1].gameObject.SendMessage("OnClick");
        Assert.True(k.m.tabs_textures[1].container.activeSelf);
        Assert.False(k.m.tabs_textures[0].container.activeSelf);
        k.m.tabs_textures[0].gameObject.SendMessage("OnClick");
        Host.Step();

        // Texture 1 puts white1 on the slime, shows the finger hint and progress bar, and sets
        // spring force to 50, which falls while the slime is worked.
        Cell(k.textures, 1).gameObject.SendMessage("OnClick");
        Assert.Equal(k.white[1].name, k.h.slime.GetComponent<SkinnedMeshRenderer>().sharedMaterial.name);
        Assert.True(k.h.slime.gameObject.activeSelf);
        Assert.True(k.m.finger.activeSelf);
        Assert.True(k.m.progressBar.activeSelf);
        Assert.False(k.m.S1_container.activeSelf);
        Assert.Equal(50f, k.h.slime.springForce);

        // Touching and moving the slime fills the bar four times as fast: 5 s a stage
        HubScene.Touch(true);
        // After 2.5 s in 0.05 s steps the bar is near half and spring force is between 30 and 40;
        // 2.6 s more passes the 5 s mark and moves to colours.
        Host.Run(2.5f, 0.05f);
        Assert.InRange(k.m.progressBarUI.fillAmount, 0.45f, 0.55f);
        Assert.InRange(k.h.slime.springForce, 30f, 40f);
        Host.Run(2.6f, 0.05f);
        Assert.Equal(StageMaking.S2_ChangeColor, k.m.stage);
        Assert.False(k.m.progressBar.activeSelf);
        Assert.True(k.m.S2_container.activeSelf);
        Host.Step();

        // Colour cell 2 is blue among red, green and blue; 5.1 s later stage 3 begins with the
        // slime close to pure blue.
        Cell(k.colors, 2).gameObject.SendMessage("OnClick");
        Host.Run(5.1f, 0.05f);
        Assert.Equal(StageMaking.S3_AddObjects, k.m.stage);
        Color c = k.h.slime.GetComponent<SkinnedMeshRenderer>().sharedMaterial.color;
        Assert.InRange(c.b, 0.95f, 1f);
        Assert.InRange(c.r, 0f, 0.05f);
        Host.Step();

        // Item 3 fills in over the stage: about 10 of the 20 2D items at the midpoint, all 20 at
        // the end, when the stage finishes and Play shows.
        Cell(k.items, 3).gameObject.SendMessage("OnClick");
        Host.Run(2.5f, 0.05f);
        Assert.InRange(k.h.swim.parent2dItems.childCount, 9, 11);
        Host.Run(2.6f, 0.05f);
        Assert.Equal(20, k.h.swim.parent2dItems.childCount);
        Assert.Equal(StageMaking.S4_Finished, k.m.stage);
        Assert.True(k.m.btnPlay.activeSelf);

        // Slot 0 is saved with mode 0, texture 1, colour 2, item 3 and settings 1, which is the
        // chosen texture cell's settingsNum.
        Assert.Equal(1, PlayerPrefs.GetInt("CountUserSlimes"));
        Assert.Equal(0, PlayerPrefs.GetInt("UserSlime_0_MakeMode"));
        Assert.Equal(1, PlayerPrefs.GetInt("UserSlime_0_Texture"));
        Assert.Equal(2, PlayerPrefs.GetInt("UserSlime_0_Color"));
        Assert.Equal(3, PlayerPrefs.GetInt("UserSlime_0_Item"));
        Assert.Equal(1, PlayerPrefs.GetInt("UserSlime_0_Settings"));
        // A single make advances both the making and the items achievement to 1.
        Assert.Equal(1f, Achieved(AchieveManager.TypeAchive.MakeSlime));
        Assert.Equal(1f, Achieved(AchieveManager.TypeAchive.Make_AddItems));
    }

    [Fact]
    public void Make_NoItemsEndsTheLastStageAtOnceAndAFullShelfRefusesANewSlime()
    {
        Host.Reset();
        Maker k = Build();
        k.h.select.OpenMaker();
        // Forcing stage 3 with item -1 means no item; StartProgress then finishes within one frame
        // and saves -1.
        k.m.stage = StageMaking.S3_AddObjects;
        k.m.ChangeItems(-1, true);
        k.m.StartProgress();
        Host.Step();
        Assert.Equal(StageMaking.S4_Finished, k.m.stage);
        Assert.Equal(-1, PlayerPrefs.GetInt("UserSlime_0_Item"));

        // Slots 1 and 2 fill all three places. One frame later the button is dimmed, and a click
        // leaves the stage at S0.
        for (int i = 1; i < 3; i++) SaveSlime(i, MakeMode.M1_HelixBall, 0, 0, -1);
        BtnMakeNewSlime btn = SceneKit.Make<BtnMakeNewSlime>("BtnMakeNew", b => b.parentSprite = b.gameObject.AddComponent<UI2DSprite>());
        Host.Step();
        Assert.Equal(0.45f, btn.parentSprite.alpha);
        k.m.stage = StageMaking.S0_DontStart;
        btn.gameObject.SendMessage("OnClick");
        Assert.Equal(StageMaking.S0_DontStart, k.m.stage);
    }

    [Fact]
    public void Play_TheMadeSlimeOpensInModeFourOrGoesToHelixAsABall()
    {
        Host.Reset();
        Maker k = Build();
        k.h.select.OpenMaker();
        // In make mode 0, BtnPlay stores game mode 4 and swaps the maker for the game container.
        k.m.currentTexture = 2;
        k.m.currentColor = 1;
        k.m.currentItems = 4;
        k.m.BtnPlay();
        Assert.Equal(4, PlayerPrefs.GetInt("mode"));
        Assert.True(k.h.select.gameContainer.activeSelf);
        Assert.False(k.m.settingsForMakeMode[0].makerContainer.activeSelf);

        // In Helix mode the same choice goes to the ball: texture 2 gives white2, colour 1 green,
        // item 4 sits on both sphere points, and the slime is hidden.
        k.m.currentMakeMode = MakeMode.M1_HelixBall;
        k.m.BtnPlay();
        MeshRenderer ball = k.helix.ball.models[0].GetComponent<MeshRenderer>();
        Assert.True(k.helix.isStarted);
        Assert.Equal("white2", ball.sharedMaterial.name);
        Assert.Equal(Color.green, ball.sharedMaterial.color);
        Assert.All(k.helix.pointsOnSphere, p => Assert.Same(k.h.items2d[4], p.GetChild(0).GetComponent<SpriteRenderer>().sprite));
        Assert.False(k.h.slime.gameObject.activeSelf);
    }

    [Fact]
    public void Browse_ShowsACupPerSavedSlimeOfTheModeAndPlaysTheClickedOne()
    {
        Host.Reset();
        // Slot 1 is a Helix ball and slot 2 is sold, so the mode-0 shelf lists slots 0 and 3 plus
        // its make-new cell: three children.
        SaveSlime(0, MakeMode.M0_JustSlime, 1, 2, 3, 1);
        SaveSlime(1, MakeMode.M1_HelixBall, 0, 0, -1);
        SaveSlime(2, MakeMode.M0_JustSlime, 0, 0, -1, 0, sold: true);
        SaveSlime(3, MakeMode.M0_JustSlime, 2, 3, 100);
        Maker k = Build();
        k.h.select.ShowSelect_04();

        Transform shelf = k.m.settingsForMakeMode[0].userSlimesParent;
        UserSlime[] cups = shelf.GetComponentsInChildren<UserSlime>();
        Assert.Equal(3, shelf.childCount);
        Assert.Equal(new[] { 0, 3 }, cups.Select(c => c.currentIndexPP));
        // Cup 0 shows texture 1, colour 2 (blue) and item 3 in its second item slot; cup 1 has
        // colour 3, so its gradient shows, and item 100 shows the first 3D sprite.
        Assert.Equal("white1", cups[0].spriteUI.sprite2D.name);
        Assert.Equal(Color.blue, cups[0].spriteUI.color);
        Assert.Same(k.h.items2d[3], cups[0].itemsUI[1].sprite2D);
        Assert.True(cups[1].gradientSpriteUI.gameObject.activeSelf);
        Assert.Same(k.h.swim.sprites3d[0], cups[1].itemsUI[0].sprite2D);
        Assert.Equal(2, k.h.select.boards_parent.childCount);
        Assert.Equal(4, k.h.select.shadows_parent.childCount);
        Assert.Equal(4, PlayerPrefs.GetInt("LastSelect"));

        // Loading a cup plays it in mode 4 with its texture and colour, Standard shader _Mode 0
        // (opaque), 20 items and slime settings from its saved index 1.
        cups[0].LoadSlime();
        Assert.Equal(4, PlayerPrefs.GetInt("mode"));
        SkinnedMeshRenderer smr = k.h.slime.GetComponent<SkinnedMeshRenderer>();
        Assert.Equal("white1", smr.sharedMaterial.name);
        Assert.Equal(Color.blue, smr.sharedMaterial.color);
        Assert.Equal(0f, smr.sharedMaterial.GetFloat("_Mode"));
        Assert.Equal(20, k.h.swim.parent2dItems.childCount);
        Assert.Same(k.h.settings.slimeSettings[1], k.h.settings.currentSettings);

        // The gradient slime takes the gradient's texture with a white tint, and its 3D item
        // spawns five objects.
        cups[1].LoadSlime();
        Assert.Same(k.m.GetS2Gradient(0).texture, smr.sharedMaterial.mainTexture);
        Assert.Equal(Color.white, smr.sharedMaterial.color);
        Assert.Equal(5, k.h.swim.parent3dItems.childCount);
    }

    [Fact]
    public void Sell_ShowsThePricePaysAndRemovesTheSlimeOrCloses()
    {
        Host.Reset();
        SaveSlime(0, MakeMode.M0_JustSlime, 1, 2, 3);
        // Prices seen here: texture 33, colour 2 and no item sell for 60; texture 1, colour 2 and
        // item 3 sell for 90.
        SaveSlime(1, MakeMode.M0_JustSlime, 33, 2, -1);
        Maker k = Build();
        k.h.select.ShowSelect_04();
        UserSlime[] cups = k.m.settingsForMakeMode[0].userSlimesParent.GetComponentsInChildren<UserSlime>();

        cups[1].BtnSell();
        Assert.True(k.m.sellWindow.activeSelf);
        Assert.Equal("60", k.m.sellCostLabelUI.text);
        // Declining closes the window and leaves the slot stored, with IsExist still unset.
        k.m.BtnSell_No();
        Assert.False(k.m.sellWindow.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("UserSlime_1_IsExist", 1));

        int coins = k.h.rvc.currency;
        cups[0].BtnSell();
        Assert.Equal("90", k.m.sellCostLabelUI.text);
        // Accepting pays the shown price, marks the slot as not existing and disables the cup;
        // selling that cup again opens nothing.
        k.m.BtnSell_Yes();
        Assert.Equal(coins + 90, k.h.rvc.currency);
        Assert.Equal(0, PlayerPrefs.GetInt("UserSlime_0_IsExist", 1));
        Assert.False(cups[0].enabled);
        Assert.False(k.m.sellWindow.activeSelf);
        cups[0].BtnSell();
        Assert.False(k.m.sellWindow.activeSelf);

        // Leaving the shelf and reopening it rebuilds it without the sold slime.
        k.h.select.ShowSelect_01();
        k.h.select.ShowSelect_04();
        Assert.Single(k.m.settingsForMakeMode[0].userSlimesParent.GetComponentsInChildren<UserSlime>());
    }

    /// <summary>
    /// The canvas pixel under the simulated touch.
    /// </summary>
    static Color PixelAtTouch(Maker k) => k.pictures.drawTexture.GetPixel(96, 128);

    [Fact]
    public void Paint_TouchesPaintWithTheChosenColourSizeAndHardness()
    {
        Host.Reset();
        Maker k = Build();
        // Draw mode stores mode 3, puts the paint material on the slime and shows the draw panel
        // and button; the canvas starts white.
        k.h.select.ShowSelect_03_JustDraw();
        Assert.Equal(3, PlayerPrefs.GetInt("mode"));
        Assert.Equal("paint", k.h.slime.GetComponent<SkinnedMeshRenderer>().sharedMaterial.name);
        Assert.True(k.h.select.select_3.activeSelf);
        Assert.True(k.h.select.btnDrawUI.gameObject.activeSelf);
        Assert.Equal(Color.white, PixelAtTouch(k));

        // The ColorValue click sets the brush colour. One touched frame paints blue at x 96 and 98
        // but not at 101 on that row.
        ColorValue blue = SceneKit.Make<ColorValue>("Blue", c => c.color = Color.blue);
        blue.gameObject.SendMessage("OnClick");
        HubScene.Touch(true);
        Host.Step();
        Assert.Equal(Color.blue, PixelAtTouch(k));
        Assert.Equal(Color.blue, k.pictures.drawTexture.GetPixel(98, 128));
        Assert.Equal(Color.white, k.pictures.drawTexture.GetPixel(101, 128));

        // A soft, wide brush
        k.painter.SendMessage("SetBrushSize", 10);
        k.painter.SendMessage("SetBrushHardness", 0f);
        k.painter.SendMessage("SetBrushColor", Color.red);
        Host.Step();
        Color edge = k.pictures.drawTexture.GetPixel(104, 128);
        Assert.InRange(edge.g, 0.7f, 0.95f);
        Assert.True(PixelAtTouch(k).r > 0.85f);
    }

    [Fact]
    public void Paint_TheDrawButtonAndOverlaysBlockAndAllowDrawing()
    {
        Host.Reset();
        Maker k = Build();
        k.h.select.ShowSelect_03_JustDraw();
        HubScene.Touch(true);

        // With the colour circle open, touches paint nothing; once it closes, the held touch
        // paints red.
        k.painter.ShowColorCircle();
        Host.Step();
        Assert.Equal(Color.white, PixelAtTouch(k));
        k.painter.CloseColorCircle();
        Host.Step();
        Assert.Equal(Color.red, PixelAtTouch(k));

        // The first BtnDrawing press hides select_3 and advances the drawing achievement; a press
        // with the width slider open shows it again and drawing stays allowed.
        k.h.select.BtnDrawing();
        Assert.False(k.h.select.select_3.activeSelf);
        Assert.Equal(1f, Achieved(AchieveManager.TypeAchive.DrawOnSlime));
        k.painter.ShowWidthSlider();
        k.h.select.BtnDrawing();
        Assert.True(k.h.select.select_3.activeSelf);
        Assert.True(k.brush.canDraw);

        // Outside paint mode touches only poke the slime
        k.pictures.ClearMainTexture_White();
        k.h.select.LoadGame(1, 0, 0, -1);
        Host.Step();
        Assert.Equal(Color.white, PixelAtTouch(k));
    }

    [Fact]
    public void Mixing_TwoColoursMakeTheGradientAThirdAddsAndStartPaints()
    {
        Host.Reset();
        Maker k = Build();
        Texture2D pic = k.pictures.drawTexture;
        // Mixing hides the draw, settings and back buttons. It places red at point1 and blue at
        // point2 and sets a brush of size 16 and hardness 0; pixels away from the points stay
        // white.
        k.h.select.ShowSelect_03_MixingColors();
        Assert.True(k.h.select.mode3_mixingGame.activeSelf);
        Assert.False(k.h.select.btnDrawUI.gameObject.activeSelf);
        Assert.False(k.h.game.btnSettingsUI.activeSelf);
        Assert.False(k.painter.btnBack.activeSelf);
        Assert.Equal(Color.red, pic.GetPixel(40, 128));
        Assert.Equal(Color.blue, pic.GetPixel(150, 128));
        Assert.Equal(Color.white, pic.GetPixel(96, 20));
        Assert.Equal(0.5f, k.brush.brushColor.r, 3);
        Assert.Equal(0.5f, k.brush.brushColor.b, 3);
        Assert.Equal(16, k.brush.brushSize);
        Assert.Equal(0f, k.brush.brushHardness);
        Host.Step();

        // A frame later the up catalogue holds its two cells; picking yellow repaints point1 and
        // moves the selected marker.
        Assert.Equal(2, k.painter.colorsUP.Count);
        k.painter.colorsUP[1].gameObject.SendMessage("OnClick");
        Assert.Equal(Color.yellow, pic.GetPixel(40, 128));
        Assert.True(k.painter.colorsUP[1].activeColorSprite.activeSelf);
        Assert.False(k.painter.colorsUP[0].activeColorSprite.activeSelf);

        // Choosing the third colour closes its selector and paints black at point3, leaving point1
        // as it was.
        k.painter.OpenThirdColorSelect();
        Host.Step();
        ((OptimPref_Mode3)k.third.sceneObjects[0]).mode3_SelectColor.gameObject.SendMessage("OnClick");
        Assert.False(k.painter.thirdColorSelect.activeSelf);
        Assert.Equal(Color.black, pic.GetPixel(96, 220));
        Assert.Equal(Color.yellow, pic.GetPixel(40, 128));

        // BtnStart ends mixing: the panel hides, the settings and third-colour buttons show, and
        // hardness becomes 0.36.
        k.painter.BtnStart();
        Assert.False(k.h.select.mode3_mixingGame.activeSelf);
        Assert.True(k.h.game.btnSettingsUI.activeSelf);
        Assert.True(k.painter.btnOpenThirdColorSelect.activeSelf);
        Assert.Equal(0.36f, k.brush.brushHardness);
    }

    [Fact]
    public void Photo_TheScreenBecomesTheSlimesTexture()
    {
        Host.Reset();
        Maker k = Build();
        // The capture hides the switch-off objects for the shot. On the next frame the slime wears
        // the photo material with a screen-wide texture, mode 5 is stored and the settings window
        // opens.
        k.photo.CapturePicture();
        Assert.False(k.photo.switchoffObjects[0].activeSelf);
        Host.Step();

        SkinnedMeshRenderer smr = k.h.slime.GetComponent<SkinnedMeshRenderer>();
        Assert.Equal(5, PlayerPrefs.GetInt("mode"));
        Assert.Equal("photo", smr.sharedMaterial.name);
        Assert.Equal(Screen.width, smr.sharedMaterial.mainTexture.width);
        Assert.True(k.h.select.windowChangeTextureInSettings.activeSelf);
        Assert.Equal(1f, Achieved(AchieveManager.TypeAchive.PhotoSlime));
        Assert.True(k.photo.switchoffObjects[0].activeSelf);
        // The take-picture collider is off right after the shot and back on after 0.2 s; the
        // capture sound has played.
        Assert.False(k.photo.btnTakePicture.GetComponent<BoxCollider>().enabled);
        Assert.Contains(k.photo.captureSound, SoundPlayer.Instance.GetComponentsInChildren<AudioSource>().SelectMany(a => a.played));
        Host.Run(0.2f);
        Assert.True(k.photo.btnTakePicture.GetComponent<BoxCollider>().enabled);
    }

    /// <summary>
    /// Checks that the toast names the folder and that at least one Slime_*.png there starts with
    /// the PNG signature byte 0x89. It deletes them, then checks no PNG remains in
    /// persistentDataPath.
    /// </summary>
    static void AssertSavedPngAndToast(GameObject toast, string folder)
    {
        string text = toast.GetComponent<UILabel>().text;
        Assert.StartsWith("Capture image at " + folder, text);
        string[] files = Directory.GetFiles(folder, "Slime_*.png");
        Assert.NotEmpty(files);
        foreach (string f in files)
        {
            Assert.Equal(0x89, File.ReadAllBytes(f)[0]);
            File.Delete(f);
        }
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "*.png"));
    }

    [Fact]
    public void Photo_CapturesAreSavedAsPngsWithAToast()
    {
        Host.Reset();
        Maker k = Build();
        // Two captures on separate frames leave two files in the Pictures folder.
        k.photo.CaptureDonePicture();
        Host.Step();
        k.photo.CaptureDonePicture();
        Host.Step();
        Assert.Equal(2, Directory.GetFiles("/mnt/sdcard/Pictures", "Slime_*.png").Length);
        AssertSavedPngAndToast(GameObject.Find("Toast(Clone)"), "/mnt/sdcard/Pictures");

        // The painter saves into a subfolder named after productName and plays the capture sound
        // through AudioPlayer.
        k.painter.CapturePicture();
        Host.Step();
        AssertSavedPngAndToast(k.painter.toastContainer.transform.GetChild(0).gameObject, "/mnt/sdcard/Pictures/Slime");
        Assert.Contains(k.photo.captureSound, AudioPlayer.Instance.oneShotSoundsSource.played);
        // A capture right after another saves nothing; after 1.1 s one more capture saves exactly
        // one file.
        k.painter.CapturePicture();
        Host.Step();
        Assert.Empty(Directory.GetFiles("/mnt/sdcard/Pictures/Slime", "Slime_*.png"));
        Host.Run(1.1f);
        k.painter.CapturePicture();
        Host.Step();
        string[] again = Directory.GetFiles("/mnt/sdcard/Pictures/Slime", "Slime_*.png");
        foreach (string f in again) File.Delete(f);
        Assert.Single(again);

        // A save that fails (a file where the folder goes) lets the next capture run
        Host.Run(1.1f);
        // With productName matching an existing file, creating the folder throws an IOException on
        // the next frame. Once the file and leftover PNGs are removed, the next capture saves one
        // file.
        k.painter.productName = "Blocked";
        File.WriteAllText("/mnt/sdcard/Pictures/Blocked", "");
        k.painter.CapturePicture();
        Assert.ThrowsAny<IOException>(() => Host.Step());
        File.Delete("/mnt/sdcard/Pictures/Blocked");
        foreach (string f in Directory.GetFiles(Application.persistentDataPath, "*.png")) File.Delete(f);
        k.painter.CapturePicture();
        Host.Step();
        again = Directory.GetFiles("/mnt/sdcard/Pictures/Blocked");
        Directory.Delete("/mnt/sdcard/Pictures/Blocked", true);
        Assert.Single(again);
    }

    [Fact]
    public void Gallery_ThePickedImageBecomesTheSlimesTexture()
    {
        Host.Reset();
        Maker k = Build();
        NativeGalleryHelper gallery = SceneKit.Make<NativeGalleryHelper>("Gallery");
        // With no chosen path the call changes nothing, so mode 5 is not stored.
        gallery.BtnLoadImageFromGalery();
        Assert.NotEqual(5, PlayerPrefs.GetInt("mode"));

        var picked = new Texture2D(3, 2);
        picked.SetPixel(0, 0, Color.green);
        string path = Path.Combine(Application.persistentDataPath, "picked.img");
        File.WriteAllBytes(path, picked.EncodeToPNG());
        // Once chosenPath names a PNG, the image becomes the slime's texture at its own 3 by 2
        // size and mode 5 is stored.
        NativeGallery.chosenPath = path;
        gallery.BtnLoadImageFromGalery();
        File.Delete(path);

        Texture2D tex = (Texture2D)k.h.slime.GetComponent<SkinnedMeshRenderer>().sharedMaterial.mainTexture;
        Assert.Equal(5, PlayerPrefs.GetInt("mode"));
        Assert.Equal(3, tex.width);
        Assert.Equal(Color.green, tex.GetPixel(0, 0));
    }

    [Fact]
    public void Camera_StartsStopsAndSwitchesBetweenFrontAndBack()
    {
        Host.Reset();
        // Device 0 is back and 1 is front; the scene is built inactive so WebCamHandler starts
        // with every reference set.
        WebCamTexture.devices = new[] { new WebCamDevice { name = "back" }, new WebCamDevice { name = "front" } };
        GameObject root = SceneKit.Inactive("PhotoScene");
        GameObject galleryBtn = Go("Bro_LoadImageFromGallery", root.transform);
        GameObject camGo = Go("WebCam", root.transform);
        UITexture view = camGo.AddComponent<UITexture>();
        view.material = new Material(Shader.Find("Unlit"));
        WebCamHandler cam = camGo.AddComponent<WebCamHandler>();
        cam.disableObjects = new GameObject[0];
        SelectScript select = Add<SelectScript>("Select", root.transform);
        select.gameContainer = Go("Game", root.transform);
        select.webCamContaner = Go("WebCamContainer", root.transform);
        select.currentPhotoContaner = Go("PhotoContainer", root.transform);
        GameScript_Photo photo = Add<GameScript_Photo>("Photo", root.transform);
        photo.captureSound = new AudioClip { name = "capture" };
        GameObject sound = Go("Sound", root.transform);
        SoundPlayer player = sound.AddComponent<SoundPlayer>();
        player.oneShotSoundsSource = player.loopSoundSource = sound.AddComponent<AudioSource>();
        root.SetActive(true);
        Host.Step();

        // On start the feed plays on the view and its material, the gallery button hides and the
        // webcam container replaces the photo container.
        WebCamTexture wct = (WebCamTexture)view.mainTexture;
        Assert.True(wct.isPlaying);
        Assert.Same(wct, view.material.mainTexture);
        Assert.False(galleryBtn.activeSelf);
        Assert.True(select.webCamContaner.activeSelf);
        Assert.False(select.currentPhotoContaner.activeSelf);

        // Switching moves to the front device with a horizontal flip; switching again returns to
        // back without a flip.
        cam.SwitchModeCamera();
        Assert.Equal("front", wct.deviceName);
        Assert.Equal(UIBasicSprite.Flip.Horizontally, view.flip);
        cam.SwitchModeCamera();
        Assert.Equal("back", wct.deviceName);
        Assert.Equal(UIBasicSprite.Flip.Nothing, view.flip);

        // StopCamera stops the feed and StartCamera resumes it; deactivating the view's object
        // also stops it.
        photo.StopCamera();
        Assert.False(wct.isPlaying);
        select.OpenCurrentPhotoContainer();
        Assert.True(select.currentPhotoContaner.activeSelf);
        Assert.False(select.webCamContaner.activeSelf);
        photo.StartCamera();
        Assert.True(wct.isPlaying);
        camGo.SetActive(false);
        Assert.False(wct.isPlaying);

        // A handler with disableOnStart creates its feed but leaves it stopped until StartCamera.
        UITexture offView = Add<UITexture>("WebCamOff", root.transform);
        offView.material = view.material;
        offView.gameObject.AddComponent<WebCamHandler>().disableOnStart = true;
        Host.Step();
        Assert.False(((WebCamTexture)offView.mainTexture).isPlaying);
        photo.StartCamera();
        Assert.True(((WebCamTexture)offView.mainTexture).isPlaying);
    }

    [Fact]
    public void Pictures_EachSetOpensAtItsFirstPicture()
    {
        Host.Reset();
        Maker k = Build();
        PictureManager p = k.pictures;
        p.prevButton = Go("Prev", p.transform);
        p.nextButton = Go("Next", p.transform);
        // Sets 0 and 1 share one two-picture array. Once NextSlide reaches set 0's last picture,
        // Next hides; loading set 1 starts again at its first, with Next shown and Prev hidden.
        p.results[0] = p.results[1] = new Texture2D[2];
        k.painter.LoadLevel(new[] { 0 });
        p.NextSlide();
        Assert.False(p.nextButton.activeSelf);
        k.painter.LoadLevel(new[] { 1 });
        Assert.True(p.nextButton.activeSelf);
        Assert.False(p.prevButton.activeSelf);
    }

    [Fact]
    public void Photo_UIScriptShowsItsUIAgainAfterTheShot()
    {
        Host.Reset();
        UIScript ui = SceneKit.Make<UIScript>("UIScript", u => u.swichableUIElements = new[] { new GameObject("Panel") });
        // Saving hides the switchable UI for the shot and shows it again on the next frame.
        ui.SaveNewPhotoByIndex();
        Assert.False(ui.swichableUIElements[0].activeSelf);
        Host.Step();
        Assert.True(ui.swichableUIElements[0].activeSelf);
    }
}
