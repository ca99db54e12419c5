/*
 * Exercises the coin and crystal economy through scenes built per test: the coin controller,
 * crystal data and dialogs, lockable shop items and time-based reward items. Helpers build each
 * piece with its labels and closed dialog windows; tests drive them through the calls and OnClick
 * messages the UI uses, then read PlayerPrefs keys, labels, played sounds and the last logged
 * analytics event. Video rewards need an ADMonoBehaviour in the scene and pay on a later frame, so
 * tests step after saying yes; RewardedAd.hostMakesFail makes the video fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using Pet;
using UnityEngine;
using Xunit;

public class EconomyTests
{
    // The hub's coin controller with its labels, lock and reward dialogs (closed).
    static RewardedVideoController Rvc(Action<RewardedVideoController> setup = null)
    {
        // Made inactive so every field, including the caller's setup, is in place before the
        // component wakes on SetActive(true) below.
        GameObject go = SceneKit.Inactive("RewardedVideoController");
        RewardedVideoController rvc = SceneKit.Add<RewardedVideoController>(go, r =>
        {
            // noLockItems is on by default; the shop purchase test turns it off and registers its
            // item in lockItems.
            r.noLockItems = true;
            r.currencyLabel = Label("Coins");
            r.rewardAmountLabel = Label("RewardAmount");
            r.rewardAmountLabelFree = Label("RewardAmountFree");
            r.currentLockItemPriceLabel = Label("LockPrice");
            r.buyPriceLabel = Label("BuyPrice");
            r.simpleLockUI = Window("SimpleLockUI");
            r.simpleLockDialogUI = Window("SimpleLockDialog");
            r.shopLockUI = Window("ShopLockUI");
            r.shopLockDialogUI = Window("ShopLockDialog");
            r.noMoneyDialogUI = Window("NoMoneyDialog");
            r.rewardDialogUI = Window("RewardDialog");
            r.rewardDialogUIFree = Window("RewardDialogFree");
            r.bonusDialogUI_Coin = Window("BonusDialogCoin");
            r.bonusDialogUI_Crystal = Window("BonusDialogCrystal");
            r.successSound = new AudioClip { name = "success" };
            r.denySound = new AudioClip { name = "deny" };
            r.addRewardSound = new AudioClip { name = "addReward" };
            // setup runs last, so a test can override any default above, such as noLockItems or a
            // reward amount.
            setup?.Invoke(r);
        });
        go.SetActive(true);
        return rvc;
    }

    // The crystal balance and the crystal dialogs.
    static CustomCurrencyData Crystals(int startValue = 0)
    {
        // useStartValue is on only for a positive start; the start value test shows the grant is
        // made once, as a second instance keeps the saved 75 rather than 50.
        return SceneKit.Make<CustomCurrencyData>("CustomCurrencyData", d => { d.useStartValue = startValue > 0; d.startValue = startValue; });
    }

    static CustomCurrencyController CrystalDialogs()
    {
        return SceneKit.Make<CustomCurrencyController>("CustomCurrencyController", c =>
        {
            c.rewardDialogUI = Window("CrystalRewardDialog");
            c.rewardRewardLabel = Label("CrystalReward");
            c.noCrystalsDialogUI = Window("NoCrystalsDialog");
            c.buyDialogUI = Window("CrystalBuyDialog");
            c.buyPriceLabel = Label("CrystalPrice");
        });
    }

    // A locked item with its own lock overlay and its price badge.
    static T Lockable<T>(string category, TypeOfLock type, int price, Action<T> setup = null) where T : LockItem
    {
        // The lock overlay and the price badge are children of the item; the simple lock test
        // checks the badge, the price label's parent, is hidden.
        GameObject go = SceneKit.Inactive(category + "Item");
        GameObject lockUI = new GameObject("Lock");
        lockUI.transform.SetParent(go.transform, false);
        GameObject badge = new GameObject("PriceBadge");
        badge.transform.SetParent(go.transform, false);
        T item = SceneKit.Add<T>(go, li =>
        {
            li.categoryName = category;
            li.typeLock = type;
            li.price = price;
            li.lockOnStart = true;
            // Each item uses its own overlay instead of a global one, so tests can read
            // localLockUI per item.
            li.useGlobalLock = false;
            li.localLockUI = lockUI;
            li.priceLabel = Label("Price", badge.transform);
            setup?.Invoke(li);
        });
        // The item is returned inactive; tests activate it once the controllers it needs exist.
        return item;
    }

    static T Reward<T>(string name, TypeOfReward type, int index, Action<T> setup = null) where T : TimeBasedItem
    {
        return SceneKit.Make<T>(name, t =>
        {
            t.rewardType = type;
            // The index keys the item's saved claim time, PlayerPrefs timebaseditem_ plus the
            // index, which Age rewrites.
            t.itemIndex = index;
            t.timerLabel = Label("Timer", t.transform);
            setup?.Invoke(t);
        });
    }

    static UILabel Label(string name, Transform parent = null) => SceneKit.Make<UILabel>(name, null, parent);

    /// <summary>
    /// Dialog windows start inactive, so activeSelf afterwards shows whether the code opened them.
    /// </summary>
    static GameObject Window(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static void Ads() => SceneKit.Make<ADMonoBehaviour>("ADMonoBehaviour");

    static void Analytics() => SceneKit.Make<Pet.Analytics>("Analytics");

    // Moves a reward item's saved time back, as if that many seconds had passed.
    static void Age(int itemIndex, double seconds)
    {
        // The claim time is stored as DateTime.ToBinary text; it is parsed, moved back by the
        // seconds and written back. Aging by 1 shows 59 minutes left of the hour cooldown; aging
        // by 1800 more shows 29.
        string key = "timebaseditem_" + itemIndex;
        DateTime last = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(key)));
        PlayerPrefs.SetString(key, last.AddSeconds(-seconds).ToBinary().ToString());
    }

    /// <summary>
    /// Reads a parameter of the most recent logged event by name; First throws when the event has
    /// no such parameter, failing the test.
    /// </summary>
    static object Param(string name) => FirebaseAnalytics.Events.Last().parameters.First(p => p.Name == name).Value;

    // Job 1
    [Fact]
    public void AddCurrency_SavesCoinsCountsTheLabelUpAndAdvancesCollectMoney()
    {
        Host.Reset();
        // Built inactive so the achievement's fields are set before it wakes.
        GameObject achieveGo = SceneKit.Inactive("Achieve");
        GameObject btnGet = new GameObject("BtnGet");
        Achieve collect = SceneKit.Add<Achieve>(achieveGo, a =>
        {
            a.type = AchieveManager.TypeAchive.CollectMoney;
            a.achieveName = "Collect coins";
            a.levels = new float[] { 1000 };
            a.rewards = new[] { 100 };
            a.label = Label("AchieveLabel");
            a.rewardAmount = Label("AchieveReward");
            a.statusFill = SceneKit.Make<UI2DSprite>("Fill");
            a.btnGet = btnGet;
            a.dots = new GameObject[0];
        });
        AchieveManager manager = SceneKit.Make<AchieveManager>("AchieveManager", m => { m.achieves = new[] { collect }; m.achieves_Daily = new Achieve[0]; });
        manager.enabled = false; // its own start builds the window's rows; the row is given here
        RewardedVideoController rvc = Rvc();
        Host.Step();

        // AddCurrency saves at once, but the label counts up over frames: one step shows 10, a
        // second of frames reaches 500.
        rvc.AddCurrency(500);
        Assert.Equal(500, PlayerPrefs.GetInt("shopcurrency"));
        Host.Step();
        Assert.Equal("10", rvc.currencyLabel.text);
        Host.Run(1f);
        Assert.Equal("500", rvc.currencyLabel.text);
        // Adding coins feeds the CollectMoney achievement; the -200 spend below leaves it at 500.
        Assert.Equal(500f, PlayerPrefs.GetFloat("achieve_level_CollectMoney"));

        rvc.AddCurrency(-200);
        Host.Run(2f);
        Assert.Equal("300", rvc.currencyLabel.text);
        Assert.Equal(300, PlayerPrefs.GetInt("shopcurrency"));
        Assert.Equal(500f, PlayerPrefs.GetFloat("achieve_level_CollectMoney"));
        // The achievement row shows progress against its only level: 500 of 1000.
        Assert.Equal("Collect coins: 500/1000", collect.label.text);
    }

    // Job 2
    [Fact]
    public void CustomCurrencyData_GrantsItsStartValueOnceSavesAndShowsCrystals()
    {
        Host.Reset();
        CustomCurrencyData ccd = Crystals(startValue: 50);
        // The label, its tween and the updater are all added before activation, so one step then
        // shows the granted start value.
        GameObject labelGo = SceneKit.Inactive("CrystalLabel");
        UILabel label = SceneKit.Add<UILabel>(labelGo);
        SceneKit.Add<TweenScale>(labelGo);
        SceneKit.Add<CustomCurrencyLabelUpdater>(labelGo);
        labelGo.SetActive(true);
        Host.Step();
        Assert.Equal("50", label.text);

        // The label follows in the same call, with no frame step.
        ccd.AddCustomCurrency(25);
        Assert.Equal("75", label.text);
        Assert.Equal(75, PlayerPrefs.GetInt("CustomCurrencyValue"));

        // Recreating the data with the same start value shows the grant is not repeated: the saved
        // 75 wins.
        UnityEngine.Object.DestroyImmediate(ccd.gameObject);
        CustomCurrencyData again = Crystals(startValue: 50);
        Assert.Equal(75, again.currentValue);
    }

    // Job 3
    [Fact]
    public void ShopLockedItem_IsBoughtWithCoinsAndLogsTheBuy()
    {
        Host.Reset();
        Analytics();
        PlayerPrefs.SetInt("shopcurrency", 1000);
        LockItem item = Lockable<LockItem>("Slimes", TypeOfLock.Shop, 300);
        RewardedVideoController rvc = Rvc(r =>
        {
            // The controller learns of the item through lockItems under its category name, with
            // noLockItems off.
            r.noLockItems = false;
            r.lockItems.Add(new ListOfList { name = "Slimes", listItems = new List<ListItem> { new ListItem { lockItem = item } } });
        });
        // The item is activated only after the controller exists.
        item.gameObject.SetActive(true);
        Host.Step();
        Assert.True(item.localLockUI.activeSelf);
        Assert.Equal("300", item.priceLabel.text);

        item.ShowLockDialog();
        Assert.True(rvc.shopLockDialogUI.activeSelf);
        Assert.Equal("300", rvc.currentLockItemPriceLabel.text);
        // The dialog shows the price, and the buy label shows the same amount negated.
        Assert.Equal("-300", rvc.buyPriceLabel.text);

        // Yes spends 300 of 1000 and stores the unlock in PlayerPrefs as category_index = 1.
        rvc.ShopLockDialogYes();
        Assert.False(rvc.shopLockDialogUI.activeSelf);
        Assert.Equal(700, PlayerPrefs.GetInt("shopcurrency"));
        Assert.Equal(1, PlayerPrefs.GetInt("Slimes_" + item.itemIndex));
        Assert.True(item.available);
        Assert.False(item.localLockUI.activeSelf);
        Assert.Equal("Buy", FirebaseAnalytics.Events.Last().name);
        Assert.Equal("Shop", Param("ShopType"));
        Assert.Equal("Slimes", Param("Category"));
        // Param returns object, so a logged long only equals a boxed long; hence 300L rather than
        // 300.
        Assert.Equal(300L, Param("Price"));
        Assert.Contains(rvc.successSound, rvc.aSource.played);
    }

    [Fact]
    public void ShopLockedItem_WithTooFewCoinsOpensTheNoMoneyDialogAndStaysLocked()
    {
        Host.Reset();
        PlayerPrefs.SetInt("shopcurrency", 100);
        RewardedVideoController rvc = Rvc();
        LockItem item = Lockable<LockItem>("Slimes", TypeOfLock.Shop, 300, li => li.itemIndex = 4);
        item.gameObject.SetActive(true);
        Host.Step();

        // 100 coins against a 300 price opens the no money dialog instead of the buy dialog.
        item.ShowLockDialog();
        Assert.True(rvc.noMoneyDialogUI.activeSelf);
        Assert.False(rvc.shopLockDialogUI.activeSelf);

        // The balance is checked again when the player says yes.
        rvc.ShopLockDialogYes();
        Assert.Equal(100, PlayerPrefs.GetInt("shopcurrency"));
        // No unlock flag is written; GetInt returns its default 0 for a missing key.
        Assert.Equal(0, PlayerPrefs.GetInt("Slimes_4"));
        Assert.Contains(rvc.denySound, rvc.aSource.played);
    }

    // Job 4
    [Fact]
    public void CrystalLockedItem_IsBoughtWithCrystalsOrShowsNotEnoughCrystals()
    {
        Host.Reset();
        Analytics();
        PlayerPrefs.SetInt("CustomCurrencyValue", 100);
        Rvc();
        Crystals();
        CustomCurrencyController ccc = CrystalDialogs();
        // Two crystal items in one category with distinct indices: 60 is affordable from 100
        // crystals, 200 is not.
        CustomCurrencyLI hat = Lockable<CustomCurrencyLI>("Hats", TypeOfLock.Shop, 60, li =>
        {
            li.itemIndex = 5;
            li.currencyType = CurrencyType.Crystals;
            li.currencyIcon = SceneKit.Make<UI2DSprite>("Icon", null, li.transform);
        });
        CustomCurrencyLI crown = Lockable<CustomCurrencyLI>("Hats", TypeOfLock.Shop, 200, li =>
        {
            li.itemIndex = 6;
            li.currencyType = CurrencyType.Crystals;
            li.currencyIcon = SceneKit.Make<UI2DSprite>("Icon", null, li.transform);
        });
        hat.gameObject.SetActive(true);
        crown.gameObject.SetActive(true);
        Host.Step();

        // The crown's 200 exceeds the 100 held, so only the not-enough-crystals dialog opens.
        crown.ShowLockDialog();
        Assert.True(ccc.noCrystalsDialogUI.activeSelf);
        Assert.False(ccc.buyDialogUI.activeSelf);
        ccc.CloseNoCrystalsDialog();

        hat.ShowLockDialog();
        Assert.True(ccc.buyDialogUI.activeSelf);
        Assert.Equal("60", ccc.buyPriceLabel.text);
        // Buying the hat takes 60 of 100 crystals, leaving 40, unlocks Hats_5 and leaves the crown
        // locked.
        ccc.BuyDialogYes();
        Assert.False(ccc.buyDialogUI.activeSelf);
        Assert.Equal(40, PlayerPrefs.GetInt("CustomCurrencyValue"));
        Assert.Equal(1, PlayerPrefs.GetInt("Hats_5"));
        Assert.False(hat.localLockUI.activeSelf);
        Assert.True(crown.localLockUI.activeSelf);
        Assert.Equal("Buy", FirebaseAnalytics.Events.Last().name);
        // Index is logged as a long, like Price.
        Assert.Equal(5L, Param("Index"));
    }

    // Job 5
    [Fact]
    public void SimpleLockedItem_UnlocksAfterAWatchedVideo()
    {
        Host.Reset();
        // An ADMonoBehaviour is present so the rewarded video can run.
        Ads();
        RewardedVideoController rvc = Rvc();
        LockItem item = Lockable<LockItem>("Slimes", TypeOfLock.Simple, 0, li => li.itemIndex = 3);
        item.gameObject.SetActive(true);
        CustomCurrencyController.Instance = null; // no crystal shop in this scene
        // A crystal item with a simple lock is started while CustomCurrencyController.Instance is
        // null.
        Lockable<CustomCurrencyLI>("Hats", TypeOfLock.Simple, 0, li => li.currencyIcon = SceneKit.Make<UI2DSprite>("Icon", null, li.transform)).gameObject.SetActive(true);
        Host.Step();
        // A simple lock has no price, so the badge that holds the price label is hidden.
        Assert.False(item.priceLabel.transform.parent.gameObject.activeSelf);

        item.ShowLockDialog();
        Assert.True(rvc.simpleLockDialogUI.activeSelf);
        // The video reward lands on a later frame: still locked right after yes, unlocked after
        // one step.
        rvc.SimpleLockDialogYes();
        Assert.False(item.available);
        Host.Step();

        Assert.True(item.available);
        Assert.Equal(1, PlayerPrefs.GetInt("Slimes_3"));
        Assert.False(item.localLockUI.activeSelf);
        Assert.False(rvc.simpleLockDialogUI.activeSelf);
    }

    [Fact]
    public void RewardedVideo_RewardsNothingWhenItFailsOrNoAdBehaviourWoke()
    {
        Host.Reset();
        RewardedVideoController rvc = Rvc();
        LockItem item = Lockable<LockItem>("Slimes", TypeOfLock.Simple, 0, li => li.itemIndex = 3);
        item.gameObject.SetActive(true);
        Host.Step();

        // With no ADMonoBehaviour in the scene, saying yes rewards nothing even after a tenth of a
        // second of frames.
        item.ShowLockDialog();
        rvc.SimpleLockDialogYes();
        Host.Run(0.1f);
        Assert.False(item.available);

        Ads();
        // With one present, hostMakesFail makes the video fail: nothing paid or unlocked, the
        // dialog closes and the deny sound plays.
        GoogleMobileAds.Api.RewardedAd.hostMakesFail = true;
        rvc.SimpleLockDialogYes();
        Host.Run(0.1f);
        Assert.False(item.available);
        Assert.Equal(0, PlayerPrefs.GetInt("Slimes_3"));
        Assert.False(rvc.simpleLockDialogUI.activeSelf);
        Assert.Contains(rvc.denySound, rvc.aSource.played);
    }

    // Job 6
    [Fact]
    public void FreeReward_PaysCoinsThenWaitsOutItsCooldownInTheTimer()
    {
        Host.Reset();
        RewardedVideoController rvc = Rvc(r => r.freeRewardAmount = 500);
        TimeBasedItem free = Reward<TimeBasedItem>("FreeCoins", TypeOfReward.Free, 1);
        Host.Step();
        // A reward never claimed starts available with its timer hidden.
        Assert.False(free.timerLabel.gameObject.activeSelf);

        free.gameObject.SendMessage("OnClick");
        Assert.True(rvc.rewardDialogUIFree.activeSelf);
        // The amount label shows the free reward amount with a plus sign.
        Assert.Equal("+500", rvc.rewardAmountLabelFree.text);
        rvc.RewardDialogYesInspector();
        Assert.False(rvc.rewardDialogUIFree.activeSelf);
        Assert.Equal(500, PlayerPrefs.GetInt("shopcurrency"));
        Assert.Contains(rvc.addRewardSound, rvc.aSource.played);

        // Aging the claim by one second makes the next frame show the cooldown, with 59 whole
        // minutes left.
        Age(1, 1);
        Host.Step();
        Assert.False(free.available);
        Assert.True(free.timerLabel.gameObject.activeSelf);
        Assert.StartsWith("59分:", free.timerLabel.text);

        // While it waits, a click opens no dialog and plays the deny sound.
        free.gameObject.SendMessage("OnClick");
        Assert.False(rvc.rewardDialogUIFree.activeSelf);
        Assert.Contains(rvc.denySound, rvc.aSource.played);

        // Each Age adds 1800 s: at 1801 s the timer reads 29 minutes; at 3601 s the hour is over
        // and the item is available with its timer hidden.
        Age(1, 1800);
        Host.Step();
        Assert.StartsWith("29分:", free.timerLabel.text);
        Age(1, 1800);
        Host.Step();
        Assert.True(free.available);
        Assert.False(free.timerLabel.gameObject.activeSelf);
    }

    [Fact]
    public void VideoReward_PaysCoinsAfterTheVideoAndLogsItsEvent()
    {
        Host.Reset();
        Ads();
        Analytics();
        RewardedVideoController rvc = Rvc(r => r.videoRewardAmount = 2000);
        TimeBasedItem video = Reward<TimeBasedItem>("VideoCoins", TypeOfReward.Video, 2);
        Host.Step();

        video.gameObject.SendMessage("OnClick");
        Assert.True(rvc.rewardDialogUI.activeSelf);
        Assert.Equal("+2000", rvc.rewardAmountLabel.text);
        // The event named after the item is logged as soon as yes is pressed; the coins arrive
        // after the next step.
        rvc.RewardDialogYesInspector();
        Assert.Equal("VideoCoins", FirebaseAnalytics.Events.Last().name);
        Host.Step();

        Assert.Equal(2000, PlayerPrefs.GetInt("shopcurrency"));
        Assert.False(rvc.rewardDialogUI.activeSelf);
        Assert.False(video.available);
        // The claim time saved under timebaseditem_2 starts this item's cooldown.
        Assert.True(PlayerPrefs.HasKey("timebaseditem_2"));
        Assert.Contains(rvc.addRewardSound, rvc.aSource.played);

        TimeBasedItem other = Reward<TimeBasedItem>("OtherCoins", TypeOfReward.Video, 3);
        Host.Step();
        other.gameObject.SendMessage("OnClick");
        // A failing video on a second item pays nothing, closes the dialog and leaves that item
        // available.
        GoogleMobileAds.Api.RewardedAd.hostMakesFail = true;
        rvc.RewardDialogYesInspector();
        Host.Step();
        Assert.False(rvc.rewardDialogUI.activeSelf);
        Assert.Contains(rvc.denySound, rvc.aSource.played);
        Assert.Equal(2000, PlayerPrefs.GetInt("shopcurrency"));
        Assert.True(other.available);

        // With failure off the same item pays, so addRewardSound has now played twice in all.
        GoogleMobileAds.Api.RewardedAd.hostMakesFail = false;
        other.gameObject.SendMessage("OnClick");
        rvc.RewardDialogYesInspector();
        Host.Step();
        Assert.Equal(2, rvc.aSource.played.Count(c => c == rvc.addRewardSound));
    }

    [Fact]
    public void BonusRewards_PayCoinsOrTenCrystalsForBroBonusCrystal()
    {
        Host.Reset();
        Ads();
        SceneKit.Make<RewardManager>("RewardManager");
        Crystals();
        RewardedVideoController rvc = Rvc(r => r.videoRewardAmount = 2000);
        TimeBasedItem crystal = Reward<TimeBasedItem>("Bro_Bonus_Crystal", TypeOfReward.Bonus_Crystal, 3);
        TimeBasedItem coin = Reward<TimeBasedItem>("Bro_Bonus_Coin", TypeOfReward.Bonus_Coin, 4);
        Host.Step();

        // Bonus_Crystal pays 10 crystals and no coins, whatever videoRewardAmount is.
        crystal.gameObject.SendMessage("OnClick");
        Assert.True(rvc.bonusDialogUI_Crystal.activeSelf);
        rvc.RewardDialogYesInspector();
        Host.Step();
        Assert.Equal(10, PlayerPrefs.GetInt("CustomCurrencyValue"));
        Assert.Equal(0, PlayerPrefs.GetInt("shopcurrency"));
        Assert.False(rvc.bonusDialogUI_Crystal.activeSelf);
        Assert.False(crystal.available);

        // Bonus_Coin pays videoRewardAmount, 2000, in coins and leaves crystals at 10.
        coin.gameObject.SendMessage("OnClick");
        Assert.True(rvc.bonusDialogUI_Coin.activeSelf);
        rvc.RewardDialogYesInspector();
        Host.Step();
        Assert.Equal(2000, PlayerPrefs.GetInt("shopcurrency"));
        Assert.Equal(10, PlayerPrefs.GetInt("CustomCurrencyValue"));
        Assert.False(coin.available);
    }

    [Fact]
    public void RewardItem_TakenRecentlyStartsWaiting()
    {
        Host.Reset();
        Rvc();
        // A claim saved 600 seconds ago makes item 5 wait on the first step with 49 whole minutes
        // left of its hour; item 6 has no saved time and is available.
        PlayerPrefs.SetString("timebaseditem_5", DateTime.Now.AddSeconds(-600).ToBinary().ToString());
        TimeBasedItem free = Reward<TimeBasedItem>("FreeCoins", TypeOfReward.Free, 5);
        TimeBasedItem other = Reward<TimeBasedItem>("OtherCoins", TypeOfReward.Free, 6);
        Host.Step();

        Assert.False(free.available);
        Assert.StartsWith("49分:", free.timerLabel.text);
        Assert.True(other.available);
    }

    // Job 7
    [Fact]
    public void CrystalVideoItem_AddsCrystalsAfterTheVideoThenDenies()
    {
        Host.Reset();
        Ads();
        Analytics();
        RewardedVideoController rvc = Rvc();
        CustomCurrencyData ccd = Crystals();
        // The crystal video amount is set on the crystal data object, not on the coin controller.
        ccd.videoRewardAmount = 100;
        CustomCurrencyController ccc = CrystalDialogs();
        CustomCurrencyTBI tbi = Reward<CustomCurrencyTBI>("CrystalVideo", TypeOfReward.Video, 7);
        CustomCurrencyTBI other = Reward<CustomCurrencyTBI>("OtherVideo", TypeOfReward.Video, 8);
        Host.Step();

        // The no crystals dialog is opened first so the test can see a crystal reward close it.
        ccc.OpenNoCrystalsDialog();
        // Another item is clicked first; only tbi, the last one clicked, ends up paid and on
        // cooldown, while other stays available.
        other.gameObject.SendMessage("OnClick");
        tbi.gameObject.SendMessage("OnClick");
        Assert.True(ccc.rewardDialogUI.activeSelf);
        // The crystal dialog label shows the amount with no plus sign, unlike the coin dialogs.
        Assert.Equal("100", ccc.rewardRewardLabel.text);
        ccc.RewardDialogYes();
        Assert.Equal("CrystalVideo", FirebaseAnalytics.Events.Last().name);
        Host.Step();

        // 100 crystals are saved and the coin balance is untouched.
        Assert.Equal(100, PlayerPrefs.GetInt("CustomCurrencyValue"));
        Assert.False(ccc.rewardDialogUI.activeSelf);
        Assert.False(ccc.noCrystalsDialogUI.activeSelf);
        Assert.False(tbi.available);
        Assert.True(other.available);
        Assert.True(tbi.timerLabel.gameObject.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("shopcurrency"));

        // Clicking during the cooldown opens nothing and plays the coin controller's deny sound.
        tbi.gameObject.SendMessage("OnClick");
        Assert.False(ccc.rewardDialogUI.activeSelf);
        Assert.Contains(rvc.denySound, rvc.aSource.played);
    }
}
