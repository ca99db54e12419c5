/*
 * Drives a roulette's spin button as a time-based item with free, video and crystal-paid modes.
 * Whenever Roulette raises OnRouletteStopped while this is enabled, UpdateEffect picks Free if the
 * item is available and Crystals otherwise, and shows the matching button and timer label. OnClick
 * sends Free and Video spins through RewardedVideoController and charges Crystals spins directly.
 * The crystal path then calls OnVideoShown itself to apply the spin.
 */
using UnityEngine;
using Pet;

public class CustomTimeBasedItem : TimeBasedItem
{
	public Roulette rouletteScript;

    public GameObject freeButton;
    public GameObject videoButton;
    public GameObject crystalsButton;

    public int rouletteVideoShown;
    public RouletteState state;
    public enum RouletteState { Free, Video, Crystals }

	void OnEnable()
    {
        // Subscribed on enable and removed on disable, so a disabled item stops reacting to
        // roulette stops.
        Roulette.OnRouletteStopped += UpdateEffect;
    }

    void OnDisable()
    {
        Roulette.OnRouletteStopped -= UpdateEffect;
    }

	void Awake()
    {
	}

    public override void OnVideoShown()
    {
        if (state == RouletteState.Crystals)
        {
            rouletteScript.ApplyRotation();
        }
        else if (state == RouletteState.Video)
        {
            rouletteScript.ApplyRotation();

            // Stores the roulette's coin count under this item's key, and UpdateEffect reads it
            // back into rouletteVideoShown.
            PlayerPrefs.SetInt("timebaseditem_" + itemIndex + "_video_shown", rouletteScript.coins);
        }
        else if (state == RouletteState.Free)
        {
            rouletteScript.ApplyRotation();

            PlayerPrefs.SetInt("timebaseditem_" + itemIndex + "_video_shown", rouletteScript.coins);
            // Only a free spin uses up availability and restarts the cooldown; a crystal spin
            // leaves the timer untouched.
            available = false;
            UpdateLastTime();
        }

        AdMob.OnRewardedVideoShown -= OnVideoShown;
    }

    public override void UpdateEffect ()
    {
        // Falls back to maxCoins when the key has never been written.
        rouletteVideoShown = PlayerPrefs.GetInt("timebaseditem_" + itemIndex + "_video_shown", rouletteScript.maxCoins);

        if (available)
        {
            state = RouletteState.Free;
            rewardType = TypeOfReward.Free;
            timerLabel.gameObject.SetActive(false);

            // Coins are refilled to maxCoins and saved, so each free period starts from a full
            // count.
            rouletteScript.coins = rouletteScript.maxCoins;
            freeButton.SetActive(true);
            videoButton.SetActive(false);
            crystalsButton.SetActive(false);
            rouletteScript.theButton.enabled = true;

            PlayerPrefs.SetInt("timebaseditem_" + itemIndex + "_video_shown", rouletteScript.coins);
        }
        else if (!available)
        {
            timerLabel.gameObject.SetActive(true);
            freeButton.SetActive(false);
            rewardType = TypeOfReward.Free;

            videoButton.SetActive(false);

            state = RouletteState.Crystals;
            crystalsButton.SetActive(true);
            rouletteScript.theButton.enabled = true;

            // The timer label must have a child named FreeSpinTimerLabel with a UILabel, otherwise
            // this lookup fails.
            timerLabel.transform.Find("FreeSpinTimerLabel").GetComponent<UILabel>().text = "免费抽奖剩余时间";
        }
    }

    public override void CreateAnalitycsEvent()
    {
        string ev = AnalitycsEventType.RouletteFree.ToString();

        if (state == RouletteState.Video)
        {
            ev = AnalitycsEventType.RouletteVideo.ToString();
        }
        else if (state == RouletteState.Crystals)
        {
            ev = "RouletteCrystals";
        }

        analitycsEvent = new AnalitycsEvent(ev);
    }

    void OnClick()
    {
        if (state == RouletteState.Video || state == RouletteState.Free)
        {
            if (RewardedVideoController.Instance)
            {
                RewardedVideoController.Instance.SetTimeBasedItem(this);
                RewardedVideoController.Instance.ShowRewardDialog(rewardType);
                RewardedVideoController.Instance.RewardDialogYes();
            }
        }
        else if(state == RouletteState.Crystals)
        {
            if(CustomCurrencyController.Instance)
            {
                // On a successful charge of crystalPrice, the spin is applied at once through
                // OnVideoShown with no video, and the analitycsEvent currently stored is logged.
                // Otherwise the deny feedback plays.
                if(CustomCurrencyController.Instance.SpinRoulette(rouletteScript.crystalPrice))
                {
                    OnVideoShown();


                    if (Analytics.Instance)
                    {
                        Analytics.Instance.AddLog(analitycsEvent);
                    }
                }
                else if(RewardedVideoController.Instance)
                {
                    RewardedVideoController.Instance.PlayDeny();
                }
            }
        }
    }
}
