/*
 * Builds small scenes for the game's meta systems and checks their behaviour: achievements and
 * daily achievements, the free or paid bonus wheel, the currency exchanger, the rating prompt and
 * language texts. Each test calls Host.Reset(), then may seed PlayerPrefs, then builds its scene
 * through one of the static helpers (Achievements, Wheel, Exchanger, Rating, Texts). It then
 * drives time with Host.Step or Host.Run and reads results back from components and PlayerPrefs.
 * Wheel builds on Achievements, so spins also move the SpinWheel achievement, and Achievements and
 * Exchanger both call Texts first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pet;
using UnityEngine;
using Xunit;
using Kind = AchieveManager.TypeAchive;

public class MetaTests
{
    static readonly Kind[] dailyTypes = { Kind.Daily_MakeSlime, Kind.Daily_SpinWheel, Kind.Daily_TimeInGame, Kind.Daily_CollectMoney };

    // The texts in the order of StreamingAssets/LanguageTexts.txt, with their Russian in the scene.
    static LanguageTexts Texts()
    {
        // Six named texts plus Achievement_0 through Achievement_22 (the loop bound is inclusive,
        // so 23 entries) give 29 texts in all.
        var names = new List<string> { "LevelPassed_01", "LevelPassed_02", "Completed", "ReachLevel_01", "ReachLevel_02", "Change" };
        for (int i = 0; i <= 22; i++) names.Add("Achievement_" + i);
        return SceneKit.Make<LanguageTexts>("LanguageTexts",
            t => t.texts = names.Select(n => new LanguageText { name = n, russian = "ru " + n }).ToArray());
    }

    /// <summary>
    /// Every info gets the same five rewards, 100 to 500, whatever the number of levels. Dailies
    /// pass only two levels, 1000 and 2000.
    /// </summary>
    static AchieveManager.AchieveInfo Info(Kind type, AchieveManager.TypeRewardAchieve reward, params float[] levels) =>
        new AchieveManager.AchieveInfo { typeAchive = type, typeReward = reward, levels = levels, rewards = new[] { 100, 200, 300, 400, 500 } };

    // The hub's achievements window, its badge and what they need: texts, coins and crystals.
    static AchieveManager Achievements(out GameObject badge)
    {
        // Wallet balances start at zero, so every paid reward later shows up as an exact amount.
        Texts();
        Wallet.Coins(0);
        Wallet.Crystals(0);
        SceneKit.Make<OptimHelper>("OptimHelper", o => { o.forRVC_1 = new Optim_Select[0]; o.forRVC_2 = new Optim_Make[0]; });
        SceneKit.Make<IndicatorController>("Indicators");
        badge = new GameObject("Badge");
        // A lambda cannot capture an out parameter, so the badge is copied into a local before
        // AB_Indicator's setup uses it as the indicator icon.
        GameObject icon = badge;
        SceneKit.Make<AB_Indicator>("BtnAchievements", a => a.indicatorIcon = icon);

        // The row template is made inactive while its parts are attached. The bar is switched on
        // separately so its own activeSelf is true under the inactive row.
        GameObject row = SceneKit.Inactive("Achieve");
        GameObject bar = SceneKit.Inactive("Bar", row.transform);
        bar.SetActive(true);
        // Arrays of length five match the five levels and rewards that permanent achievements
        // carry. The dots are five inactive children, one per level.
        SceneKit.Add<Achieve>(row, a =>
        {
            a.levels = new float[5];
            a.rewards = new int[5];
            a.icon = SceneKit.Make<UI2DSprite>("Icon", null, row.transform);
            a.label = SceneKit.Make<UILabel>("Label", null, row.transform);
            a.rewardAmount = SceneKit.Make<UILabel>("Reward", null, row.transform);
            a.statusFill = SceneKit.Make<UI2DSprite>("Fill", null, bar.transform);
            a.dots = Enumerable.Range(0, 5).Select(i => SceneKit.Inactive("Dot" + i, row.transform)).ToArray();
            a.btnGetParent = new GameObject("GetParent");
            a.btnGetParent.transform.SetParent(row.transform, false);
            a.btnGet = new GameObject("BtnGet");
            a.btnGet.transform.SetParent(a.btnGetParent.transform, false);
            a.currencyIcon = SceneKit.Make<UI2DSprite>("Currency", null, row.transform);
        });
        GameObject window = new GameObject("AchievementsWindow");
        // The window gets three named children and starts hidden, so it is built but not shown
        // during setup.
        foreach (string child in new[] { "Rate", "More", "Privacy Policy" }) new GameObject(child).transform.SetParent(window.transform, false);
        window.SetActive(false);

        AchieveManager manager = SceneKit.Make<AchieveManager>("AchieveManager", m =>
        {
            // One template serves both permanent and daily rows.
            m.achievePrefab = row;
            m.dailyAchievePrefab = row;
            m.achievementsWindow = window;
            m.achievesGrid = SceneKit.Make<UIGrid>("Grid");
            // Both row arrays start empty. The manager fills them while building the list, which
            // Row later searches.
            m.achieves = new Achieve[0];
            m.achieves_Daily = new Achieve[0];
            m.spriteMoney = new Sprite { name = "coin" };
            m.spriteCrystal = new Sprite { name = "crystal" };
            m.achieveInfos = new List<AchieveManager.AchieveInfo>
            {
                Info(Kind.MakeSlime, AchieveManager.TypeRewardAchieve.Money, 1, 3, 5, 10, 20),
                Info(Kind.CollectCrystal, AchieveManager.TypeRewardAchieve.Cristal, 10, 20, 30, 40, 50),
                Info(Kind.TimeInGame, AchieveManager.TypeRewardAchieve.Money, 60, 120, 180, 240, 300),
                Info(Kind.SpinWheel, AchieveManager.TypeRewardAchieve.Money, 5, 10, 15, 20, 25),
            };
            m.allDailyAchieveInfos = dailyTypes.Select(t => Info(t, AchieveManager.TypeRewardAchieve.Money, 1000, 2000)).ToList();
        });
        // Runs the host for 0.1 s before returning. The tests then read state built during that
        // run, such as the grid's children and the saved daily date.
        Host.Run(0.1f);
        return manager;
    }

    /// <summary>
    /// Looks in the permanent rows first, then the dailies. First throws if no row of that kind was
    /// built.
    /// </summary>
    static Achieve Row(AchieveManager manager, Kind type) => manager.achieves.Concat(manager.achieves_Daily).First(a => a.type == type);

    [Fact]
    public void Achievements_BuildTheListAndPickThreeDailies()
    {
        Host.Reset();
        AchieveManager manager = Achievements(out _);

        // The seven grid rows are the four permanent achievements plus three dailies.
        Assert.Equal(7, manager.achievesGrid.transform.childCount);
        Assert.Equal("Make slimes: 0/1", Row(manager, Kind.MakeSlime).label.text);
        // TimeInGame's first level of 60 is printed as a clock, 0:01:00.
        Assert.Equal("Time in games: 0:00:00/0:01:00", Row(manager, Kind.TimeInGame).label.text);
        // CollectCrystal's Cristal reward type selects the crystal sprite for the row's currency
        // icon.
        Assert.Same(manager.spriteCrystal, Row(manager, Kind.CollectCrystal).currencyIcon.sprite2D);
        // Three of the four daily kinds are drawn, with no repeats.
        Assert.Equal(3, manager.achieves_Daily.Select(a => a.type).Distinct().Count());
        var names = new Dictionary<Kind, string> { [Kind.Daily_MakeSlime] = "Make slimes", [Kind.Daily_SpinWheel] = "Spin the wheel",
            [Kind.Daily_TimeInGame] = "Time in games", [Kind.Daily_CollectMoney] = "Collect coins" };
        foreach (Achieve daily in manager.achieves_Daily) Assert.Equal(names[daily.type], daily.achieveName);
        // The draw date is stored as DateTime.ToBinary() in string form, so it is read back
        // through Convert.ToInt64 and FromBinary.
        DateTime saved = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("Current Daily Achieve Date")));
        Assert.Equal(DateTime.Today, saved.Date);
    }

    [Fact]
    public void Dailies_StayForTheDayAndAreDrawnAfreshOnANewDay()
    {
        Host.Reset();
        // Seeding today's date together with three saved indices makes the manager reuse the
        // stored draw instead of drawing anew.
        PlayerPrefs.SetString("Current Daily Achieve Date", DateTime.Now.ToBinary().ToString());
        int[] picks = { 3, 1, 0 };
        for (int i = 0; i < 3; i++) PlayerPrefs.SetInt("CurrentDailyAchieveInfosNum_" + i, picks[i]);
        // The stored progress of 2 against the first daily level of 1000 gives the label "Collect
        // coins: 2/1000".
        PlayerPrefs.SetFloat("achieve_level_Daily_CollectMoney", 2);
        AchieveManager manager = Achievements(out _);
        Assert.Equal(new[] { Kind.Daily_CollectMoney, Kind.Daily_SpinWheel, Kind.Daily_MakeSlime }, manager.achieves_Daily.Select(a => a.type));
        Assert.Equal("Collect coins: 2/1000", Row(manager, Kind.Daily_CollectMoney).label.text);

        Host.Reset();
        // A date from yesterday forces a fresh draw.
        PlayerPrefs.SetString("Current Daily Achieve Date", DateTime.Now.AddDays(-1).ToBinary().ToString());
        // Every daily kind starts at level 5. Afterwards exactly three read 0, so the three drawn
        // kinds are reset while the undrawn one keeps its 5.
        foreach (Kind t in dailyTypes) PlayerPrefs.SetFloat("achieve_level_" + t, 5);
        Achievements(out _);
        Assert.Equal(3, dailyTypes.Count(t => PlayerPrefs.GetFloat("achieve_level_" + t) == 0));
        DateTime saved = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("Current Daily Achieve Date")));
        Assert.Equal(DateTime.Today, saved.Date);
    }

    [Fact]
    public void Achievement_AdvancesShowsTheBadgeAndPaysItsStep()
    {
        Host.Reset();
        AchieveManager manager = Achievements(out GameObject badge);
        Achieve makeSlime = Row(manager, Kind.MakeSlime);
        Assert.False(makeSlime.btnGet.activeSelf);
        Assert.False(badge.activeSelf);

        // One slime meets MakeSlime's first level of 1. The level is saved, and both the row's get
        // button and the hub badge appear.
        manager.AddLevel(Kind.MakeSlime, 1);
        Host.Step();
        Assert.Equal("Make slimes: 1/1", makeSlime.label.text);
        Assert.Equal(1f, PlayerPrefs.GetFloat("achieve_level_MakeSlime"));
        Assert.True(makeSlime.btnGet.activeSelf);
        Assert.True(badge.activeSelf);

        // Claiming pays rewards[0] = 100 coins and stores reward step 1. The label then moves on
        // to the next target, 3, and the first dot lights up.
        makeSlime.GetReward();
        Host.Step();
        Assert.Equal(100, RewardedVideoController.Instance.currency);
        Assert.Equal(1, PlayerPrefs.GetInt("achieve_reward_MakeSlime"));
        Assert.Equal("Make slimes: 1/3", makeSlime.label.text);
        Assert.True(makeSlime.dots[0].activeSelf);
        Assert.False(makeSlime.dots[1].activeSelf);
        Assert.False(makeSlime.btnGet.activeSelf);
        Assert.False(badge.activeSelf);

        // Setting CollectCrystal straight to its first level of 10 makes it claimable. Its Cristal
        // reward adds 100 crystals and leaves the 100 coins untouched.
        manager.SetLevel(Kind.CollectCrystal, 10);
        Row(manager, Kind.CollectCrystal).GetReward();
        Assert.Equal(100, CustomCurrencyData.Instance.currentValue);
        Assert.Equal(100, RewardedVideoController.Instance.currency);
    }

    [Fact]
    public void TimeCounter_AddsPlayTimeWhileAGameRuns()
    {
        Host.Reset();
        AchieveManager manager = Achievements(out _);
        // saveTime of 5 makes the counter save its play time every 5 seconds.
        TimeCounter counter = SceneKit.Make<TimeCounter>("TimeCounter", t => t.saveTime = 5);
        // With no game type set, 6 seconds of running add nothing.
        Host.Run(6f, 0.5f);
        Assert.Equal(0f, PlayerPrefs.GetFloat("achieve_level_TimeInGame"));

        // In the InHelixGame state, 5 seconds add about 5 seconds of play time. The upper bound of
        // 5.1 allows for the 0.5 s step size.
        counter.ChangeType(TimeCounterType.InHelixGame);
        Host.Run(5f, 0.5f);
        Assert.InRange(PlayerPrefs.GetFloat("achieve_level_TimeInGame"), 5f, 5.1f);
        Assert.Equal("Time in games: 0:00:05/0:01:00", Row(manager, Kind.TimeInGame).label.text);

        // Switching back to None stops counting, so a further 10 seconds leave the total
        // unchanged.
        counter.ChangeType(TimeCounterType.None);
        Host.Run(10f, 0.5f);
        Assert.InRange(PlayerPrefs.GetFloat("achieve_level_TimeInGame"), 5f, 5.1f);
    }

    // The bonus wheel with two prizes (300 coins, 5 crystals), its spin button and the crystal shop.
    static CustomTimeBasedItem Wheel(int coinChance, int crystals, out Roulette roulette)
    {
        // The wheel scene builds on the achievements scene, so spins also advance SpinWheel.
        Achievements(out _);
        // coinChance splits a 100-point chance between the coin and crystal prizes. With 100 or 0,
        // the outcome of a spin is fixed.
        CustomCurrencyData.Instance.currentValue = crystals;
        SceneKit.Make<RewardManager>("RewardManager");
        SceneKit.Make<CustomCurrencyController>("CCController");

        GameObject wheel = SceneKit.Inactive("Wheel");
        // The spin tween lasts 2 seconds and starts disabled, so only a spin turns it on.
        SceneKit.Add<TweenRotation>(wheel, t => { t.duration = 2f; t.enabled = false; });
        GameObject spin = SceneKit.Inactive("SpinButton");
        // Roulette is attached while the wheel is inactive and the wheel is switched on
        // afterwards, so all its fields are set before the object becomes active.
        Roulette r = SceneKit.Add<Roulette>(wheel, w =>
        {
            w.theButton = SceneKit.Add<BoxCollider>(spin);
            w.crystalsPriceLabel = SceneKit.Make<UILabel>("CrystalPrice");
            w.roulettePrizes = new List<RoulettePrize>();
        });
        wheel.SetActive(true);

        GameObject prize = SceneKit.Inactive("Prize");
        SceneKit.Add<RoulettePrize>(prize, p =>
        {
            p.text = SceneKit.Make<UILabel>("Num", null, prize.transform);
            p.portrait = SceneKit.Make<UI2DSprite>("Pic", null, prize.transform);
        });
        SceneKit.Make<RouletteManager>("RouletteManager", m =>
        {
            m.prefab = prize;
            m.roulette = r;
            // useRandomValues is off so the fixed items below are used as given.
            m.useRandomValues = false;
            m.items = new[]
            {
                new RouletteManager.RouletteItem { type = RewardManager.RewardType.money, quantity = 300, chance = coinChance },
                new RouletteManager.RouletteItem { type = RewardManager.RewardType.crystals, quantity = 5, chance = 100 - coinChance },
            };
        });

        GameObject timer = new GameObject("Timer");
        SceneKit.Make<UILabel>("FreeSpinTimerLabel", null, timer.transform);
        CustomTimeBasedItem item = SceneKit.Add<CustomTimeBasedItem>(spin, c =>
        {
            // itemIndex 5 names the PlayerPrefs key timebaseditem_5 that holds the spin cooldown
            // stamp.
            c.itemIndex = 5;
            c.rouletteScript = r;
            c.timerLabel = SceneKit.Add<UILabel>(timer);
            c.freeButton = new GameObject("Free");
            c.videoButton = new GameObject("Video");
            c.crystalsButton = new GameObject("Crystals");
        });
        // The spin button becomes active only after its CustomTimeBasedItem is fully wired. One
        // step then lets it settle on which button to show.
        spin.SetActive(true);
        Host.Step();
        roulette = r;
        return item;
    }

    [Fact]
    public void FreeSpin_TurnsTheWheelPaysThePrizeAndStartsTheCooldown()
    {
        Host.Reset();
        CustomTimeBasedItem spin = Wheel(100, 0, out Roulette roulette);
        // Two prizes are spread evenly around the wheel, at 90 and 270 degrees.
        Assert.Equal(new[] { "Prize1", "Prize2" }, roulette.roulettePrizes.Select(p => p.name));
        Assert.Equal(new[] { "300", "5" }, roulette.roulettePrizes.Select(p => p.text.text));
        Assert.Equal(new[] { 90f, 270f }, roulette.roulettePrizes.Select(p => p.angle));
        Assert.True(spin.freeButton.activeSelf);
        Assert.False(spin.crystalsButton.activeSelf);
        // The paid spin price shown is 7 crystals. That is why PaidSpin seeds exactly 7.
        Assert.Equal("7", roulette.crystalsPriceLabel.text);

        // One second into the 2-second tween, nothing is paid yet but the prize is pending.
        spin.gameObject.SendMessage("OnClick");
        Host.Run(1f, 0.1f);
        Assert.Equal(0, RewardedVideoController.Instance.currency);
        Assert.True(roulette.isToGive);

        // After 2.5 seconds in total the tween has ended: 300 coins are paid and the wheel rests
        // on the coin prize at 90 degrees. Free spin is now replaced by the crystal button, and
        // the timer is shown.
        Host.Run(1.5f, 0.1f);
        Assert.Equal(300, RewardedVideoController.Instance.currency);
        Assert.Equal(90f, roulette.transform.localEulerAngles.z, 1);
        Assert.False(spin.freeButton.activeSelf);
        Assert.True(spin.crystalsButton.activeSelf);
        Assert.True(spin.timerLabel.gameObject.activeSelf);
        // Moves the saved cooldown stamp one second earlier and steps, so the timer label is
        // redrawn from the stored stamp.
        PlayerPrefs.SetString("timebaseditem_5", DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("timebaseditem_5"))).AddSeconds(-1).ToBinary().ToString());
        Host.Step();
        Assert.StartsWith("59分:5", spin.timerLabel.text);
        Assert.True(PlayerPrefs.HasKey("timebaseditem_5"));
        Assert.Equal(1f, PlayerPrefs.GetFloat("achieve_level_SpinWheel"));
        Assert.Equal("Spin the wheel: 1/5", Row(AchieveManager.Instance, Kind.SpinWheel).label.text);
    }

    [Fact]
    public void PaidSpin_CostsCrystalsAndIsDeniedWithoutThem()
    {
        Host.Reset();
        // Today's stamp under timebaseditem_5 means the free spin is still cooling down, so only
        // the crystal button is offered.
        PlayerPrefs.SetString("timebaseditem_5", DateTime.Now.ToBinary().ToString());
        CustomTimeBasedItem spin = Wheel(0, 7, out Roulette roulette);
        Assert.True(spin.crystalsButton.activeSelf);

        // Clicking takes the 7 crystals at once, down to 0. The fixed crystal prize of 5 is added
        // when the spin ends.
        spin.gameObject.SendMessage("OnClick");
        Assert.Equal(0, CustomCurrencyData.Instance.currentValue);
        Host.Run(2.5f, 0.1f);
        Assert.Equal(5, CustomCurrencyData.Instance.currentValue);
        Assert.Equal(270f, roulette.transform.localEulerAngles.z, 1);
        Assert.Equal(1f, PlayerPrefs.GetFloat("achieve_level_SpinWheel"));

        // With 5 crystals left, below the price of 7, the spin is refused: nothing is pending, the
        // tween stays off and the balance is unchanged.
        spin.gameObject.SendMessage("OnClick");
        Assert.False(roulette.isToGive);
        Assert.False(roulette.GetComponent<TweenRotation>().enabled);
        Assert.Equal(5, CustomCurrencyData.Instance.currentValue);
    }

    // The exchange window as Resources holds it: coins to crystals at 1000:1, crystals to coins at 1:500.
    static CurrencyExchanger_Pref[] Exchanger(out CurrencyExchanger exchanger)
    {
        Texts();
        Wallet.Coins(2500);
        Wallet.Crystals(1);
        GameObject window = SceneKit.Inactive("ExchangeWindow");
        SceneKit.Add<UIPanel>(window);
        CurrencyExchanger_Pref Pref(string name, int from, int to, CurrencyExchange_CurrencyType fromType) =>
            SceneKit.Make<CurrencyExchanger_Pref>(name, p =>
            {
                p.value_from = from;
                p.value_to = to;
                p.currencyFrom = fromType;
                // The target is the other of the two currency types, computed as 1 minus the
                // source's value.
                p.currencyTo = (CurrencyExchange_CurrencyType)(1 - (int)fromType);
                p.label_from = SceneKit.Make<UILabel>("From", null, p.transform);
                p.label_to = SceneKit.Make<UILabel>("To", null, p.transform);
                p.icon_from = SceneKit.Make<UI2DSprite>("IconFrom", null, p.transform);
                p.icon_to = SceneKit.Make<UI2DSprite>("IconTo", null, p.transform);
                p.labelBtn = SceneKit.Make<UILabel>("BtnLabel", null, p.transform);
            }, window.transform);
        Pref("CoinsToCrystals", 1000, 1, CurrencyExchange_CurrencyType.Money);
        Pref("CrystalsToCoins", 1, 500, CurrencyExchange_CurrencyType.Crystals);
        SceneKit.Make<CurrencyExchanger_BtnClose>("BtnClose", null, window.transform);
        Host.AddResource("UI/CurrencyExchanger", window);

        exchanger = SceneKit.Make<CurrencyExchanger>("CurrencyExchanger", c =>
        {
            c.prefabParent = new GameObject("UI Root").transform;
            c.prefabPath = "UI/CurrencyExchanger";
            c.currencySprites = new[] { new Sprite { name = "coin" }, new Sprite { name = "crystal" } };
        });
        Host.Step();
        exchanger.OpenExchanger();
        Host.Step();
        // Rows come back in child order, so [0] is coins to crystals and [1] is crystals to coins.
        return exchanger.exchangeWindow.GetComponentsInChildren<CurrencyExchanger_Pref>();
    }

    [Fact]
    public void Exchanger_OpensOnceSwapsAtTheShownRatesAndCloses()
    {
        Host.Reset();
        CurrencyExchanger_Pref[] rows = Exchanger(out CurrencyExchanger exchanger);
        CurrencyExchanger_Pref toCrystals = rows[0], toCoins = rows[1];
        Assert.True(exchanger.exchangeWindow.activeInHierarchy);
        Assert.Equal("1000", toCrystals.label_from.text);
        Assert.Equal("1", toCrystals.label_to.text);
        Assert.Equal("crystal", toCrystals.icon_to.sprite2D.name);
        Assert.Equal("coin", toCoins.icon_to.sprite2D.name);
        Assert.Equal("Change", toCrystals.labelBtn.text);

        // From 2500 coins, two swaps at 1000:1 leave 500 coins and 1 + 2 = 3 crystals. A third
        // swap is refused because 500 is below 1000.
        toCrystals.BtnExchange();
        toCrystals.BtnExchange();
        Assert.Equal(500, RewardedVideoController.Instance.currency);
        Assert.Equal(3, CustomCurrencyData.Instance.currentValue);
        toCrystals.BtnExchange();
        Assert.Equal(500, RewardedVideoController.Instance.currency);
        Assert.Equal(3, CustomCurrencyData.Instance.currentValue);

        // One crystal becomes 500 coins, giving 1000 coins and 2 crystals. Both balances are saved
        // under shopcurrency and CustomCurrencyValue.
        toCoins.BtnExchange();
        Assert.Equal(1000, RewardedVideoController.Instance.currency);
        Assert.Equal(2, CustomCurrencyData.Instance.currentValue);
        Assert.Equal(1000, PlayerPrefs.GetInt("shopcurrency"));
        Assert.Equal(2, PlayerPrefs.GetInt("CustomCurrencyValue"));

        // Closing hides the window. Reopening shows the same instance again, so the UI root still
        // holds one child.
        exchanger.exchangeWindow.transform.Find("BtnClose").gameObject.SendMessage("OnClick");
        Assert.False(exchanger.exchangeWindow.activeSelf);
        exchanger.OpenExchanger();
        Assert.True(exchanger.exchangeWindow.activeSelf);
        Assert.Equal(1, exchanger.prefabParent.childCount);
    }

    // The rating dialog, its stars window and the two buttons the scene wires to it.
    static RateDialog Rating(TimeCountType count, bool showOnce, out GameObject window)
    {
        window = new GameObject("RateWindow");
        GameObject w = window;
        // StarsRateController is given the same window as the dialog.
        SceneKit.Make<StarsRateController>("StarsRate", s => s.rateWindow = w);
        RateDialog rate = SceneKit.Make<RateDialog>("RateDialog", r =>
        {
            r.disableAll = false;
            r.timeCountType = count;
            r.showOnce = showOnce;
            r.dialogContainer = w;
            r.firstShowTime = 60;
            r.secondShowTime = 120;
        });
        foreach (string method in new[] { "Rate", "CloseUserDialog" })
            SceneKit.Make<UIButton>("Btn" + method, b => b.onClick.Add(new EventDelegate(rate, method)), window.transform);
        return rate;
    }

    [Fact]
    public void Rating_AsksWhenItsTimeHasPassedAgainAfterLaterAndNeverOnceRated()
    {
        Host.Reset();
        Rating(TimeCountType.Ingame, false, out GameObject window);
        // With a first show time of 60, nothing appears at 59 seconds. By 61 seconds the dialog is
        // up and the show count is 1.
        Host.Run(59f, 1f);
        Assert.False(window.activeSelf);
        Host.Run(2f, 1f);
        Assert.True(window.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("RateDialogReminderShowCount"));

        // Dismissing restarts the wait with secondShowTime of 120. The dialog stays hidden at 118
        // seconds and shows again by 120, bringing the count to 2.
        window.transform.Find("BtnCloseUserDialog").gameObject.SendMessage("OnClick");
        Assert.False(window.activeSelf);
        Host.Run(118f, 1f);
        Assert.False(window.activeSelf);
        Host.Run(2f, 1f);
        Assert.True(window.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("RateDialogReminderShowCount"));

        // Rating opens the store page for Application.identifier and records
        // IsUserClickButtonRate. After that, 300 more seconds bring no further prompt and the
        // count stays at 2.
        window.transform.Find("BtnRate").gameObject.SendMessage("OnClick");
        Assert.False(window.activeSelf);
        Assert.Equal(new[] { "https://play.google.com/store/apps/details?id=" + Application.identifier }, Host.OpenedUrls);
        Assert.Equal(1, PlayerPrefs.GetInt("IsUserClickButtonRate"));
        Host.Run(300f, 5f);
        Assert.False(window.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("RateDialogReminderShowCount"));
    }

    [Fact]
    public void Rating_ByTheClockAsksOnAStartAnHourAfterTheFirstLaunch()
    {
        Host.Reset();
        // A last date two hours back, with the Both count type, makes the dialog show on the first
        // step.
        PlayerPrefs.SetString("RateDialogReminderLastDate", DateTime.Now.AddHours(-2).ToBinary().ToString());
        Rating(TimeCountType.Both, true, out GameObject window);
        Host.Step();
        Assert.True(window.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("RateDialogReminderShowCount"));

        Host.Reset();
        // With disableAll set, even a direct TryShowDialog call leaves the window hidden.
        Rating(TimeCountType.Ingame, false, out window).disableAll = true;
        Host.Step();
        RateDialog.Instance.TryShowDialog();
        Assert.False(window.activeSelf);
    }

    [Fact]
    public void Texts_LoadFromStreamingAssetsAndAnswerByTheSystemLanguage()
    {
        Host.Reset();
        LanguageTexts texts = Texts();
        Host.Step();
        // The English values come from the text file, loaded during the step. The Russian values
        // set in the scene are used only for Russian.
        Assert.Equal("Level", texts.GetText("LevelPassed_01"));
        Assert.Equal("Spin the wheel", texts.GetText("Achievement_8"));
        Assert.Equal("Amaze: reach level", texts.GetText("Achievement_22"));
        // An unknown name returns null and logs an error that carries the name.
        Assert.Null(texts.GetText("Nothing"));
        Assert.Contains("Error: Text With Name  Nothing  Dont Found", Host.Log);

        Application.systemLanguage = SystemLanguage.Russian;
        Assert.Equal("ru Change", texts.GetText("Change"));
        // IsDebugInverseLanguages swaps the choice, so a Russian system gets the English text.
        texts.IsDebugInverseLanguages = true;
        Assert.Equal("Change", texts.GetText("Change"));
    }

    [Fact]
    public void LanguageChanger_AppliesRussianOrEnglishLabelsAndSprites()
    {
        Host.Reset();
        Sprite ru = new Sprite { name = "ru" }, en = new Sprite { name = "en" };
        UILabel title = SceneKit.Make<UILabel>("Title");
        UI2DSprite logo = SceneKit.Make<UI2DSprite>("Logo");
        LanguageChanger Changer() => SceneKit.Make<LanguageChanger>("Changer", c =>
        {
            c.spritesLanguageInfo = new[] { new SpriteLanguageInfo { ui2dSprite = logo, russian = ru, english = en } };
            c.labelsLanguageInfo = new[] { new LabelLanguageInfo { uiLabel = title, russian = "Слаймы", english = "Slimes" } };
        });

        // The language is set before the changer is created, so its first step applies the Russian
        // label and sprite.
        Application.systemLanguage = SystemLanguage.Russian;
        LanguageChanger changer = Changer();
        Host.Step();
        Assert.Equal("Слаймы", title.text);
        Assert.Same(ru, logo.sprite2D);

        // Any language other than Russian, here German, falls back to English once
        // ApplyCurrentlanguage runs again.
        Application.systemLanguage = SystemLanguage.German;
        changer.ApplyCurrentlanguage();
        Assert.Equal("Slimes", title.text);
        Assert.Same(en, logo.sprite2D);
    }
}
