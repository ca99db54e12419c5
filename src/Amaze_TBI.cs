/*
 * Grants a level skip in the Amaze game through a rewarded video. OnClick builds an analytics
 * event and hands this item to RewardedVideoController. OnVideoShown later skips the current
 * level, marks the item unavailable and restarts its cooldown.
 */
using UnityEngine;
using Pet;
using Amaze;

public class Amaze_TBI : TimeBasedItem
{
	private void OnEnable()
    {
    }

    private void OnDisable()
    {

    }

	private void Awake()
    {
    }

    public override void OnVideoShown()
    {
        if(Amaze_MainController.Instance != null)
        {
            Amaze_MainController.Instance.SkipLevel();
        }

        available = false;
        UpdateLastTime();

        AdMob.OnRewardedVideoShown -= OnVideoShown;
    }

    public override void UpdateEffect()
    {
    }

    public override void CreateAnalitycsEvent()
    {
        string ev = AnalitycsEventType.GameAmaze.ToString();

        analitycsEvent = new AnalitycsEvent(ev);
        // The parameter records the level being skipped, read from Amaze_MainController, so that
        // controller's instance must exist when this runs.
        analitycsEvent.AddParameter(new Firebase.Analytics.Parameter("Amaze_Skip_Level", Amaze_MainController.Instance.currentLevel));
    }

    void OnClick()
    {
        CreateAnalitycsEvent();

        if (RewardedVideoController.Instance)
        {
            RewardedVideoController.Instance.SetTimeBasedItem(this);
            RewardedVideoController.Instance.ShowRewardDialog(rewardType);
            RewardedVideoController.Instance.RewardDialogYes();
        }
    }
}
