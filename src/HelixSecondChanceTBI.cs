/*
 * Grants a Helix second chance after a rewarded video, then marks itself unavailable and restarts
 * its timer. A click bypasses the reward dialog and asks RewardedVideoController to play the video
 * right away.
 */
using UnityEngine;



public class HelixSecondChanceTBI : TimeBasedItem {
	void OnEnable () {
		
	}
	void OnDisable () {

	}
	void Awake () {
		
	}
		
	public override void OnVideoShown () {
		if (HelixGame.Instance != null) {
			HelixGame.Instance.ActivateSecondChance ();
		}
		available = false;
		UpdateLastTime ();
		AdMob.OnRewardedVideoShown -= OnVideoShown;
	}	

	public override void UpdateEffect () {
	}
	public override void CreateAnalitycsEvent () {
		string name = Pet.AnalitycsEventType.HelixGame.ToString ();
		analitycsEvent = new Pet.AnalitycsEvent (name);
		// Reads the level and floors passed from HelixGame.Instance with no null check, so the
		// game must exist when the item is clicked.
		analitycsEvent.AddParameter (new Firebase.Analytics.Parameter ("HelixGame_SecondChance_Level",HelixGame.Instance.currentLevel));
		analitycsEvent.AddParameter (new Firebase.Analytics.Parameter ("HelixGame_SecondChance_FloorsWasPassed",HelixGame.Instance.blocksWasPassed));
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
