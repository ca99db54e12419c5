/*
 * Builds the achievements list and feeds it progress. After a short delay, it creates one UI entry
 * per configured permanent achievement and one per daily achievement inside a grid. Later progress
 * reports are routed to the matching entry by enum type, and lookups search the permanent entries
 * before the daily ones. Each calendar day, three daily achievements are drawn at random from a
 * pool; the picks and the day are kept in PlayerPrefs, so later launches on the same day restore
 * the same set. The slime-buying achievements get their thresholds recomputed from lock-item
 * counts at startup and whenever a lock item unlocks.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchieveManager : MonoBehaviour
{
	public enum TypeRewardAchieve
	{
		Money,
		Cristal
	}
	public enum TypeAchive
	{
		MakeSlime,
		DrawOnSlime,
		HelixLevelReached,

		CollectMoney,
		OsuLevelReached,
		TimeInGame,

		Make_AddItems,
		OpenChest,
		SpinWheel,

		BuySlime_Basic,
		BuySlime_OldMode6,
		BuySlime_Cosmic,
		BuySlime_Other4,
		BuySlime_3dSlime,

		PhotoSlime,
		CollectCrystal,

		SlimeHit_LevelReached,
		SlimeRoad_LevelReached,
		GameHG_LevelReached,
		AllGames_LevelReached,
        PaintPop_LevelReached,
        SR_LevelReached,
        Amaze_LevelReached,
        /// <summary>
        /// The reserved entries hold Daily_MakeSlime at value 30, so adding or removing names above
        /// it shifts every daily value and the text keys derived from them.
        /// </summary>
        reserved_23,
        reserved_24,
        reserved_25,
        reserved_26,
        reserved_27,
        reserved_28,
        reserved_29,

		/// <summary>
		/// Init_DailyAchievements subtracts this value so each daily entry reuses the text key of
		/// its same-named entry above: Daily_CollectMoney minus Daily_MakeSlime is 3, the value of
		/// CollectMoney, giving "Achievement_3".
		/// </summary>
		Daily_MakeSlime,
		Daily_DrawOnSlime,
		Daily_HelixLevelReached,

		Daily_CollectMoney,
		Daily_OsuLevelReached,
		Daily_TimeInGame,

		Daily_Make_AddItems,
		Daily_OpenChest,
		Daily_SpinWheel,

		Daily_BuySlime_Basic,
		Daily_BuySlime_OldMode6,
		Daily_BuySlime_Cosmic,
		Daily_BuySlime_Other4,
		Daily_BuySlime_3dSlime,

		Daily_PhotoSlime,
		Daily_CollectCrystal,

		Daily_SlimeHit_LevelReached,
		Daily_SlimeRoad_LevelReached,
		Daily_GameHG_LevelReached,
		Daily_AllGames_LevelReached,
	}

	public static AchieveManager Instance;
	private bool isInit=false;

	[Header("Prefabs")]
	public GameObject achievePrefab;
    public GameObject dailyAchievePrefab;

    [Header("Achievements")]
	public List<AchieveInfo> achieveInfos;
	[System.Serializable]
	public class AchieveInfo
	{
		public TypeAchive typeAchive;
		public Sprite icon;
		public float[] levels;
		public int[] rewards;
		public TypeRewardAchieve typeReward;
	}
	public Achieve[] achieves;

	[Header("UI")]
	public GameObject achievementsWindow;
	public UIGrid achievesGrid;

	[Header(" IOS Remove Achieve _PhotoSlime_")]
	public bool isIOSRemoveAchieve_PhotoSlime;

    [Header("TypeRewardAchieve")]
	public Sprite spriteMoney;
	public Sprite spriteCrystal;

    [Header("Daily Achievements")]
    private static int countDailyAchieves = 3;
    public List<AchieveInfo> curDailyAchieveInfos;
	public Achieve[] achieves_Daily;

    [Header("All Daily Achievements")]
    public List<AchieveInfo> allDailyAchieveInfos;

    /// <summary>
    /// PlayerPrefs key holding the day of the last daily draw, stored as DateTime.ToBinary text.
    /// </summary>
    private string prefTimeKey = "Current Daily Achieve Date";

    [Header("Debug")]
	public bool isDebug = false;
	private DateTime currentDate;
	private int tempInt;
	private bool tempBool;
	/// <summary>
	/// Scratch flags, one per pool entry, that keep the daily picks distinct; each reset or load
	/// rebuilds them.
	/// </summary>
	private bool[] usingDailyAchieves;
	private Achieve tempAchieve;


	void Start()
	{
		// Init runs from a coroutine, so the window-child lookups below happen before any
		// achievement entry exists.
		StartCoroutine (InitCor());
		achievementsWindow.transform.Find ("Rate").gameObject.SetActive (false);
		achievementsWindow.transform.Find ("More").gameObject.SetActive (false);
		achievementsWindow.transform.Find ("Privacy Policy").gameObject.SetActive (false);
	}

	public void OpenAchievementsWindow()
	{
		// The window stays closed until Init has created the entries.
		if (!isInit) {
			return;
		}
		achievementsWindow.SetActive (true);
	}
	public void CheckAchieve_AllGames_LevelReached()
	{
		Achieve one=GetAchieveWithType(TypeAchive.AllGames_LevelReached);	
		if (one == null) {
			Debug.LogError ("Achieve Not Found");
			return;
		}

		// Each game's saved level defaults to 1 when unset, so a never-played game holds the
		// combined value at 1.
		int[] all = new int[] {PlayerPrefs.GetInt("HelixGame_CurrentLevel",1),
								PlayerPrefs.GetInt("SlimeHit_CurrentLevel",1),
								PlayerPrefs.GetInt("SlimeRoad_CurrentLevel",1),
								PlayerPrefs.GetInt("HG_Controller_CurrentLevel",1)};
		// The combined progress is the lowest of the four levels, e.g. 5, 3, 7 and 4 give 3.
		int currentAllLevel=Mathf.Min(all);

		one.SetLevel (currentAllLevel);
		one.Load ();
	}
	public void CloseAchievementsWindow()
	{
		achievementsWindow.SetActive (false);
	}

	void Awake()
	{
		Instance = this;
      
    }

	IEnumerator InitCor()
	{
		// Init waits until three frames have ended, so every scene object's Awake and Start has
		// run before it reads LanguageTexts.Instance and OptimHelper.Instance.
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		Init ();

		CheckAllSlimesLockItems ();
		CheckAchieve_AllGames_LevelReached ();
	}

	void OnEnable()
	{
		// Any lock item unlocking recomputes all slime-buying achievements; the handler is removed
		// while this component is disabled.
		LockItem.OnLockItemUnlock += CheckAllSlimesLockItems;
	}
	void OnDisable()
	{
		LockItem.OnLockItemUnlock -= CheckAllSlimesLockItems;
	}

	void ResetDailyAchievement()
	{
		usingDailyAchieves = new bool[allDailyAchieveInfos.Count];
		for (int i = 0; i < countDailyAchieves; i++) {
			
			// Redraws until it hits an unused index, which keeps the three picks distinct.
			do {
				tempInt = UnityEngine.Random.Range (0, allDailyAchieveInfos.Count);
			} while(usingDailyAchieves[tempInt]);

			PlayerPrefs.SetInt ("CurrentDailyAchieveInfosNum_" + i, tempInt);
	
			// Clears the level and reward values stored under the chosen type's name, so a newly
			// drawn daily achievement starts from zero.
			PlayerPrefs.SetFloat ("achieve_level_" + allDailyAchieveInfos [tempInt].typeAchive.ToString (), 0);
			PlayerPrefs.SetInt ("achieve_reward_" + allDailyAchieveInfos [tempInt].typeAchive.ToString (), 0);

			usingDailyAchieves [tempInt] = true;


		}
	}

	void LoadCurrentDailyAchieveInfos()
	{
		curDailyAchieveInfos = new List<AchieveInfo> ();
		usingDailyAchieves = new bool[allDailyAchieveInfos.Count];

		for (int i = 0; i < countDailyAchieves; i++) {

			// A missing key reads as 0, which selects the first pool entry.
			tempInt=PlayerPrefs.GetInt ("CurrentDailyAchieveInfosNum_"+i,0);
			// A repeated index is skipped, so the current list can hold fewer than three entries.
			if (usingDailyAchieves [tempInt]) {
				Debug.LogError ("Daily Achievements is same");
				continue;
			}
			usingDailyAchieves [tempInt] = true;

			curDailyAchieveInfos.Add (allDailyAchieveInfos[tempInt]);
		}
	}

	void TryInitDailyAchievements()
	{
		if(allDailyAchieveInfos.Count<countDailyAchieves)
		{
            Debug.LogError("allDailyAchieveInfos.Count < countDailyAchieves");
			return;
		}

		currentDate = System.DateTime.Now;
		
		// When the key is missing, the default is DateTime.MinValue, which never matches today, so
		// the first run always draws.
		long temp = Convert.ToInt64(PlayerPrefs.GetString(prefTimeKey, DateTime.MinValue.ToBinary().ToString()));
		DateTime oldDate = DateTime.FromBinary(temp);
		DebugLog(oldDate.ToShortDateString());


        // Dates are compared as short-date strings, so picks last for one local calendar day, not
        // 24 hours.
        if (currentDate.ToShortDateString() == oldDate.ToShortDateString())
        {

            DebugLog("Dates match");
            LoadCurrentDailyAchieveInfos();

        }
        else
        {
            DebugLog("Dates Not match");
            ResetDailyAchievement ();
			LoadCurrentDailyAchieveInfos ();

			// The date is saved only after a new draw, so the stored day is always the day of the
			// current picks.
			PlayerPrefs.SetString(prefTimeKey, currentDate.ToBinary().ToString());

		}
		Init_DailyAchievements ();
	}

	void DebugLog(string log)
	{
	}

	void Init_DailyAchievements()
	{
		achieves_Daily = new Achieve[curDailyAchieveInfos.Count];
		for (int i = 0; i < achieves_Daily.Length; i++) {
			achieves_Daily [i] = Instantiate<GameObject> (dailyAchievePrefab, achievesGrid.transform).GetComponent<Achieve> ();
			achieves_Daily [i].type = curDailyAchieveInfos[i].typeAchive;
			achieves_Daily [i].achieveName = LanguageTexts.Instance.GetText ("Achievement_" + ((int)curDailyAchieveInfos[i].typeAchive - (int)AchieveManager.TypeAchive.Daily_MakeSlime));
			achieves_Daily [i].icon.sprite2D = curDailyAchieveInfos[i].icon;
			// Copies as many levels and rewards as the pool entry has; the prefab's Achieve arrays
			// must be at least that long.
			for (int j = 0; j < curDailyAchieveInfos[i].levels.Length; j++) {
				achieves_Daily [i].levels [j] = curDailyAchieveInfos[i].levels[j];
			}
			for (int j = 0; j < curDailyAchieveInfos[i].rewards.Length; j++) {
				achieves_Daily [i].rewards [j] = curDailyAchieveInfos[i].rewards[j];
			}
			achieves_Daily [i].typeReward = curDailyAchieveInfos[i].typeReward;
			achieves_Daily [i].Load ();
		}
	}

	void Init()
	{
		// Daily entries are built first; permanent entries follow from achieveInfos.
		TryInitDailyAchievements ();
		//Init AchievePrefab
		achieves = new Achieve[achieveInfos.Count];
		for (int i = 0; i < achieves.Length; i++) {
			achieves [i] = Instantiate<GameObject> (achievePrefab, achievesGrid.transform).GetComponent<Achieve> ();
			achieves [i].type = achieveInfos [i].typeAchive;
			achieves [i].achieveName = LanguageTexts.Instance.GetText ("Achievement_" + (int)achieveInfos [i].typeAchive);
			achieves [i].icon.sprite2D = achieveInfos [i].icon;
			// Exactly five levels and five rewards are copied, so every achieveInfos entry needs
			// at least five of each.
			for (int j = 0; j < 5; j++) {
				achieves [i].levels [j] = achieveInfos [i].levels [j];
			}
			for (int j = 0; j < 5; j++) {
				achieves [i].rewards [j] = achieveInfos [i].rewards [j];
			}
			achieves [i].typeReward = achieveInfos [i].typeReward;
			achieves [i].Load ();
		}

		// Opening the window is allowed from here on.
		isInit = true;
	}

	public void AddLevel(TypeAchive type,float val)
	{
		// Types with no created entry, such as an undrawn daily type, are ignored without error.
		tempAchieve=GetAchieveWithType (type);
		if (tempAchieve != null) {
			tempAchieve.AddLevel (val);
		}
	}
	public void AddLevel(TypeAchive type,int val)
	{
		tempAchieve=GetAchieveWithType (type);
		if (tempAchieve != null) {
			tempAchieve.AddLevel (val);
		}
	}
	public void SetLevel(TypeAchive type,int val)
	{
		tempAchieve=GetAchieveWithType (type);
		if (tempAchieve != null) {
			tempAchieve.SetLevel (val);
		}
	}

	private Achieve GetAchieveWithType(TypeAchive _type)
	{
		// The first entry with the type wins, and permanent entries are checked before daily ones.
		for (int i = 0; i < achieves.Length; i++) {
			if (achieves [i].type == _type) {
				return achieves [i];
			}
		}

		for (int i = 0; i < achieves_Daily.Length; i++) {
			if (achieves_Daily [i].type == _type) {
				return achieves_Daily [i];
			}
		}

		return null;
	}

	public void CheckAllSlimesLockItems()
	{
		CheckSlimeLockItems (TypeAchive.BuySlime_Basic, OptimHelper.Instance.fa_basic);
		CheckSlimeLockItems (TypeAchive.BuySlime_OldMode6, OptimHelper.Instance.fa_volume);
		CheckSlimeLockItems (TypeAchive.BuySlime_Other4, OptimHelper.Instance.fa_other4);
		CheckSlimeLockItems (TypeAchive.BuySlime_Cosmic, OptimHelper.Instance.fa_cosmic);
		CheckSlimeLockItems (TypeAchive.BuySlime_3dSlime, OptimHelper.Instance.fa_3d);
	}
	void CheckSlimeLockItems(TypeAchive type,Optim_Select _optim_)
	{
		// Slime groups that OptimHelper does not provide are skipped.
		if (_optim_ == null) {
			return;
		}

		Achieve _achieve = GetAchieveWithType (type);
		if (_achieve == null) {
			return;
		}
		int _MaxPooled=0;
		int _CurPooled=0;

		OptimHelper.Instance.CheckSlimesLockItems (_optim_, out _MaxPooled, out _CurPooled);

		// Thresholds are 20%, 40%, 60%, 80% and 100% of the pooled maximum, truncated and raised
		// to at least 1; a maximum of 12 gives 2, 4, 7, 9 and 12.
		for (int i = 0; i < 5; i++) {
			_achieve.levels [i]=(int)(_MaxPooled*(0.2f)*(i+1));
			if (_achieve.levels [i] < 1) {
				_achieve.levels [i] = 1;
			}
		}
		// Progress is set to the current count, not added, so repeated checks do not accumulate.
		_achieve.SetLevel (_CurPooled);
		_achieve.Load ();
	}

	/// <summary>
	/// Returns true as soon as any permanent or daily entry reports a reward ready to collect.
	/// </summary>
	public bool IsHaveAchieveCanTake()
	{
		tempBool = false;
		for (int i = 0; i < achieves.Length; i++) {
			if (achieves [i].isCanGet) {
				tempBool = true;
				break;
			}
		}
		if (!tempBool) {
			for (int i = 0; i < achieves_Daily.Length; i++) {
				if (achieves_Daily [i].isCanGet) {
					tempBool = true;
					break;
				}
			}
		}
		return tempBool;
	}
}
