/*
 * Runs the main slime screen as a singleton. Awake publishes Instance and Open starts the session,
 * after which Update counts down the coin and crystal spawn timers and the money bonus timer, and
 * LateUpdate turns mesh touches into currency and slime sound. The bonus, double-coin and
 * double-crystal timers are written to PlayerPrefs every 100 frames and when they run out, and
 * Open reloads them, so a remaining duration carries over between sessions. The other methods are
 * button handlers for the settings, sound, color and music panels; they share the canShow flag
 * that ShowIntBanner checks before it calls ADHelper.
 */
using UnityEngine;

public class BroGame : MonoBehaviour
{


    /// <summary>
    /// Set in Awake, so the last BroGame to wake owns it; other scripts reach this screen through
    /// it.
    /// </summary>
    public static BroGame Instance;
    /// <summary>
    /// Awake resets it to false, and nothing else in this class writes it.
    /// </summary>
    public static bool minigameLoaded;




    //General//
    [Header("General")]
    public bool isStarted;
    private int itemIndex;
    public GameObject activeGameItem;
    /// <summary>
    /// Start loads it from the PlayerPrefs key "mode", which gives 0 when the key is absent; values
    /// 3 and 7 stop coin and crystal generation.
    /// </summary>
    public int mode;
    /// <summary>
    /// Holds the MeshDeformer.MeshTouched() result from the previous LateUpdate, so that the press
    /// and release edges can be detected.
    /// </summary>
    public bool isTouch;
    //General//


    //Sounds//
    [Header("GameSounds")]
    public BtnSlimeSound[] btnsSlimeSound;
    public GameObject windowSounds;
    public AudioClip[] slimeSounds;
    public AudioClip currentSlimeSound;
    //Sounds//



    //Color Panel - 2//
    [Header("Color Panel _ 2")]
    public GameObject colorPanel;
    public GameObject btnChangeColor;
    //Color Panel - 2//

    //FOV//
    [Header("FOV")]
    public float basicFOV;
    public float mode4FOV;
    //FOV//



    //Bonus Multiplier//
    [Header("Bonus Multiplier")]
    public bool isBonusActivate;
    /// <summary>
    /// Factor applied to the drain of the reward countdown while isBonusActivate is true; with 2,
    /// currency arrives twice as often.
    /// </summary>
    public float bonusMultiplierMoney = 2;
    /// <summary>
    /// Seconds left on the money bonus, also saved under BroGame_Timer_Bonus.
    /// </summary>
    public float timer_Bonus;
    /// <summary>
    /// Full length of the bonus; timer_Bonus / timeBonus drives bonusBar, so 60 / 120 fills it
    /// halfway.
    /// </summary>
    public float timeBonus = 120;
    public GameObject bonusIcon;
    public UI2DSprite bonusBar;
    //Bonus Multiplier//


    ////Touch Multiplier////
    [Header("Touch Multiplier")]
    public float rewardMultiplier;
    /// <summary>
    /// Seconds of the current continuous touch; it is zeroed on release.
    /// </summary>
    public float timer_Touch;
    ////Touch Multiplier////



    //Coin//
    [Header("Coin")]
    public float baseTimeSpawnCoin = 5;
    public float timeRandomCoin = 2;
    public float timeDestroyCoin = 5;
    public float timer_SpawnCoin;
    public bool X2_Spawn_Coin;
    public float X2_Spawn_Coin_time = 120;
    /// <summary>
    /// Remaining seconds of double coin speed, saved under BroGame_X2_Spawn_Coin_timer.
    /// </summary>
    float X2_Spawn_Coin_timer;
    public GameObject X2_Spawn_Coin_Icon;
    public UI2DSprite X2_Spawn_Coin_Progress;
    //Coin//



    //Crystal//
    [Header("Crystal")]
    public float baseTimeSpawnCrystal = 5;
    public float timeRandomCrystal = 2;
    public float timeDestroyCrystal = 5;
    public float timer_SpawnCrystal;
    public bool X2_Spawn_Crystal;
    public float X2_Spawn_Crystal_time = 120;
    /// <summary>
    /// Remaining seconds of double crystal speed, saved under BroGame_X2_Spawn_Crystal_timer.
    /// </summary>
    float X2_Spawn_Crystal_timer;
    public GameObject X2_Spawn_Crystal_Icon;
    public UI2DSprite X2_Spawn_Crystal_Progress;
    //Crystal//


    //Settings//
    [Header("Settings")]
    public GameObject btnSettingsUI;
    public SlimeSetting settings;
    public GameObject windowSettings;
    public UISlider slider_1;
    public UISlider slider_2;
    public UISlider slider_3;
    //Settings//

    MeshDeformer meshDeformerScript;
    public GameObject BonusPanel;



    // BONUSES


    //Settings//
    [Header("Settings")]
    public BonusStar[] bonuses;
    //Settings//


    ////Slime Sound Settings////
    [Header("Slime Sound Settings")]
    public AudioSource slimeSoundSource;
    public bool isTouchAndMove;
    /// <summary>
    /// Compared with mousePos on each touched frame to detect finger movement.
    /// </summary>
    Vector3 oldMousePos;
    Vector3 mousePos;
    /// <summary>
    /// Countdown between sound checks; only the free-touch branch reloads it from
    /// timerCheckSlimeSound.
    /// </summary>
    float timeCheckSlimeSound;
    public float timerCheckSlimeSound = 0.2f;

    /// <summary>
    /// Circle used while the maker container is active; both values are recomputed from the screen
    /// size at each check.
    /// </summary>
    float radiusCheckInMake;
    Vector2 centerCheck;
    ////Slime Sound Settings////




    ////Money Increase////
    float timeLeftToNextReward;
    ////Money Increase////


    [Header("Delete In Mini Games(Optimization)")]
    public GameObject[] objectsDeleteInMiniGames;
    /// <summary>
    /// DeleteObjectsInMiniGames destroys nothing unless this is true.
    /// </summary>
    public bool isDeleteObjectsInMiniGames = false;



    /// <summary>
    /// False while the settings, sound or color panel is open, which blocks ShowIntBanner.
    /// </summary>
    bool canShow = true;


    private void Awake()
    {
        minigameLoaded = false;

        Instance = this;
        // -1 is SleepTimeout.NeverSleep, which keeps the screen awake during play.
        Screen.sleepTimeout = -1;

        // 0.02 s gives 50 physics steps per second.
        Time.fixedDeltaTime = 0.02f;
        BonusPanel.SetActive(false);


        // Creates a bare GameObject that carries ADMonoBehaviour; the reference is not kept.
        GameObject obj = new GameObject();
        obj.AddComponent<ADMonoBehaviour>();
    }
    // Use this for initialization
    void Start()
    {

        // Caches the deformer before the item is hidden; LateUpdate and DisableTouchMesh depend on
        // it, and Open shows the item again.
        meshDeformerScript = activeGameItem.GetComponent<MeshDeformer>();
        activeGameItem.SetActive(false);


        //Load settings mode//
        mode = PlayerPrefs.GetInt("mode");
        //Load settings mode//


        //Sounds load settings//
        ChangeSlimeSound(PlayerPrefs.GetInt("SlimeGame_SlimeSoundNum", 0));
        //Sounds load settings//
    }


    #region Bonuses
    public void CheckAllBonuses()
    {
        for (int i = 0; i < bonuses.Length; i++)
        {
            bonuses[i].Check();
        }
    }

    /// <summary>
    /// Open passes false so that the duration loaded from PlayerPrefs is kept instead of restarting
    /// at the full timeBonus.
    /// </summary>
    public void ActivateBonus(bool resetTimer = true)
    {
        isBonusActivate = true;
        bonusIcon.SetActive(true);

        if (resetTimer)
            timer_Bonus = timeBonus;
    }

    public void Activate_X2_Coin(bool resetTimer = true)
    {
        X2_Spawn_Coin = true;

        X2_Spawn_Coin_Icon.SetActive(true);

        if (resetTimer)
            X2_Spawn_Coin_timer = X2_Spawn_Coin_time;
    }

    public void Activate_X2_Crystal(bool resetTimer = true)
    {
        X2_Spawn_Crystal = true;

        X2_Spawn_Crystal_Icon.SetActive(true);

        if (resetTimer)
            X2_Spawn_Crystal_timer = X2_Spawn_Crystal_time;
    }
    #endregion



    /// <summary>
    /// Returns false while the Osu game runs or in mode 3 or 7. Update then skips the spawn timers
    /// and also freezes the double-speed countdowns inside that block, while the money bonus keeps
    /// running.
    /// </summary>
    public bool IsCanGenerateCoinAndCrystal()
    {
        if (mode == 3 || mode == 7 || OsuController.Instance.isStarted)
            return false;



        return true;
    }


    // Update is called once per frame
    void Update()
    {

        // Nothing ticks until Open sets isStarted.
        if (!isStarted)
            return;


        if (IsCanGenerateCoinAndCrystal())
        {
            //Spawn coin//
            if (!X2_Spawn_Coin)
                timer_SpawnCoin -= Time.deltaTime;
            else
            {
                // Draining at twice the rate halves the real interval, so a 6 s draw arrives after
                // 3 s.
                timer_SpawnCoin -= Time.deltaTime * 2;
                X2_Spawn_Coin_timer -= Time.deltaTime;
                X2_Spawn_Coin_Progress.fillAmount = X2_Spawn_Coin_timer / X2_Spawn_Coin_time;

                if (X2_Spawn_Coin_timer <= 0)
                {
                    X2_Spawn_Coin = false;
                    X2_Spawn_Coin_Icon.SetActive(false);

                    // Clears the saved value so that Open does not bring the expired effect back.
                    PlayerPrefs.SetFloat("BroGame_X2_Spawn_Coin_timer", 0);
                }

                // Saves the remaining time about every 100 frames instead of every frame, so a
                // restart can restore up to that many frames of extra time.
                if (Time.frameCount % 100 == 0)
                    PlayerPrefs.SetFloat("BroGame_X2_Spawn_Coin_timer", X2_Spawn_Coin_timer);
            }

            if (timer_SpawnCoin <= 0)
            {

                //Spawn Coin
                SwimmingObjectsController.Instance.GenerateCoin();


                // Draws a fresh random delay only after a spawn, so each interval is independent.
                timer_SpawnCoin = baseTimeSpawnCoin + Random.Range(-timeRandomCoin, timeRandomCoin);
            }
            //Spawn coin//




            //Spawn crystal//
            if (!X2_Spawn_Crystal)
                timer_SpawnCrystal -= Time.deltaTime;
            else
            {
                timer_SpawnCrystal -= Time.deltaTime * 2;
                X2_Spawn_Crystal_timer -= Time.deltaTime;
                X2_Spawn_Crystal_Progress.fillAmount = X2_Spawn_Crystal_timer / X2_Spawn_Crystal_time;

                if (X2_Spawn_Crystal_timer <= 0)
                {
                    X2_Spawn_Crystal = false;
                    X2_Spawn_Crystal_Icon.SetActive(false);

                    PlayerPrefs.SetFloat("BroGame_X2_Spawn_Crystal_timer", 0);
                    // On expiry the second entry of bonuses is reactivated; the first entry is
                    // handled when the money bonus ends below.
                    bonuses[1].BonusSetActive();
                }

                if (Time.frameCount % 100 == 0)
                    PlayerPrefs.SetFloat("BroGame_X2_Spawn_Crystal_timer", X2_Spawn_Crystal_timer);
            }

            if (timer_SpawnCrystal <= 0)
            {
                //Spawn Crystal
                SwimmingObjectsController.Instance.GenerateCrystal();

                timer_SpawnCrystal = baseTimeSpawnCrystal + Random.Range(-timeRandomCrystal, timeRandomCrystal);
            }
            //Spawn crystal//

        }



        //Bonus Timer//
        if (isBonusActivate)
        {
            // Runs outside the spawn gate, so the bonus also counts down in modes 3 and 7.
            timer_Bonus -= Time.deltaTime;
            bonusBar.fillAmount = timer_Bonus / timeBonus;

            if (timer_Bonus <= 0)
            {
                isBonusActivate = false;
                bonusIcon.SetActive(false);

                PlayerPrefs.SetFloat("BroGame_Timer_Bonus", 0);
                bonuses[0].BonusSetActive();
            }

            if (Time.frameCount % 100 == 0)
                PlayerPrefs.SetFloat("BroGame_Timer_Bonus", timer_Bonus);
        }
        //Bonus Timer//

    }


    public void DisableTouchMesh()
    {
        // Clears the touch state held by the deformer, which makes MeshTouched false for the
        // release check in LateUpdate.
        meshDeformerScript.ResetMeshTouches();
    }


    void LateUpdate()
    {
        // Press edge. Play followed by Pause loads the clip at its start without sound, so the
        // movement check can UnPause it once the finger moves.
        if (meshDeformerScript.MeshTouched() && !isTouch)
        {
            isTouch = true;
            slimeSoundSource.Play();
            slimeSoundSource.Pause();
            // Zero makes the first movement check run on this same frame.
            timeCheckSlimeSound = 0;
        }
        else if (!meshDeformerScript.MeshTouched() && isTouch)
        {
            // Release edge. Resetting the touch length makes the next press start again at
            // multiplier 3.
            timer_Touch = 0;
            isTouch = false;

            // Stop rewinds the clip, so the next press starts it from the beginning.
            slimeSoundSource.Stop();
            isTouchAndMove = false;
        }


        if (isTouch)
        {
            timer_Touch += Time.deltaTime;
            // Runs on every touched frame, including the press frame.
            UpdateReward();
        }



        //Slim Sound Check//
        if (meshDeformerScript.MeshTouched())
        {
            mousePos = Input.mousePosition;

            //If time ran out//
            timeCheckSlimeSound -= Time.deltaTime;
            if (timeCheckSlimeSound <= 0)
            {
                //Если мы сейчас делаем слайм, то делаем проверку только по дистанции окружности//
                if (BroSelect.Instance.makerContainer.activeSelf)
                {
                    //Radius new//
                    radiusCheckInMake = Screen.height * 0.23f;
                    // On a 1080×1920 screen the radius is about 441.6 px and the center is (540,
                    // 1094.4).
                    centerCheck = new Vector2(Screen.width * 0.5f, Screen.height * 0.57f);



                    // Compares squared distance to avoid a square root; sound plays inside the
                    // circle and pauses outside it.
                    if (((Vector2)mousePos - centerCheck).sqrMagnitude <= radiusCheckInMake * radiusCheckInMake)
                    {
                        // The isPlaying guard keeps UnPause from being called again while the
                        // sound already runs.
                        if (!slimeSoundSource.isPlaying)
                        {
                            slimeSoundSource.UnPause();
                            isTouchAndMove = true;
                        }
                    }
                    else
                    {
                        slimeSoundSource.Pause();
                        isTouchAndMove = false;
                    }


                }
                //Если самостоятельно делаем проверку по передвижением//
                else
                {
                    // Any change of pointer position since the previous touched frame counts as
                    // movement.
                    if (mousePos != oldMousePos)
                    {
                        if (!slimeSoundSource.isPlaying)
                        {
                            slimeSoundSource.UnPause();
                            isTouchAndMove = true;
                        }

                    }
                    else
                    {
                        slimeSoundSource.Pause();
                        isTouchAndMove = false;
                    }


                    // Only this branch reloads the timer, so movement is sampled every
                    // timerCheckSlimeSound seconds, while the circle branch keeps testing each
                    // frame once the timer has run out.
                    timeCheckSlimeSound = timerCheckSlimeSound;
                }
            }


            // Stored on every touched frame, not just on check frames, so a check sees the change
            // over one frame.
            oldMousePos = mousePos;

        }
        //Slim Sound Check//
    }


    /// <summary>
    /// Called by LateUpdate on each touched frame. It awards 1 currency when the countdown is out
    /// and otherwise drains it by deltaTime × multiplier × bonus factor. After 2 s of touch the
    /// multiplier is 3 + 1 = 4, and with the bonus at 2 the drain is 8 per second, so about one
    /// reward every 0.125 s. The award frame does not drain.
    /// </summary>
    private void UpdateReward()
    {
        if (OsuController.Instance != null && OsuController.Instance.isStarted)
            return;

        if (timeLeftToNextReward <= 0)
        {
            timeLeftToNextReward = 1;

            RewardedVideoController.Instance.AddCurrency(1);
        }
        else
        {
            // Touch length is clamped to 6 s, so the multiplier tops out at 3 + 3 = 6.
            rewardMultiplier = 3 + Mathf.Clamp(timer_Touch, 0, 6) * 0.5f;
            timeLeftToNextReward -= Time.deltaTime * rewardMultiplier * (!isBonusActivate ? 1 : bonusMultiplierMoney);
        }
    }


    /// <summary>
    /// Starts the session and must run before Update does any work.
    /// </summary>
    public void Open()
    {
        Camera.main.fieldOfView = basicFOV;

        activeGameItem.SetActive(true);
        Grid.Instance.StartCoroutine(Grid.Instance.ClothActivate_Cor());

        RewardedVideoController.Instance.currencyLabel.transform.parent.gameObject.SetActive(true);

        //If Rate dialog exists - disable it(change to false)//
        if (RateDialog.Instance)
            RateDialog.Instance.canShowInRuntime = false;



        isStarted = true;
        // Forces normal time speed for the session.
        Time.timeScale = 1;


        // Saved timers are restored only while spawning is allowed, so in modes 3 and 7 they stay
        // as they were saved.
        if (IsCanGenerateCoinAndCrystal())
        {

            timer_Bonus = PlayerPrefs.GetFloat("BroGame_Timer_Bonus");
            if (timer_Bonus > 0)
                ActivateBonus(false);

            X2_Spawn_Coin_timer = PlayerPrefs.GetFloat("BroGame_X2_Spawn_Coin_timer");
            if (X2_Spawn_Coin_timer > 0)
                Activate_X2_Coin(false);

            X2_Spawn_Crystal_timer = PlayerPrefs.GetFloat("BroGame_X2_Spawn_Crystal_timer");
            if (X2_Spawn_Crystal_timer > 0)
                Activate_X2_Crystal(false);
        }


        // Runs after the restore, so every BonusStar checks against the restored state.
        CheckAllBonuses();
    }



    public void ChangeColorLizun(Color _color)
    {
        // Alpha is fixed at 0.78 whatever color is passed in.
        _color.a = 0.78f;
        activeGameItem.GetComponent<SkinnedMeshRenderer>().material.color = _color;
    }

    /// <summary>
    /// Each panel opener closes the other two panels and clears canShow; each closer sets it back.
    /// </summary>
    public void OpenColorPanel()
    {
        colorPanel.SetActive(true);
        windowSettings.SetActive(false);
        windowSounds.SetActive(false);

        canShow = false;
    }

    public void CloseColorPanel()
    {
        colorPanel.SetActive(false);
        canShow = true;
    }




    //--- Settings ---//
    public void SettingsWasChanged()
    {

        // Maps the stored values to slider positions, springForce / 10 and followFinger / 300,
        // which is the inverse of UpdateSettings.
        float _springForce = SlimeSettings.Instance.currentSettings.springForce / 10;
        float _followFinger = SlimeSettings.Instance.currentSettings.followFinger / 300;


        //Set in sliders//
        slider_1.Set(_springForce);
        slider_3.Set(_followFinger);
        //Set in sliders//

    }

    public void UpdateSettings()
    {
        float _springForce = slider_1.value;
        // The 0.01 floor keeps the stored followFinger at 3 or more; a slider at 0.5 stores 150.
        float _followFinger = Mathf.Clamp(slider_3.value, 0.01f, 1);


        //Update in settings//
        SlimeSettings.Instance.currentSettings.springForce = _springForce * 10;
        SlimeSettings.Instance.currentSettings.followFinger = _followFinger * 300;
        //Update in settings//


        //Update current material//
        MeshDeformer.Instance.springForce = SlimeSettings.Instance.currentSettings.springForce;
        MeshDeformer.Instance.sqrMagn_stopFollowToFingerLength = SlimeSettings.Instance.currentSettings.followFinger;
        //Update current material//

    }


    public void OpenSettings()
    {
        windowSettings.SetActive(true);


        //Translate//
        windowSettings.transform.Find("Bro_GridSettings/ContainerSetting/Bro_Label").GetComponent<UILabel>().text = "强制恢复";
        windowSettings.transform.Find("Bro_GridSettings/ContainerSetting (2)/Bro_Label").GetComponent<UILabel>().text = "最大拉力";
        //Translate//

        windowSounds.SetActive(false);
        colorPanel.SetActive(false);

        canShow = false;
    }

    public void CloseSettings()
    {
        windowSettings.SetActive(false);

        canShow = true;
    }



    //Sounds settings//
    public void ChangeSlimeSound(int num)
    {
        // num indexes both slimeSounds and btnsSlimeSound, so it must be valid for both arrays;
        // Start passes the saved index, which defaults to 0.
        currentSlimeSound = slimeSounds[num];
        slimeSoundSource.clip = currentSlimeSound;


        //Set active sound icons//
        for (int i = 0; i < btnsSlimeSound.Length; i++)
        {
            btnsSlimeSound[i].SetActiveSoundIcon(false);
        }

        btnsSlimeSound[num].SetActiveSoundIcon(true);
        //Set active sound icons//


        //Save//
        PlayerPrefs.SetInt("SlimeGame_SlimeSoundNum", num);
    }


    public void OpenSounds()
    {
        windowSounds.SetActive(true);
        windowSettings.SetActive(false);
        colorPanel.SetActive(false);

        canShow = false;
    }

    public void CloseSounds()
    {
        windowSounds.SetActive(false);

        canShow = true;
    }


    /// <summary>
    /// Does nothing before Open or while a panel is open.
    /// </summary>
    public void ShowIntBanner()
    {
        if (!isStarted || !canShow)
            return;

        ADHelper.Instance.ShowInsert("");
    }
    //Sounds settings//



    public void BtnMusic()
    {
        // Toggles the ambient source object; Play is called only when the object becomes active.
        BroSelect.Instance.ambientAudioSource.gameObject.SetActive(!BroSelect.Instance.ambientAudioSource.gameObject.activeSelf);
        // The Tab is updated only if the button carries one.
        if (BroSelect.Instance.btnAmbientMusicUI.GetComponent<Tab>() != null)
            BroSelect.Instance.btnAmbientMusicUI.GetComponent<Tab>().TabSetActive(BroSelect.Instance.ambientAudioSource.gameObject.activeSelf);

        if (BroSelect.Instance.ambientAudioSource.gameObject.activeSelf)
            BroSelect.Instance.ambientAudioSource.Play();
    }




    /// <summary>
    /// Destroys each listed object after a staggered delay of 1 + 0.05·i seconds, so index 4 goes
    /// after 1.2 s; null entries are skipped.
    /// </summary>
    public void DeleteObjectsInMiniGames()
    {
        for (int i = 0; i < objectsDeleteInMiniGames.Length; i++)
        {
            if ((isDeleteObjectsInMiniGames) && (objectsDeleteInMiniGames[i] != null))
            {
                Destroy(objectsDeleteInMiniGames[i], 1 + i * 0.05f);
            }
        }
    }
}
