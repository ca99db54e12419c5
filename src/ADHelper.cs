using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Shows interstitials and rewarded videos through Google Mobile Ads. It always exists, and works
/// while the ADMonoBehaviour that woke it lives. A completed video hands its reward on: "" to the
/// coin controller, "crystal" to the crystal controller. A failed video rewards nothing. Each result
/// is then reported through AdMob's rewarded video events.
/// </summary>
public class ADHelper
{
	static readonly ADHelper instance = new ADHelper ();
	public static ADHelper Instance { get { return instance; } }

	string interstitialID = string.Empty;
	string rewardedVideoID = string.Empty;

	ADMonoBehaviour owner;
	InterstitialAd interstitial;

	public bool IsInitialized { get { return owner != null; } }

	public void Init (ADMonoBehaviour adMonoBehaviour)
	{
		owner = adMonoBehaviour;
		interstitial = new InterstitialAd (interstitialID);
		interstitial.LoadAd (new AdRequest.Builder ().Build ());
	}

	public void ShowInsert (string placement)
	{
		if (!IsInitialized)
			return;
		if (interstitial.IsLoaded ())
			interstitial.Show ();
		interstitial.LoadAd (new AdRequest.Builder ().Build ());
	}

	public void ShowRewardVideo (string rewardName)
	{
		if (!IsInitialized)
			return;
		RewardedAd rewardedAd = new RewardedAd (rewardedVideoID);
		rewardedAd.OnUserEarnedReward += (sender, reward) => {
			GiveReward (rewardName);
			owner.StartCoroutine (AdMob._RewardedVideoShown (true));
		};
		rewardedAd.OnAdFailedToShow += (sender, args) => owner.StartCoroutine (AdMob._RewardedVideoShown (false));
		rewardedAd.LoadAd (new AdRequest.Builder ().Build ());
		rewardedAd.Show ();
	}

	void GiveReward (string rewardName)
	{
		if (rewardName == "crystal")
			Pet.CustomCurrencyController.Instance.OnVideoShown ();
		else
			RewardedVideoController.Instance.OnVideoShown ();
	}
}
