using UnityEngine;
using System.Collections;

public enum PaintPop_Controller_State { S0_Wait, S1_Game, S2_Win, S3_Lose }

/// <summary>
/// Runs a PaintPop level: the slime shoots paint through the turning walls at the disk; a clear
/// shot paints the next part, a shot into a wall loses. A full disk breaks its walls and the slime
/// moves on to the next disk; the last full disk wins the level. Clean shots in a row start a
/// rainbow attack, whose shots pass every wall.
/// </summary>
public class PaintPop_Controller : MonoBehaviour
{
	public static PaintPop_Controller Instance;

	[Header("State")]
	public PaintPop_Controller_State state;
	public PaintPop_Controller_Mode mode;

	[Header("Level")]
	public int currentLevel = 1;
	public int countDisksInLevel;
	public int curDiskIndex;
	public UILabel labelCurLevel;
	public UILabel labelNextLevel;

	[Header("Disk And Player")]
	public PaintPop_Disk disk;
	public PaintPop_Player player;
	Vector3 diskStartPosition;

	[Header("Rainbow Attack")]
	public int shotsForRainbow = 10; // чистых попаданий подряд
	public float timeRainbow = 3f;
	public Material materialSlimeRainbow;
	public AudioSource soundRainbowAttackActivated;
	int countCleanShots;
	bool isNearShot;
	Coroutine rainbowCor;

	[Header("Reward")]
	public int rewardPerLevel = 100;

	[Header("Particles")]
	public ParticleSystem[] fireworksParticles;
	public AudioSource fireworksSound;

	[Header("GameOver")]
	public GameObject gameOverWindowLose;
	public GameObject gameOverWindowWin;
	public UILabel winLabel;

	[Header("Second Chance")]
	public PaintPop_TBI paintPopTBI;
	public GameObject secondChanceWindow;
	public TweenFill tweenFill;
	public bool isWasSecondChanceShowAtThisRound;

	// Interstitials are held back while the shop is open.
	public bool canShow = true;

	PaintPop_LevelController levelController;
	PaintPop_ColorsController colorsController;

	void Awake ()
	{
		Instance = this;
	}

	void Start ()
	{
		levelController = PaintPop_LevelController.Instance;
		colorsController = PaintPop_ColorsController.Instance;
		diskStartPosition = disk.transform.position;

		if (RateDialog.Instance != null)
		{
			RateDialog.Instance.canShowInRuntime = false;
		}
		if (TimeCounter.Instance != null)
		{
			TimeCounter.Instance.ChangeType(TimeCounterType.InPaintPopGame);
		}

		PreInit();
		Init();

		if (Pet.Analytics.Instance != null)
		{
			Pet.AnalitycsEvent a = new Pet.AnalitycsEvent(Pet.AnalitycsEventType.PaintPopGame + "GameOpened");
			Pet.Analytics.Instance.AddLog(a);
		}
	}

	void PreInit ()
	{
		if (BroSelect.Instance != null)
		{
			BroSelect.Instance.CloseSelects();
			BroSelect.Instance.selectContainer.SetActive(false);
			Camera.main.gameObject.SetActive(false);
		}

		currentLevel = PlayerPrefs.GetInt("PaintPop_CurrentLevel", 1);
	}

	/// <summary>
	/// Builds the level: its colours, disks and walls, the disk's blank parts and the slime.
	/// </summary>
	public void Init ()
	{
		StopRainbowAttack();
		countCleanShots = 0;
		curDiskIndex = 0;

		gameOverWindowLose.SetActive(false);
		gameOverWindowWin.SetActive(false);
		isWasSecondChanceShowAtThisRound = false;
		secondChanceWindow.SetActive(false);
		HideFireworks();

		labelCurLevel.text = currentLevel + string.Empty;
		labelNextLevel.text = (currentLevel + 1) + string.Empty;

		// The disks are laid out from the disk's start, so it goes back there first.
		disk.transform.position = diskStartPosition;
		colorsController.Init(currentLevel - 1, false);
		levelController.Init(currentLevel);
		levelController.emptydisks[curDiskIndex].WallSetActive(true);
		disk.ResetDisk(colorsController.currentSettings.diskColor);

		player.Init();
		player.Reset();

		state = PaintPop_Controller_State.S1_Game;
	}

	/// <summary>
	/// The tap: the slime shoots while the game runs.
	/// </summary>
	public void BtnClick ()
	{
		if (state != PaintPop_Controller_State.S1_Game)
			return;

		player.Shoot();
	}

	public void OnRaycast_Lose ()
	{
		GameOver(false);
	}

	public void OnRaycast_Near ()
	{
		isNearShot = true;
	}

	/// <summary>
	/// The shot got through: the disk's next part takes the paint.
	/// </summary>
	public void OnRaycast_Ok ()
	{
		Color clr = colorsController.GetPaintColor();
		PaintPop_Part part = disk.PaintPart(clr);

		ParticleSystem particle = PaintPop_ParticleList.Instance.GetParticle();
		particle.transform.position = part.transform.position;
		ParticleSystem.MainModule m = particle.main;
		m.startColor = clr;
		particle.Play();

		if (mode == PaintPop_Controller_Mode.Circle)
		{
			// A shot that only just missed a wall breaks the run of clean shots.
			countCleanShots = isNearShot ? 0 : countCleanShots + 1;
			if (countCleanShots >= shotsForRainbow)
			{
				StartRainbowAttack();
			}
		}
		isNearShot = false;

		if (disk.curIndex >= disk.maxIndex)
		{
			DiskFull();
		}
	}

	void DiskFull ()
	{
		levelController.StartDestoryWalls();

		if (curDiskIndex + 1 >= countDisksInLevel)
		{
			GameOver(true);
			return;
		}

		state = PaintPop_Controller_State.S0_Wait;
		curDiskIndex++;
		player.MoveToNextDisk();
		StartCoroutine(NextDisk_Cor());
	}

	IEnumerator NextDisk_Cor ()
	{
		disk.transform.position = levelController.emptydisks[curDiskIndex].transform.position;
		disk.ResetDisk(colorsController.currentSettings.diskColor);
		levelController.emptydisks[curDiskIndex].WallSetActive(true);

		yield return new WaitForSeconds(levelController.TIME_MOVE_TO_DISK);

		state = PaintPop_Controller_State.S1_Game;
	}

	#region Rainbow Attack

	void StartRainbowAttack ()
	{
		mode = PaintPop_Controller_Mode.Rainbow;
		countCleanShots = 0;
		soundRainbowAttackActivated.Play();
		player.SetSlimeMaterial(materialSlimeRainbow);
		rainbowCor = StartCoroutine(RainbowAttack_Cor());
	}

	IEnumerator RainbowAttack_Cor ()
	{
		yield return new WaitForSeconds(timeRainbow);

		StopRainbowAttack();
	}

	void StopRainbowAttack ()
	{
		if (mode != PaintPop_Controller_Mode.Rainbow)
			return;

		if (rainbowCor != null)
		{
			StopCoroutine(rainbowCor);
		}
		mode = PaintPop_Controller_Mode.Circle;
		soundRainbowAttackActivated.Stop();
		player.ResetSlimeMaterial();
	}

	#endregion

	public void GameOver (bool isWin)
	{
		if (!isWin)
		{
			countCleanShots = 0;
			state = PaintPop_Controller_State.S3_Lose;
			gameOverWindowLose.SetActive(true);
			if (IsNeedShowSecondChanceWindow())
			{
				OpenSecondChanceWindow();
			}
			return;
		}

		state = PaintPop_Controller_State.S2_Win;
		StopRainbowAttack();
		ShowFireworks();

		gameOverWindowWin.SetActive(true);
		if (LanguageTexts.Instance != null)
		{
			winLabel.text = LanguageTexts.Instance.GetText("LevelPassed_01") + "  " + currentLevel + "  " + LanguageTexts.Instance.GetText("LevelPassed_02");
		}
		else
		{
			winLabel.text = "Level  " + currentLevel + "  Passed";
		}

		if (Pet.Analytics.Instance != null)
		{
			Pet.AnalitycsEvent a = new Pet.AnalitycsEvent(Pet.AnalitycsEventType.PaintPopGame + "_LevelReached_" + currentLevel);
			Pet.Analytics.Instance.AddLog(a);
		}

		if (RewardedVideoController.Instance != null)
			RewardedVideoController.Instance.AddCurrency(rewardPerLevel, true);
		if (Pet.CustomCurrencyData.Instance)
			Pet.CustomCurrencyData.Instance.AddCustomCurrency(1, true);

		LevelUp();

		if (AchieveManager.Instance != null)
			AchieveManager.Instance.SetLevel(AchieveManager.TypeAchive.PaintPop_LevelReached, currentLevel);
	}

	void LevelUp ()
	{
		currentLevel++;
		PlayerPrefs.SetInt("PaintPop_CurrentLevel", currentLevel);
	}

	public void ResetGameAfterWin ()
	{
		ResetGame();
	}

	public void ResetGame ()
	{
		Init();
	}

	public void BtnReset ()
	{
		ResetGame();
	}

	#region Second Chance

	void OpenSecondChanceWindow ()
	{
		isWasSecondChanceShowAtThisRound = true;

		secondChanceWindow.SetActive(true);
		tweenFill.ResetToBeginning();
		tweenFill.PlayForward();
	}

	/// <summary>
	/// The slime goes on with the disk it lost on.
	/// </summary>
	public void ActivateSecondChance ()
	{
		gameOverWindowLose.SetActive(false);
		secondChanceWindow.SetActive(false);

		state = PaintPop_Controller_State.S1_Game;
	}

	bool IsNeedShowSecondChanceWindow ()
	{
		paintPopTBI.UpdateIndicator();

		// Offered once per round, when the video item is available.
		return !isWasSecondChanceShowAtThisRound && paintPopTBI.available;
	}

	public void SecondChanceDeclined ()
	{
		secondChanceWindow.SetActive(false);
	}

	#endregion

	public void ShowFireworks ()
	{
		for (int i = 0; i < fireworksParticles.Length; i++)
		{
			fireworksParticles[i].Play();
		}
		fireworksSound.Play();
	}

	public void HideFireworks ()
	{
		for (int i = 0; i < fireworksParticles.Length; i++)
		{
			fireworksParticles[i].Clear(true);
		}
	}

	public void ShowIntBanner ()
	{
		if (canShow)
			ADHelper.Instance.ShowInsert("");
	}
}
