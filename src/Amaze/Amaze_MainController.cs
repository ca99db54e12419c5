/*
 * Runs one Amaze session: on start it reads the saved level and sets up the background, ball skin,
 * board and ball, then times play while isStart is true. A win, reached by painting every floor
 * cell or by skipping, stops the timer, shows the win window and fireworks, clears the saved
 * random level and saves the next level number. The play-after-win button then pays a reward based
 * on the time taken and starts that next level through Init.
 */
using UnityEngine;

namespace Amaze {
    public class Amaze_MainController : MonoBehaviour {

        /// <summary>
        /// Set in Awake to the controller that awoke most recently.
        /// </summary>
        public static Amaze_MainController Instance;

        public bool isStart = false;

        [Header("Controllers")]
        public Amaze_LevelController levelController;
        public Amaze_BallSettings ballSettings;

        [Header("Ball")]
        public Amaze_Ball ball;

        [Header("Level")]
        public int currentLevel;
        public UILabel currentLevelLabelUI;
        public int minLevelRandom;
        public int maxlevelRandom;

        [Header("Particles")]
        public ParticleSystem[] fireworksParticles;
        public AudioSource fireworksSound;

        [Header("GameOver")]
        public GameObject gameOverWindowWin;
        public UILabel winLabel;
        public TweenPosition winTweenPos;
        public TweenAlpha winTweenAlpha;

        [Header("UI")]
        public GameObject btnSkipLevel;

        [Header("Game Timer")]
        public float gameTimer;

        void Awake() {
            Instance = this;
        }

        void Start() {
            if (BroSelect.Instance != null) {
                BroSelect.Instance.CloseSelects();
                BroSelect.Instance.selectContainer.SetActive(false);
                Camera.main.gameObject.SetActive(false);
            }

            currentLevel = PlayerPrefs.GetInt("Amaze_CurrentLevel", 1);

            Init();

            if (RateDialog.Instance != null) {
                RateDialog.Instance.canShowInRuntime = false;
            }

            if (TimeCounter.Instance != null) {
                TimeCounter.Instance.ChangeType(TimeCounterType.InAmazeGame);
            }

            if (Pet.Analytics.Instance != null) {
                Pet.AnalitycsEvent amazeAnalytics = new Pet.AnalitycsEvent(Pet.AnalitycsEventType.GameAmaze + "GameOpened");
                Pet.Analytics.Instance.AddLog(amazeAnalytics);
            }
        }

        public void Init() {
            isStart = true;
            gameTimer = 0f;
            gameOverWindowWin.SetActive(false);
            currentLevelLabelUI.text = currentLevel + "";

            ballSettings.SetBackGroundColor(currentLevel);
            ballSettings.SetCurIndexSetting(PlayerPrefs.GetInt("Amaze_Shop_Balls_CurrentItemNum", 0));

            // The level must be loaded before ball.Init, which reads the level and cell size from
            // levelController.
            levelController.Init(currentLevel);

            ball.Init();

            btnSkipLevel.SetActive(true);

            if (AchieveManager.Instance != null) {
                AchieveManager.Instance.SetLevel(AchieveManager.TypeAchive.Amaze_LevelReached, currentLevel);
            }
        }

        /// <summary>
        /// The reward is 150 under 10 seconds, loses 10 for each whole second between 10 and 20,
        /// and is 50 from 20 seconds on; at 14.7 seconds it is 150 - 40 = 110. One unit of custom
        /// currency is added as well.
        /// </summary>
        private void GiveReward() {
            int reward = 150;

            if (gameTimer >= 10f) {
                if (gameTimer >= 20f) {
                    reward -= (100);
                } else {
                    reward -= ((int)gameTimer - 10) * 10;
                }
            }


            if (RewardedVideoController.Instance != null) {
                RewardedVideoController.Instance.AddCurrency(reward, true);
            }

            if (Pet.CustomCurrencyData.Instance) {
                Pet.CustomCurrencyData.Instance.AddCustomCurrency(1, true);
            }



        }

        public void GameOverWin() {
            isStart = false;

            gameOverWindowWin.SetActive(true);
            btnSkipLevel.SetActive(false);

            if (LanguageTexts.Instance != null) {
                winLabel.text = LanguageTexts.Instance.GetText("LevelPassed_01") + "  " + currentLevel + "  " + LanguageTexts.Instance.GetText("LevelPassed_02");
            } else {
                winLabel.text = string.Format("Level {0} Passed", currentLevel);
            }

            winTweenPos.ResetToBeginning();
            winTweenPos.PlayForward();

            winTweenAlpha.ResetToBeginning();
            winTweenAlpha.PlayForward();

            // Storing -1 makes LevelController pick a new random level on the next Init.
            PlayerPrefs.SetInt("Amaze_CurrentRandomLevel", -1);

            if (Pet.Analytics.Instance != null) {
                Pet.AnalitycsEvent amazeAnalytics = new Pet.AnalitycsEvent(Pet.AnalitycsEventType.GameAmaze + "_LevelReached_" + currentLevel.ToString());
                Pet.Analytics.Instance.AddLog(amazeAnalytics);
            }

            // Runs after the label and analytics, so those still show the level just finished.
            LevelUp();

            ballSettings.RandomizeSpriteIndex();

            ShowFireworks();
        }

        private void LevelUp() {
            currentLevel++;
            PlayerPrefs.SetInt("Amaze_CurrentLevel", currentLevel);
        }

        public void BtnPlayAfterWin() {
            GiveReward();
            Init();
        }

        private bool IsNeedShowIntBanner()
        {
            // True on levels 1, 4, 7 and so on.
            return (currentLevel-1) % 3 == 0;
        }

        /// <summary>
        /// Skipping goes through the full win path, including the level increase.
        /// </summary>
        public void SkipLevel() {
            GameOverWin();
        }


        public void ShowFireworks() {
            for (int i = 0; i < fireworksParticles.Length; i++) {
                fireworksParticles[i].Play();
            }
            fireworksSound.Play();
        }

        public void HideFireworks() {
            for (int i = 0; i < fireworksParticles.Length; i++) {
                fireworksParticles[i].Clear(true);
            }
        }

        void Update() {
            // Overwrites the parent label's text every frame.
            currentLevelLabelUI.parent.GetComponent<UILabel>().text = "关卡";
            if (isStart) {
                // Time only advances between Init and a win.
                gameTimer += Time.deltaTime;
            }
        }


        [ContextMenu("Clear Player Prefs")]
        public void ClearPlayerPrefs() {
            PlayerPrefs.DeleteAll();
        }
        public void ShowIntBanner()
        {
            if (IsNeedShowIntBanner())
                ADHelper.Instance.ShowInsert("");
        }
    }
}
