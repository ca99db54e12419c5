/*
 * Turns ads off as soon as the component starts and sends rewarded-video results to static event
 * subscribers. Start calls DisableAds, which sets the ad flags at once and then, at the end of the
 * frame, hides the banner and destroys any banner or interstitial objects. Rewarded-video outcomes
 * go through _RewardedVideoShown, which waits one frame before raising the events.
 * GetDeviceDefaultOrientation works out the device's natural orientation by calling Android over
 * JNI and caching two Java objects between calls.
 */
using GoogleMobileAds.Api;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AdMob : MonoBehaviour
{
    public static AdMob Instance;

    [Header("Main Settings")]
    public bool dntDestroyOnLoad;   
    public bool isTesting;
    public bool useVideoAdsIsteadOfInterstitial;
    public bool useVideoIfIntNotAvailable;
    public bool useCustomVideoIfUVideoNotAvailable;
    public bool useMediation;
    public bool reloadBannersIfNotLoaded;
    [Header("Ads Content Rating: G(3+), PG(7+), T(12+), MA(16+)")]
    public AdsRating adsContentRating;
    public bool useRewardBasedVideo;
    public int[] scenesToShowIntBanner;
    public int[] scenesToShowNormalBanner;

    [Header("Keys Settings")]
    public bool useNormalBanner = true;
    public bool useInterstitialBanner = true;
    public float timeBetweenIntBanner = 60;
    public float bannersCheckTime = 60f;
    private string rewardedBasedVideoZoneID = "rewardedVideo";
    private string simpleVideoZoneID = "video";

    [Header("Banner Keys")]
    public string normalBannerID = string.Empty;
    public string interstitialBannerID = string.Empty;
    public string rewardedBasedVideoID = string.Empty;
    public string admobVideoID = string.Empty;

    [Header("Initialization Keys")]
    public string androidInitKey = "ADMOB_INIT_KEY";
    public string IOSInitKey = "ADMOB_INIT_KEY";

    private bool intBannerCanShow = true;
    private BannerView bannerView;
    private GoogleMobileAds.Api.InterstitialAd interstitial;
    private RewardedAd rewardedAd;

    private bool adsDisabled;
    private bool normalBannerShowed;
    private float interstitialTimer;
    private bool startShowIntBanner;
    private bool sceneInNormalBannerArray;
    private bool canGiveReward;

    public delegate void RewardedVideoShownEvent();
    public static event RewardedVideoShownEvent OnRewardedVideoShown;
    public static event RewardedVideoShownEvent OnRewardedVideoShown_DontClear;

    public delegate void RewardedVideoNotShownEvent();
    public static event RewardedVideoNotShownEvent OnRewardedVideoNotShown;

    public delegate void AdsInitEvent();
    public static event AdsInitEvent OnAdsInitEvent;
    public static event AdsInitEvent OnAdsNotInitEvent;

    /// <summary>
    /// Returns a snapshot of the current subscribers, or an empty array when there are none, so
    /// callers can loop over the result without a null check.
    /// </summary>
    public static Delegate[] GetDelegates()
    {
        if (OnRewardedVideoShown != null)
            return OnRewardedVideoShown.GetInvocationList();
        return new Delegate[0];
    }

    /// <summary>
    /// The loop runs over a snapshot array, so removing handlers inside it does not disturb the
    /// iteration. Afterwards OnRewardedVideoShown is null; OnRewardedVideoShown_DontClear is left
    /// alone.
    /// </summary>
    static void Clear_OnRewardedVideoShown()
    {
        foreach (RewardedVideoShownEvent del in GetDelegates())
        {
            AdMob.OnRewardedVideoShown -= del;
        }
    }

    /// <summary>
    /// The normal and interstitial IDs are always overwritten, even with empty strings. Leaving out
    /// rewardKey, or passing an empty one, keeps the current rewardedBasedVideoID.
    /// </summary>
    public void SetAdMobKeys(string normalKey, string interstitialKey, string rewardKey = "")
    {
        normalBannerID = normalKey;
        interstitialBannerID = interstitialKey;

        if(rewardKey != string.Empty)
            rewardedBasedVideoID = rewardKey;
    }
    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    void OnLevelLoaded(Scene scene, LoadSceneMode mode)
    {
    }

    void Awake()
    {
    }

    void Start()
    {
        DisableAds();
    }

    void Update()
    {
    }

    void InitAwake()
    {
    }

    void InitRewardBasedVideo()
    {
    }

    public void DisableAds()
    {
        StartCoroutine(WaitEndOfFrame());
    }

    /// <summary>
    /// The flags are set before the yield, so code that checks them later in the same frame already
    /// sees ads as off; hiding and destroying wait until the end of the frame.
    /// </summary>
    IEnumerator WaitEndOfFrame()
    {
        Debug.Log("RemoveAds!");

        adsDisabled = true;
        useNormalBanner = false;
        useInterstitialBanner = false;

        yield return new WaitForEndOfFrame();

        HideNormalBanner();

        // The null checks cover the case where no banner or interstitial was ever created.
        if (bannerView != null)
            bannerView.Destroy();

        if (interstitial != null)
            interstitial.Destroy();
    }

    public void ReloadNormalBanner()
    {
    }

    void LoadNormalBanner()
    {
    }

    private void RequestBanner()
    {
    }

    void LoadInterstitialBanner()
    {
    }

    private void RequestInterstitial()
    {
    }

    public void CreateAndLoadRewardedAd()
    {
    }

    private AdRequest createAdRequest()
    {
        return null;
    }

    public void ShowInterstitialBanner()
    {
    }

    public void ShowInterstitial()
    {
    }

    public void ShowNormalBanner()
    {
    }

    public void HideNormalBanner()
    {
    }

    public void ShowUnityBasicVideo()
    {
    }

    public void ShowVideoBanner()
    {
    }

    private void ShowRewardedAd()
    {
    }

    private void RewardedVideoShown(bool isShown = true)
    {
    }

    /// <summary>
    /// The method is static, so it must be started as a coroutine on some MonoBehaviour.
    /// </summary>
    public static IEnumerator _RewardedVideoShown(bool isShown = true)
    {
        // Waiting until the end of the frame makes handlers run after the rest of the current
        // frame's updates.
        yield return new WaitForEndOfFrame();

        // On success both events fire and every subscriber stays registered, so a handler fires
        // again on each later rewarded video until it unsubscribes.
        if (isShown)
        {
            if (OnRewardedVideoShown != null)
                OnRewardedVideoShown();

            if (OnRewardedVideoShown_DontClear != null)
                OnRewardedVideoShown_DontClear();
        }
        else
        {
            if (OnRewardedVideoNotShown != null)
                OnRewardedVideoNotShown();

            // On failure the one-shot OnRewardedVideoShown subscribers are dropped, so a reward
            // that was waiting on this video is not paid out by a later one.
            // OnRewardedVideoShown_DontClear subscribers survive.
            Clear_OnRewardedVideoShown();
        }
    }

    IEnumerator TryToLoadNormalBanner()
    {
        // WaitForSecondsRealtime ignores Time.timeScale, so the retry still happens while the game
        // is paused with a timeScale of 0. With the default bannersCheckTime of 60, RequestBanner
        // runs after 60 real seconds.
        yield return new WaitForSecondsRealtime(bannersCheckTime);

        Debug.Log("Try To Load Normal Banner...");

        RequestBanner();
    }

    IEnumerator TryToLoadRewardedAd()
    {
        // The rewarded-ad retry waits five seconds longer than the banner retry, for example 65
        // seconds with the default of 60, so the two requests do not land together.
        yield return new WaitForSecondsRealtime(bannersCheckTime + 5);

        CreateAndLoadRewardedAd();
    }

    #region Banner callback handlers

    public void HandleAdLoaded(object sender, EventArgs args)
    {
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
        print("HandleAdOpened event received");
    }

    public void HandleAdClosed(object sender, EventArgs args)
    {
        print("HandleAdClosed event received");
    }

    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        print("HandleAdLeftApplication event received");
    }
    #endregion

    #region Interstitial callback handlers

    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        print("HandleInterstitialLoaded event received.");
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleInterstitialFailedToLoad event received with message: "
                            + args.Message);
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        print("HandleInterstitialOpened event received");
    }

    /// <summary>
    /// The next interstitial is requested as soon as one closes, so one can be loaded before the
    /// next show.
    /// </summary>
    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        RequestInterstitial();
        print("HandleInterstitialClosed event received");
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        print("HandleInterstitialLeftApplication event received");
    }
    #endregion

    void HandleSimpleVideoShowResult(ShowResult result)
    {
    }

    /// <summary>
    /// The flag is cleared before RewardedVideoShown runs, so one rewarded view grants the reward
    /// once. A new rewarded ad is loaded whether or not a reward was given.
    /// </summary>
    IEnumerator Test()
    {
        yield return new WaitForEndOfFrame();

        if (canGiveReward)
        {
            canGiveReward = false;
            RewardedVideoShown();
        }

        Debug.Log("Give Reward And Load New Video");

        CreateAndLoadRewardedAd();
    }

    public void HandleRewardedAdLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardedAdLoaded event received");
    }

    public void HandleRewardedAdFailedToLoad(object sender, AdErrorEventArgs args)
    {
    }

    public void HandleRewardedAdOpening(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardedAdOpening event received");
    }

    public void HandleRewardedAdFailedToShow(object sender, AdErrorEventArgs args)
    {
        MonoBehaviour.print(
            "HandleRewardedAdFailedToShow event received with message: " + args.Message);
        // Reports the video as not shown by passing false.
        RewardedVideoShown(false);
    }

    public void HandleRewardedAdClosed(object sender, EventArgs args)
    {
        // Reward handling is deferred to the Test coroutine, so it runs at the end of the frame
        // rather than inside the close callback.
        StartCoroutine(Test());

        MonoBehaviour.print("HandleRewardedAdClosed event received");
    }

    public void HandleUserEarnedReward(object sender, Reward args)
    {
      
    }

    /// <summary>
    /// These match Android's Configuration.ORIENTATION_* and Surface.ROTATION_* values, and
    /// GetDeviceDefaultOrientation compares them with what Android returns.
    /// </summary>
    public static int ORIENTATION_UNDEFINED=0;
    public static int ORIENTATION_PORTRAIT=1;
    public static int ORIENTATION_LANDSCAPE=2;

    public static int ROTATION_0=0;
    public static int ROTATION_180=2;
    public static int ROTATION_270=3;
    public static int ROTATION_90=1;
    public static int PORTRAIT=1;
    public static int PORTRAIT_UPSIDEDOWN=1;
    public static int LANDSCAPE=2;
    public static int LANDSCAPE_LEFT=3;

    /// <summary>
    /// Both are fetched from the current activity on the first call and reused afterwards, so the
    /// JNI lookup runs only once.
    /// </summary>
    private AndroidJavaObject mConfig;
    private AndroidJavaObject mWindowManager;
    /// <summary>
    /// A device whose natural orientation is landscape reports landscape at rotation 0 or 180, and
    /// portrait at 90 or 270. Example: a tablet held upright at rotation 0 reports orientation 2,
    /// so the result is LANDSCAPE. A phone turned sideways reports rotation 1 with orientation 2,
    /// which matches neither test, so the result is PORTRAIT.
    /// </summary>
    public int GetDeviceDefaultOrientation() 
    {
		if (mWindowManager == null || mConfig == null) {
			// The using blocks dispose the UnityPlayer class and activity references. The window
			// manager and configuration are kept in fields instead and are not disposed.
			using (AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity")) {
				mWindowManager = activity.Call<AndroidJavaObject> ("getSystemService", "window");
				using (AndroidJavaObject resources = activity.Call<AndroidJavaObject> ("getResources"))
					mConfig = resources.Call<AndroidJavaObject> ("getConfiguration");
			}
		}
		
		int rotation;
		// Rotation is read fresh on each call because it changes as the device turns; the display
		// reference is disposed right after.
		using (AndroidJavaObject display = mWindowManager.Call<AndroidJavaObject> ("getDefaultDisplay"))
			rotation = display.Call<int>("getRotation");
		// The orientation field is read from the configuration object cached on the first call.
		int orientation = mConfig.Get<int>("orientation");
		
		if( ((rotation == ROTATION_0 || rotation == ROTATION_180) && orientation == ORIENTATION_LANDSCAPE)
		   || ((rotation == ROTATION_90 || rotation == ROTATION_270) && orientation == ORIENTATION_PORTRAIT))
		{
			return AdMob.LANDSCAPE;
		}
		return AdMob.PORTRAIT;
	}
}
