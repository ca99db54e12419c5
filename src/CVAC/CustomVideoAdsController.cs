/*
 * Shows a full-screen custom ad with a link button. The ad is either a video or a static or
 * animated banner, and game time and audio are paused while it is visible. Awake registers the
 * instance, hides the container and sets up the content and link button, and any missing inspector
 * setting clears canShowAd. Start applies the show-type rules and can show the ad at once. ShowAd
 * needs isShown false, canShowAd true and qq false, and CloseAd restores the paused state and
 * records the show according to showType.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.SceneManagement;

namespace CVAC
{
public class CustomVideoAdsController : MonoBehaviour
{
	public static CustomVideoAdsController Instance;
								   
	public bool dntDestroyOnLoad = false;
	/// <summary>
	/// Static, so it is shared by every instance and survives scene loads; it is set on closing a
	/// OncePerLaunch ad, blocks every later ShowAd, and is cleared only by the Set* methods.
	/// </summary>
	public static bool qq = false;
	public bool isShown = false;

	[Header("Debug Settings")]
	public bool showOnStart = false;
	public bool canShowAd = false;

	[Header("CVAC Settings")]
	public CVAC_ShowType showType = CVAC_ShowType.EveryTime;
	public CVAC_ContentType contentType = CVAC_ContentType.Video;
	public GameObject adContainer;

	[Header("Banner Settings")]
	public float timeBetweenShows = 300f;
	public UITexture bannerTexture;
	public Texture2D[] bannerSprites;
	public int animationFPS = 24;

	[Header("Video Player Settings")]
	public VideoPlayer videoPlayer;
	public VideoSource videoSource;
	public string videoUrl = string.Empty;
	public VideoClip videoClip;

	[Header("Link Button Settings")]
	public UILabel linkButtonLabel;
	public string linkButtonText = "DOWNLOAD";
	public string linkButtonURL = string.Empty;
	/// <summary>
	/// PlayerPrefs key that is set to 1 when a OnceAtAll ad closes, which keeps it hidden on later
	/// launches.
	/// </summary>
	private string shownPrefName = "CVAC_AdShown";

	/// <summary>
	/// Seconds counted while canShowAd is false; it resets to zero each time it reaches
	/// timeBetweenShows.
	/// </summary>
	private float adTimer = 0f;

	#region Events
	public delegate void CustomVideoShown();

	public static event CustomVideoShown OnCustomVideoShown;
	public static event CustomVideoShown OnCustomVideoClose;
	#endregion
	void Awake()
	{
	    Initialize_Awake();
	}

	void Initialize_Awake()
	{
		if(Application.isPlaying)
		{
			if(dntDestroyOnLoad)
			{
		 		DontDestroyOnLoad(gameObject);

				// When a persistent copy already exists, for example after the scene reloads, the
				// newcomer destroys itself and the first object stays as Instance.
				if((Instance != null))
				{
					Destroy(gameObject);
				}
				else
				{
					Instance = this;
				}
			}
			else
			{
				Instance = this;
			}
		}

		// The container stays hidden until ShowAd activates it.
		adContainer.SetActive(false);

		InitContent();
		InitLinkButton();
	}

	void InitAwake()
	{

	}

	void InitContent()
	{
		if(contentType == CVAC_ContentType.Video)
		{
			InitVideoPlayer();
		}
		else if(contentType == CVAC_ContentType.StaticBanner)
		{
			// Passing true sets frameRate to 0, so SpriteAnimation never advances past the first
			// texture.
			InitBanner(true);
		}
		else if(contentType == CVAC_ContentType.AnimatedBanner)
		{
			InitBanner(false);
		}
	}

	void InitLinkButton()
	{
		if(linkButtonLabel)
		{
			linkButtonLabel.text = linkButtonText;
		}
		else
		{
			// A cleared canShowAd is not permanent, because UpdateShowTimer sets it back to true
			// after timeBetweenShows seconds.
			canShowAd = false;
			Debug.LogError("LinkButton not set in Inspector!!!");
		}
		
		if(string.IsNullOrEmpty(linkButtonURL))
		{
			canShowAd = false;
			Debug.LogError("LinkButtonURL not set in Inspector!!!");
		}
	}


	void InitVideoPlayer()
	{
		videoPlayer.enabled = true;
		videoPlayer.source = videoSource;

		if(videoSource == VideoSource.VideoClip)
		{
			if(videoClip != null)
			{
				videoPlayer.clip = videoClip;
			}
			else
			{
				canShowAd = false;
				Debug.LogError("VideoClip not set in Inspector!!!");
			}
		}
		else if(videoSource == VideoSource.Url)
		{
			if(!string.IsNullOrEmpty(videoUrl))
				videoPlayer.url = videoUrl;
			else
			{
				canShowAd = false;
				Debug.LogError("VideoURL not set in Inspector!!!");
			}
		}
	}

	void InitBanner(bool isStatic = false)
	{
		videoPlayer.enabled = false;

		// Both banner modes display bannerSprites[0] first; the animated mode then cycles through
		// the whole array.
		if(bannerSprites.Length > 0)
		{
			bannerTexture.mainTexture = bannerSprites[0];
			SpriteAnimation sp = bannerTexture.GetComponent<CVAC.SpriteAnimation>();
			if(sp == null)
				sp = bannerTexture.gameObject.AddComponent<CVAC.SpriteAnimation>();
			sp.SetRendererType(CVAC_RendererType.NGUITexture);

			if(!isStatic)
			{
				sp.loop = true;
				sp.frameRate = animationFPS;
				sp.framesTexture2D = bannerSprites;
			}
			else
			{
				sp.frameRate = 0;
			}
				
		}
		else
		{
			canShowAd = false;
			Debug.LogError("Banner sprites not set in Inspector!!!");
		}
	}

	void Start()
	{
		Initialize_Start();
	}

	void Initialize_Start()
	{
		InitShowMechanism();

		if(showOnStart)
			ShowAd();
	}

	void InitShowMechanism()
	{
		switch(showType)
		{
			case CVAC_ShowType.None:
				isShown = true;
				break;
			case CVAC_ShowType.EveryTime:
				isShown = false;
				break;
			case CVAC_ShowType.OncePerLaunch:
				isShown = false;
				break;
			case CVAC_ShowType.OnceAtAll:
				// Any nonzero stored value counts as already shown.
				if(PlayerPrefs.GetInt(shownPrefName, 0) == 0)
					isShown = false;
				else
					isShown = true;
				break;
			case CVAC_ShowType.Manual:
				isShown = false;
				break;
		}
	}

	/// <summary>
	/// Called from CloseAd. EveryTime and Manual leave isShown false, so the next show is gated
	/// only by the canShowAd timer.
	/// </summary>
	void SetShownState()
	{
		switch(showType)
		{
		case CVAC_ShowType.None:
			isShown = true;
			break;
		case CVAC_ShowType.EveryTime:
			isShown = false;
			break;
		case CVAC_ShowType.OncePerLaunch:
			qq = true;
			isShown = true;
			break;
		case CVAC_ShowType.OnceAtAll:
			isShown = true;
			PlayerPrefs.SetInt(shownPrefName, 1);
			break;
		case CVAC_ShowType.Manual:
			isShown = false;
			break;
		}
	}
	

	void Update()
	{
		UpdateShowTimer();
	}

	

	void UpdateShowTimer()
	{
		if(!canShowAd)
		{
			// Counts real frame time, so the timer keeps running while ShowAd holds Time.timeScale
			// at 0. With the default 300, a new ad is allowed 300 seconds after the last one was
			// shown.
			adTimer += RealTime.deltaTime;
			if(adTimer >= timeBetweenShows)
			{
				adTimer = 0f;
				canShowAd = true;
			}
		}
	}


	public void OpenUrl()
	{	
		Application.OpenURL(linkButtonURL);
		// Closing after opening the link also restores time scale and volume.
		CloseAd();
	}

	float tmpVolume;
	float tmpTimeScale;

	public void ShowAd()
	{
		if(!isShown && canShowAd && !qq)
		{
			
			Debug.Log("Show Custom AD!!");
			adContainer.SetActive(true);
			videoPlayer.Play();
			canShowAd = false;

			// CloseAd restores time scale and volume from these saved fields, so it is meant to
			// follow a ShowAd.
			tmpTimeScale = Time.timeScale;
			Time.timeScale = 0f;

			tmpVolume = AudioListener.volume;
			AudioListener.volume = 0f;

			if(Pet.Analytics.Instance)
				Pet.Analytics.Instance.AddLog(new Pet.AnalitycsEvent("MyCustomADShow"));

			if(OnCustomVideoShown!=null)
				OnCustomVideoShown();
		}
	}

	public void CloseAd()
	{
		adContainer.SetActive(false);
		SetShownState();
		Time.timeScale = tmpTimeScale;
		AudioListener.volume = tmpVolume;

		if(OnCustomVideoClose!=null)
			OnCustomVideoClose();
	}

	/// <summary>
	/// Each Set* method rebuilds the content and clears qq and isShown so the ad can appear again;
	/// canShowAd is left unchanged.
	/// </summary>
	public void SetLocalVideo()
	{
		contentType = CVAC_ContentType.Video;
		videoSource = VideoSource.VideoClip;
		InitContent();
		qq = false;
		isShown = false;
	}
	public void SetUrlVideo()
	{
		contentType = CVAC_ContentType.Video;
		videoSource = VideoSource.Url;
		InitContent();
		qq = false;
		isShown = false;
	}
	public void SetStaticBanner()
	{
		contentType = CVAC_ContentType.StaticBanner;
		InitContent();
		qq = false;
		isShown = false;
	}
	public void SetAnimatedBanner()
	{
		contentType = CVAC_ContentType.AnimatedBanner;
		InitContent();
		qq = false;
		isShown = false;
	}
}
}
