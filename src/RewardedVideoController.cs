/*
 * Central hub for rewarded videos, lock items and soft currency. Lock items and time-based items
 * register themselves as the current target; the dialogs then either spend currency or start a
 * video. AdMob events close dialogs and play sounds, and OnVideoShown hands the reward to
 * whichever target is current. Currency is saved under "shopcurrency", and the label counts toward
 * the new value frame by frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RewardedVideoController : MonoBehaviour {
	public delegate void CurrencyChangeEvent (int value);
	public static event CurrencyChangeEvent OnCurrencyChange;

	public delegate void RVLoadedEvent ();
	public static event RVLoadedEvent OnRewardedVideoControllerLoad;

	public static RewardedVideoController Instance;

	[Header ("Clear All Player Prefs")]
	public bool clearPrefsOnStart = false;


	public bool debug = false;

	[Header ("LockItem Settings")]
	public bool noLockItems = false;
	/// <summary>
	/// Categories of lock items. Each category's list position drives its items' multiplier,
	/// itemIndex and generated price.
	/// </summary>
	public List<ListOfList> lockItems = new List<ListOfList> ();
	public LockItem currentLockItem;

	[Header ("Shop Settings")]
	public bool autogenerateShopPrices = false;
	public bool useCustomCurrency = false;
	public int currency;
	public bool dontUseMultipliers;

	public UILabel multiplierLabel;
	/// <summary>
	/// Indexed by an item's position in its category; the same array also decides multiplier label
	/// text in SetLockItem.
	/// </summary>
	public float[] itemsRewardMultiplier = new float[] {1f,1.25f,1.25f,2f,3f,4f,5f};

	public UILabel currencyLabel;

	public UILabel currentLockItemPriceLabel;
	public UILabel buyPriceLabel;

	/// <summary>
	/// Units per second used to animate the currency label; AddCurrency and UpdateCurrencyUI both
	/// overwrite it.
	/// </summary>
	public float currencyUpdateSpeed = 100f;

	[Header ("Simple Lock UI")]
	public GameObject simpleLockUI;
	public GameObject simpleLockDialogUI;

	[Header ("Shop Lock UI")]
	public GameObject shopLockUI;
	public GameObject shopLockDialogUI;
	public GameObject noMoneyDialogUI;

	[Header ("Reward Settings")]
	public GameObject rewardDialogUI;
	public UILabel rewardAmountLabel;
	public GameObject rewardDialogUIFree;
	public UILabel rewardAmountLabelFree;
	TimeBasedItem currentTimeBasedItem;

	public int videoRewardAmount = 2000;
	public int freeRewardAmount = 500;

	[Header ("Audio Settings")]
	public AudioClip successSound;
	public AudioClip denySound;
	public AudioClip addRewardSound;
	[HideInInspector]
	public AudioSource aSource;

	[Header ("BonusWindows")]
	public GameObject bonusDialogUI_Coin;
	public GameObject bonusDialogUI_Crystal;

	int startCurrency;

	public void PushAnalitycsEvent (Pet.AnalitycsEvent analitycsEvent) {
		if (Pet.Analytics.Instance) {
			Pet.Analytics.Instance.AddLog (analitycsEvent);
		}
	}

	public void FreeReward () {
		AddCurrency (freeRewardAmount);
	}
	public void VideoReward () {
		AddCurrency (videoRewardAmount);
	}

	void OnDisable () {
		
		// Dialogs close whether the video was shown or not; a video that was not shown also plays
		// the deny sound.
		AdMob.OnRewardedVideoShown_DontClear -= CloseRewardDialog;
		AdMob.OnRewardedVideoShown_DontClear -= CloseSimpleLockDialog;
		AdMob.OnRewardedVideoShown_DontClear -= CloseShopLockDialog;

		AdMob.OnRewardedVideoNotShown -= PlayDeny;
		AdMob.OnRewardedVideoNotShown -= CloseRewardDialog;
		AdMob.OnRewardedVideoNotShown -= CloseSimpleLockDialog;
		AdMob.OnRewardedVideoNotShown -= CloseShopLockDialog;
	}
	void OnEnable () {
		AdMob.OnRewardedVideoShown_DontClear += CloseRewardDialog;
		AdMob.OnRewardedVideoShown_DontClear += CloseSimpleLockDialog;
		AdMob.OnRewardedVideoShown_DontClear += CloseShopLockDialog;

		AdMob.OnRewardedVideoNotShown += PlayDeny;
		AdMob.OnRewardedVideoNotShown += CloseRewardDialog;
		AdMob.OnRewardedVideoNotShown += CloseSimpleLockDialog;
		AdMob.OnRewardedVideoNotShown += CloseShopLockDialog;
	}
	void Awake () {
		Instance = this;

		// Must be captured before InitLockItems, because the generated prices and
		// CheckForVideoRewardIncrease read it.
		startVideoRewardAmount = videoRewardAmount;
		UpdateRewardLabel ();
		UpdateRewardLabelFree ();

		// If video ads are disabled, the object is deactivated, but the rest of Awake still runs.
		CheckForVideoAds ();

		InitAudioSource ();
		// InitListItems must run first, since InitLockItems reads the useMultiplier and multiplier
		// values it sets.
		InitListItems ();
		InitLockItems ();

		startCurrency = currency;
		currency = PlayerPrefs.GetInt ("shopcurrency", 0);
		// AddCurrency saves the balance, so this debug grant creates the key and the
		// starting-currency grant below is skipped.
		if (debug && currency == 0) {
			AddCurrency (100000);
		}
		if (useCustomCurrency && !PlayerPrefs.HasKey ("shopcurrency")) {
			AddCurrency (startCurrency);
		}
		showedCurrencyValue = currency;
		currencyLabel.text = showedCurrencyValue.ToString ();

		if (dontUseMultipliers && multiplierLabel) {
			multiplierLabel.transform.parent.gameObject.SetActive (false);
		}
	}
	void Start () {
		if (OnRewardedVideoControllerLoad != null) {
			OnRewardedVideoControllerLoad ();
		}
		CheckForVideoRewardIncrease ();
	}
	void Update () {
		UpdateCurrencyUI ();
	}

	void CheckForVideoAds () {
		
		if (AdMob.Instance != null && !AdMob.Instance.useRewardBasedVideo) {
			gameObject.SetActive (false);
		}
	}

	public string GetLockItemCategoryName (LockItem lItem) {
		string result = "NoNameCategory";
		// The inner break leaves only the inner loop, so if an item is listed in several
		// categories, the last one scanned wins.
		for (int i = 0; i < lockItems.Count; i++) {
			foreach (ListItem lstItem in lockItems[i].listItems) {
				if (lstItem.lockItem == lItem) {
					result = lockItems [i].name;
					break;
				}
			}
		}
		return result;
	}

	void InitListItems () {
		for (int i = 0; i < lockItems.Count; i++) {
			int itemCounter = 0;
			foreach (var item in lockItems[i].listItems) {
				item.useMultiplier = !dontUseMultipliers;
				// Multipliers are taken by position; items past the array's end log an error and
				// keep their previous multiplier.
				if (itemCounter < itemsRewardMultiplier.Length) {
					item.multiplier = itemsRewardMultiplier [itemCounter];
					itemCounter++;
				} else {
					Debug.LogError ("LockItems array length more than ItemsRewardMultiplier array length!! LockItems array #"+i);
				}
			}
		}
	}

	void InitLockItems () {
		if (!noLockItems) {
			if (lockItems.Count == 0) {
				Debug.LogError ("Lock items array is empty!");
			} else {
				for (int i = 0; i < lockItems.Count; i++) {
					int count = 1;
					int itemIndex = 1;
					// Lists shorter than the multiplier array start count and itemIndex at 2
					// instead of 1.
					if (lockItems [i].listItems.Count < itemsRewardMultiplier.Length) {
						count++;
						itemIndex++;
					}
					foreach (var item in lockItems[i].listItems) {
						var lItem = item.lockItem;
						// The category number supplies the hundreds. For example, the third item
						// of category 1 starting at 1 gets 103.
						lItem.itemIndex = i * 100 + itemIndex;
						lItem.InitLockItem ();
						if (lItem.typeLock == TypeOfLock.Shop) {
							if (autogenerateShopPrices) {
								float multiplier = 1f;
								if (item.useMultiplier) {
									multiplier = item.multiplier;
								}
								// The integer half of the start video reward is used. For example,
								// free 500, start 2000, count 2, multiplier 1.25 gives 500 +
								// (int)(1000*2.5) = 3000.
								item.price = lItem.price = (freeRewardAmount*(count-1))+(int)((startVideoRewardAmount/2) * (count*multiplier));
							}

							// count advances only for Shop items, while itemIndex advances for
							// every item.
							count++;
						}
						itemIndex++;
					}
				}
			}
			CheckForVideoRewardIncrease ();
		}
	}

	void InitAudioSource () {
		aSource = gameObject.AddComponent<AudioSource> ();
		aSource.spatialBlend = 0f;
	}

	public void SetLockItem (LockItem item) {
		// While a global-lock item is held, a new call clears it and returns without setting the
		// new item, so calls alternate between set and clear.
		if (currentLockItem != null && currentLockItem.useGlobalLock) {
			ClearLockItem ();
			return;
		}
		currentLockItem = item;
		currentLockItemPriceLabel.text = currentLockItem.price.ToString ();
		buyPriceLabel.text = "-" + currentLockItem.price.ToString ();

		// The multiplier label is shown only for itemIndex 2 up to the array length. For example,
		// index 3 shows itemsRewardMultiplier[2] = 1.25.
		if (!dontUseMultipliers && item.itemIndex != 1 && multiplierLabel && item.itemIndex-1 > 0 && item.itemIndex - 1 < itemsRewardMultiplier.Length) {
			multiplierLabel.text = itemsRewardMultiplier [item.itemIndex - 1].ToString ();
			multiplierLabel.transform.parent.gameObject.SetActive (true);
		}
	}

	public void ClearLockItem () {
		if (currentLockItem != null) {
			AdMob.OnRewardedVideoShown_DontClear -= currentLockItem.Unlock;
			currentLockItem = null;
		}
	}

	/// <summary>
	/// With isClear the handler goes on OnRewardedVideoShown, which the item's own OnVideoShown
	/// unsubscribes. Otherwise it goes on the DontClear event, which ClearTimeBasedItem removes.
	/// </summary>
	public void SetTimeBasedItem (TimeBasedItem item, bool isClear = false) {
		currentTimeBasedItem = item;
		if (!isClear) {
			AdMob.OnRewardedVideoShown_DontClear += currentTimeBasedItem.OnVideoShown;
		} else {
			AdMob.OnRewardedVideoShown += currentTimeBasedItem.OnVideoShown;
		}
	}
	void ClearTimeBasedItem () {
		if (currentTimeBasedItem != null) {
			AdMob.OnRewardedVideoShown_DontClear -= currentTimeBasedItem.OnVideoShown;
			currentTimeBasedItem = null;
		}
	}

	public void ShowVideoBanner () {
        ADHelper.Instance.ShowRewardVideo("");
    }

	int startVideoRewardAmount;
	/// <summary>
	/// The video reward is rebuilt from its starting value plus 50 per step reported by
	/// OptimHelper. For example, 2000 with 3 steps gives 2150.
	/// </summary>
	void CheckForVideoRewardIncrease () {
		int vRAmount = 0;
		int levelMultiplier = 100;

		if (startVideoRewardAmount < levelMultiplier) {
			levelMultiplier /= 10;
		}

		if (OptimHelper.Instance != null) {
			vRAmount += OptimHelper.Instance.CheckForVideoRewardIncrease () * 50;
		}
		videoRewardAmount = startVideoRewardAmount + vRAmount;
		UpdateRewardLabel ();
		UpdateRewardLabelFree ();
	}

	/// <summary>
	/// -1 is the sentinel for "use the current videoRewardAmount".
	/// </summary>
	void UpdateRewardLabel (int value = -1) {
		if (value == -1) {
			rewardAmountLabel.text = "+" + videoRewardAmount;
		} else {
			rewardAmountLabel.text = "+" + value;
		}
	}

	void UpdateRewardLabelFree (int value = -1) {
		if (value == -1) {
			rewardAmountLabelFree.text = "+" + freeRewardAmount;
		} else {
			rewardAmountLabelFree.text = "+" + value;
		}
	}

	public void UpdateLockUI (TypeOfLock typeLock, bool flag) {
		if (typeLock == TypeOfLock.Simple) {
			simpleLockUI.SetActive (!flag);
		} else if (typeLock == TypeOfLock.Shop) {
			shopLockUI.SetActive (!flag);
		}
	}
	/// <summary>
	/// Unlike UpdateLockUI, this tolerates missing overlays and also hides the multiplier label.
	/// </summary>
	public void CloseLockUI (TypeOfLock typeLock) {
		if (typeLock == TypeOfLock.Simple) {
			if (simpleLockUI != null) {
				simpleLockUI.SetActive (false);
			}
		} else if (typeLock == TypeOfLock.Shop) {
			if (shopLockUI != null) {
				shopLockUI.SetActive (false);
			}
		}
		if (multiplierLabel) {
			multiplierLabel.transform.parent.gameObject.SetActive (false);
		}
	}

	#region LockDialogWindows
	public void ShowSimpleLockDialog () {
		simpleLockDialogUI.SetActive (true);
	}
	public void CloseSimpleLockDialog () {
		simpleLockDialogUI.SetActive (false);
		// Only local-lock items are released here; a global-lock item stays current until
		// SetLockItem or ClearLockItem drops it.
		if (currentLockItem != null && !currentLockItem.useGlobalLock) {
			ClearLockItem ();
		}
	}
	public void SimpleLockDialogYes () {
		PushAnalitycsEvent (currentLockItem.analitycsEvent);
		ClearTimeBasedItem ();
		ShowVideoBanner ();
	}
	public void ShowShopLockDialog () {
		// Without enough currency the no-money dialog opens instead of the purchase dialog.
		if (!CanBuy (currentLockItem.price)) {
			noMoneyDialogUI.SetActive (true);
			return;
		}
		shopLockDialogUI.SetActive (true);

	}
	public void CloseShopLockDialog () {
		shopLockDialogUI.SetActive (false);
		noMoneyDialogUI.SetActive (false);
	}
	public void ShopLockDialogYes () {
		// The balance is rechecked because it may have changed since the dialog opened. Buy then
		// checks again and deducts.
		if (CanBuy (currentLockItem.price)) {
			CloseShopLockDialog ();
			currentLockItem.Buy ();
			PushAnalitycsEvent (currentLockItem.analitycsEvent);

			CheckForVideoRewardIncrease ();

			PlaySound (successSound);
		} else {
			PlaySound (denySound);
		}
	}
	#endregion
	#region RewardWindows

	TypeOfReward currentRewardType;
	/// <summary>
	/// Данный метод должен применяться только при активации из TimeBasedItem объекта !!!
	/// </summary>
	public void ShowRewardDialog (TypeOfReward rewardType, bool changeRewardTypeOnly = false) {
		currentRewardType = rewardType;
		if (!changeRewardTypeOnly) {
			if (rewardType == TypeOfReward.Free) {
				UpdateRewardLabelFree (freeRewardAmount);
				rewardDialogUIFree.SetActive (true);
			} else if (rewardType == TypeOfReward.Video) {
				// A video reward of exactly 1500 is replaced by 500 before the label is shown.
				if (videoRewardAmount == 1500) {
					videoRewardAmount = 500;
				}
				UpdateRewardLabel (videoRewardAmount);
				rewardDialogUI.SetActive (true);
			} else if (rewardType == TypeOfReward.Bonus_Coin) {
				bonusDialogUI_Coin.SetActive (true);            
			} else if (rewardType == TypeOfReward.Bonus_Crystal) {
				bonusDialogUI_Crystal.SetActive (true);
			}
		}
	}
	public void CloseRewardDialog () {
		Debug.Log("CloseRewardDialog");
		ClearTimeBasedItem ();
		rewardDialogUI.SetActive (false);
		rewardDialogUIFree.SetActive (false);
		bonusDialogUI_Coin.SetActive (false);
		bonusDialogUI_Crystal.SetActive (false);
	}
	public void RewardDialogYesInspector () {
		RewardDialogYes (true);
	}
	public void RewardDialogYes (bool useSoundOnVideoShown = true) {
		// ClearLockItem removes the item's Unlock subscription before a video starts. The Free
		// branch puts the item back afterwards because no video plays there.
		var tmpLockItem = currentLockItem;
		ClearLockItem ();
		if (currentRewardType == TypeOfReward.Video) {
			PushAnalitycsEvent (currentTimeBasedItem.analitycsEvent);
			if (useSoundOnVideoShown) {
				// Removing before adding keeps a single subscription. The handler removes itself
				// after playing once.
				AdMob.OnRewardedVideoShown_DontClear -= PlayAddRewardSound;
				AdMob.OnRewardedVideoShown_DontClear += PlayAddRewardSound;
			}
			ShowVideoBanner ();
		} else if (currentRewardType == TypeOfReward.Free) {
			if (currentTimeBasedItem.useAnalitycs) {
				PushAnalitycsEvent (currentTimeBasedItem.analitycsEvent);
			}
			// A Free reward is granted immediately, with no video.
			currentTimeBasedItem.OnVideoShown ();
			CloseRewardDialog ();
			if (useSoundOnVideoShown) {
				PlayAddRewardSound ();
			}
			currentLockItem = tmpLockItem;
		} else if (currentRewardType == TypeOfReward.Bonus_Coin) {
			PushAnalitycsEvent (currentTimeBasedItem.analitycsEvent);
			if (useSoundOnVideoShown) {
				AdMob.OnRewardedVideoShown_DontClear -= PlaySuccess;
				AdMob.OnRewardedVideoShown_DontClear += PlaySuccess;
			}
			ShowVideoBanner ();

		} else if (currentRewardType == TypeOfReward.Bonus_Crystal) {
			PushAnalitycsEvent (currentTimeBasedItem.analitycsEvent);
			if (useSoundOnVideoShown) {
				AdMob.OnRewardedVideoShown_DontClear -= PlaySuccess;
				AdMob.OnRewardedVideoShown_DontClear += PlaySuccess;
			}
			ShowVideoBanner ();
		}
	}
	#endregion

	#region AudioSystem
	public void PlaySound (AudioClip clip) {
		aSource.PlayOneShot (clip);
	}
	public void PlayDeny () {
		PlaySound (denySound);
	}
	public void PlaySuccess () {
		PlaySound (successSound);
		AdMob.OnRewardedVideoShown_DontClear -= PlaySuccess;
	}
	public void PlayAddRewardSound () {
		PlaySound (addRewardSound);
		AdMob.OnRewardedVideoShown_DontClear -= PlayAddRewardSound;
	}
	#endregion

	static int secs;
	static int mins;
	static int hours;
	static string result = string.Empty;
	public static string SecondsToTime (float seconds) {
		// Above 3600 seconds the result shows hours and minutes; otherwise it shows minutes and
		// seconds. For example, 3725 gives 1 and 2, and 125 gives 2 and 05; exactly 3600 shows 60
		// minutes.
		if (seconds > 3600) {
			hours = ((int)seconds) / 3600;
			mins = (((int)seconds / 60) - (hours * 60));
			result = string.Format ("{0:0}时:{1:00}分", hours, mins);
		} else {
			secs = ((int)seconds) % 60;
			mins = ((int)seconds) / 60;
			result = string.Format ("{0:0}分:{1:00}秒", mins, secs);
		}
		return result;
	}
	public int AddCurrency (int value, bool isAddAchievement = true) {
		if (OnCurrencyChange != null) {
			// Listeners receive the change itself, before currency is updated.
			OnCurrencyChange (value);
		}
		// Setting the animation speed to at least the size of the change lets the label finish in
		// about one second or less.
		currencyUpdateSpeed = Mathf.Max (100,Mathf.Abs (value));
		currency += value;
		SaveCurrency ();

		if (isAddAchievement && value > 0 && AchieveManager.Instance != null) {
			AchieveManager.Instance.AddLevel (AchieveManager.TypeAchive.CollectMoney, value);
			AchieveManager.Instance.AddLevel (AchieveManager.TypeAchive.Daily_CollectMoney, value);
		}
		return value;
	}

	public int GetItemRewardMultiplierByIndex (int itemIndex) {
        // The multiplier is truncated, so 1.25 returns 1.
        return (int)itemsRewardMultiplier [itemIndex];
    }

	public bool CanBuy (int price) {
		return currency >= price;
	}

	float showedCurrencyValue;
	void UpdateCurrencyUI () {
		if (showedCurrencyValue != currency) {
			// A gap of 1000 or more jumps the speed to 10000. For example, a 5000 gap closes in
			// about half a second.
			if (Math.Abs (showedCurrencyValue - currency) >= 1000) {
				currencyUpdateSpeed = 10000f;
			}
			showedCurrencyValue = Mathf.MoveTowards (showedCurrencyValue, currency, RealTime.deltaTime * currencyUpdateSpeed);
			currencyLabel.text = ((int)showedCurrencyValue).ToString ();
		}
	}

	public void SaveCurrency () {
		PlayerPrefs.SetInt ("shopcurrency", currency);
	}
    public void OnVideoShown () {
		// A time-based item takes precedence; a lock item is unlocked only when no time-based item
		// is current.
		if (currentTimeBasedItem != null) {
			currentTimeBasedItem.OnVideoShown ();
            // The crystal bonus is matched by the GameObject name and also adds 10 crystals
            // through RewardManager.
            if (currentTimeBasedItem.name == "Bro_Bonus_Crystal")
            {
                RewardManager.Instance.AddCurrency(RewardManager.RewardType.crystals, 10);
            }
            CloseRewardDialog ();
		} else if (currentLockItem != null) {
			currentLockItem.Unlock ();
			CloseSimpleLockDialog ();
		}
	}
}

[Serializable]
public class ListOfList {
	public string name;
	public List <ListItem> listItems = new List<ListItem> ();
}

[Serializable]
public class ListItem {
	public LockItem lockItem;
	public float multiplier;
	public int price;
	public bool useMultiplier = true;
}
