/*
 * Runs one level of a ball-and-road game. It reads the saved level, works out how many rings the
 * level needs, asks the road generator for parts, and moves through a state machine as parts and
 * rings report back. Rings call in when they are taken or missed, which updates the clamped score,
 * the animated progress bar and a streak counter that scales coin rewards. Parts call ChangeState
 * when a jump or flight segment ends. GameOver either levels up and saves the new level, or shows
 * the loss screen and may offer one second chance per round. Touch drags become a clamped steering
 * value, and opening a shop clears the flag that ShowIntBanner checks.
 */
using UnityEngine;
using System.Collections;
using Pet;

public class SlimeRoad_Controller : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so that parts and rings can reach the controller through this field during
    /// their own Start and later calls.
    /// </summary>
    public static SlimeRoad_Controller Instance;

    //==================================================

    [Header("GameState")]
    public SlimeRoad_Controller_State state;

    //==================================================

    [Header("Level")]
    public int currentLevel;
    public float levelProgress;

    /// <summary>
    /// Rings needed to finish the level. It is set in Init and is also the divisor and upper clamp
    /// for currentScore.
    /// </summary>
    [Header("Level Settings")]
    public int scoreToEndLevel;

    [HideInInspector]
    public bool isLastBasicRoad;

    private int __currentScore;
    /// <summary>
    /// Writing this property also refreshes the progress bar. The value is clamped to
    /// 0..scoreToEndLevel and mapped to at most 0.95 of the bar, so the bar only reaches 1 through
    /// the win path in GameOver. For example, 5 of 10 rings gives 0.475.
    /// </summary>
    public int currentScore
    {
        get { return __currentScore; }
        set
        {
            __currentScore = value;
            __currentScore = Mathf.Clamp(__currentScore, 0, scoreToEndLevel);
            SetProgressBarValue((float)__currentScore / (float)scoreToEndLevel * 0.95f);
        }
    }

    //==================================================

    [Header("Particles")]
    public ParticleSystem[] fireworksParticles;
    public AudioSource fireworksSound;
    public GameObject particleRingTakePrefab;
    public GameObject particleRingTakePrefab_Crystal;

    [Header("Second Chance")]
    public SlimeRoadSecondChanceTBI slimeRoadSecondChanceTBI;
    public GameObject secondChanceWindow;
    public TweenFill tweenFill;
    /// <summary>
    /// Starts false in Init and becomes true when the second-chance window opens, which limits the
    /// offer to one per round.
    /// </summary>
    public bool isWasSecondChanceShowAtThisRound;

    [Header("Level UI")]
    public UI2DSprite progressBar;
    public UISlider progressSlider;
    /// <summary>
    /// Cached in Start before Init runs, because Init sets currentScore and the score setter
    /// restarts this tween.
    /// </summary>
    private TweenFill tweenFill_progressBar;
    /// <summary>
    /// The last target passed to SetProgressBarValue. The loss screen turns it into a percentage.
    /// </summary>
    private float progressBarValue;
    public UILabel labelCurLevel;
    public UILabel labelNextLevel;

    [Header("GameOver")]
    public GameObject gameOverWindowLose;
    public GameObject gameOverWindowWin;
    public UILabel percentLabel;
    public UILabel winLabel;
    public TweenPosition winTweenPos;
    public TweenAlpha winTweenAlpha;

    /// <summary>
    /// currentRotationValue is the accumulated steering value, held in -1..1 by SideMove.
    /// </summary>
    [Header("Side Move")]
    public float currentRotationValue;
    /// <summary>
    /// Normalized x from the previous frame. Zero means no previous sample, so the first frame of a
    /// touch only records a position.
    /// </summary>
    public float oldPosX;
    public float mousePosX;
    public float rotateSpeed;
    public float maxRotateSpeed;

    private SlimeRoad_RoadGenerator _roadGenerator;
    private SlimeRoad_ColorSettings _colorSettings;
    private SlimeRoad_Ball _ball;
    private float tempFloat;

    [Header("Sounds")]
    public AudioSource soundWin;

    [Header("UI")]
    public GameObject tapToGoWindow;

    [Header("Reward")]
    public GameObject rewardPrefab;
    public Transform rewardsParent;

    [Header("Reward After Target")]
    public GameObject rewardAfterTargetPrefab;

    [Header("Lose")]
    public GameObject loseParticlePrefab;
    public UI2DSprite[] loseSpr;
    public Sprite[] loseSprites;

    [Header("Sounds")]
    public AudioSource soundTake;
    public AudioSource soundLose;
    public AudioSource soundStartFly;

    [HideInInspector]
    public int countLoses;

    /// <summary>
    /// Count of rings taken in a row. RingTake raises it, MissRing resets it to zero, and GetStreak
    /// maps it to a reward tier.
    /// </summary>
    [Header("Streak")]
    public int currentStreak;

	//==================================================
   
    void Awake()
    {
        // Assigned in Awake, ahead of every Start, so other components can use Instance from their
        // Start.
        Instance = this;
    }

	//==================================================
   
    void Start()
    {
        // Caches the other singletons. Init depends on these three, so they must be read before
        // PreInit and Init below.
        _roadGenerator = SlimeRoad_RoadGenerator.Instance;
        _colorSettings = SlimeRoad_ColorSettings.Instance;
        _ball = SlimeRoad_Ball.Instance;

        // Each optional service is null-checked, so the game also runs when that service is
        // missing from the scene.
        if(RateDialog.Instance != null)
        RateDialog.Instance.canShowInRuntime = false;
        
        if(TimeCounter.Instance != null)
        TimeCounter.Instance.ChangeType( TimeCounterType.InSlimeRoadGame );

        // Must come before Init, because Init sets currentScore and the score setter uses this
        // tween.
        tweenFill_progressBar = progressBar.GetComponent<TweenFill>();

        // PreInit loads the saved level, and Init then builds the level from it.
        PreInit();
        Init();
        if(Analytics.Instance != null)
        {
            AnalitycsEvent e = new AnalitycsEvent(AnalitycsEventType.SlimeRoadGame + "GameOpened");
            Analytics.Instance.AddLog(e);
        }

        // Fills the display texts of streak entries 0 to 8. GetStreak later picks one of these
        // entries by currentStreak.
        streakInfo[0].textStreak = "好";
        streakInfo[1].textStreak = "很好";
        streakInfo[2].textStreak = "完美";
        streakInfo[3].textStreak = "真棒";
        streakInfo[4].textStreak = "不可思议";
        streakInfo[5].textStreak = "好极了";
        streakInfo[6].textStreak = "神奇";
        streakInfo[7].textStreak = "难以置信";
        streakInfo[8].textStreak = "超神";
    }

	//==================================================
   
    void Update()
    {
        // The tap-to-start label text is written every frame.
        tapToGoWindow.transform.Find("Label_TouchToStart").GetComponent<UILabel>().text = "触摸屏幕开始游戏";
        
        // Steering runs every frame, even outside gameplay states.
        UpdateRotation();

        // Mirrors the tweened fill of the bar onto the optional slider, so both show the same
        // progress.
        if(progressSlider != null)
        {
            progressSlider.Set(progressBar.fillAmount, true);
        }
    }
    
	//==================================================

    private void UpdateRotation()
    {
        // Steering only runs with exactly one finger down. Any other count clears the previous
        // sample.
        if (Input.touches.Length != 1)
        {
            oldPosX = 0;
            return;
        }

        // Normalizing by screen width makes the drag speed the same on any resolution.
        mousePosX = Input.mousePosition.x / Screen.width;

        if (oldPosX != 0)
        {
            // The frame's horizontal drag times rotateSpeed and unscaled delta time, clamped to
            // plus or minus maxRotateSpeed per second. Unscaled time keeps steering responsive
            // while time-scale tweens slow the game.
            tempFloat = (mousePosX - oldPosX) * rotateSpeed * Time.unscaledDeltaTime;
            tempFloat = Mathf.Clamp(tempFloat, -maxRotateSpeed * Time.unscaledDeltaTime, maxRotateSpeed * Time.unscaledDeltaTime);

            SideMove(tempFloat);
        }

        // Recorded after use, so the next frame measures its drag against this one.
        oldPosX = mousePosX;
    }
    
	//==================================================

    public void SideMove( float value )
    {
        // Adds each frame's steering and keeps the total in -1..1, so long drags saturate instead
        // of growing.
        currentRotationValue += value;
        currentRotationValue = Mathf.Clamp(currentRotationValue, -1f, 1f);
    }
    
	//==================================================
   
    private void PreInit()
    {
        // When the shared select menu exists, it is closed and the main camera is turned off
        // before the level is built.
        if(BroSelect.Instance != null)
        {
            BroSelect.Instance.CloseSelects();
            BroSelect.Instance.selectContainer.SetActive(false);
            // The saved level defaults to 1 when no value has been stored.
            Camera.main.gameObject.SetActive(false);
        }

        // Get Level
        currentLevel = PlayerPrefs.GetInt("SlimeRoad_CurrentLevel", 1);
    }

	//==================================================
   
    private void Init()
    {
        // Progress Bar Setup
        progressBar.fillAmount = 0f;

        // Level Setup
        // Count score to end level - 3, +0.75 every level, from 5 to 200
        scoreToEndLevel = Mathf.Clamp((int)(3f + 0.75f * currentLevel), 5, 200);
        // Clear level score
        currentScore = 0;

        // By this point scoreToEndLevel is already set: level 1 gives 3.75, truncated to 3 and
        // clamped up to 5, and level 10 gives 10. That value is set before the score reset above
        // because the score setter divides by it, and the minimum of 5 keeps the divisor nonzero.
        labelCurLevel.text = "" + currentLevel;
        labelNextLevel.text = "" + (currentLevel + 1);

        // Setup Ball
        _ball.PreInit();

        // Setup Colors
        _colorSettings.SetSettings((currentLevel - 1) % _colorSettings.colorSettings.Length);

        // Setup Roads
        _roadGenerator.Init();
        // Color settings cycle by level: with 4 entries, level 5 uses index 0 again. The first
        // basic road is then generated just below and behind the ball.
        _roadGenerator.Generate(SlimeRoad_RoadGenerator_Type.BasicParts, _ball.transform.position + new Vector3(0, -0.1f, -0.6f));

        // Entering S0_None turns off the flight particles and waits for GameTap.
        ChangeState(SlimeRoad_Controller_State.S0_None);

        // The ball's Init runs after the road exists and the state is reset.
        _ball.Init();

        // The tap prompt and the buttons return on every Init, including replays after a win or a
        // loss.
        tapToGoWindow.SetActive(true);

        ButtonsContainerSetActive( true );

        // SecondChange
        isWasSecondChanceShowAtThisRound = false;
        // The second-chance flag is reset here, so a new offer is possible each round.
        secondChanceWindow.SetActive(false);

        // Side Move
        currentRotationValue = 0;

        // Reports the level the player has reached whenever a level is built.
        if (AchieveManager.Instance != null)
            AchieveManager.Instance.SetLevel(AchieveManager.TypeAchive.SlimeRoad_LevelReached, currentLevel);

        // Clears any fireworks left over from a previous win.
        HideFireworks();
    }
    
	//==================================================

    public SlimeRoad_Part BallNeedNextPart(SlimeRoad_Part oldPart)
    {
        // Drops the finished part from the generator's list and returns the new head, or null when
        // no parts remain.
        if(oldPart != null)
            _roadGenerator.parts.Remove(oldPart);

        return _roadGenerator.parts.Count > 0 ? _roadGenerator.parts[0] : null;
    }

	//==================================================
   
    public void ChangeState(SlimeRoad_Controller_State _state)
    {
        // The state is stored before the switch, so nested ChangeState calls below overwrite it
        // with their own target.
        state = _state;

        // S2_StartFly and S4_EndFly are pass-through states: each generates road and switches at
        // once to S3_Fly or S1_Jumping. S1_Jumping and S3_Fly do nothing on entry.
        switch (_state)
        {
            case SlimeRoad_Controller_State.S0_None:
            {
                _ball.ParticleFlySetActive(false);
                
                break;
            }
            case SlimeRoad_Controller_State.S1_Jumping:
            {
                break;
            }
            // Flight parts are generated 2 units above the ball.
            case SlimeRoad_Controller_State.S2_StartFly:
            {
                _ball.ParticleFlySetActive(true);

                _roadGenerator.Generate(SlimeRoad_RoadGenerator_Type.FlyParts, _ball.transform.position + new Vector3(0, 2f, 0));

                soundStartFly.Play();

                ChangeState(SlimeRoad_Controller_State.S3_Fly);

                break;
            }
            case SlimeRoad_Controller_State.S3_Fly:
            {
                break;
            }
            // When flight ends, basic road is generated 2 units below and 2 ahead of the ball, and
            // jumping resumes.
            case SlimeRoad_Controller_State.S4_EndFly:
            {
                // Generate basic
                _roadGenerator.Generate(SlimeRoad_RoadGenerator_Type.BasicParts, _ball.transform.position + new Vector3(0, -2f, 2f));

                ChangeState(SlimeRoad_Controller_State.S1_Jumping);

                break;
            }
            // The ball gets the flight effect and sound, but no new road is generated for this
            // state.
            case SlimeRoad_Controller_State.S5_JumpInTarget:
            {
                _ball.ParticleFlySetActive(true);

                soundStartFly.Play();

                break;
            }
            case SlimeRoad_Controller_State.S6_End:
            {
                _ball.ParticleFlySetActive(false);

                break;
            }
        }
    }
    
	//==================================================

    public void GameOver(bool isWin)
    {
        // Entering S6_End turns off the flight particles for both the win and the loss path.
        ChangeState(SlimeRoad_Controller_State.S6_End);

        if (isWin)
        {
            ShowFireworks();

            gameOverWindowWin.SetActive(true);
            if(LanguageTexts.Instance != null)
            {
                // The label and the analytics event use the level before LevelUp increments it
                // below.
                winLabel.text = LanguageTexts.Instance.GetText("LevelPassed_01") + "  " + currentLevel + "  " + LanguageTexts.Instance.GetText("LevelPassed_02");
            } else
            {
                winLabel.text = "Level   " + currentLevel + "   Completed";
            }

            // Both tweens are reset and then replayed, so the banner animates again on every win.
            winTweenPos.ResetToBeginning();
            winTweenPos.PlayForward();
            winTweenAlpha.ResetToBeginning();
            winTweenAlpha.PlayForward();

            // Fills the bar completely, beyond the 0.95 limit set by the score setter.
            SetProgressBarValue( 1f );

            if(Analytics.Instance != null)
            {
                AnalitycsEvent e = new AnalitycsEvent(AnalitycsEventType.SlimeRoadGame + "_LevelReached_" + currentLevel);
                Analytics.Instance.AddLog(e);
            }

            if (soundWin != null)
                soundWin.Play();

            // Saves the next level to PlayerPrefs. The current run keeps showing the finished
            // level until the next Init.
            LevelUp();

            if (CustomCurrencyData.Instance)
                CustomCurrencyData.Instance.AddCustomCurrency( 1, true );

            if (AchieveManager.Instance != null)
                AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.Daily_SlimeRoad_LevelReached, 1);
        }
        else
        {
            // The loss screen shows the truncated last bar target. For example, 4 of 10 rings
            // gives 0.38, shown as 38%.
            gameOverWindowLose.SetActive(true);
            gameOverWindowLose.transform.Find("Label_TapToRestart").GetComponent<UILabel>().text = "点击屏幕重试";
            if(LanguageTexts.Instance != null)
            {
                percentLabel.text = (int)(progressBarValue * 100f) + "% " + LanguageTexts.Instance.GetText("Completed");
            } else
            {
                percentLabel.text = (int)(progressBarValue * 100f) + "% Completed";
            }

            // The loss particle takes the level's ring colors, faces the ball camera and is
            // destroyed after 5 seconds.
            GameObject part = Instantiate(loseParticlePrefab) as GameObject;
            part.GetComponent<SlimeRoad_ParticleRingTake>().SetColor( _colorSettings.currentColorSettings.takeRing );

            part.transform.position = _ball.transform.position;
            part.transform.LookAt( _ball.ballCamera.transform );
            Destroy(part, 5f);

            // Each decoration gets a random rotation, ring color and sprite, and its scale tween
            // is replayed.
            for (int i = 0; i < loseSpr.Length; i++)
            {
                loseSpr[i].transform.Rotate(transform.forward, Random.Range(0f, 360f));
                loseSpr[i].color = _colorSettings.currentColorSettings.takeRing[Random.Range(0, _colorSettings.currentColorSettings.takeRing.Length)];
                loseSpr[i].sprite2D = loseSprites[Random.Range(0, loseSprites.Length)];
                loseSpr[i].GetComponent<TweenScale>().ResetToBeginning();
                loseSpr[i].GetComponent<TweenScale>().PlayForward();
            }

            soundLose.Play();

            // The second-chance check runs only after the loss screen is already shown.
            if (IsNeedShowSecondChanceWindow())
                OpenSecondChanceWindow();
        }
    }

    /// <summary>
    /// Editor shortcut that ends the round and rebuilds the level at once, without showing either
    /// result window.
    /// </summary>
    [ContextMenu("FastGameOver")]
    public void FastGameOver()
    {
        ChangeState(SlimeRoad_Controller_State.S6_End);

        BtnReset();
    }

    //==================================================

    public void GameOver_Target(string _text, int _money, Color _clr)
    {
        // Runs the full win path first, then hides the ball and adds the target's reward on top.
        GameOver(true);

        _ball.ModelSetActive(false);

        GameObject rew = Instantiate(rewardAfterTargetPrefab, rewardsParent) as GameObject;

        // The reward is credited only when the rewarded-video service exists, but the reward popup
        // is spawned either way.
        if(RewardedVideoController.Instance != null)
            RewardedVideoController.Instance.AddCurrency(_money, true);

        rew.GetComponent<SlimeRoad_Reward>().ChangeText(_text, "+" + _money);
        rew.GetComponent<SlimeRoad_Reward>().ChangeColor(_clr);
        rew.GetComponent<SlimeRoad_ParticleRingTake>().SetColor(_clr);

        soundTake.Play();
    }
    
	//==================================================

    private void LevelUp()
    {
        // The increment and the save happen together, so a reload resumes at the next level.
        currentLevel += 1;
        PlayerPrefs.SetInt("SlimeRoad_CurrentLevel", currentLevel);
    }
    
	//==================================================

    public void GameTap()
    {
        // Taps outside S0_None are ignored, so repeated taps cannot restart a running jump.
        if (state == SlimeRoad_Controller_State.S0_None)
        {
            tapToGoWindow.SetActive(false);
            ChangeState(SlimeRoad_Controller_State.S1_Jumping);
        }
    }
    
	//==================================================

    public void ResetGameAfterWin()
    {
        ResetGame();
    }

	//==================================================
   
    public void ResetGame()
    {
        // Rebuilds the level from the current level value, then hides both result windows.
        Init();
        gameOverWindowLose.SetActive(false);
        gameOverWindowWin.SetActive(false);
    }

	//==================================================
   
    public void BtnReset()
    {
        // Both public reset entry points lead to the same full rebuild.
        ResetGame();
    }

    //==================================================

    private void OpenSecondChanceWindow()
    {
        // The flag is set before the window opens, so a second loss in the same round cannot open
        // it again.
        isWasSecondChanceShowAtThisRound = true;

        secondChanceWindow.SetActive(true);
        // Restarts the window's fill tween from the beginning each time the window opens.
        tweenFill.ResetToBeginning();
        tweenFill.PlayForward();
        // Clears canShow so ShowIntBanner stays idle after the prompt.
        canShow = false;
    }
    
	//==================================================

    public void ActivateSecondChance()
    {
        // Resumes the same level without calling Init, so score, road and streak stay as they
        // were.
        gameOverWindowLose.SetActive(false);
        secondChanceWindow.SetActive(false);

        // Returning to S0_None means the next GameTap starts jumping again from the current part.
        ChangeState(SlimeRoad_Controller_State.S0_None);

        tapToGoWindow.SetActive(true);
        ButtonsContainerSetActive( false );

        // Hides the ring on the ball's current part, when there is one.
        if (_ball.curPart != null && _ball.curPart.ring != null)
            _ball.curPart.ring.gameObject.SetActive(false);
    }

	//==================================================
   
    private bool IsNeedShowSecondChanceWindow()
    {
        // The indicator is refreshed before its available flag is read.
        slimeRoadSecondChanceTBI.UpdateIndicator();

        // All three conditions must hold: no offer yet this round, the offer is available, and the
        // bar target is at least 0.4. Because of the 0.95 scaling, 5 of 10 rings (0.475) qualifies
        // and 4 of 10 (0.38) does not.
        return (isWasSecondChanceShowAtThisRound == false && slimeRoadSecondChanceTBI.available && tweenFill_progressBar.to >= 0.4f);
    }

	//==================================================
   
    public void SecondChanceDeclined()
    {
        // Closes only the prompt and leaves the loss screen showing.
        secondChanceWindow.SetActive(false);
    }

    /// <summary>
    /// Plays every fireworks particle system and the fireworks sound once.
    /// </summary>
    public void ShowFireworks()
    {
        for(int i = 0; i < fireworksParticles.Length; i++)
        {
            fireworksParticles[i].Play();
        }

        fireworksSound.Play();
    }
    
	//==================================================

    public void HideFireworks()
    {
        // Clears live particles so no fireworks remain after Init.
        for(int i = 0; i < fireworksParticles.Length; i++)
        {
            fireworksParticles[i].Clear();
        }
    }
    
	//==================================================

    private bool IsNeedShowIntBanner()
    {
        // Levels above 100 always qualify. Below that, only odd levels qualify: level 3 gives 2,
        // which is even and passes, while level 4 gives 3 and fails.
        return (currentLevel - 1 >= 100 ? true : ((currentLevel - 1) % 2 == 0));
    }

	//==================================================
   
    public void RingTake(SlimeRoad_Ring _ring, bool _isGenerateReward)
    {
        // Spawns the take effect for the ring type. Only slime rings play soundTake here, while
        // crystal rings play their sound through the currency call in Take.
        GameObject ring = null;

        switch (_ring.type)
        {
            case SlimeRoad_Ring_Type.Slime:
            {
                ring = Instantiate(particleRingTakePrefab) as GameObject;
                soundTake.Play();
                break;
            }
            case SlimeRoad_Ring_Type.Crystal:
            {
                ring = Instantiate(particleRingTakePrefab_Crystal) as GameObject;

                break;
            }
        }
        
        // The effect is placed at the ring's center with the ring's orientation and destroyed
        // after 5 seconds.
        ring.transform.position = _ring.ringCenter.transform.position;
        ring.transform.rotation = _ring.ringCenter.transform.rotation;
        Destroy(ring, 5f);

        // The reward is computed before the increment below, so the first ring of a streak is paid
        // at streak 0.
        if (_isGenerateReward) GenerateReward();

        currentStreak += 1;
    }
    
	//==================================================

    public void MissRing()
    {
        // Any miss resets the streak, so the next reward drops back to the lowest tier.
        currentStreak = 0;
    }
    
	//==================================================

    public void ShowIntBanner()
    {
        // canShow is false while a shop or the second-chance prompt is open. It turns true again
        // only when a shop closes or prefs are cleared. The level's ad schedule is kept too.
        if(canShow && IsNeedShowIntBanner())
        ADHelper.Instance.ShowInsert("");
    }

    /// <summary>
    /// Editor command that also restores canShow. currentLevel in memory is not changed, so a later
    /// LevelUp saves it again.
    /// </summary>
    [ContextMenu("ClearPlayerPrefs")]
    public void ClearPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
        canShow = true;
    }
    
	//==================================================

    public void SetProgressBarValue(float _value)
    {
        // Stored so the loss percentage and the second-chance check can read the last target.
        progressBarValue = _value;

        // The tween starts from the bar's current fill, so a new value interrupts a running tween
        // smoothly instead of jumping.
        tweenFill_progressBar.from = progressBar.fillAmount;
        tweenFill_progressBar.to = progressBarValue;
        tweenFill_progressBar.ResetToBeginning();
        tweenFill_progressBar.PlayForward();
    }

	//==================================================

    public void GenerateReward()
    {
        // The popup is parented under rewardsParent so it appears in the UI.
        GameObject rew = Instantiate(rewardPrefab, rewardsParent) as GameObject;

        // The base is 5 plus a tenth of the level, clamped to 5..15, then multiplied by the streak
        // tier. Level 30 gives 8, and level 150 gives 20, which is clamped to 15. Currency and
        // text both use the truncated int.
        SlimeRoad_Streak streak = GetStreak();
        float val = Mathf.Clamp(5f + currentLevel / 10f, 5f, 15f);
        val *= streak.multiplier;

        if(RewardedVideoController.Instance != null)
            RewardedVideoController.Instance.AddCurrency((int)val, true);

        // The popup shows the tier text and takes the ball's material color.
        rew.GetComponent<SlimeRoad_Reward>().ChangeText(streak.textStreak, "+" + (int)val);
        rew.GetComponent<SlimeRoad_Reward>().ChangeColor(_ball.mr.sharedMaterial.color);
    }
    
	//==================================================

    private SlimeRoad_Streak GetStreak()
    {
        // Returns null when no tiers are configured.
        if (streakInfo.Length == 0)
            return null;

        // Scans from the highest tier down and returns the first one whose minValue the streak
        // reaches. This relies on minValue rising with the index: with thresholds 0, 3, 6, a
        // streak of 4 picks the tier with threshold 3.
        for(int i = streakInfo.Length - 1; i >= 0; i--)
        {
            if(currentStreak >= streakInfo[i].minValue)
            {
                return streakInfo[i];
            }
        }

        // Reached only when the streak is below every threshold, in which case the lowest tier is
        // used.
        return streakInfo[0];
    }

	//==================================================
    
    [SerializeField]
    private SlimeRoad_Streak[] streakInfo;
    
	//==================================================

    public void ButtonsContainerSetActive(bool _active)
    {
        // Turns the whole button group on or off in one call.
        buttonsContainer.gameObject.SetActive(_active);
    }

    [Header("Select")]
    public GameObject buttonsContainer;
    public GameObject selectBallsAndRoads;
    public GameObject selectBalls;
    public GameObject selectRoads;
    public UIScrollView selectSV;
    /// <summary>
    /// Cleared while a shop or the second-chance window is open.
    /// </summary>
    private bool canShow = true;

	//==================================================
    
    public void OpenShopBalls()
    {
        // Opens the shared shop container with only the balls panel visible.
        selectBallsAndRoads.SetActive(true);
        selectBalls.gameObject.SetActive(true);
        selectRoads.gameObject.SetActive(false);

        ResetScrollView();
        // The scroll view is reset now and again after the frame ends, so its position also fits
        // the newly activated content.
        StartCoroutine(ResetScrollView_Cor());
        canShow = false;
    }

	//==================================================

    private void ResetScrollView()
    {
        // The scroll view is optional, so a missing one skips the reset.
        if(selectSV != null)
        selectSV.ResetPosition();
    }
    
	//==================================================

    private IEnumerator ResetScrollView_Cor()
    {
        // Waits until the current frame has finished rendering.
        yield return new WaitForEndOfFrame();

        ResetScrollView();
    }
    
	//==================================================

    public void CloseShopBalls()
    {
        // Closes the container and the balls panel, and restores canShow.
        selectBallsAndRoads.SetActive(false);
        selectBalls.gameObject.SetActive(false);
        canShow = true;
    }

	//==================================================
    
    public void OpenShopRoads()
    {
        // Same as OpenShopBalls, but with the roads panel visible.
        selectBallsAndRoads.SetActive(true);
        selectBalls.gameObject.SetActive(false);
        selectRoads.gameObject.SetActive(true);

        ResetScrollView();
        StartCoroutine(ResetScrollView_Cor());

        canShow = false;
    }
    
	//==================================================

    public void CloseShopRoads()
    {
        // Closes the container and the roads panel, and restores canShow.
        selectBallsAndRoads.SetActive(false);
        selectRoads.gameObject.SetActive(false);
        canShow = true;
    }

	//==================================================
   
    public void CloseShops()
    {
        // Closes both panels, whichever one was open.
        CloseShopBalls();
        CloseShopRoads();
        canShow = true;
    }
}
    
	//==================================================

[System.Serializable]
class SlimeRoad_Streak
{
    /// <summary>
    /// The smallest streak at which this tier applies, as used by GetStreak.
    /// </summary>
    public int minValue;
    public string textStreak = string.Empty;
    /// <summary>
    /// Reward multiplier. It defaults to 1, which leaves the base reward unchanged.
    /// </summary>
    public float multiplier = 1f;
}
