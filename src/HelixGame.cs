/*
 * Runs a helix-tower ball game in Unity: it builds a tower of blocks around a cylinder, lets a
 * single touch rotate the tower, and throws away each block once the ball falls below it, paying
 * currency for each block. Init reads the saved level from PlayerPrefs, sizes the tower and
 * creates up to ten blocks at once. Each thrown block then queues one more block until the tower
 * is complete. The isStarted property gates Update and also switches the ball's physics, so menus,
 * game over and second chance pause play through it. A win raises and saves the level, ResetGame
 * rebuilds through Init, and the select and maker methods restyle the ball and decorate its sphere
 * points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class HelixGame : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the last instance to wake is the one other scripts reach.
	/// </summary>
	public static HelixGame Instance;

	bool __isStarted;
	/// <summary>
	/// Acts only when the value changes. While play is stopped the ball's rigidbody is kinematic,
	/// so pausing also freezes the ball in place.
	/// </summary>
	public bool isStarted
	{
		get { return __isStarted; }
		set
		{
			if(__isStarted != value)
			{
				__isStarted = value;
				ball.rb.isKinematic = !__isStarted;
			}
		}
	}

	public GameObject helixGameObj;
	public GameObject helixGameObjUI;
	
	[Header("Tower Settings")]
	public float distanceBetweenBlocks;
	public Transform cylinder;

	public int howManyBlockWasCreated;
	public int maxBlockInTower;
	[Header("Blocks")]
	public List<HelixBlock> blocks = new List<HelixBlock>();

	int __blocksWasPassed;
	/// <summary>
	/// Setting this also moves the progress bar. The last block is left out of the divisor: with 15
	/// blocks and 7 passed, the fill is 7/14 = 0.5.
	/// </summary>
	public int blocksWasPassed
	{
		get { return __blocksWasPassed; }
		set
		{
			__blocksWasPassed = value;
			progressBar.fillAmount = __blocksWasPassed / (float)(maxBlockInTower-1);
		}
	}

	public int basicCountBlocks = 15;
	public float addingBlocksPerLevel = 0.5f;

	[Header("Rotate")]
	public Transform rotateObject;
	
	public float oldPosX;
	public float mousePosX;
	public float rotateSpeed;
	public float maxRotateSpeed;

	float tempFloat;

	[Header("Ball")]
	public HelixBall ball;
	public float offsetCheckHeight;

	[Header("Reward")]
	public GameObject rewardPrefab;
	public Transform rewardsParent;
	public int rewardPerBlock;

	[Header("Level Settigs")]
	public int currentLevel;

	[Header("Level UI")]
	public UI2DSprite progressBar;
	public UI2DSprite spriteCurLevel;
	public UI2DSprite spriteNextLevel;
	/// <summary>
	/// Captured in Start so ResetGame can restore the next-level sprite after a win has tinted it.
	/// </summary>
	Color startSpriteNextLevelColor;

	public UILabel labelCurLevel;
	public UILabel labelNextLevel;

	[Header("GameOver")]
	public GameObject gameOverWindowLose;
	public GameObject gameOverWindowWin;
	public UILabel percentLabel;
	public UILabel winLabel;
	public TweenPosition winTweenPos;
	public TweenAlpha winTweenAlpha;

	[Header("Sounds")]
	public AudioSource soundImmortalBallDestroy;
	public AudioSource soundThrowBlock;
	public AudioSource soundWin;

	[Header("Music")]
	public GameObject btnMusic;
	public AudioSource musicAudioSource;
	public AudioClip[] musicClips;

	bool isMusicOn;

	[Header("Fireworks Particle")]
	public ParticleSystem[] fireworksParticles;

	#region SecondChance variables

	[Header("Second Chance")]
	public HelixSecondChanceTBI helixSecondChanceTBI;
	public GameObject secondChanceWindow;
	public TweenFill tweenFill;

	public bool isWasSecondChanceShowAtThisRound;
	/// <summary>
	/// Read by ActivateSecondChance but never assigned in this class, so it must be set before the
	/// revive is accepted.
	/// </summary>
	[HideInInspector]public HelixBlock loseBlock;

	#endregion

	/// <summary>
	/// Weights handed to BlockGenerator for the block being built; GenerateBlock rebuilds this
	/// array for every block.
	/// </summary>
	public float[] chance;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Sets the basic-colour flag before Init so the tower and ball start with the level's colour
	/// scheme, then picks a random music clip and applies the saved music setting.
	/// </summary>
	public void BtnGame()
	{
		if (RateDialog.Instance != null)
		{
			RateDialog.Instance.canShowInRuntime = false;
		}

		// Clears only depth, so whatever an earlier camera drew remains behind this view.
		Camera.main.clearFlags = CameraClearFlags.Depth;

		isNeedUseBasicColor = true;
		Init();

		musicAudioSource.Stop();
		musicAudioSource.clip = musicClips[UnityEngine.Random.Range(0, musicClips.Length)];
		isMusicOn = PlayerPrefs.GetInt("HelixGame_IsMusicOn", 1) == 1;
		UpdateStateMusic();

        if (Pet.Analytics.Instance != null)
        {
            Pet.AnalitycsEvent evt = new Pet.AnalitycsEvent(Pet.AnalitycsEventType.HelixGame + "GameOpened");
            Pet.Analytics.Instance.AddLog(evt);
        }

		if (TimeCounter.Instance != null)
		{
			TimeCounter.Instance.ChangeType(TimeCounterType.InHelixGame);
		}
	}
	
	void Start ()
	{
		Debug.Log("HelixGame");

		// The helper is notified before the next-level colour is captured and the first round is
		// built.
		HelixHelper.Instance.HelixGameWasLoaded();

		startSpriteNextLevelColor = spriteNextLevel.color;
		
		BtnGame();
    }

	/// <summary>
	/// Adds half a block per level for levels 1–50, a quarter per level for 51–100, and a tenth per
	/// level for 101–200, then truncates. With basicCountBlocks 15: level 1 gives 15.5 → 15; level
	/// 60 gives 15 + 25 + 2.5 → 42; level 120 gives 15 + 25 + 12.5 + 2 → 54. From level 200 upward
	/// the result stays at 62.
	/// </summary>
	int CalculateMaxBlockInTower(int _level)
	{
		return (int)(basicCountBlocks + Mathf.Min(_level, 50) * 0.5f + Mathf.Max(Mathf.Min(_level - 50, 50), 0) * 0.25f + Mathf.Max(Mathf.Min(_level - 100, 100), 0) * 0.1f);
	}

	/// <summary>
	/// Reads the level from PlayerPrefs each time, so the level saved by LevelUp after a win takes
	/// effect on the next reset.
	/// </summary>
	void Init()
	{
		Debug.Log("HelixGame");

		currentLevel = PlayerPrefs.GetInt("HelixGame_CurrentLevel", 1);

        isStarted = true;
		btnOpenSelect.SetActive(true);
		helixGameObj.SetActive(true);
		helixGameObjUI.SetActive(true);

        BroSelect.Instance.selectContainer.SetActive(false);
        BroSelect.Instance.CloseSelects();

		// Rewards grow by one for every five levels: level 12 gives 6 + 2 = 8 per block.
		rewardPerBlock = 6 + (int)(((float)currentLevel) / 5);
		maxBlockInTower = CalculateMaxBlockInTower(currentLevel);

		howManyBlockWasCreated = 0;
		// Goes through the property, so the progress bar is also reset to empty.
		blocksWasPassed = 0;
		labelCurLevel.text = currentLevel + string.Empty;
		labelNextLevel.text = (currentLevel + 1) + string.Empty;

		// Cycles the colour presets, offset by two: with 5 presets, level 1 uses preset 3.
		ColorsSettings.Instance.SetSettings((currentLevel + 2) % ColorsSettings.Instance.colorSettings.Length);

		cylinder.localScale = new Vector3(1, maxBlockInTower * distanceBetweenBlocks * 0.5f, 1);

		if (currentLevel >= 3)
		{
			// The integer range is 0–99, so 31 of the 100 values pass, which is about a 31% chance
			// of a crystal from level 3 on.
			isNeedCrystalInThisLevel = UnityEngine.Random.Range(0, 100) <= 30f ? true : false;
		}
		else
		{
			isNeedCrystalInThisLevel = false;
		}
		isWasCrystalSpawn = false;
		// The integer range excludes 10, giving 3–9. With 15 blocks and 3 drawn, the crystal goes
		// on block index 12, the third from the bottom.
		numberFromTheEnd_BlockWithCrystal = UnityEngine.Random.Range(3, 10);

		isWasBonusImmortalSpawn = false;
		// The upper bound is exclusive: with 15 blocks the draw is 6–10, which puts the bonus on
		// block index 5 to 9.
		numberFromTheEnd_BlockWithImmortalBonus = UnityEngine.Random.Range(6, maxBlockInTower - 4);

		// Only the first ten blocks are built up front; BlockWasThrow adds the rest one at a time
		// as blocks are passed.
		for (int i = 0; i < Mathf.Min(maxBlockInTower, 10); i++)
		{
			GenerateBlock();
		}

		isWasSecondChanceShowAtThisRound = false;
		secondChanceWindow.SetActive(false);
			
		HideFireworks();

		if (AchieveManager.Instance != null)
			AchieveManager.Instance.SetLevel(AchieveManager.TypeAchive.HelixLevelReached, currentLevel);
    }

	#region Blocks

	/// <summary>
	/// The first and last blocks get fixed weights. Middle blocks get a third weight that grows
	/// with level and depth, capped at 20: at level 10, block 4 gives 1 + 0.2 = 1.2.
	/// </summary>
	void GenerateBlock()
	{
		if (howManyBlockWasCreated == 0)
		{
			chance = new float[] { 0f, 1, 0f };
		}
		else if (howManyBlockWasCreated + 1 != maxBlockInTower)
		{
			chance = new float[] { 0.7f, 10f, Mathf.Clamp(currentLevel * 0.1f + howManyBlockWasCreated * 0.05f, 0f, 20f) };
		}
		else
		{
			chance = new float[] { 0f, 1, 0f };
		}

		PositionInfo posInfo;
		
		if(howManyBlockWasCreated == 0)
		{
			posInfo = PositionInfo.First;
		}
		else if(howManyBlockWasCreated + 1 == maxBlockInTower)
		{
			posInfo = PositionInfo.Last;
		}
		else
		{
			posInfo = PositionInfo.Center;
		}
		
		GameObject blockObj = BlockGenerator.Instance.GenerateBlock(chance, posInfo);
		blockObj.transform.SetParent(cylinder);
		// Places the block in world space by its creation index, one distanceBetweenBlocks lower
		// per block, measured from the cylinder's position.
		blockObj.transform.position = cylinder.transform.position + new Vector3(0, distanceBetweenBlocks * -howManyBlockWasCreated, 0);

		blocks.Add(blockObj.GetComponent<HelixBlock>());

		// The counter is compared before it is incremented, so it holds the index of the block
		// just built.
		if (isNeedCrystalInThisLevel && !isWasCrystalSpawn && howManyBlockWasCreated == maxBlockInTower - numberFromTheEnd_BlockWithCrystal)
		{
			SpawnPrefabOnBlock(crystalPrefab, blockObj.GetComponent<HelixBlock>());
			isWasCrystalSpawn = true;
		}

		if (isWasBonusImmortalSpawn == false && howManyBlockWasCreated == maxBlockInTower - numberFromTheEnd_BlockWithImmortalBonus)
		{
			SpawnPrefabOnBlock(bonusImmortalPrefab, blockObj.GetComponent<HelixBlock>());
			isWasBonusImmortalSpawn = true;
		}
		
		howManyBlockWasCreated++;
	}

	/// <summary>
	/// Draws random parts until one without isDeath turns up, then parents the prefab to that
	/// part's anchor with a zeroed local transform, so the prefab rotates with the tower.
	/// </summary>
	public void SpawnPrefabOnBlock(GameObject _prefab, HelixBlock _block)
	{
		HelixPart part;

		do
		{
			part = _block.partsInBlock[UnityEngine.Random.Range(0, _block.partsInBlock.Count)];

		} while(part.isDeath);
		

		GameObject obj = Instantiate(_prefab, part.pointForCrystal);
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Building is delayed to the end of the frame instead of happening at the moment of the throw.
	/// </summary>
	System.Collections.IEnumerator GenerateBlock_Cor()
	{
		yield return new WaitForEndOfFrame();
		GenerateBlock();
	}

	#endregion

	#region SecondChance

	/// <summary>
	/// Restarts the fill tween from the start on every opening.
	/// </summary>
	void OpenSecondChanceWindow()
	{
		isWasSecondChanceShowAtThisRound = true;
		secondChanceWindow.SetActive(true);
			
		tweenFill.ResetToBeginning();
		tweenFill.PlayForward();
	}

	/// <summary>
	/// Turning isStarted back on makes the ball dynamic again, then the block that ended the round
	/// and the ball are each told about the revive.
	/// </summary>
	public void ActivateSecondChance()
	{
		isStarted = true;

		gameOverWindowLose.SetActive(false);

		loseBlock.SecondChanceWasActivated();
		ball.SecondChanceWasActivated();

		secondChanceWindow.SetActive(false);
	}

	/// <summary>
	/// The indicator is refreshed before its availability is read. A revive is offered at most once
	/// per round, only above level 2 and only after more than five blocks have been passed.
	/// </summary>
	bool IsNeedShowSecondChanceWindow()
	{
		helixSecondChanceTBI.UpdateIndicator();

	    return !isWasSecondChanceShowAtThisRound && currentLevel > 2 && blocksWasPassed > 5 && helixSecondChanceTBI.available;
	}

	public void SecondChanceDeclined()
	{
		secondChanceWindow.SetActive(false);
	}

	#endregion
	
	void Update ()
	{
		if(isStarted)
		{	
			UpdateRotation();
			UpdateBlocks();
		}
	}

	#region Rotation

	/// <summary>
	/// Reacts only to exactly one touch. Any other count clears the baseline, so a new touch's
	/// first frame only records a position and does not jump. The drag is measured in screen
	/// widths: with a 0.1 drag, rotateSpeed 3000 and a 0.02 s frame, the result is 6 degrees, which
	/// a maxRotateSpeed of 200 clamps to 4.
	/// </summary>
	void UpdateRotation()
	{
		if(Input.touches.Length != 1)
		{
			oldPosX = 0;
			return;
		}
		
		mousePosX = Input.mousePosition.x / Screen.width;

		// Zero stands for "no baseline", so a touch at the very left edge is also treated as a
		// fresh start.
		if(oldPosX != 0)
		{
			tempFloat = (mousePosX - oldPosX) * rotateSpeed * Time.deltaTime;
			tempFloat = Mathf.Clamp(tempFloat, -maxRotateSpeed * Time.deltaTime, maxRotateSpeed * Time.deltaTime);
			
			rotateObject.Rotate(Vector3.up, tempFloat);
		}
		
		oldPosX = mousePosX;
	}

	#endregion

	#region Block Update

	/// <summary>
	/// A buffer of blocks to drop: the list cannot be changed inside the foreach without the
	/// enumerator throwing, so removals happen after the loop.
	/// </summary>
	List<HelixBlock> delBlocks = new List<HelixBlock>();

	void UpdateBlocks()
	{
		foreach (var block in blocks)
		{
			// A block is thrown once its height plus offsetCheckHeight rises above the ball.
			if (block.transform.position.y + offsetCheckHeight > ball.transform.position.y)
			{
				block.ThrowBlock(false);
				delBlocks.Add(block);
			}
		}
		
		if (delBlocks.Count != 0)
		{
			for (int j = 0; j < delBlocks.Count; j++)
			{
				blocks.Remove(delBlocks[j]);
			}
			
			delBlocks.Clear();
		}
	}

	/// <summary>
	/// The first passed block also hides the select button and starts play through GameTap.
	/// </summary>
	public void BlockWasThrow(bool _isImmortalDestroy)
	{
		if (blocksWasPassed == 0) GameTap();
		
		blocksWasPassed++;
		
		RewardedVideoController.Instance.AddCurrency(rewardPerBlock, true);
		Instantiate(rewardPrefab, rewardsParent).GetComponent<HelixReward>().ChangeText("+ " + rewardPerBlock);

		// Adds one block for each block passed until the full count exists, which keeps a window
		// of built blocks below the ball.
		if (howManyBlockWasCreated < maxBlockInTower)
		{
			StartCoroutine(GenerateBlock_Cor());
		}
		
		if (_isImmortalDestroy == true)
		{
			soundImmortalBallDestroy.Play();
		}
		else
		{
			soundThrowBlock.Play();
		}
	}

	#endregion

	public void GameOver(bool isWin)
	{
		// Stopping play freezes the ball through the isStarted setter before any window opens.
		isStarted = false;

		if(isWin)
		{
			gameOverWindowWin.SetActive(true);
			winLabel.text = LanguageTexts.Instance.GetText("LevelPassed_01") + "  " + currentLevel + "  " + LanguageTexts.Instance.GetText("LevelPassed_02");

			winTweenPos.ResetToBeginning();
			winTweenPos.PlayForward();
			
			winTweenAlpha.ResetToBeginning();
			winTweenAlpha.PlayForward();
			
			// Tints the next-level marker with the current level's colour; ResetGame restores it.
			spriteNextLevel.color = spriteCurLevel.color;
		
            if (Pet.Analytics.Instance != null)
            {
                Pet.AnalitycsEvent evt = new Pet.AnalitycsEvent(Pet.AnalitycsEventType.HelixGame + "_LevelReached_" + currentLevel);
                Pet.Analytics.Instance.AddLog(evt);
            }

			soundWin.Play();

			// The level is saved before the music restarts and before the reset, so Init loads the
			// new level.
			LevelUp();

			musicAudioSource.Stop();
			musicAudioSource.clip = musicClips[UnityEngine.Random.Range(0, musicClips.Length)];
			isMusicOn = PlayerPrefs.GetInt("HelixGame_IsMusicOn", 1) == 1;
			UpdateStateMusic();
			
			if (Pet.CustomCurrencyData.Instance) Pet.CustomCurrencyData.Instance.AddCustomCurrency(1, true);
			
			if (AchieveManager.Instance != null)
				AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.Daily_HelixLevelReached, 1);
		}
		else
		{
			gameOverWindowLose.SetActive(true);
			gameOverWindowLose.transform.Find("Label_TapToRestart").GetComponent<UILabel>().text = "点击屏幕重试";
			// Uses the same ratio as the progress bar: 7 of 15 blocks gives (7/14) × 100 = 50%.
			percentLabel.text = ((int)(((float)blocksWasPassed / (float)(maxBlockInTower - 1)) * 100)) + "% " + LanguageTexts.Instance.GetText("Completed");
			// The revive window opens over the lose window, which stays beneath it for a decline.
			if (IsNeedShowSecondChanceWindow()) OpenSecondChanceWindow();
		}
		
		if (isWin) ShowFireworks();
    }

	void LevelUp()
	{
		currentLevel++;
		PlayerPrefs.SetInt("HelixGame_CurrentLevel", currentLevel);
	}

	public void ResetGameAfterWin()
	{
		ResetGame();
	}

	/// <summary>
	/// Block objects are destroyed after a short delay, and the lists are cleared at once so
	/// UpdateBlocks stops using them. The rotation is reset before Init builds new blocks under the
	/// cylinder.
	/// </summary>
	public void ResetGame()
	{
		foreach (var block in blocks)
		{
			Destroy(block.gameObject, 0.01f);
		}
		
		blocks.Clear();
		delBlocks.Clear();
		
		rotateObject.rotation = Quaternion.identity;
		
		Init();
		
		// The ball and camera are reset only after Init has built the new tower.
		ball.Reset();
		HelixCamera.Instance.Reset();
		
		gameOverWindowLose.SetActive(false);
		gameOverWindowWin.SetActive(false);

		spriteNextLevel.color = startSpriteNextLevelColor;
    }

	public void BtnReset()
	{
		ResetGame();
	}

	#region music

	/// <summary>
	/// The choice is saved so BtnGame and GameOver read it again later; a missing key means music
	/// is on.
	/// </summary>
	public void BtnMusic()
	{
		isMusicOn = !isMusicOn;
		PlayerPrefs.SetInt("HelixGame_IsMusicOn", isMusicOn ? 1 : 0);
		UpdateStateMusic();
	}

	public void UpdateStateMusic()
	{
		// The audio object is activated before Play, because an AudioSource on an inactive
		// GameObject does not play.
		musicAudioSource.gameObject.SetActive(isMusicOn);

		if (btnMusic.GetComponent<Tab>() != null)
		{
			btnMusic.GetComponent<Tab>().TabSetActive(isMusicOn);
		}

		if (isMusicOn)
		{
			musicAudioSource.Play();
		}
	}

	#endregion

	#region Fireworks

	public void ShowFireworks()
	{
		for (int i = 0; i < fireworksParticles.Length; i++)
		{
			fireworksParticles[i].Play();
		}	
	}

	public void HideFireworks()
	{
		for (int i = 0; i < fireworksParticles.Length; i++)
		{
			// Clear(true) also clears the child particle systems, so nothing is left from the last
			// win.
			fireworksParticles[i].Clear(true);
		}	
	}

	#endregion

	[Header("Select And Make")]
	public GameObject btnOpenSelect;
	public Transform transformForSwimmingObjectsController;
	public GameObject ballSelect;
	public GameObject[] makeContainers;

	[Header("Customization")]
	public Transform[] pointsOnSphere;
	
	[Header("Count Loses")]
	public int countLoses;
	
	/// <summary>
	/// When true, the ball keeps the level's colour preset instead of a chosen colour; BtnGame,
	/// UserCustomize and SelectPreparedBall set it.
	/// </summary>
	[HideInInspector] public bool isNeedUseBasicColor = true;
	
	/// <summary>
	/// Resumes play and hides both the select and maker UI, then clears the maker's preview and
	/// allows interstitials again through CloseSlime.
	/// </summary>
	public void CloseMakeAndSelect()
	{
		isStarted = true;
		ballSelect.SetActive(false);
		MakeContainersSetActive(false);
		HelixHelper.Instance.DisableObjectsInMaker();
		btnOpenSelect.SetActive(true);
		
		CloseSlime();
	}

	/// <summary>
	/// Moves the shared SwimmingObjectsController to the maker anchor and blocks interstitials
	/// while the maker is open.
	/// </summary>
	public void OpenMaker()
	{
		ballSelect.SetActive(false);
		btnOpenSelect.SetActive(false);
		MakeContainersSetActive(true);
		HelixHelper.Instance.DisableObjectsInMaker();
		
		SwimmingObjectsController.Instance.transform.position = transformForSwimmingObjectsController.position;
		SwimmingObjectsController.Instance.transform.rotation = transformForSwimmingObjectsController.rotation;
		SwimmingObjectsController.Instance.transform.localScale = transformForSwimmingObjectsController.localScale;
		
		if (Pet.Analytics.Instance != null)
		{
			Pet.AnalitycsEvent evt = new Pet.AnalitycsEvent(Pet.AnalitycsEventType.HelixGame + "OpenMaker");
			Pet.Analytics.Instance.AddLog(evt);
		}

		canShow = false;
	}

	/// <summary>
	/// Pauses play while the ball selection is shown and blocks interstitials until CloseSlime
	/// runs.
	/// </summary>
	public void BtnOpenSelect()
	{
		isStarted = false;
		btnOpenSelect.SetActive(false);

		BroSelect.Instance.ShowSelectHelixBall();
		HelixHelper.Instance.DisableObjectsInMaker();

		ballSelect.SetActive(true);

        if (Pet.Analytics.Instance != null)
		{
			Pet.AnalitycsEvent evt = new Pet.AnalitycsEvent(Pet.AnalitycsEventType.HelixGame + "OpenSelect");
			Pet.Analytics.Instance.AddLog(evt);
		}

		canShow = false;
	}

	/// <summary>
	/// Hides the maker's active item and deletes its 2D and 3D children. It is the only place here
	/// that allows interstitials again.
	/// </summary>
	void CloseSlime()
	{
		BroGame.Instance.activeGameItem.SetActive(false);
		NGUITools.DestroyChildren(SwimmingObjectsController.Instance.parent2dItems);
		NGUITools.DestroyChildren(SwimmingObjectsController.Instance.parent3dItems);
		BroGame.Instance.DisableTouchMesh();

		canShow = true;
	}

	/// <summary>
	/// The old maker preview and sphere decorations are cleared before the new style is applied.
	/// </summary>
	public void BtnPlayInMaker(int _texture, int _color, int itemNum)
	{
		isStarted = true;
		
		CloseSlime();
		ClearObjectsOnSphere();
		
		SwimmingObjectsController.Instance.transform.position = transformForSwimmingObjectsController.position;
		SwimmingObjectsController.Instance.transform.rotation = transformForSwimmingObjectsController.rotation;
		SwimmingObjectsController.Instance.transform.localScale = transformForSwimmingObjectsController.localScale;
		
		ballSelect.SetActive(false);
		MakeContainersSetActive(false);

		UserCustomize(_texture, _color, itemNum);
    }

	/// <summary>
	/// Colour indices past the plain colours pick gradients: with 10 colours, index 12 uses
	/// gradient 2 on a white tint. Item codes: -1 means none; below 100 means a 2D sprite, where
	/// any other negative code also gets random tints; 100 and up means a 3D prefab, so 103 uses
	/// prefab 3.
	/// </summary>
	public void UserCustomize(int _texture, int _color, int _items)
	{
		isNeedUseBasicColor = false;

		SetBallModel(0);

		SetMaterial(BroSelect.Instance.GetMaterialLizunWhiteMode4(_texture));

		if (_color < SlimeMaker.Instance.S2_colors.Length)
		{
			SetColor(SlimeMaker.Instance.S2_colors[_color]);
		}
		else
		{	
			ball.mr.material.mainTexture = SlimeMaker.Instance.GetS2Gradient(_color - SlimeMaker.Instance.S2_colors.Length).texture;
			ball.mr.material.color = Color.white;
			
			ball.SetBasicColor(new Color(1f, 1f, 1f, 1f));
		}
		
		if (_items != -1)
		{
			if (_items < 100)
			{
				GameObject prefabSwimmingObject = SwimmingObjectsController.Instance.Get2DPrefab();
				Sprite spriteSwimmingObject = SwimmingObjectsController.Instance.Get2dSprite(_items);

				if (_items < 0)
				{
					Spawn2DItems(prefabSwimmingObject, spriteSwimmingObject, true);
				}
				else
				{
					Spawn2DItems(prefabSwimmingObject, spriteSwimmingObject, false);
				}
			}
			else
			{
				GameObject prefabSwimmingObject = SwimmingObjectsController.Instance.Get3DPrefab(_items - 100);
				Spawn3DItems(prefabSwimmingObject);
			}
		}
	}

	/// <summary>
	/// Puts one copy on each sphere point at 0.2 of the prefab's scale. Its SwimmingObject is
	/// disabled so that behaviour does not run on the decoration.
	/// </summary>
	void Spawn2DItems(GameObject _prefab, Sprite _sprite, bool isRandomColor)
	{
		for (int i = 0; i < pointsOnSphere.Length; i++)
		{
			GameObject currentItem = Instantiate(_prefab, pointsOnSphere[i]);
		
			SwimmingObject swimmingObject = currentItem.GetComponent<SwimmingObject>();
			swimmingObject.enabled = false;

			currentItem.transform.localPosition = Vector3.zero;
			currentItem.transform.localRotation = Quaternion.identity;
			currentItem.transform.localScale = currentItem.transform.localScale * 0.2f;

			currentItem.GetComponent<SpriteRenderer>().sprite = _sprite;

			if (isRandomColor)
			{
				currentItem.GetComponent<SpriteRenderer>().color = SwimmingObjectsController.Instance.randomColors[Random.Range(0, SwimmingObjectsController.Instance.randomColors.Length)];
			}
		}
	}

	/// <summary>
	/// Works like Spawn2DItems but scales to 0.1, with no sprite or tint.
	/// </summary>
	void Spawn3DItems(GameObject _prefab)
	{
		for (int i = 0; i < pointsOnSphere.Length; i++)
		{
			GameObject currentItem = Instantiate(_prefab, pointsOnSphere[i]);

			SwimmingObject swimmingObject = currentItem.GetComponent<SwimmingObject>();
			swimmingObject.enabled = false;

			currentItem.transform.localPosition = Vector3.zero;
			currentItem.transform.localRotation = Quaternion.identity;
			currentItem.transform.localScale = currentItem.transform.localScale * 0.1f;
		}
	}

	void ClearObjectsOnSphere()
	{
		for (int i = 0; i < pointsOnSphere.Length; i++)
		{
			NGUITools.DestroyChildren(pointsOnSphere[i]);
		}
	}

	/// <summary>
	/// Acts only while the select button is visible, so repeated calls after the first do nothing.
	/// </summary>
	public void GameTap()
	{
		if(btnOpenSelect.activeSelf)
		{
			isStarted = true;
			btnOpenSelect.SetActive(false);
        }
	}

	#region Bonus Immortal

	[ContextMenu("TakeImmortalBonus")]
	public void TakeBonus_Immortal()
	{
		ball.TakeBonus_Immortal();

		for (int i = 0; i < 4; i++)
		{
			if (i < blocks.Count - 1)
			{
				StartCoroutine(DestroyPart_Cor(blocks[i], i * 0.16f));
			}

		}
	}

	IEnumerator DestroyPart_Cor(HelixBlock _part, float _time)
	{
		yield return new WaitForSeconds(_time);

		// The block may have been destroyed during the wait, for example by ResetGame, so the
		// Unity null check skips it.
		if (_part != null)
		{
			_part.ThrowBlock(true);
		}
	}

	#endregion
	
	#region For Helper

	[Header("For Helper")]
	public GameObject fh_makerContainer;
	public Transform fh_userSlimesParent;
	public Transform fh_PositionForProgressBar;

	public RVC_Checker rvc_checker;

    #endregion
    /// <summary>
    /// Shown only when no select or maker screen has blocked it through canShow and the level
    /// schedule allows it.
    /// </summary>
    public void ShowIntBanner()
    {
        if (canShow && IsNeedShowIntBanner()) ADHelper.Instance.ShowInsert("");
    }

	#region Crystal

	[Header("Crystal")]
	public GameObject crystalPrefab;

	public bool isNeedCrystalInThisLevel;
	public bool isWasCrystalSpawn;
	public int numberFromTheEnd_BlockWithCrystal;
	
	#endregion

	#region Bonus Immortal

	[Header("Bonus Immortal")]
	public GameObject bonusImmortalPrefab;

	public bool isWasBonusImmortalSpawn;
	public int numberFromTheEnd_BlockWithImmortalBonus;

	#endregion

	bool canShow;

	/// <summary>
	/// Works on level − 1. Up to 6, every third value is allowed (0, 3, 6). From 7 to 49 every even
	/// value is allowed, and from 50 on every value is: level 9 gives 8, which shows; level 10
	/// gives 9, which does not.
	/// </summary>
	bool IsNeedShowIntBanner()
	{
		int temp = currentLevel - 1;
		
		if (temp <= 6)
		{
			return temp % 3 == 0;
		}

		if (temp >= 50)
		{
			return true;
		}

		return temp % 2 == 0;
	}

	public void SetBallModel(int _index)
	{
		ball.SetModel(_index);
	}

	public void SetMaterial(Material _material)
	{
		ball.mr.material = _material;
	}

	/// <summary>
	/// Stores the applied colour as the ball's basic colour as well; it does nothing without a
	/// renderer.
	/// </summary>
	public void SetColor(Color _color)
	{
		if (ball.mr != null)
		{
			ball.mr.material.color = _color;
			ball.SetBasicColor(ball.mr.material.color);
		}
	}

	/// <summary>
	/// A null material keeps the current one. When the basic colour is used, the level's preset is
	/// applied again instead of _color. Play resumes at the end.
	/// </summary>
	public void SelectPreparedBall(int _ballModelIndex, Material _material, Color _color, bool _isNeedUseBasicColor)
	{
		isNeedUseBasicColor = _isNeedUseBasicColor;
		ClearObjectsOnSphere();
		SetBallModel(_ballModelIndex);

		if (_material != null)
		{
			SetMaterial(_material);
		}

		if (!isNeedUseBasicColor)
		{
			SetColor(_color);
		}
		else
		{
			ColorsSettings.Instance.ApplyCurrentSettings();
		}

		isStarted = true;
		ballSelect.SetActive(false);
		MakeContainersSetActive(false);
    }

	/// <summary>
	/// Toggles the local containers and then asks the helper to toggle its own.
	/// </summary>
	public void MakeContainersSetActive(bool _active)
	{
		for (int i = 0; i < makeContainers.Length; i++)
		{
			makeContainers[i].SetActive(_active);
		}

		HelixHelper.Instance.MakeContainersSetActive(_active);
	} 
}
