/*
 * Rewarded-video item for the HG game. After a video it either adds a hint and shows it, or
 * triples the reward through HG_Controller. It then marks itself unavailable and restarts its
 * timer. A click skips the reward dialog and goes straight to RewardedVideoController.
 */
using UnityEngine;

public class HG_TBI: TimeBasedItem {
	[Header ("!!! HG_TBI_Type !!!")]
	public HG_TBI_Type type;

	void OnEnable () {

	}
	void OnDisable () {

	}
	void Awake () {

	}

	public override void OnVideoShown () {
		switch (type) {
		case HG_TBI_Type.Hint:
			if (HG_Controller.Instance != null) {
				HG_Controller.Instance.countHints += 1;
				HG_Controller.Instance.ShowHint ();
			}
			break;
		case HG_TBI_Type.IncreaseReward:
			if (HG_Controller.Instance != null) {
				HG_Controller.Instance.IncreaseReward_x3 ();
			}
			break;
		default:
			break;
		}
		available = false;
		UpdateLastTime ();
		AdMob.OnRewardedVideoShown -= OnVideoShown;
		// SetTimeBasedItem subscribes this handler to one event or the other depending on its
		// flag, so both are removed to leave no handler behind.
		AdMob.OnRewardedVideoShown_DontClear -= OnVideoShown;
	}

	public override void UpdateEffect () {
	}
		
	public override void CreateAnalitycsEvent () {
		switch (type) {
		case HG_TBI_Type.Hint:
			analitycsEvent = new Pet.AnalitycsEvent (Pet.AnalitycsEventType.GameHG.ToString () + " HG_Hint_Level " + HG_Controller.Instance.currentLevel);
			break;
		case HG_TBI_Type.IncreaseReward:
			analitycsEvent = new Pet.AnalitycsEvent (Pet.AnalitycsEventType.GameHG.ToString () + " HG_IncreaseReward_Level " + HG_Controller.Instance.currentLevel);
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// Sets only the reward type and confirms at once without a reward sound. A click therefore
	/// opens the video directly, or for a Free type calls OnVideoShown immediately.
	/// </summary>
	void OnClick () {
		CreateAnalitycsEvent ();

		if (RewardedVideoController.Instance) {
			RewardedVideoController.Instance.SetTimeBasedItem (this,true);
			RewardedVideoController.Instance.ShowRewardDialog (rewardType,true);
			RewardedVideoController.Instance.RewardDialogYes (false);
		}
	}
}
