/*
 * Runs a daily-reward calendar that is paced by network time. InitRewards fetches the date through
 * InternetTime, and Init then restores progress from PlayerPrefs, builds or fills the UI cells,
 * and decides whether the next day unlocks or the streak resets. Progress is stored under three
 * kinds of keys: prefKey holds the current day index, prefKey_i holds day i's claimed flag, and
 * prefTimeKey holds the next claim date. Each frame, Update moves currentDate forward and compares
 * it with nextClaimDate, and LateUpdate re-centres the list. A DateTime.MinValue reply from any
 * time request hides the window and shows offlineDialog instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pet
{
	public class DailyRewardsController : MonoBehaviour
	{
		public static DailyRewardsController Instance;

		[Header("Base Settings")]
		public DailyRewardsPeriod rewardsPeriod;

		/// <summary>
		/// This is the window in seconds, after nextClaimDate, in which the next day still counts
		/// as consecutive. In debug mode it is also the whole claim interval. 86401 is one day plus
		/// one second.
		/// </summary>
		[Tooltip("Defaul value 86401")]
		public int updateDayTime = 86401;

		public List<DailyRewardSprite> rewardItemSprites = new List<DailyRewardSprite>();

		[Header("Reward Generator Settings")]
		public bool generateDailyRewards;

		public DailyRewardType mainGeneratedRewardType;
		/// <summary>
		/// The generator's first reward value, its growth step, and the interval N at which every
		/// Nth day gets the bonus reward type.
		/// </summary>
		public int generatedRewardStartValue = 100;
		public int generatedRewardStepValue = 50;
		public int generatedRewardBonusStep = 7;
		public DailyRewardType bonusGeneratedRewardType = DailyRewardType.Crystals;

		[Header("Common UI Settings")]
		public GameObject dailyRewardContainer;

		public GameObject offlineDialog;
		public ClaimButton claimButton;
		public bool useOpenButton = false;
		public GameObject openButton;
		public bool closeDailyRewardContainerOnStart;

		[Header("Daily Rewards List")]
		public List<DailyRewardItem> dailyRewards = new List<DailyRewardItem>();

		public bool hideOpenButtonIfRewardClaimed = true;

		[Header("UI Generator Settings")]
		public bool useUIGenerator;

		public GameObject rewardItemPrefab;
		public GameObject rewardItemsContainer;
		public List<DailyRewardItemMono> rewardItemsMono = new List<DailyRewardItemMono>();

		[Header("UITable Settings")]
		public bool useTable;

		public UITable uiTableScript;
		public TableGridType tableGridType;
		public int customTableGridCols = 4;

		[Header("ScrollView Settings")]
		public UIScrollView itemsScrollView;

		public GameObject dragScrollView;
		public UICenterOnChild cocScript;
		public bool needDragScrollView = true;

		[Header("Debug variables")]
		public int currentRewardDay;

		public bool debug;
		public UILabel debugCoundownLabel;
		private bool updateOnce = true;

		/// <summary>
		/// The day index is stored under prefKey, and each day's claimed flag under prefKey plus
		/// "_" plus the index.
		/// </summary>
		private string prefKey = "DailyRewardDay";
		private string prefTimeKey = "DailyRewardLastClaimDate";
		/// <summary>
		/// Ensures that crossing nextClaimDate triggers only one network refresh;
		/// ClaimCurrentDailyReward clears it again.
		/// </summary>
		private bool isUpdated;
		/// <summary>
		/// True while a next claim date is stored, so the per-frame countdown runs.
		/// </summary>
		private bool needCountDown;
		/// <summary>
		/// Set whenever the cells are refreshed; LateUpdate consumes it.
		/// </summary>
		private bool needToBeCentered;

		private DateTime currentDate;
		private DateTime currentInternetDate;
		private DateTime nextClaimDate;
		/// <summary>
		/// Equals currentDate minus nextClaimDate, so it stays negative until the next reward
		/// unlocks.
		/// </summary>
		private TimeSpan difference;

		private void OnEnable()
		{
		}

		private void OnDisable()
		{
		}

		private void AdsInit()
		{
			InitRewards();
		}

		private void AdsNotInit()
		{
			dailyRewardContainer.SetActive(false);
			offlineDialog.SetActive(true);
		}

		/// <summary>
		/// Assigns the static Instance, so the last enabled controller wins.
		/// </summary>
		private void Awake()
		{
			Instance = this;
			if (closeDailyRewardContainerOnStart)
			{
				CloseRewardsWindow();
			}

			if (!debug)
			{
				debugCoundownLabel.gameObject.SetActive(false);
			}
		}

		// Update is called once per frame
		private void Update()
		{
			UpdateAvalabilityRuntime();
		}

		// Initialize Rewards window. All values calculate from Internet date
		private void InitRewards()
		{
			// The window stays hidden and claiming stays off until a network date arrives.
			dailyRewardContainer.SetActive(false);
			offlineDialog.SetActive(true);
			claimButton.DisableButton();

			claimButton.GetComponentInChildren<UILabel>().text = "领取";
			
			// DateTime.MinValue is InternetTime's signal that the request failed.
			InternetTime.GetInternetTimeSafe(this, realDate =>
			{
				if (realDate == DateTime.MinValue)
				{
					dailyRewardContainer.SetActive(false);
					offlineDialog.SetActive(true);
					return;
				}

				currentDate = realDate;
				Init();
				dailyRewardContainer.SetActive(true);
				offlineDialog.SetActive(false);
			});
		}

		/// <summary>
		/// The order matters. The day index has to be loaded before CheckLastTime can advance or
		/// reset it, and the reward list has to exist before cells are built from it.
		/// </summary>
		private void Init()
		{
			currentRewardDay = LoadRewardData();
			GenerateDailyRewards();
			CreateDailyRewardItemsUI();
			CheckLastTime();
			UpdateDailyRewards();
			UpdateDailyRewardItemsUI();
			if (!needDragScrollView && dragScrollView != null)
			{
				dragScrollView.SetActive(false);
			}

			// && binds tighter than ||, so the open button hides either when it is not used at
			// all, or when today's reward is claimed outside debug mode.
			if (!useOpenButton || hideOpenButtonIfRewardClaimed && ClaimToday() && !debug)
			{
				if (openButton != null)
				{
					openButton.SetActive(false);
				}
			}
		}

		// Call this method after Claim button was pressed
		public void ClaimReward()
		{
			ClaimCurrentDailyReward();
		}

		private void ClaimCurrentDailyReward()
		{
			// The button stays off while the time request is running.
			claimButton.DisableButton();
			InternetTime.GetInternetTimeSafe(this, realDate =>
			{
				if (realDate == DateTime.MinValue)
				{
					dailyRewardContainer.SetActive(false);
					offlineDialog.SetActive(true);
					return;
				}

				currentDate = realDate;
				// Clearing this lets UpdateAvalabilityRuntime refresh once the new nextClaimDate
				// passes.
				isUpdated = false;
				// Marks the day claimed and grants it; SaveRewardData then stores the flag and,
				// through UpdateLastTime, the next unlock time.
				dailyRewards[currentRewardDay].ClaimReward();
				AudioClip rewardSound = GetRewardSoundByType(dailyRewards[currentRewardDay].rewardType);
				if (rewardSound != null)
				{
					SoundPlayer.Instance.PlaySound(rewardSound, 1f);
				}

				if (!useOpenButton || hideOpenButtonIfRewardClaimed && ClaimToday() && !debug)
				{
					if (openButton != null)
					{
						openButton.SetActive(false);
					}
				}

				SaveRewardData();
				UpdateDailyRewards();
				UpdateDailyRewardItemsUI();
			});
		}

		public bool ClaimToday()
		{
			return dailyRewards[currentRewardDay].rewardClaimed;
		}

		// Save values after Reward claimed
		private void SaveRewardData()
		{
			DebugLog("Save Reward Data!");
			UpdateLastTime();
			PlayerPrefs.SetInt(prefKey, currentRewardDay);
			PlayerPrefs.SetInt(prefKey + "_" + currentRewardDay, 1);
			PlayerPrefs.Save();
		}

		public void UpdateLastTime()
		{
			// Gives the time left until the next midnight. Example: at 22:15:30 this is
			// TimeSpan(0, 1, 44, 30), so nextClaimDate becomes 00:00:00 of the following day.
			TimeSpan difference = new TimeSpan(0, 24 - currentDate.Hour - 1, 60 - currentDate.Minute - 1, 60 - currentDate.Second);
			if (debug)
			{
				difference = new TimeSpan(0, 0, updateDayTime);
			}

			nextClaimDate = currentDate.Add(difference);
			// Stored as the ToBinary long in text form; CheckLastTime reads it back with
			// Convert.ToInt64 and DateTime.FromBinary.
			PlayerPrefs.SetString(prefTimeKey, nextClaimDate.ToBinary().ToString());
			needCountDown = PlayerPrefs.HasKey(prefTimeKey);
		}

		// Load save data about  Rewards, if data is empty => current day = 0
		private int LoadRewardData()
		{
			return PlayerPrefs.GetInt(prefKey, 0);
		}

		// Get values from save data about LastClaimDate
		private void CheckLastTime()
		{
			needCountDown = PlayerPrefs.HasKey(prefTimeKey);
			if (needCountDown)
			{
				long temp = Convert.ToInt64(PlayerPrefs.GetString(prefTimeKey, currentDate.ToBinary().ToString()));
				nextClaimDate = DateTime.FromBinary(temp);
				// The result falls into one of three cases. From 0 up to updateDayTime, the next
				// day unlocks. Below 0, the user is still waiting. Above updateDayTime, the streak
				// has broken and progress resets. Example: with the unlock at 00:00 and the time
				// now 10:00, the difference is 36000 s, which is less than 86401, so the day
				// advances.
				difference = currentDate.Subtract(nextClaimDate);
				DebugLog("Current difference: " + difference.TotalSeconds);

				// if LastClaimDate is ok, then reward is active
				if (difference.TotalSeconds >= 0 && difference.TotalSeconds < updateDayTime)
				{
					// The rewardsPeriod value is the number of days. With 7 days, index 6 is the
					// last day, so reaching it resets the calendar to day 0 instead of advancing.
					if (currentRewardDay < (int)rewardsPeriod - 1)
					{
						currentRewardDay++;
						claimButton.EnableButton();
					}
					else
					{
						ResetDailyRewards();
					}

					isUpdated = true;
				}
				else if (difference.TotalSeconds < 0)
				{
					isUpdated = false;
					claimButton.DisableButton();
					return;
				}
				else if (difference.TotalSeconds > updateDayTime)
				{
					ResetDailyRewards();
					isUpdated = true;
				}
			}
		}

		private void UpdateAvalabilityRuntime()
		{
			if (needCountDown)
			{
				UpdateCurrentDate();
				difference = currentDate.Subtract(nextClaimDate);
				debugCoundownLabel.text = ((int)difference.TotalSeconds).ToString();

				// If reward activated after 24 hours
				if (ClaimToday())
				{
					if (difference.TotalSeconds >= 0 && !isUpdated)
					{
						isUpdated = true;
						DebugLog("Turn on next Reward!");

						InternetTime.GetInternetTimeSafe(this, realDate =>
						{
							if (realDate != DateTime.MinValue)
							{
								currentDate = realDate;
								CheckLastTime();
								UpdateDailyRewards();
								UpdateDailyRewardItemsUI();
							}
							else
							{
								dailyRewardContainer.SetActive(false);
								offlineDialog.SetActive(true);
							}
						});
					}
				}
				else
				{
					if (difference.TotalSeconds >= updateDayTime)
					{
						ResetDailyRewards();
					}
				}
			}
		}

		private void UpdateCurrentDate()
		{
			// Between network fetches, the clock is estimated from frame time only.
			currentDate = currentDate.AddSeconds(Time.deltaTime);
		}

		// Generate daily rewards if custom rewards is disable
		private void GenerateDailyRewards()
		{
			if (generateDailyRewards)
			{
				dailyRewards.Clear();
				// The increment grows each time. Example: with a start of 100 and a step of 50,
				// the main days are 100, 150, 250, 400 and so on. With a bonus step of 7, day 7
				// gets the bonus type at 100 and day 14 at 150.
				int mainValue = generatedRewardStartValue;
				int bonusValue = generatedRewardStartValue;
				int mainStepCount = 0;
				int bonusStepCount = 0;
				for (int i = 0; i < (int)rewardsPeriod; i++)
				{
					DailyRewardItem newDailyReward = new DailyRewardItem();
					if ((i + 1) % generatedRewardBonusStep != 0)
					{
						mainValue += generatedRewardStepValue * mainStepCount;
						newDailyReward.name = mainGeneratedRewardType + "_" + mainValue;
						newDailyReward.rewardType = mainGeneratedRewardType;
						newDailyReward.rewardValue = mainValue.ToString();
						mainStepCount++;
					}
					else
					{
						bonusValue += generatedRewardStepValue * bonusStepCount;
						newDailyReward.name = bonusGeneratedRewardType + "_" + bonusValue;
						newDailyReward.rewardType = bonusGeneratedRewardType;
						newDailyReward.rewardValue = bonusValue.ToString();
						bonusStepCount++;
					}

					newDailyReward.rewardIcon = GetRewardIconByType(newDailyReward.rewardType);
					dailyRewards.Add(newDailyReward);
				}
			}

			// Runs even when the generator is off, so that icons and flags are refreshed from the
			// inspector list too.
			UpdateDailyRewards();
		}

		private void UpdateDailyRewards()
		{
			if (dailyRewards.Count > 0)
			{
				for (int i = 0; i < dailyRewards.Count; i++)
				{
					dailyRewards[i].rewardIcon = GetRewardIconByType(dailyRewards[i].rewardType);

					// A day is active only when it is the current index and is not yet claimed;
					// that case also turns the claim button on.
					dailyRewards[i].rewardClaimed = PlayerPrefs.GetInt(prefKey + "_" + i, 0) == 1;

					if (i == currentRewardDay && !dailyRewards[i].rewardClaimed)
					{
						dailyRewards[i].rewardActive = true;
						claimButton.EnableButton();
					}
					else
					{
						dailyRewards[i].rewardActive = false;
					}
				}
			}
			else
			{
				Debug.LogError("Daily Rewards List is Empty!!!");
			}
		}

		/// <summary>
		/// Returns the icons of the first entry with a matching type, or null, in which case
		/// InitItem keeps the existing sprite.
		/// </summary>
		private List<Sprite> GetRewardIconByType(DailyRewardType type)
		{
			foreach (var item in rewardItemSprites)
			{
				if (item.type == type)
				{
					return item.activeIcons;
				}
			}

			return null;
		}

		private AudioClip GetRewardSoundByType(DailyRewardType type)
		{
			foreach (var item in rewardItemSprites)
			{
				if (item.type == type && item.getRewardSound != null)
				{
					return item.getRewardSound;
				}
			}

			return null;
		}

		private void CreateDailyRewardItemsUI()
		{
			if (itemsScrollView != null)
			{
				// Vertical and Horizontal pin the content to the left with free columns, while
				// Custom centres it and uses customTableGridCols.
				switch (tableGridType)
				{
					case TableGridType.Vertical:
						itemsScrollView.contentPivot = UIWidget.Pivot.Left;
						break;
					case TableGridType.Horizontal:
						itemsScrollView.contentPivot = UIWidget.Pivot.Left;
						break;
					case TableGridType.Custom:
						itemsScrollView.contentPivot = UIWidget.Pivot.Center;
						break;
				}
			}

			if (useTable)
			{
				switch (tableGridType)
				{
					case TableGridType.Vertical:
						uiTableScript.columns = 0;
						break;
					case TableGridType.Horizontal:
						uiTableScript.columns = 0;
						break;
					case TableGridType.Custom:
						uiTableScript.columns = customTableGridCols;
						break;
				}
			}

			if (useUIGenerator)
			{
				// Cells from an earlier open are destroyed first, so reopening does not duplicate
				// them.
				foreach (DailyRewardItemMono oldItem in rewardItemsMono)
				{
					Destroy(oldItem.gameObject);
				}

				rewardItemsMono.Clear();
				for (int i = 0; i < (int)rewardsPeriod; i++)
				{
					int dayValue = i + 1;
					// Reads the first rewardsPeriod entries, so dailyRewards must hold at least
					// that many.
					DailyRewardItem dailyRewardItem = dailyRewards[i];

					GameObject tempGameObject = NGUITools.AddChild(rewardItemsContainer, rewardItemPrefab);
					DailyRewardItemMono tempItemScript = tempGameObject.GetComponent<DailyRewardItemMono>();

					tempItemScript.InitItem(dayValue, dailyRewardItem.rewardIcon, dailyRewardItem.rewardClaimed,
						dailyRewardItem.rewardActive, dailyRewardItem.rewardValue);
					rewardItemsMono.Add(tempItemScript);
				}

				needToBeCentered = true;
			}
			else
			{
				// Without the generator, the scene must already contain one cell per reward.
				if (rewardItemsMono.Count != dailyRewards.Count)
				{
					Debug.LogError("rewardItemsMono items count != dailyRewards items count!!");
					return;
				}

				for (int i = 0; i < (int)rewardsPeriod; i++)
				{
					int dayValue = i + 1;
					DailyRewardItem dailyRewardItem = dailyRewards[i];
					DailyRewardItemMono dailyRewardItemMono = rewardItemsMono[i];

					dailyRewardItemMono.InitItem(dayValue, dailyRewardItem.rewardIcon, dailyRewardItem.rewardClaimed,
						dailyRewardItem.rewardActive, dailyRewardItem.rewardValue);
				}
			}
		}

		private void LateUpdate()
		{
			if (needToBeCentered)
			{
				needToBeCentered = false;
				// The table reposition and scroll reset happen only on the first refresh; later
				// refreshes only re-centre.
				if (updateOnce)
				{
					updateOnce = false;

					if (useTable)
					{
						uiTableScript.Reposition();
					}

					if (itemsScrollView != null)
					{
						itemsScrollView.ResetPosition();
					}
				}

				if (tableGridType == TableGridType.Horizontal)
				{
					// Horizontal layouts scroll the current day's cell into the centre.
					cocScript.CenterOn(rewardItemsMono[currentRewardDay].transform);
				}
			}
		}

		private void UpdateDailyRewardItemsUI()
		{
			for (int i = 0; i < (int)rewardsPeriod; i++)
			{
				int dayValue = i + 1;
				rewardItemsMono[i].InitItem(dayValue, dailyRewards[i].rewardIcon, dailyRewards[i].rewardClaimed,
					dailyRewards[i].rewardActive, dailyRewards[i].rewardValue);
			}

			needToBeCentered = true;
		}

		public void ResetDailyRewards()
		{
			needCountDown = false;
			DebugLog("Reset Daily Rewards!");
			// Deleting every key makes LoadRewardData return 0 and makes CheckLastTime find no
			// stored date, so no countdown runs until the next claim.
			PlayerPrefs.DeleteKey(prefKey);
			PlayerPrefs.DeleteKey(prefTimeKey);
			for (int i = 0; i < (int)rewardsPeriod; i++)
			{
				if (PlayerPrefs.HasKey(prefKey + "_" + i))
				{
					PlayerPrefs.DeleteKey(prefKey + "_" + i);
				}
			}

			currentRewardDay = LoadRewardData();
			CheckLastTime();
			UpdateDailyRewards();
			UpdateDailyRewardItemsUI();
			claimButton.EnableButton();
		}

		public void OpenRewardsWindow()
		{
			InitRewards();
		}

		public void CloseRewardsWindow()
		{
			if (dailyRewardContainer.activeSelf)
			{
				dailyRewardContainer.SetActive(false);
			}

			if (offlineDialog.activeSelf)
			{
				offlineDialog.SetActive(false);
			}
		}

		private void DebugLog(object message)
		{
		}

		private void OnApplicationPause(bool pauseStatus)
		{
			// On resume, the locally advanced clock is replaced with network time.
			if (!pauseStatus)
			{
				InternetTime.GetInternetTimeSafe(this, realDate =>
				{
					if (realDate != DateTime.MinValue)
					{
						currentDate = realDate;
					}
					else
					{
						dailyRewardContainer.SetActive(false);
						offlineDialog.SetActive(true);
					}
				});
			}
		}
	}
}
