/*
 * Tests the Helix mini-game against a host that steps frames, using xUnit. Hub builds the
 * hub-scene objects the game reaches for. Build writes the saved level to PlayerPrefs, wires every
 * Helix component while the root is inactive, then activates it and runs one frame. Small helpers
 * move the ball, fake collisions and pick rings, all working on the Scene record that Build
 * returns. Each test starts with Host.Reset, builds, and then checks PlayerPrefs, component state
 * and label text.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The hub's objects a mini-game scene leans on, as the hub scene holds them.</summary>
static class Hub
{
    /// <summary>
    /// Makes a label with no setup, under a parent when one is given, so any hub object can get a
    /// label in one call.
    /// </summary>
    public static UILabel Label(string name, Transform parent = null) => SceneKit.Make<UILabel>(name, null, parent);

    /// <summary>A hub singleton whose own Start builds the whole hub: held asleep, its Instance pointed at it.</summary>
    public static T Held<T>(System.Action<T> setup = null) where T : Component => SceneKit.Add(SceneKit.Inactive(typeof(T).Name), setup);

    /// <summary>
    /// The camera object is tagged and given its Camera while inactive, and switched on last, so it
    /// is complete when it wakes.
    /// </summary>
    public static void Camera() { GameObject cam = SceneKit.Inactive("Main Camera"); cam.tag = "MainCamera"; SceneKit.Add<Camera>(cam); cam.SetActive(true); }

    /// <summary>
    /// The coin controller gets every label and dialog object it refers to, and the coin label sits
    /// under its own panel object.
    /// </summary>
    public static RewardedVideoController Coins() => SceneKit.Make<RewardedVideoController>("RVC", r =>
    {
        r.noLockItems = true;
        r.currencyLabel = Label("coins", new GameObject("coin panel").transform);
        r.rewardAmountLabel = Label("reward"); r.rewardAmountLabelFree = Label("free");
        r.rewardDialogUI = new GameObject("dialog"); r.rewardDialogUIFree = new GameObject("free dialog");
        r.bonusDialogUI_Coin = new GameObject("bonus coin"); r.bonusDialogUI_Crystal = new GameObject("bonus crystal");
        SceneKit.LockDialogs(r);
    });

    public static void Crystals() => SceneKit.Make<Pet.CustomCurrencyData>("crystals");

    /// <summary>
    /// Each achievement has one level of 1000 and one reward of 1, and is named after its type so
    /// each one can be told apart in the hierarchy.
    /// </summary>
    public static Achieve Achieve(AchieveManager.TypeAchive type) => SceneKit.Make<Achieve>(type.ToString(), a =>
    {
        a.type = type; a.levels = new float[] { 1000 }; a.rewards = new[] { 1 }; a.dots = new GameObject[0];
        a.btnGet = new GameObject("get"); a.rewardAmount = Label("amount"); a.label = Label("label");
        a.statusFill = SceneKit.Make<UI2DSprite>("fill", null, new GameObject("status").transform);
    });

    /// <summary>
    /// Types ordered at or after Daily_MakeSlime in the enum go to the daily list and the rest to
    /// the plain list, so callers can pass both kinds together.
    /// </summary>
    public static void Achievements(params AchieveManager.TypeAchive[] types)
    {
        AchieveManager.Instance = Held<AchieveManager>(m =>
        {
            m.achieves = types.Where(t => t < AchieveManager.TypeAchive.Daily_MakeSlime).Select(Achieve).ToArray();
            m.achieves_Daily = types.Where(t => t >= AchieveManager.TypeAchive.Daily_MakeSlime).Select(Achieve).ToArray();
        });
    }

    /// <summary>
    /// Reads the progress saved under "achieve_level_" plus the type's name, or 0 when nothing was
    /// saved; tests use it to see what the game reported.
    /// </summary>
    public static float AchieveLevel(AchieveManager.TypeAchive type) => PlayerPrefs.GetFloat("achieve_level_" + type, 0);

    /// <summary>
    /// Each name becomes its own English and Russian text, so a lookup returns the key itself; that
    /// is why tests expect labels such as "LevelPassed_01  1  LevelPassed_02".
    /// </summary>
    public static void Texts(params string[] names) => LanguageTexts.Instance = Held<LanguageTexts>(t =>
        t.texts = names.Select(n => new LanguageText { name = n, english = n, russian = n }).ToArray());

    /// <summary>
    /// Two make-mode settings and two colours; the second colour, blue, is the one the maker test
    /// expects the ball to take.
    /// </summary>
    public static SlimeMaker Maker() => SceneKit.Make<SlimeMaker>("SlimeMaker", m =>
    {
        m.progressBar = new GameObject("progress"); m.progressBarUI = SceneKit.Make<UI2DSprite>("progress fill");
        m.settingsForMakeMode = new[] { new SettingsForMakeMode(), new SettingsForMakeMode() };
        m.S2_colors = new[] { Color.green, Color.blue };
    });

    /// <summary>
    /// The second inner tab holds one Basic tab whose only material, s0, is registered as the
    /// resource "Slimes/s0" so a load by that path finds it. The caller's setup runs last and can
    /// override any of these fields.
    /// </summary>
    public static BroSelect Select(System.Action<BroSelect> setup = null) => BroSelect.Instance = Held<BroSelect>(s =>
    {
        s.selectContainer = new GameObject("select"); s.select_1 = new GameObject("s1"); s.select_3 = new GameObject("s3");
        s.select_4 = new GameObject("s4"); s.select_5 = new GameObject("s5"); s.select_10 = new GameObject("s10");
        s.selectContainer_3 = new GameObject("sc3"); s.gamesSelectContainer_9 = new GameObject("gs9");
        s.gameContainer = new GameObject("game"); s.btnDrawUI = SceneKit.Make<UI2DSprite>("draw"); s.btnAmbientMusicUI = new GameObject("ambient");
        s.btnTakePhoto = new GameObject("photo"); s.gridsUI = new UIGrid[0];
        s.innerTabsSettings = new[] { new InnerTabs(), new InnerTabs { innerTab = new[] { new InnerTab { name = "Basic", resourceSpritesPath = "Slimes/", materialsName = new[] { "s0" } } } } };
        Host.AddResource("Slimes/s0", new Material(Shader.Find("Standard")) { name = "s0" });
        setup?.Invoke(s);
    });
}

public class HelixTests
{
    /// <summary>
    /// Vertical distance between rings, from which the tests work out ring heights; for example,
    /// ring 9 sits at -9 × 3 = -27.
    /// </summary>
    const float Gap = 3f;

    /// <summary>
    /// Holds the objects Build creates that tests later inspect or drive, so a test reaches them
    /// without searching the hierarchy.
    /// </summary>
    sealed class Scene
    {
        public HelixGame game;
        public HelixBall ball;
        public Material basic, death, transparent;
        public HelixColorSettings[] palettes;
        public MeshRenderer cylinder;
        public UI2DSprite background;
        public HelixSecondChanceTBI revive;
        public TimeCounter timer;
        public GameObject[] models;
    }

    static Material Mat(string name) => new Material(Shader.Find("Standard")) { name = name };

    /// <summary>
    /// Prefabs are inactive objects, so the templates themselves never run Start.
    /// </summary>
    static GameObject Prefab(string name) => SceneKit.Inactive(name);

    /// <summary>The Helix scene as it holds its objects, at the saved level, with the hub beside it.</summary>
    static Scene Build(int level = 1, int musicOn = 1)
    {
        // The level and music flag are written before the Helix root is activated, because the
        // tests expect the game to read both when it starts.
        PlayerPrefs.SetInt("HelixGame_CurrentLevel", level);
        PlayerPrefs.SetInt("HelixGame_IsMusicOn", musicOn);
        var s = new Scene { basic = Mat("basic"), death = Mat("death"), transparent = Mat("transparent") };
        Hub.Camera();
        Hub.Coins();
        Hub.Crystals();
        SceneKit.Make<ADMonoBehaviour>("ads");
        Hub.Maker();
        Hub.Select();
        Hub.Texts("LevelPassed_01", "LevelPassed_02", "Completed", "ReachLevel_01", "ReachLevel_02");
        Hub.Achievements(AchieveManager.TypeAchive.HelixLevelReached, AchieveManager.TypeAchive.TimeInGame, AchieveManager.TypeAchive.Daily_HelixLevelReached);
        s.timer = SceneKit.Make<TimeCounter>("time", t => t.saveTime = 1f);
        SceneKit.Make<SimpleInformer>("informer", i => { i.informerWindow = new GameObject("info"); i.labelInfo = Hub.Label("info"); });

        // The root stays inactive while every component on and under it is configured, so no Awake
        // or Start sees a half-filled field.
        GameObject root = SceneKit.Inactive("Helix");
        Transform r = root.transform;
        var rotate = new GameObject("rotate").transform; rotate.SetParent(r, false);
        GameObject cyl = new GameObject("cylinder"); cyl.transform.SetParent(rotate, false);
        s.cylinder = cyl.AddComponent<MeshRenderer>(); s.cylinder.sharedMaterial = Mat("cylinder");

        // A ring part: a mesh with its renderer, a body, a collider child and a point for a pickup.
        GameObject part = Prefab("part");
        // The part's body starts kinematic; the bounce test expects it to become non-kinematic
        // once its ring is thrown.
        SceneKit.Add<MeshFilter>(part); MeshRenderer pmr = SceneKit.Add<MeshRenderer>(part); Rigidbody prb = SceneKit.Add<Rigidbody>(part, b => b.isKinematic = true);
        MeshCollider pmc = SceneKit.Add<MeshCollider>(new GameObject("collider")); pmc.transform.SetParent(part.transform, false);
        var point = new GameObject("point").transform; point.SetParent(part.transform, false);
        TweenRotation tr = SceneKit.Add<TweenRotation>(part, t => t.enabled = false);
        // destroyAlpha of 0.3 is the alpha the immortal test expects on the transparent material
        // after a part is broken.
        SceneKit.Add<HelixPart>(part, p => { p.rb = prb; p.mr = pmr; p.mc = pmc; p.tweenRot = tr; p.pointForCrystal = point; p.destroyAlpha = 0.3f; });
        SceneKit.Make<MeshGenerator>("MeshGenerator", m => { m.partHeight = 0.5f; m.partPrefab = part; }, r);

        GameObject block = Prefab("block");
        ParticleSystem effect = SceneKit.Add<ParticleSystem>(new GameObject("throw effect")); effect.transform.SetParent(block.transform, false); effect.gameObject.SetActive(false);
        SceneKit.Add<HelixBlock>(block, b => { b.throwEffect = effect; b.timeDestroy = 1f; });
        SceneKit.Make<BlockGenerator>("BlockGenerator", g =>
        {
            // Ten degrees per angle unit makes 36 units a full circle (36 × 10 = 360). Each part
            // type draws its width from its min–max units, so a Death part spans 2 to 4 units, or
            // 20 to 40 degrees.
            g.blockPrefab = block; g.anglePerUnit = 10;
            g.typePart_Properties = new[]
            {
                new TypePart_Properties { typePart = TypePart.Empty, minAngleUnit = 3, maxAngleUnit = 5 },
                new TypePart_Properties { typePart = TypePart.Basic, minAngleUnit = 4, maxAngleUnit = 8, material = s.basic },
                new TypePart_Properties { typePart = TypePart.Death, minAngleUnit = 2, maxAngleUnit = 4, material = s.death },
            };
            g.chanceValues = new[] { new ChanceValuesForRandomize(), new ChanceValuesForRandomize(), new ChanceValuesForRandomize() };
        }, r);

        // Palette i steps several channels by 0.1 × i, so the four palettes all differ and a test
        // can tell which index the game chose.
        s.palettes = Enumerable.Range(0, 4).Select(i => new HelixColorSettings
        {
            basicPart = new Color(0.1f * i, 0.5f, 0.5f), deathPart = new Color(1f, 0.1f * i, 0f), cylinder = new Color(0.2f, 0.2f, 0.1f * i),
            backgroundTop = new Color(0.3f, 0.1f * i, 0.3f), backgroundBottom = new Color(0.1f * i, 0f, 0f), ball = new Color(0f, 0.1f * i, 1f),
        }).ToArray();
        s.background = SceneKit.Make<UI2DSprite>("background", null, r);
        // ColorsSettings gets the palettes and the materials and renderers it recolours; the tests
        // compare those colours with one palette.
        SceneKit.Make<ColorsSettings>("ColorsSettings", c => { c.colorSettings = s.palettes; c.basicTransparentMaterial = s.transparent; c.cylinder = s.cylinder; c.background = s.background; }, r);

        // The ball: two models, a body, the hit and fly particles and the splat it leaves.
        GameObject ballGo = SceneKit.Inactive("ball", r);
        // The ball starts 0.5 above the root, the height the fall and drop helpers measure from.
        ballGo.transform.localPosition = new Vector3(0, 0.5f, 0);
        // Only model 0 starts active; choosing a ball later switches which model is shown.
        s.models = Enumerable.Range(0, 2).Select(i => { var m = new GameObject("model" + i); m.transform.SetParent(ballGo.transform, false); m.AddComponent<MeshRenderer>().sharedMaterial = Mat("ball"); m.SetActive(i == 0); return m; }).ToArray();
        ParticleSystem hit = SceneKit.Make<ParticleSystem>("hit", null, ballGo.transform);
        ParticleSystem fly = SceneKit.Make<ParticleSystem>("fly", null, ballGo.transform);
        GameObject blot = Prefab("blot"); SceneKit.Add<SpriteRenderer>(blot); SceneKit.Add<Blot>(blot);
        // flyDistanceStartRed 7 and flyDistanceEndRed 10 bound the fall that turns the ball red;
        // the long-fall test drops 7.28 units to cross the first of these.
        s.ball = SceneKit.Add<HelixBall>(ballGo, b =>
        {
            b.rb = ballGo.AddComponent<Rigidbody>(); b.models = s.models; b.currentModel = s.models[0]; b.mr = s.models[0].GetComponent<MeshRenderer>();
            b.particleHit = hit; b.particleFly = fly; b.tweenScale = ballGo.AddComponent<TweenScale>(); b.blotPrefab = blot;
            b.soundHit = ballGo.AddComponent<AudioSource>(); b.forceUp = 300f; b.maxVelocityMagnitude = 50f;
            b.flyDistanceStartRed = 7f; b.flyDistanceEndRed = 10f; b.isNeedVibrateOnHit = true; b.timeVibrateMS = 20; b.immortalTimeVibrateMS = 60;
        });
        // The ball object is activated only after HelixBall has every field set.
        ballGo.SetActive(true);
        SceneKit.Make<HelixCamera>("camera", c => c.ball = ballGo.transform, r);

        GameObject reward = Prefab("reward");
        UILabel rewardLabel = SceneKit.Add<UILabel>(reward);
        SceneKit.Add<HelixReward>(reward, h => h.label = rewardLabel);
        // Both pickups get trigger colliders because the tests deliver them through
        // OnTriggerEnter.
        GameObject crystal = Prefab("crystal"); SceneKit.Add<SphereCollider>(crystal, c => c.isTrigger = true); SceneKit.Add<HelixBonus>(crystal, b => b.bonusType = HelixBonus_Type.Crystal);
        GameObject immortal = Prefab("immortal"); SceneKit.Add<SphereCollider>(immortal, c => c.isTrigger = true); SceneKit.Add<HelixBonus>(immortal, b => b.bonusType = HelixBonus_Type.Immortal);

        GameObject lose = SceneKit.Inactive("lose", r);
        Hub.Label("Label_TapToRestart", lose.transform);
        GameObject secondChance = SceneKit.Inactive("second chance", r);
        s.revive = SceneKit.Make<HelixSecondChanceTBI>("revive", t => { t.rewardType = TypeOfReward.Video; t.itemIndex = 80; t.waitTime = 600; }, secondChance.transform);
        GameObject music = SceneKit.Inactive("music", r);
        GameObject btnMusic = SceneKit.Inactive("btn music", r);
        // The Tab sprites are named on and off so the music test can read which one is showing.
        SceneKit.Add<UI2DSprite>(btnMusic); SceneKit.Add<Tab>(btnMusic, t => { t.spriteOn = new Sprite { name = "on" }; t.spriteOff = new Sprite { name = "off" }; });
        RVC_Checker checker = SceneKit.Make<RVC_Checker>("checker", null, r);
        SceneKit.Make<HelixHelper>("helper", h => { h.objectsDisableInMaker = new GameObject[0]; h.makeContainers = new GameObject[0]; h.rvcWindows = new GameObject[0]; }, r);

        s.game = SceneKit.Add<HelixGame>(root, g =>
        {
            g.helixGameObj = new GameObject("game"); g.helixGameObjUI = new GameObject("ui");
            g.distanceBetweenBlocks = Gap; g.cylinder = cyl.transform; g.rotateObject = rotate;
            // rotateSpeed 1000 scales the drag, and maxRotateSpeed 360 caps the turn in degrees a
            // second; with 0.02 s frames that cap is 7.2 degrees a frame.
            g.rotateSpeed = 1000f; g.maxRotateSpeed = 360f; g.ball = s.ball; g.offsetCheckHeight = -1f;
            g.rewardPrefab = reward; g.rewardsParent = new GameObject("rewards").transform;
            // The current-level sprite is yellow and the next-level sprite gray, so the win test
            // can see the next one turn yellow.
            g.progressBar = SceneKit.Make<UI2DSprite>("progress"); g.spriteCurLevel = SceneKit.Make<UI2DSprite>("cur", c => c.color = Color.yellow); g.spriteNextLevel = SceneKit.Make<UI2DSprite>("next", c => c.color = Color.gray);
            g.labelCurLevel = Hub.Label("cur level"); g.labelNextLevel = Hub.Label("next level");
            g.gameOverWindowLose = lose; g.gameOverWindowWin = SceneKit.Inactive("win", r); g.percentLabel = Hub.Label("percent"); g.winLabel = Hub.Label("win label");
            g.winTweenPos = SceneKit.Make<TweenPosition>("win pos"); g.winTweenAlpha = SceneKit.Make<TweenAlpha>("win alpha");
            g.soundImmortalBallDestroy = SceneKit.Make<AudioSource>("immortal sound"); g.soundThrowBlock = SceneKit.Make<AudioSource>("throw sound"); g.soundWin = SceneKit.Make<AudioSource>("win sound");
            g.btnMusic = btnMusic; g.musicAudioSource = SceneKit.Add<AudioSource>(music); g.musicClips = new[] { new AudioClip { name = "tune" } };
            g.fireworksParticles = new[] { SceneKit.Make<ParticleSystem>("fireworks") };
            g.helixSecondChanceTBI = s.revive; g.secondChanceWindow = secondChance; g.tweenFill = SceneKit.Make<TweenFill>("fill");
            g.btnOpenSelect = SceneKit.Inactive("btn select", r); g.transformForSwimmingObjectsController = new GameObject("swim point").transform;
            g.ballSelect = SceneKit.Inactive("ball select", r); g.makeContainers = new GameObject[0];
            g.pointsOnSphere = new[] { new GameObject("p0").transform };
            g.crystalPrefab = crystal; g.bonusImmortalPrefab = immortal; g.rvc_checker = checker;
        });
        // Activating the root lets Start run with the saved level, and the stepped frame makes the
        // first rings exist before Build returns.
        root.SetActive(true);
        Host.Step();
        return s;
    }

    /// <summary>
    /// Takes a ring by its index in the game's live list; index 0 is the highest ring.
    /// </summary>
    static HelixBlock Ring(Scene s, int i) => s.game.blocks[i];

    /// <summary>The ball comes down to just above the ring, bouncing on the way (no long fall);
    /// the rings above it go and new ones are built.</summary>
    static void DropTo(Scene s, HelixBlock ring)
    {
        s.ball.oldY = 0;
        Vector3 p = s.ball.transform.position;
        s.ball.transform.position = new Vector3(p.x, ring.transform.position.y + 0.5f, p.z);
        // Two frames are stepped so the game's per-frame checks see the new height before the
        // caller looks at the rings.
        Host.Step();
        Host.Step();
    }

    /// <summary>
    /// Builds a Collision by hand, with the part's mesh collider and one contact at the part's
    /// position, and sends it straight to the ball. The hit then needs no physics step and lands on
    /// exactly the chosen part.
    /// </summary>
    static void Hit(Scene s, HelixPart part)
    {
        var c = new Collision { collider = part.mc, contacts = new[] { new ContactPoint { point = part.transform.position } } };
        s.ball.SendMessage("OnCollisionEnter", c);
    }

    /// <summary>
    /// Returns the first part whose death flag matches, and throws when the ring has no part of
    /// that kind.
    /// </summary>
    static HelixPart PartOf(HelixBlock ring, bool death) => ring.partsInBlock.First(p => p.isDeath == death);

    /// <summary>
    /// Skips ring 0 because the top ring has no death part, and throws when no lower ring has one.
    /// </summary>
    static HelixBlock RingWithDeath(Scene s) => s.game.blocks.Skip(1).First(b => b.partsInBlock.Any(p => p.isDeath));

    [Fact]
    public void BtnHelixGame_LoadsTheSceneAdditivelyOnce()
    {
        Host.Reset();
        int built = 0;
        Host.AddScene("Hub", () => { });
        Host.AddScene("HelixGame", () => built++);
        SceneManager.LoadScene("Hub");
        // minigameLoaded is static, so it is cleared here to keep an earlier test's load from
        // affecting this one.
        BroGame.minigameLoaded = false;
        GameObject hubObject = new GameObject("hub object");
        BtnHelixGame btn = SceneKit.Make<BtnHelixGame>("btn", b => b.scene = "HelixGame");

        // Two clicks in one frame are expected to build the scene only once.
        btn.gameObject.SendMessage("OnClick");
        btn.gameObject.SendMessage("OnClick");
        Host.Step();

        Assert.Equal(1, built);
        // The hub object still exists after the load, which shows the scene was added beside the
        // hub rather than replacing it.
        Assert.True(hubObject != null);
    }

    [Fact]
    public void Start_SetsUpTheSavedLevelAndCountsPlayTime()
    {
        Host.Reset();
        Scene s = Build(level: 4);

        // Level 4: 15 + 2 rings, palette (4 + 2) % 4, six coins a ring.
        Assert.Equal(17, s.game.maxBlockInTower);
        Assert.Equal(6, s.game.rewardPerBlock);
        Assert.Equal("5", s.game.labelNextLevel.text);
        // 17 rings × 3 × 0.5 gives a cylinder height of 25.5.
        Assert.Equal(17 * Gap * 0.5f, s.game.cylinder.localScale.y, 3);
        HelixColorSettings palette = s.palettes[2];
        Assert.Equal(palette.basicPart, s.basic.color);
        Assert.Equal(palette.cylinder, s.cylinder.sharedMaterial.color);
        Assert.Equal(palette.backgroundTop, s.background.gradientTop);
        Assert.Equal(palette.ball, s.ball.mr.material.color);

        // The first ten rings, one gap apart; the top one at its fixed turn, the others at random.
        Assert.Equal(10, s.game.blocks.Count);
        Assert.Equal(-9 * Gap, Ring(s, 9).transform.position.y, 3);
        Assert.Equal(150f, Ring(s, 0).transform.eulerAngles.y, 2);
        Assert.Equal(4f, Hub.AchieveLevel(AchieveManager.TypeAchive.HelixLevelReached));

        Assert.Equal(TimeCounterType.InHelixGame, s.timer.type);
        // With saveTime at 1, one save has happened after 1.1 s, so about one second is recorded
        // in the TimeInGame achievement.
        Host.Run(1.1f);
        Assert.InRange(Hub.AchieveLevel(AchieveManager.TypeAchive.TimeInGame), 1f, 1.2f);
    }

    [Fact]
    public void Rings_AreMadeOfWeightedPartsWithTheirMeshesAndMaterials()
    {
        Host.Reset();
        Scene s = Build(level: 200);

        foreach (HelixBlock ring in s.game.blocks)
        {
            foreach (HelixPart p in ring.partsInBlock)
            {
                Mesh mesh = p.GetComponent<MeshFilter>().mesh;
                // The test counts 18 vertices as one angle unit, so a part's vertex count divided
                // by 18 gives its width in units.
                Assert.Equal(0, mesh.vertexCount % 18);
                Assert.Same(mesh, p.mc.sharedMesh);
                Assert.Same(p.isDeath ? s.death : s.basic, p.mr.sharedMaterial);
            }
            // A ring spans at most the 36 units of a circle.
            Assert.InRange(ring.partsInBlock.Sum(p => p.GetComponent<MeshFilter>().mesh.vertexCount / 18), 1, 36);
        }
        // The top ring is safe; at level 200 the death weight is at its cap of 20 against 10.
        Assert.DoesNotContain(Ring(s, 0).partsInBlock, p => p.isDeath);
        Assert.True(s.game.blocks.Skip(1).Count(b => b.partsInBlock.Any(p => p.isDeath)) >= 5);

        // A pickup goes on a safe part only.
        HelixBlock deadly = RingWithDeath(s);
        // Ten spawns on the same deadly ring check the placement choice again and again.
        for (int i = 0; i < 10; i++)
            s.game.SpawnPrefabOnBlock(s.game.crystalPrefab, deadly);
        HelixBonus[] pickups = deadly.GetComponentsInChildren<HelixBonus>();
        Assert.Equal(10, pickups.Length);
        // A pickup's parent is the part's point, and the point's parent is the part itself.
        Assert.All(pickups, b => Assert.False(b.transform.parent.parent.GetComponent<HelixPart>().isDeath));
    }

    [Fact]
    public void OneFingerSwipe_TurnsTheTowerWithinItsTopSpeed()
    {
        Host.Reset();
        Scene s = Build();
        Transform tower = s.game.rotateObject;
        // One touch counts as one finger, and the drag is read from the mouse position.
        Input.touches = new[] { new Touch() };
        Input.mousePosition = new Vector3(Screen.width * 0.25f, 500);
        Host.Step();
        Input.mousePosition = new Vector3(Screen.width * 0.5f, 500);
        Host.Step();
        // A quarter of the screen at 1000 a frame of 0.02 s: 5 degrees.
        Assert.Equal(5f, tower.eulerAngles.y, 2);

        // A fast flick is held to 360 degrees a second.
        Input.mousePosition = new Vector3(Screen.width * 0.95f, 500);
        // Moving 0.45 of the screen would turn 0.45 × 1000 × 0.02 = 9 degrees, but the cap allows
        // 7.2, so the tower ends at 5 + 7.2 = 12.2.
        Host.Step();
        Assert.Equal(12.2f, tower.eulerAngles.y, 2);

        // Two fingers turn nothing and start a new drag.
        Input.touches = new[] { new Touch(), new Touch() };
        // This jump to 0.1 happens with two fingers down; the next frame has one finger and no
        // movement, so the jump never turns the tower.
        Input.mousePosition = new Vector3(Screen.width * 0.1f, 500);
        Host.Step();
        Input.touches = new[] { new Touch() };
        Host.Step();
        Assert.Equal(12.2f, tower.eulerAngles.y, 2);
    }

    [Fact]
    public void Bounce_LeavesASplatAndPassingARingPaysAndBuildsTheNext()
    {
        Host.Reset();
        Scene s = Build();
        HelixPart basic = PartOf(Ring(s, 0), death: false);

        Hit(s, basic);
        Assert.True(s.ball.rb.velocity.y > 0f);
        Blot splat = basic.GetComponentInChildren<Blot>();
        Assert.Equal(s.ball.basicColor, splat.GetComponent<SpriteRenderer>().color);
        Assert.True(s.ball.soundHit.isPlaying);
        // The ball has isNeedVibrateOnHit set, so one hit gives one vibration.
        Assert.Equal(1, Handheld.vibrations);

        HelixBlock first = Ring(s, 0);
        DropTo(s, Ring(s, 1));
        Assert.True(first.isThrow);
        Assert.False(basic.rb.isKinematic);
        // Passing one ring at level 1 pays 6 coins into "shopcurrency".
        Assert.Equal(6, PlayerPrefs.GetInt("shopcurrency"));
        Assert.Equal("+ 6", s.game.rewardsParent.GetComponentInChildren<HelixReward>().label.text);
        // The passed ring leaves the top and one new ring is added at the bottom, at -10 × 3 =
        // -30, so the count stays 10.
        Assert.Equal(10, s.game.blocks.Count);
        Assert.Equal(-10 * Gap, s.game.blocks[9].transform.position.y, 3);
        Assert.Equal(1f / 14f, s.game.progressBar.fillAmount, 4);

        // The ring's timeDestroy is 1 s, so after 1.1 s the thrown ring and its reward label are
        // both gone.
        Host.Run(1.1f);
        Assert.True(first == null);
        Assert.Null(s.game.rewardsParent.GetComponentInChildren<HelixReward>());
    }

    [Fact]
    public void LongFall_TurnsTheBallImmortalAndItBreaksTheRingItHits()
    {
        Host.Reset();
        Scene s = Build(level: 200);
        HelixBlock ring = Ring(s, 2);
        // If ring 2 has no death part, a normal part is used instead, since an immortal ball is
        // expected to break whatever it hits.
        HelixPart deadly = ring.partsInBlock.FirstOrDefault(p => p.isDeath) ?? PartOf(ring, death: false);

        // From 0.5 down past two rings to just above the third: past the start of red at seven.
        for (int i = 1; i <= 14; i++)
        {
            // Fourteen steps of 0.52 give a fall of 7.28: past the red start of 7 but short of the
            // end at 10.
            s.ball.transform.position = new Vector3(0, 0.5f - 0.52f * i, 0);
            Host.Step();
        }
        Assert.True(s.ball.isImmortal);
        Assert.NotEqual(s.ball.basicColor, s.ball.mr.material.color);

        Hit(s, deadly);
        Assert.True(ring.isThrow);
        Assert.False(s.game.gameOverWindowLose.activeSelf);
        Assert.True(s.game.soundImmortalBallDestroy.isPlaying);
        Assert.Same(s.transparent, deadly.mr.sharedMaterial);
        Assert.Equal(0.3f, s.transparent.color.a, 3);
        Assert.Equal(3 * s.game.rewardPerBlock, PlayerPrefs.GetInt("shopcurrency"));
    }

    [Fact]
    public void Pickups_ACrystalAddsOneAndTheImmortalBonusThrowsTheNextRings()
    {
        Host.Reset();
        Scene s = Build();
        // The pickup is a copy of the crystal prefab, sent to the ball as a trigger with no
        // physics involved.
        GameObject crystal = Object.Instantiate(s.game.crystalPrefab);
        s.ball.SendMessage("OnTriggerEnter", crystal.GetComponent<Collider>());
        Host.Step();
        Assert.Equal(1, PlayerPrefs.GetInt("CustomCurrencyValue"));
        Assert.True(crystal == null);

        // At level 1 the test expects exactly one immortal pickup among the rings; Single throws
        // if there are none or more than one.
        HelixBonus immortal = s.game.blocks.SelectMany(b => b.GetComponentsInChildren<HelixBonus>()).Single();
        Assert.Equal(HelixBonus_Type.Immortal, immortal.bonusType);
        Assert.False(immortal.transform.parent.parent.GetComponent<HelixPart>().isDeath);
        HelixBlock[] next = s.game.blocks.Take(4).ToArray();
        s.ball.SendMessage("OnTriggerEnter", immortal.GetComponent<Collider>());
        // After 0.6 s the next four rings are expected to be thrown and the fifth not, paying 4 ×
        // 6 = 24 coins.
        Host.Run(0.6f);

        Assert.All(next, b => Assert.True(b.isThrow));
        Assert.False(s.game.blocks[4].isThrow);
        Assert.Equal(4 * 6, PlayerPrefs.GetInt("shopcurrency"));
        Host.Step();
        Assert.True(s.ball.isImmortal);
    }

    [Fact]
    public void DeathPart_ShowsTheLoseWindowWithThePercentagePassed()
    {
        Host.Reset();
        Scene s = Build(level: 100);
        HelixBlock ring = RingWithDeath(s);
        // The ring's index equals the number of rings the ball passes to reach it.
        int passed = s.game.blocks.IndexOf(ring);
        DropTo(s, ring);

        Hit(s, PartOf(ring, death: true));

        Assert.False(s.game.isStarted);
        Assert.True(s.game.gameOverWindowLose.activeSelf);
        // The percentage uses integer division: for example, 3 rings passed gives 300 / 51 = 5, so
        // "5% Completed".
        Assert.Equal(passed * 100 / 51 + "% Completed", s.game.percentLabel.text);
        // Five rings passed or fewer: no revive offered.
        Assert.Equal(passed > 5, s.game.secondChanceWindow.activeSelf);

        // Reset is expected to close the lose window, restart the round and rebuild ten rings.
        s.game.BtnReset();
        Host.Step();
        Assert.False(s.game.gameOverWindowLose.activeSelf);
        Assert.True(s.game.isStarted);
        Assert.Equal(10, s.game.blocks.Count);
    }

    [Fact]
    public void Revive_AfterTheVideoMakesTheKillingRingSafeAndPlayGoesOn()
    {
        Host.Reset();
        Scene s = Build(level: 100);
        // Each drop to ring 1 passes one ring, so six drops push the count past the five needed
        // for a revive offer.
        for (int i = 1; i <= 6; i++)
            DropTo(s, Ring(s, 1));
        HelixBlock ring = RingWithDeath(s);
        DropTo(s, ring);
        HelixPart[] deadly = ring.partsInBlock.Where(p => p.isDeath).ToArray();

        Hit(s, deadly[0]);
        Assert.True(s.game.secondChanceWindow.activeSelf);
        Assert.True(s.game.gameOverWindowLose.activeSelf);

        // Clicking the revive is expected to finish within two frames and resume the round.
        s.revive.gameObject.SendMessage("OnClick");
        Host.Step();
        Host.Step();

        Assert.True(s.game.isStarted);
        Assert.False(s.game.secondChanceWindow.activeSelf);
        Assert.False(s.game.gameOverWindowLose.activeSelf);
        Assert.All(deadly, p => { Assert.False(p.isDeath); Assert.Same(s.basic, p.mr.sharedMaterial); });
        Assert.False(s.ball.rb.isKinematic);

        // Once a round, and not again while the video waits.
        Hit(s, PartOf(RingWithDeath(s), death: true));
        Assert.False(s.game.secondChanceWindow.activeSelf);
        Assert.True(s.game.gameOverWindowLose.activeSelf);
    }

    [Fact]
    public void LastRing_WinsALevelACrystalAndTheDailyAchievementThenNextLevelRebuilds()
    {
        Host.Reset();
        Scene s = Build(level: 1);
        // Keeps passing ring 1 until the last ring in the list is marked as the level's last one.
        while (!s.game.blocks.Last().isLast)
            DropTo(s, Ring(s, 1));
        HelixBlock last = s.game.blocks.Last();
        DropTo(s, last);
        Assert.Equal(14, s.game.blocksWasPassed);
        Assert.DoesNotContain(last.partsInBlock, p => p.isDeath);

        Hit(s, last.partsInBlock[0]);

        Assert.True(s.game.gameOverWindowWin.activeSelf);
        Assert.Equal("LevelPassed_01  1  LevelPassed_02", s.game.winLabel.text);
        // Winning level 1 saves level 2 and adds one crystal and one daily achievement level.
        Assert.Equal(2, PlayerPrefs.GetInt("HelixGame_CurrentLevel"));
        Assert.Equal(1, PlayerPrefs.GetInt("CustomCurrencyValue"));
        Assert.Equal(1f, Hub.AchieveLevel(AchieveManager.TypeAchive.Daily_HelixLevelReached));
        Assert.Equal(Color.yellow, s.game.spriteNextLevel.color);

        s.game.ResetGameAfterWin();
        Host.Step();
        Assert.False(s.game.gameOverWindowWin.activeSelf);
        Assert.Equal("2", s.game.labelCurLevel.text);
        // Level 2 is expected to give 16 rings and, by the same rule as level 4's, palette (2 + 2)
        // % 4 = 0.
        Assert.Equal(16, s.game.maxBlockInTower);
        Assert.Equal(10, s.game.blocks.Count);
        Assert.Equal(s.palettes[0].basicPart, s.basic.color);
        // The old last ring is gone within 0.1 s after the rebuild.
        Host.Run(0.1f);
        Assert.True(last == null);
    }

    [Fact]
    public void PreparedBall_LockedBelowItsLevelElseTakenAndANegativeModelRollsFree()
    {
        Host.Reset();
        Scene s = Build(level: 3);
        Material gold = Mat("gold");
        // Makes a ball choice of the LevelReached kind, so unlockValue is the level the player
        // must reach.
        HelixSelectBall Choice(int model, float unlock, bool basic) => SceneKit.Make<HelixSelectBall>("choice", b =>
        {
            b.ballModel = model; b.material = gold; b.color = Color.magenta; b.isNeedUseBasicColor = basic; b.type = HelixBallLockType.LevelReached;
            b.unlockValue = unlock; b.colorLocked = Color.black; b.colorUnlocked = Color.white; b.spriteBall = SceneKit.Make<UI2DSprite>("sprite");
        });

        // Unlock level 5 is above the saved level 3, so the choice shows black, and selecting it
        // only fills the informer while model 0 stays on.
        HelixSelectBall locked = Choice(1, 5, false);
        Assert.Equal(Color.black, locked.spriteBall.color);
        locked.SelectThisBall();
        Assert.Equal("ReachLevel_01  5  ReachLevel_02", SimpleInformer.Instance.labelInfo.text);
        Assert.True(s.models[0].activeSelf);

        // The ball select window is opened first so the test can see that a successful choice
        // closes it and starts the round.
        s.game.ballSelect.SetActive(true);
        Choice(1, 3, false).SelectThisBall();
        Assert.True(s.models[1].activeSelf && !s.models[0].activeSelf);
        Assert.Same(gold, s.ball.mr.sharedMaterial);
        Assert.Equal(Color.magenta, gold.color);
        Assert.Equal(Color.magenta, s.ball.basicColor);
        Assert.True(s.game.isStarted && !s.game.ballSelect.activeSelf);

        // A negative model shows the first and lets the ball roll; a basic-coloured ball takes the palette's colour.
        Choice(-1, 0, true).SelectThisBall();
        Assert.True(s.models[0].activeSelf);
        Assert.Equal(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ, s.ball.rb.constraints);
        Assert.Equal(s.palettes[1].ball, s.ball.basicColor);
    }

    [Fact]
    public void MakerBall_TakesTheSlimesLookAndInterstitialsShowOnlyOutsideTheMaker()
    {
        Host.Reset();
        Scene s = Build();
        OsuTests.Slime();
        Host.Step();
        Material white = Mat("white");
        // The white-material path and names are set so "White/w1" resolves to this test's
        // material.
        BroSelect.Instance.resourcePath_mode_4_Materials = "White/";
        BroSelect.Instance.materialsNames_WhiteMode4 = new[] { "w0", "w1" };
        Host.AddResource("White/w1", white);
        SlimeMaker.Instance.currentMakeMode = MakeMode.M1_HelixBall;
        s.game.ShowIntBanner();
        // In the M1_HelixBall make mode no interstitial is shown.
        Assert.Equal(0, GoogleMobileAds.Api.InterstitialAd.shownCount);

        SceneKit.Make<UserSlime>("user slime", u => u.SetSlimeSettings(1, 1, -1, 0, 0)).LoadSlime();
        Assert.Same(white, s.ball.mr.sharedMaterial);
        Assert.Equal(Color.blue, white.color);
        Assert.Equal(Color.blue, s.ball.basicColor);
        Assert.False(BroGame.Instance.activeGameItem.activeSelf);
        Assert.True(s.game.isStarted);
        // The maker colour survives a reset.
        s.game.BtnReset();
        Assert.Equal(Color.blue, s.ball.basicColor);

        s.game.ShowIntBanner();
        Assert.Equal(1, GoogleMobileAds.Api.InterstitialAd.shownCount);
        // Interstitials show after closing the maker but not while it is open, so the count goes
        // from 1 to 2 only after CloseMakeAndSelect.
        s.game.OpenMaker();
        s.game.ShowIntBanner();
        Assert.Equal(1, GoogleMobileAds.Api.InterstitialAd.shownCount);
        s.game.CloseMakeAndSelect();
        s.game.ShowIntBanner();
        Assert.Equal(2, GoogleMobileAds.Api.InterstitialAd.shownCount);
    }

    [Fact]
    public void MusicToggle_IsSavedAndHeldOnTheNextStart()
    {
        Host.Reset();
        // Starting with music off leaves the music object inactive and the button on its off
        // sprite.
        Scene s = Build(musicOn: 0);
        Assert.False(s.game.musicAudioSource.gameObject.activeSelf);
        Assert.Equal("off", s.game.btnMusic.GetComponent<UI2DSprite>().sprite2D.name);

        s.game.BtnMusic();
        Assert.Equal(1, PlayerPrefs.GetInt("HelixGame_IsMusicOn"));
        Assert.True(s.game.musicAudioSource.isPlaying);
        Assert.Equal("on", s.game.btnMusic.GetComponent<UI2DSprite>().sprite2D.name);

        s.game.BtnMusic();
        // After music is switched back off, BtnGame leaves the saved flag at 0 and the music
        // object inactive.
        s.game.BtnGame();
        Assert.Equal(0, PlayerPrefs.GetInt("HelixGame_IsMusicOn"));
        Assert.False(s.game.musicAudioSource.gameObject.activeSelf);
    }
}
