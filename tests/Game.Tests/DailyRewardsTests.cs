/*
 * Drives the daily rewards calendar and the offline piggy bank through a scene built in code,
 * checking results in PlayerPrefs and on the scene objects. Each daily test builds the wallet,
 * claim button and rewards controller, opens the bonus panel by message, then steps frames until
 * the time server's answer shows in the scene or in PlayerPrefs. Claim progress lives in
 * PlayerPrefs under DailyRewardDay, a DailyRewardDay_n flag per claimed day and
 * DailyRewardLastClaimDate, so tests seed those keys before opening to start mid-week or after a
 * gap. The time server's URL goes to InternetTime, and moving its offset makes later calls see
 * later days.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Pet;
using UnityEngine;
using Xunit;

/// <summary>The hub's wallet as the scene holds it: coins, crystals and the sound player.</summary>
static class Wallet
{
    /// <summary>
    /// The balance is written to PlayerPrefs under shopcurrency before the controller is made, and
    /// the tests later compare coins.currency with it; the dialog fields get bare objects so
    /// showing a reward has something to switch on.
    /// </summary>
    public static RewardedVideoController Coins(int coins)
    {
        PlayerPrefs.SetInt("shopcurrency", coins);
        SceneKit.Make<SoundPlayer>("SoundPlayer");
        return SceneKit.Make<RewardedVideoController>("RVC", r =>
        {
            r.noLockItems = true;
            r.currencyLabel = SceneKit.Make<UILabel>("Coins");
            r.rewardAmountLabel = SceneKit.Make<UILabel>("Reward");
            r.rewardAmountLabelFree = SceneKit.Make<UILabel>("RewardFree");
            r.rewardDialogUI = new GameObject("RewardDialog");
            r.rewardDialogUIFree = new GameObject("RewardDialogFree");
            r.bonusDialogUI_Coin = new GameObject("BonusCoin");
            r.bonusDialogUI_Crystal = new GameObject("BonusCrystal");
        });
    }

    /// <summary>
    /// The crystal balance is seeded under CustomCurrencyValue before the crystal data object
    /// exists; the seventh-day test reads the payout back from currentValue.
    /// </summary>
    public static CustomCurrencyData Crystals(int crystals)
    {
        PlayerPrefs.SetInt("CustomCurrencyValue", crystals);
        return SceneKit.Make<CustomCurrencyData>("Crystals");
    }

    /// <summary>Steps frames while a real request to the time server is under way.</summary>
    public static void StepUntil(Func<bool> done)
    {
        // The time server answers over a real request, so done is polled once per frame step for
        // at most ten seconds of wall time; the closing assert fails the test instead of letting
        // it run on if the condition never came true.
        var watch = Stopwatch.StartNew();
        while (!done() && watch.Elapsed.TotalSeconds < 10) Host.Step();
        Assert.True(done());
    }
}

public class DailyRewardsTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance of the class for each test, so each test gets its own server,
    /// which Dispose stops.
    /// </summary>
    readonly TimeServer server = TimeServer.Start();
    /// <summary>
    /// Two distinct sprites let the icon asserts tell the lists apart: index 0 is expected on
    /// today's item and index 1 on every other day.
    /// </summary>
    readonly Sprite activeIcon = new Sprite { name = "coin_on" }, idleIcon = new Sprite { name = "coin_off" };
    RewardedVideoController coins;
    CustomCurrencyData crystals;
    DailyRewardsController rewards;
    ClaimButton claim;
    GameObject panel;

    /// <summary>
    /// InternetTime is pointed at this test's server before any scene object is built that could
    /// ask for the time.
    /// </summary>
    public DailyRewardsTests() { InternetTime.timeUrl = server.Url; }

    public void Dispose() => server.Stop();

    // The hub's bonus button and the daily rewards window: a week of generated rewards, six days
    // of coins rising by steps and crystals on the seventh.
    OpenBonusPanel Build()
    {
        // Both balances start at zero so the claim tests can read exact payouts.
        coins = Wallet.Coins(0);
        crystals = Wallet.Crystals(0);
        panel = new GameObject("BonusPanel");
        // The panel starts hidden; the bonus button's click is what shows it, as the calendar test
        // asserts.
        panel.SetActive(false);
        GameObject container = SceneKit.Inactive("DailyRewards", panel.transform);
        container.SetActive(true);
        // Built inactive so Add can fill the ClaimButton fields before Unity wakes the component
        // when claimGo is activated.
        GameObject claimGo = SceneKit.Inactive("ClaimButton", panel.transform);
        claim = SceneKit.Add<ClaimButton>(claimGo, c =>
        {
            c.buttonSprite = SceneKit.Add<UI2DSprite>(claimGo);
            c.buttonCollider = SceneKit.Add<BoxCollider>(claimGo);
            c.claimLabel = SceneKit.Make<UILabel>("Label", null, claimGo.transform);
        });
        claimGo.SetActive(true);

        // The day prefab stays inactive; the calendar test expects seven copies of it parented
        // under rewardItemsContainer.
        GameObject item = SceneKit.Inactive("Day");
        SceneKit.Add<DailyRewardItemMono>(item, m =>
        {
            m.rewardIcon = SceneKit.Make<UI2DSprite>("Icon", null, item.transform);
            m.rewardValueLabel = SceneKit.Make<UILabel>("Value", null, item.transform);
            m.dayLabel = SceneKit.Make<UILabel>("DayLabel", null, item.transform);
            m.claimedBg = SceneKit.Inactive("Claimed", item.transform);
            m.activeBg = SceneKit.Inactive("Active", item.transform);
        });

        rewards = SceneKit.Make<DailyRewardsController>("DailyRewardsController", d =>
        {
            // A generated week: the calendar test expects coins of 100, 150, 250, 400, 600 and
            // 850, steps growing by 50 each day (50, 100, 150, 200, 250), then 100 crystals on day
            // seven.
            d.rewardsPeriod = DailyRewardsPeriod.Week;
            d.generateDailyRewards = true;
            d.mainGeneratedRewardType = DailyRewardType.Money;
            d.rewardItemSprites = new List<DailyRewardSprite>
            {
                new DailyRewardSprite { type = DailyRewardType.Money, activeIcons = new List<Sprite> { activeIcon, idleIcon } },
                new DailyRewardSprite { type = DailyRewardType.Crystals, activeIcons = new List<Sprite> { activeIcon, idleIcon } },
            };
            d.dailyRewardContainer = container;
            d.offlineDialog = new GameObject("OfflineDialog");
            d.claimButton = claim;
            // With this set the container is expected to close at start, which is why Open steps
            // until it is active again.
            d.closeDailyRewardContainerOnStart = true;
            d.useUIGenerator = true;
            d.rewardItemPrefab = item;
            d.rewardItemsContainer = container;
            d.debugCoundownLabel = SceneKit.Make<UILabel>("Countdown");
        });
        OpenBonusPanel open = SceneKit.Make<OpenBonusPanel>("BtnBonus", o => { o.bonusPanel = panel; o.active = true; });
        // One step runs the start of every object made above before a test clicks anything.
        Host.Step();
        return open;
    }

    void Open()
    {
        // Opening goes through the button's OnClick message, as the UI sends it, then waits for
        // the time check that brings the container up.
        Build().gameObject.SendMessage("OnClick");
        Wallet.StepUntil(() => rewards.dailyRewardContainer.activeSelf);
    }

    void Claim()
    {
        // Waits for the current day's flag, the key a claim writes, so the asserts that follow see
        // settled state.
        claim.gameObject.SendMessage("OnClick");
        Wallet.StepUntil(() => PlayerPrefs.HasKey("DailyRewardDay_" + rewards.currentRewardDay));
    }

    // The app comes back on a later day: the engine sends OnApplicationPause(false).
    void ResumeAfter(int days)
    {
        // The server's time moves ahead by whole days, then the pause-false message prompts the
        // controller to check the time again.
        server.offset = TimeSpan.FromDays(days);
        rewards.gameObject.SendMessage("OnApplicationPause", false);
    }

    [Fact]
    public void BonusButton_OpensTheCalendarOfTheWeek()
    {
        Host.Reset();
        Open();

        Assert.True(panel.activeSelf);
        Assert.False(rewards.offlineDialog.activeSelf);
        Assert.Equal(7, rewards.rewardItemsMono.Count);
        // Expected amount per day; the last is the day-seven crystal amount, whose type is checked
        // after the loop.
        string[] values = { "100", "150", "250", "400", "600", "850", "100" };
        for (int i = 0; i < 7; i++)
        {
            DailyRewardItemMono day = rewards.rewardItemsMono[i];
            Assert.Same(rewards.rewardItemsContainer.transform, day.transform.parent);
            // Day labels are one-based: item i carries day number i + 1.
            Assert.Equal("第" + (i + 1) + "天", day.dayLabel.text);
            Assert.Equal(values[i], day.rewardValueLabel.text);
            // On a fresh save only day 0 is today: it alone has the active background and the
            // first icon.
            Assert.Equal(i == 0, day.activeBg.activeSelf);
            Assert.False(day.claimedBg.activeSelf);
            Assert.Same(i == 0 ? activeIcon : idleIcon, day.rewardIcon.sprite2D);
        }
        Assert.Equal(DailyRewardType.Crystals, rewards.dailyRewards[6].rewardType);
        Assert.Equal("领取", claim.claimLabel.text);
        Assert.True(claim.buttonCollider.enabled);

        // Closing and reopening must not generate the items again: after the reopen settles the
        // container still holds exactly seven.
        rewards.CloseRewardsWindow();
        rewards.OpenRewardsWindow();
        Wallet.StepUntil(() => rewards.dailyRewardContainer.activeSelf);
        Host.Step();
        Assert.Equal(7, rewards.rewardItemsContainer.GetComponentsInChildren<DailyRewardItemMono>().Length);
    }

    [Fact]
    public void Claim_PaysTodayMarksItClaimedAndWaitsForTheNextDay()
    {
        Host.Reset();
        Open();
        Claim();

        // Day 0 pays 100 coins into both the controller and PlayerPrefs; DailyRewardDay then holds
        // the index of the last claimed day, 0.
        Assert.Equal(100, coins.currency);
        Assert.Equal(100, PlayerPrefs.GetInt("shopcurrency"));
        Assert.Equal(0, PlayerPrefs.GetInt("DailyRewardDay"));
        Assert.True(rewards.rewardItemsMono[0].claimedBg.activeSelf);
        Assert.False(rewards.rewardItemsMono[0].activeBg.activeSelf);
        // The collider stays off through a further second of frames on the same day, so the day
        // can't be claimed twice.
        Assert.False(claim.buttonCollider.enabled);
        Host.Run(1f);
        Assert.False(claim.buttonCollider.enabled);

        // One day later day 1 becomes current and the button turns back on; claiming it adds 150,
        // for 250 in all.
        ResumeAfter(1);
        Wallet.StepUntil(() => claim.buttonCollider.enabled);
        Assert.Equal(1, rewards.currentRewardDay);
        Assert.True(rewards.rewardItemsMono[1].activeBg.activeSelf);
        Assert.True(rewards.rewardItemsMono[0].claimedBg.activeSelf);
        Claim();
        Assert.Equal(250, coins.currency);
        Assert.Equal(1, PlayerPrefs.GetInt("DailyRewardDay"));
        Assert.True(rewards.rewardItemsMono[1].claimedBg.activeSelf);
    }

    [Fact]
    public void Claim_AfterAGapOfMoreThanADayStartsTheSeriesAgain()
    {
        Host.Reset();
        // Days 0 to 2 are seeded as claimed, with the last claim two days back, a gap of more than
        // one day.
        PlayerPrefs.SetInt("DailyRewardDay", 2);
        for (int i = 0; i <= 2; i++) PlayerPrefs.SetInt("DailyRewardDay_" + i, 1);
        PlayerPrefs.SetString("DailyRewardLastClaimDate", DateTime.Today.AddDays(-2).ToBinary().ToString());
        Open();
        Assert.False(rewards.offlineDialog.activeSelf);
        // The gap resets the series: day 0 is current again and day 2 no longer shows as claimed.
        Assert.Equal(0, rewards.currentRewardDay);
        Assert.True(rewards.rewardItemsMono[0].activeBg.activeSelf);
        Assert.False(rewards.rewardItemsMono[2].claimedBg.activeSelf);
        Claim();
        Assert.Equal(100, coins.currency);

        // A second two-day gap after a fresh claim resets again: the day 0 flag is removed, which
        // is what StepUntil waits for, and claiming pays 100 once more for 200.
        ResumeAfter(2);
        Wallet.StepUntil(() => !PlayerPrefs.HasKey("DailyRewardDay_0"));
        Assert.Equal(0, rewards.currentRewardDay);
        Assert.True(claim.buttonCollider.enabled);
        Assert.True(rewards.rewardItemsMono[0].activeBg.activeSelf);
        Assert.False(rewards.rewardItemsMono[0].claimedBg.activeSelf);
        Claim();
        Assert.Equal(200, coins.currency);
    }

    [Fact]
    public void Claim_OnTheSeventhDayPaysCrystalsAndThenTheWeekStartsOver()
    {
        Host.Reset();
        // Six claimed days, 0 to 5, make index 6, the seventh day, the current one.
        PlayerPrefs.SetInt("DailyRewardDay", 5);
        for (int i = 0; i <= 5; i++) PlayerPrefs.SetInt("DailyRewardDay_" + i, 1);
        PlayerPrefs.SetString("DailyRewardLastClaimDate", DateTime.Today.ToBinary().ToString());
        Open();
        Assert.Equal(6, rewards.currentRewardDay);
        Claim();
        // The seventh day pays 100 crystals and no coins.
        Assert.Equal(100, crystals.currentValue);
        Assert.Equal(0, coins.currency);

        // The next day wraps to day 0 and removes the day-6 flag.
        ResumeAfter(1);
        Wallet.StepUntil(() => !PlayerPrefs.HasKey("DailyRewardDay_6"));
        Assert.Equal(0, rewards.currentRewardDay);
        Assert.True(claim.buttonCollider.enabled);
    }

    [Fact]
    public void Claim_WithTheTimeServerDownShowsTheOfflineDialogAndPaysNothing()
    {
        Host.Reset();
        Open();
        // Stopping the server before the click makes the time request fail; the container closes,
        // which StepUntil waits for, and the offline dialog opens with nothing paid or marked.
        server.Stop();
        claim.gameObject.SendMessage("OnClick");
        Wallet.StepUntil(() => !rewards.dailyRewardContainer.activeSelf);

        Assert.True(rewards.offlineDialog.activeSelf);
        Assert.Equal(0, coins.currency);
        Assert.False(PlayerPrefs.HasKey("DailyRewardDay_0"));
        Assert.False(rewards.rewardItemsMono[0].claimedBg.activeSelf);
    }

    // The piggy bank as the hub holds it: 1000 coins an hour, a cap of one hour per level.
    OfflineCashController Piggy(int coinsHeld, int level, double hoursAway)
    {
        coins = Wallet.Coins(coinsHeld);
        PlayerPrefs.SetInt("OfflineCashUpgradeValue", level);
        // The upgrade level and the time the player left are seeded first; hoursAway backdates the
        // saved time, so level 3 with 1.5 hours away gives 1500 of a 3000 cap.
        PlayerPrefs.SetString("OfflineTimeValue", DateTime.Now.AddHours(-hoursAway).ToBinary().ToString());
        OfflineCashController piggy = SceneKit.Make<OfflineCashController>("Piggy", p =>
        {
            p.moneyLabel = SceneKit.Make<UILabel>("Money");
            p.takeButton = SceneKit.Make<UIButton>("Take");
            p.moneySlider = SceneKit.Make<UI2DSprite>("Slider");
            p.upgradeButton = new GameObject("Upgrade");
            p.upgradePriceLabel = SceneKit.Make<UILabel>("Price");
            p.hoursLabel = SceneKit.Make<UILabel>("Hours");
            p.pig2DSprite = SceneKit.Make<UI2DSprite>("Pig");
            p.pigActiveSprite = new Sprite { name = "pig_full" };
        });
        // One step runs the controller's start, which fills the labels from the seeded values.
        Host.Step();
        return piggy;
    }

    [Fact]
    public void OfflineCash_FillsForTheTimeAwayUpToItsCapAndCollectsIntoTheCoins()
    {
        Host.Reset();
        OfflineCashController piggy = Piggy(0, 3, 1.5);
        // 1.5 hours at 1000 an hour is 1500 of the 3000 cap for level 3, so the slider is half
        // full.
        Assert.Equal("1500 / 3000", piggy.moneyLabel.text);
        Assert.Equal(0.5f, piggy.moneySlider.fillAmount, 3);
        Assert.True(piggy.takeButton.isEnabled);
        Assert.Same(piggy.pigActiveSprite, piggy.pig2DSprite.sprite2D);
        // A resume moments later leaves the amount unchanged.
        piggy.SendMessage("OnApplicationPause", false);
        Assert.Equal("1500 / 3000", piggy.moneyLabel.text);

        // Collecting moves the 1500 into coins, zeroes OfflineCashValue and turns the take button
        // off.
        piggy.CollectMoney();
        Assert.Equal(1500, coins.currency);
        Assert.Equal("0 / 3000", piggy.moneyLabel.text);
        Assert.Equal(0, PlayerPrefs.GetInt("OfflineCashValue"));
        Assert.False(piggy.takeButton.isEnabled);

        Host.Reset();
        // Five hours away at level 1 stops at the 1000 cap, and the hours label shows the cap as
        // 1h.
        piggy = Piggy(0, 1, 5);
        Assert.Equal("1000 / 1000", piggy.moneyLabel.text);
        Assert.Equal("1h", piggy.hoursLabel.text);
    }

    [Fact]
    public void Upgrade_ChargesItsPriceAndRaisesTheCapOrIsDenied()
    {
        Host.Reset();
        // 2500 coins at level 1 with no time away: the upgrade costs 1000, leaving 1500, and
        // raises the cap to two hours, 2000.
        OfflineCashController piggy = Piggy(2500, 1, 0);
        piggy.UpgradeOfflineContainer();
        Assert.Equal(1500, coins.currency);
        Assert.Equal(2, PlayerPrefs.GetInt("OfflineCashUpgradeValue"));
        Assert.Equal("2h", piggy.hoursLabel.text);
        Assert.Equal("0 / 2000", piggy.moneyLabel.text);

        // Of these two calls only one goes through: coins fall by 1000 more to 500 and the level
        // stops at 3, with a 3000 cap.
        piggy.UpgradeOfflineContainer();
        piggy.UpgradeOfflineContainer();
        Assert.Equal(500, coins.currency);
        Assert.Equal(3, PlayerPrefs.GetInt("OfflineCashUpgradeValue"));
        Assert.Equal("0 / 3000", piggy.moneyLabel.text);
    }
}
