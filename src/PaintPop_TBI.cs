/*
 * Gives PaintPop a second chance after a rewarded video, then marks itself unavailable and
 * restarts its timer. A click skips the reward dialog and goes straight to the video.
 */
using UnityEngine;


public class PaintPop_TBI : TimeBasedItem {
	void OnEnable () {
		
	}
	void OnDisable () {

	}
	void Awake () {
		
	}
		
	public override void OnVideoShown () {
		if (PaintPop_Controller.Instance != null) {
            PaintPop_Controller.Instance.ActivateSecondChance ();
		}
		available = false;
		UpdateLastTime ();
		// Only this event is unsubscribed, matching the isClear=true registration that OnClick
		// makes.
		AdMob.OnRewardedVideoShown -= OnVideoShown;
	}	

	public override void UpdateEffect () {

	}
	public override void CreateAnalitycsEvent () {
		string name = Pet.AnalitycsEventType.PaintPopGame.ToString ();
		analitycsEvent = new Pet.AnalitycsEvent (name);
		analitycsEvent.AddParameter (new Firebase.Analytics.Parameter ("PaintPop_SecondChance_Level",PaintPop_Controller.Instance.currentLevel));
	}
	void OnClick () {
		CreateAnalitycsEvent ();
		if (RewardedVideoController.Instance) {
			RewardedVideoController.Instance.SetTimeBasedItem (this,true);
			RewardedVideoController.Instance.ShowRewardDialog (rewardType,true);
			RewardedVideoController.Instance.RewardDialogYes (false);
		}
	}
}
