/*
 * Lockable shop or ad item whose unlocked state is saved in PlayerPrefs under
 * "categoryName_itemIndex". Global-lock items share one lock overlay and dialog owned by
 * RewardedVideoController. Local-lock items toggle their own localLockUI. RewardedVideoController
 * assigns itemIndex and may set price before the first InitLockItem. Unlocking, by purchase or by
 * a watched video, persists a 1 and raises OnLockItemUnlock.
 */
using UnityEngine;
using Pet;

public class LockItem : MonoBehaviour {
	public delegate void LockItemUnlock();
	public static event LockItemUnlock OnLockItemUnlock;

	[HideInInspector]
	public bool isInitialized;

	public TypeOfLock typeLock;
	public bool lockOnStart;
	public bool available;
	public int itemIndex;

	public UILabel priceLabel;

	public int price = 100;


	[Header("UI")]
	public UI2DSprite iconTypeLock;
	public Sprite iconType_Simple;
	public Sprite iconType_Lock;

	[Header("Name")]
	public string categoryName;

	public bool useGlobalLock = true;
	public GameObject localLockUI;
	public RewardedVideoController RVC;

	public int startCountAds = 1;
	[Header("TypeLock Simple Settings")]
	public int currentCountAds;
	public UILabel currentCountAdsLabelUI;

	public AnalitycsEvent analitycsEvent;

	/// <summary>
	/// Global-lock items re-run InitLockItem after every shown video, so the overlay reflects any
	/// unlock the video caused.
	/// </summary>
	void OnEnable () {
		InitLockItem ();
		if (useGlobalLock) {
			AdMob.OnRewardedVideoShown_DontClear += InitLockItem;
		}
	}
	void OnDisable () {
		// RVC is assigned in InitLockItem, which OnEnable has already run, so it is set before
		// this point.
		RVC.CloseLockUI (typeLock);
		RVC.ClearLockItem ();
		if (useGlobalLock) {
			AdMob.OnRewardedVideoShown_DontClear -= InitLockItem;
		}
	}

	public virtual void InitLockItem () {
		RVC = RewardedVideoController.Instance;
		// A stored 1 means unlocked; a missing key or any other value means locked. For example,
		// category "Hats" with index 103 reads "Hats_103".
		available = PlayerPrefs.GetInt (categoryName + "_" + itemIndex, 0) == 1 ? true : false;

		CreateAnalitycsEvent ();

		// The first call only sets the flag. Lock or unlock is applied from the second call on,
		// after the controller has assigned itemIndex.
		if (isInitialized) {
			if (useGlobalLock) {
				RVC.SetLockItem (this);
			}
			// An item without lockOnStart is always unlocked here. That also saves 1 and fires
			// OnLockItemUnlock on each init.
			if (lockOnStart && !available) {
				Lock ();
			} else {
				Unlock ();
			}
		} else {
			isInitialized = true;
		}

		if (typeLock == TypeOfLock.Simple) {
			priceLabel.transform.parent.gameObject.SetActive (false);
			UpdateCountAdsLabel ();
		} else {
			priceLabel.transform.parent.gameObject.SetActive (true);
			priceLabel.text = price + string.Empty;
		}

		if (iconTypeLock != null) {
			iconTypeLock.sprite2D = typeLock == TypeOfLock.Simple ? iconType_Simple : iconType_Lock;
		}
	}

	void UpdateCountAdsLabel () {
		if (currentCountAdsLabelUI != null) {
			currentCountAdsLabelUI.transform.parent.gameObject.SetActive (false);
		}
	}

	void CreateAnalitycsEvent () {
		string name = AnalitycsEventType.Buy.ToString ();

		Firebase.Analytics.Parameter shopTypePara = new Firebase.Analytics.Parameter ("ShopType", typeLock.ToString ());
		Firebase.Analytics.Parameter indexPara = new Firebase.Analytics.Parameter ("Index", itemIndex);
		Firebase.Analytics.Parameter pricePara = new Firebase.Analytics.Parameter ("Price", price);
		analitycsEvent = new AnalitycsEvent (name);
		analitycsEvent.AddParameter (shopTypePara);
		if (RVC != null) {
			Firebase.Analytics.Parameter categoryPara = new Firebase.Analytics.Parameter ("Category", categoryName);
			analitycsEvent.AddParameter (categoryPara);
		}
		analitycsEvent.AddParameter (indexPara);
		analitycsEvent.AddParameter (pricePara);
	}

	/// <summary>
	/// flag is the available state, so true hides the lock overlay and false shows it.
	/// </summary>
	void UpdateLockUI (bool flag) {
		if (useGlobalLock) {
			if (RVC != null) {
				RVC.UpdateLockUI (typeLock, flag);
			}
		} else {
			if (localLockUI != null) {
				localLockUI.SetActive (!flag);
			} else {
				Debug.LogWarning ("Item's local LockUI not found!");
			}
		}

	}

	public virtual void ShowLockDialog () {
		if (RVC != null) {
			RVC.SetLockItem (this);
			if (typeLock == TypeOfLock.Simple) {
				RVC.ShowSimpleLockDialog ();
			} else if (typeLock == TypeOfLock.Shop) {
				RVC.ShowShopLockDialog ();
			}
		}
	}

	public void Unlock () {
		available = true;
		PlayerPrefs.SetInt (categoryName + "_" + itemIndex, 1);
		UpdateLockUI (available);
		// Drops any subscription that made this item unlock after a video, so a later video does
		// not unlock it again.
		AdMob.OnRewardedVideoShown_DontClear -= Unlock;

		if (OnLockItemUnlock != null) {
			OnLockItemUnlock ();
		}
	}

	public void Lock () {
		available = false;
		PlayerPrefs.SetInt (categoryName + "_" + itemIndex, 0);
		UpdateLockUI (available);
	}

	/// <summary>
	/// The price is deducted through AddCurrency with a negative value. Because the value is
	/// negative, no money achievement is added.
	/// </summary>
	public virtual void Buy () {
		if (RVC.CanBuy (price)) {
			RVC.AddCurrency (-price);
			Unlock ();
		}
	}
}
