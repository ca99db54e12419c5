/*
 * Runs one level-based pouring game: it loads a level prefab by number from resources, resets
 * water, drawing, tube, glasses and timer, then waits for the first drawn curve to start pouring
 * and physics. When every enabled glass reports filled, a win coroutine plays fireworks and may
 * show an interstitial before opening the reward window; the next-level button pays out and fades
 * to the following level. A loss, from the countdown or the reset button, clears play and reloads
 * the same level after a pause. The isStart flag is the shared gate that keeps these paths from
 * firing twice, and the current level and hint count persist in PlayerPrefs.
 */
using System.Collections;

using System.Collections.Generic;
using UnityEngine;
using Pet;
using Firebase.Analytics;

public class HG_Controller : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so a later-created controller replaces an earlier one.
    /// </summary>
    public static HG_Controller Instance;

    /// <summary>
    /// True while a level is in play; ResetLevel sets it, and the win path, GameOver(true) and
    /// Reset_Cor clear it, so BtnReset and GameOver(false) do nothing between levels.
    /// </summary>
    [Header("IsStart")]
    public bool isStart = false;

    [Header("Level")]
    public int currentLevel;
    public int maxLevel;
    public HG_Level curLevel;
    public UILabel currentLevelLabelUI;

    [Header("Glass")]
    public HG_Glass glass;
    public HG_Glass glass2;

    [Header("Tube")]
    public HG_Tube tube;

    [Header("Game Timer")]
    public bool isTimer;
    public float timeGame;
    /// <summary>
    /// Seconds left in the current attempt, refilled from timeGame by ResetTimer and counted down
    /// by UpdateTimer.
    /// </summary>
    float timerGame;
    public GameObject timer;
    public UILabel timerUI;

    [Header("Black Screen")]
    public SpriteRenderer blackScreen;
    public float bsSpeed;
    /// <summary>
    /// Alpha of the black screen, moved between 0 and 1 by the fade coroutines and clamped at their
    /// ends.
    /// </summary>
    float bsValue;

    [Header("Particles")]
    public ParticleSystem[] fireworksParticles;
    public AudioSource fireworksSound;

    [Header("GameOver")]
    public GameObject containerWin; //контейнер победы
    public GameObject btnIncreaseReward; //кнопка увеличения вознаграждения
    public UILabel rewardMoneyUI; //вознаграждение в рублях
    public UILabel rewardCrytsalUI; //вознаграждение в алмазах
    public UILabel levelPassedlUI; //какой уровень пройден
    public BoxCollider btnNExtLevel; //кнопка следующего уровня
    public UILabel rewardIncreaseMoneyUI; //увеличенное вознаграждение в рублях
    public UILabel rewardIncreaseCrystalsUI; // увеличенное вознаграждение в алмазах
    int curRewardMoney; //текущая награда в рублях
    int curRewardCrytsal; // тек награда в кристаллах
    bool isRewardIncreased; // было ли увеличено вознаграждение

    [Header("Hints")]
    int __countHints;
    /// <summary>
    /// Every assignment, including ++ and --, is written to PlayerPrefs and to the label at once,
    /// so countHintsUI must already be set when Start first assigns it.
    /// </summary>
    public int countHints
    {
        get { return __countHints; }
        set
        {
            __countHints = value;
            PlayerPrefs.SetInt("HG_Controller_CountHits", __countHints);
            countHintsUI.text = countHints + "";
        }
    }
    public UILabel countHintsUI;
    public GameObject btnHint;

    [Header("GameOver")]
    public int countLoses;

    float tempFloat;
    int tempInt;
    Color tempClr;

    [Header("Cameras For Resize Level")]
    public Camera[] camerasForResize;

    [Header("Collision Sound")]
    public AudioSource soundCollision;

    void Awake()
    {
        Instance = this;
        // 0.005 s gives 200 physics steps per second for the whole application, not only this
        // scene.
        Time.fixedDeltaTime = 0.005f;
    }

    // Start is called before the first frame update
    void Start()
    {
        if (BroSelect.Instance != null)
        {
            BroSelect.Instance.CloseSelects();
            BroSelect.Instance.selectContainer.SetActive(false);
            Camera.main.gameObject.SetActive(false);
        }

        //считываем текущий уровень
        currentLevel = PlayerPrefs.GetInt("HG_Controller_CurrentLevel", 1);
        // A player with no saved value starts with 2 hints.
        countHints = PlayerPrefs.GetInt("HG_Controller_CountHits", 2);

        BtnGame();

        if (RateDialog.Instance != null)
        {
            RateDialog.Instance.canShowInRuntime = false;
        }

        if (TimeCounter.Instance != null)
        {
            TimeCounter.Instance.ChangeType(TimeCounterType.InGameHG);
        }

        if (Pet.Analytics.Instance != null)
        {
            AnalitycsEvent evnt = new AnalitycsEvent(AnalitycsEventType.GameHG + "GameOpened");
            Pet.Analytics.Instance.AddLog(evnt);
        }

        Debug.Log("HG_Controller");
    }

    // Update is called once per frame
    void Update()
    {
        // Looks up the caption label under the level label's parent by name and sets its text
        // every frame.
        currentLevelLabelUI.parent.transform.Find("LevelLabel_TextLevel").GetComponent<UILabel>().text = "关卡";
        UpdateTimer();
    }

    public void BtnGame()
    {
        Init();
    }

    //инциализация игрового уровня
    public void Init()
    {
        currentLevelLabelUI.text = currentLevel + "";

        // The old prefab is destroyed before the new one loads, and ResetLevel then reads the
        // freshly loaded curLevel.
        UnLoadLevel();
        LoadLevel(currentLevel);
        ResetLevel(true);
        containerWin.SetActive(false);
        btnHint.SetActive(false);

        // On level 1 the hint is added and then spent by ShowHint, so the saved count is
        // unchanged.
        if (currentLevel == 1)
        {
            countHints++;
            ShowHint();
        }

        if (AchieveManager.Instance != null)
        {
            AchieveManager.Instance.SetLevel(AchieveManager.TypeAchive.GameHG_LevelReached, currentLevel);
        }
    }

    /// <summary>
    /// Puts the loaded level back to its pre-pour state and marks play as started; water drop
    /// count, spawn point and camera size come from curLevel.
    /// </summary>
    public void ResetLevel(bool firstInitLevel = false)
    {
        isStart = true;

        HG_WaterController.Instance.ResetWater();
        HG_Draw.Instance.ResetDraw();
        ResetTimer();
        if (curLevel != null)
        {
            curLevel.ResetLevel();

            HG_WaterController.Instance.SetWaterCountDrops(curLevel.countDrops);
            HG_WaterController.Instance.SetWaterSpawn(curLevel.waterSpawn);

            SetLevelSize(curLevel.levelSize);
        }
        tube.ResetTube(curLevel.waterSpawn);
        glass.ResetGlass(curLevel.glass);
        glass2.ResetGlass(curLevel.glass2);
    }

    [ContextMenu("BtnReset")]
    public void BtnReset()
    {
        // Stopping coroutines first cancels a pending win or fade, then GameOver(false) starts
        // Reset_Cor while isStart is still true.
        if (isStart)
        {
            StopAllCoroutines();

            GameOver(false);
        }
    }

    /// <summary>
    /// Only the call that finds isStart true plays fireworks and waits 1.6 s of real time, which
    /// ignores Time.timeScale.
    /// </summary>
    IEnumerator GameOver_Win_Cor()
    {
        if (isStart)
        {
            isStart = false;
            ShowFireworks();

            //показать задержку перед показом окна win
            yield return new WaitForSecondsRealtime(1.6f);
        }
        if (IsNeedShowIntBanner())
        {
            if (AdMob.Instance != null)
            {
                AdMob.Instance.ShowInterstitial();
            }
        }

        GameOver(true);
    }

    //проигрыш или победа в зависимости от isWin
    public void GameOver(bool isWin)
    {
        //если игра не проиграна и не выиграна то ничего не делать
        if (!isWin && !isStart) return;

        // A loss leaves isStart to Reset_Cor, which clears it and pauses before the reset.
        if (isWin) isStart = false;
        // Stops pouring, drawing and glass checks so nothing further changes the result while the
        // window or reset is pending.
        HG_WaterController.Instance.isPour = false;
        HG_Draw.Instance.DrawSetEnable(false);
        glass.isCheck = false;
        glass2.isCheck = false;

        if (isWin)
        {
            ResetTimer();

            if (LanguageTexts.Instance != null)
            {
                levelPassedlUI.text = LanguageTexts.Instance.GetText("LevelPassed_01") + "  " + currentLevel + "  " + LanguageTexts.Instance.GetText("LevelPassed_02");
            }
            else
            {
                levelPassedlUI.text = "Level  " + currentLevel + "  Passed";
            }
            containerWin.SetActive(true);
            btnIncreaseReward.SetActive(true);

            // Reward comes from HG_Draw.GetPercent: 85 gives 185 money and 2 crystals, 50 gives
            // 150 money and 1 crystal.
            curRewardMoney = 100 + HG_Draw.Instance.GetPercent();
            if (HG_Draw.Instance.GetPercent() >= 80)
            {
                curRewardCrytsal = 2;
            }
            else
            {
                curRewardCrytsal = 1;
            }
            isRewardIncreased = false;

            UpdateContainerWin();

            // Clearing the stored random level makes LoadLevel pick a new one the next time the
            // level number exceeds maxLevel.
            PlayerPrefs.SetInt("HG_Controller_CurrentRandomLevel", -1);
            btnNExtLevel.enabled = true;

            if (Pet.Analytics.Instance != null)
            {
                AnalitycsEvent evnt = new AnalitycsEvent(AnalitycsEventType.GameHG + "_LevelReached_" + currentLevel);
                Pet.Analytics.Instance.AddLog(evnt);
            }

            if(AchieveManager.Instance != null)
            {
                AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.Daily_GameHG_LevelReached, 1);
            }
        }
        else
        {
            StartCoroutine(Reset_Cor(true));
        }
    }

    void UpdateContainerWin()
    {
        rewardMoneyUI.text = "" + curRewardMoney;
        rewardCrytsalUI.text = "" + curRewardCrytsal;

        // The preview labels show the current amounts doubled, e.g. 150 shows as "+300".
        rewardIncreaseMoneyUI.text = "+" + (curRewardMoney * 2);
        rewardIncreaseCrystalsUI.text = "+" + (curRewardCrytsal * 2);
    }

    public void BtnNextLevelAfterWin()
    {
        // Disabling the collider blocks a second tap, so the reward is paid once per win until
        // GameOver(true) re-enables it.
        btnNExtLevel.enabled = false;

        if (RewardedVideoController.Instance != null)
        {
            RewardedVideoController.Instance.AddCurrency(curRewardMoney, true);
        }
        if (CustomCurrencyData.Instance != null)
        {
            CustomCurrencyData.Instance.AddCustomCurrency(curRewardCrytsal, true);
        }

        StartCoroutine(NextLevel_Cor());
    }

    IEnumerator Reset_Cor(bool isCheckLoseAds = false)
    {
        // When reached with play still running, the flag is cleared and the 1.6 s pause lets the
        // failure be seen before the reset.
        if (isStart)
        {
            isStart = false;
            yield return new WaitForSecondsRealtime(1.6f);
        }

        if (isCheckLoseAds)
        {
            // Every tenth counted loss shows an interstitial and restarts the count; the count is
            // a plain field and is not saved.
            countLoses++;

            if (countLoses >= 10)
            {
                countLoses = 0;

                if (AdMob.Instance != null)
                {
                    AdMob.Instance.ShowInterstitial();
                }
            }
        }

        ResetLevel();
        // ResetLevel has already set isStart again; if the screen is transparent the hide fade
        // ends at once.
        yield return StartCoroutine(BlackScreen_Hide());
    }

    IEnumerator NextLevel_Cor()
    {
        currentLevel++;

        // Saved before the fade so the new level is kept even if the scene is left mid-transition.
        PlayerPrefs.SetInt("HG_Controller_CurrentLevel", currentLevel);

        //сбрасываем текущий уровень
        yield return StartCoroutine(BlackScreen_Show());
        Init();

        yield return StartCoroutine(BlackScreen_Hide());
    }

    public void LoadLevel(int _level)
    {
        // Past maxLevel a random level is used; int Random.Range excludes its upper bound, so
        // maxLevel 30 yields 2 to 29. The choice is stored so reloading shows the same level until
        // a win clears it.
        if (_level > maxLevel)
        {
            if (PlayerPrefs.GetInt("HG_Controller_CurrentRandomLevel", -1) == -1)
            {
                _level = Random.Range(2, maxLevel);
                PlayerPrefs.SetInt("HG_Controller_CurrentRandomLevel", _level);
            }
            else
            {
                _level = PlayerPrefs.GetInt("HG_Controller_CurrentRandomLevel");
            }
        }

        GameObject levelPref = ResourcesLoader.LoadGameObject("HG_Level_" + _level);
        // curLevel is replaced only when the prefab is found.
        if (levelPref != null)
        {
            curLevel = Instantiate(levelPref).GetComponent<HG_Level>();
        }
    }

    public void UnLoadLevel()
    {
        if (curLevel != null)
        {
            // Destroy takes effect at the end of the frame, after LoadLevel has already assigned
            // the new level.
            Destroy(curLevel.gameObject);
        }
    }

    //истакан наполнился
    public void GlassFilled()
    {
        // A glass counts as done when it is disabled or filled; when both are done the win
        // coroutine starts.
        if (glass.isGlassEnabled && glass.isGlassFilled || !glass.isGlassEnabled)
        {
            if (glass2.isGlassEnabled && glass2.isGlassFilled || !glass2.isGlassEnabled)
            {
                StartCoroutine(GameOver_Win_Cor());
            }
        }
    }
    
    public void ShowIntBanner()
    {
        ADHelper.Instance.ShowInsert("");
    }

    //очищаем все данные игрока
    [ContextMenu("Clear Player Prefs")]
    public void ClearPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
    }


    [ContextMenu("Check All Levels")]
    public void CheckAllLevels()
    {
        // Loads every prefab from 1 to maxLevel and discards the results.
        for (int i = 1; i <= maxLevel; i++)
        {
            ResourcesLoader.LoadGameObject("HG_Level_" + i);
        }
    }


    IEnumerator BlackScreen_Show()
    {
        // Alpha rises by bsSpeed per second, so bsSpeed 2 fades in about 0.5 s; the last step
        // overshoots and is clamped to 1.
        while (bsValue < 1)
        {
            bsValue += Time.deltaTime * bsSpeed;
            UpdateBlackScreen();
            yield return new WaitForEndOfFrame();
        }
        bsValue = 1;
        UpdateBlackScreen();
    }
    IEnumerator BlackScreen_Hide()
    {
        while (bsValue > 0)
        {
            bsValue -= Time.deltaTime * bsSpeed;
            UpdateBlackScreen();
            yield return new WaitForEndOfFrame();
        }
        bsValue = 0;
        UpdateBlackScreen();
    }
    void UpdateBlackScreen()
    {
        // The color is copied, changed and assigned back because a Color is a struct returned by
        // value.
        tempClr = blackScreen.color;
        tempClr.a = bsValue;
        blackScreen.color = tempClr;
    }

    //первая кривая создана
    public void FirstCurveWasCreated()
    {
        //запускаем воду и текущий уровень
        HG_WaterController.Instance.StartPour();
        // Drawing the first curve is what starts a level: water, physics on the glasses and level,
        // the tube animation and the countdown.
        if (HG_Tutorial.Instance != null)
        {
            HG_Tutorial.Instance.Off();
        }

        glass.SetEnablePhysics(true);
        glass2.SetEnablePhysics(true);
        curLevel.SetEnablePhysics(true);

        tube.StartTubeAnimation();
        ResetTimer(true);
    }


    //reset timer
    void ResetTimer(bool _active = false)
    {
        isTimer = _active;

        timer.SetActive(false);
        timerGame = timeGame;
    }

    void UpdateTimer()
    {
        if (isTimer)
        {
            timerGame -= Time.deltaTime;

            //если таймер меньше 3х секнуд - показываем его
            if (timerGame < 3)
            {
                if (!timer.activeSelf) timer.SetActive(true);
                timerUI.text = "" + (int)timerGame;
            }

            //если таймер 0 - вызываем GameOver(false);
            if (timerGame <= 0)
            {
                // isTimer is cleared so the loss is raised only once per attempt.
                GameOver(false);
                isTimer = false;
            }
        }
    }

    bool IsNeedShowIntBanner()
    {
        // Levels 1 to 6 show an interstitial on multiples of 3 (3 and 6); later levels on even
        // numbers (8, 10, and so on).
        if (currentLevel <= 6)
        {
            return currentLevel % 3 == 0;
        }
        return currentLevel % 2 == 0;
    }

    public void ShowFireworks()
    {
        for (int i = 0; i < fireworksParticles.Length; i++)
        {
            fireworksParticles[i].Play();
        }
        fireworksSound.Play();
    }
    public void HideFireworks()
    {
        for (int i = 0; i < fireworksParticles.Length; i++)
        {
            // Clear(true) also removes particles of child systems.
            fireworksParticles[i].Clear(true);
        }
    }

    public void ShowHint()
    {
        // Spends a hint and asks the level to show it; no count check is made here.
        countHints--;
        btnHint.SetActive(false);
        curLevel.ShowHint();
    }

    /// <summary>
    /// Allowed once per win: 185 money and 2 crystals become 555 and 6, paid when the next-level
    /// button is pressed.
    /// </summary>
    public void IncreaseReward_x3()
    {
        if (!isRewardIncreased)
        {
            isRewardIncreased = true;
            curRewardMoney *= 3;
            curRewardCrytsal *= 3;

            UpdateContainerWin();
            btnIncreaseReward.SetActive(false);
        }
    }

    /// <summary>
    /// An orthographic size is half the view height, so the drawing area is set to twice the value
    /// on both axes, e.g. 5 gives (10, 10).
    /// </summary>
    public void SetLevelSize(float value)
    {
        for (int i = 0; i < camerasForResize.Length; i++)
        {
            camerasForResize[i].orthographicSize = value;
        }
        HG_Draw.Instance.worldSize = Vector2.one * value * 2;
    }

    public void PlaySoundCollision()
    {
        // A collision sound that is already playing is not restarted or layered.
        if (!soundCollision.isPlaying)
        {
            soundCollision.Play();
        }
    }
}

/// <summary>
/// Serializable holder for a color array so it can be edited in the inspector.
/// </summary>
[System.Serializable]
public class HG_Colors
{
    public Color[] colors;
}
