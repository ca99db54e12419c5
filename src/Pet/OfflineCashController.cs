/*
 * Accumulates coins while the app is away and lets the player collect them or raise the storage
 * cap. The last-leave time and stored coins live in PlayerPrefs: SetOfflineTime writes them on
 * pause or quit. Initialization reads them at Start and on resume, adds moneyPerHour for each
 * elapsed hour, clamps the total to the cap and saves it. The cap is the upgrade level times
 * moneyPerHour, so each level holds one more hour of earnings. Collecting hands the coins to
 * RewardedVideoController and empties the store.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pet
{
    public class OfflineCashController : MonoBehaviour
    {
        [Header("Money Settings")]
        public int currentMoney;
        /// <summary>
        /// Recomputed by UpdateUpgrade as currentUpgradeLvl * moneyPerHour, so the inspector value
        /// is replaced at Start.
        /// </summary>
        public int maxMoney = 1000;
        public int moneyPerHour = 1000;
        public UILabel moneyLabel;
        public UIButton takeButton;
        public UI2DSprite moneySlider;

        [Header("Upgrade Settings")]
        public int maxUpgradeLvl = 10;
        public int currentUpgradeLvl = 1;
        public int upgradePrice = 1000;
        public GameObject upgradeButton;
        public UILabel upgradePriceLabel;
        public UILabel hoursLabel;

        [Header("Other Settings")]
        public AudioClip getRewardSound;
        public UI2DSprite pig2DSprite;
        public Sprite pigActiveSprite;
        public Sprite pigInactiveSprite;

        private System.DateTime currentDate;
        private System.DateTime oldDate;
        private System.TimeSpan difference;

        private RewardedVideoController rvc;
        /// <summary>
        /// Keys under which the level, stored coins and last-leave time are kept in PlayerPrefs.
        /// </summary>
        private string offlineCashUpgradePrefKey = "OfflineCashUpgradeValue";
        private string offlineCashPrefKey = "OfflineCashValue";
        private string offlineTimerPrefKey = "OfflineTimeValue";

        private void Start()
        {
            rvc = RewardedVideoController.Instance;
            Initialization();
        }

        private void Initialization()
        {
            // Runs first so maxMoney holds the current level's cap before the clamp below.
            UpdateUpgrade();
            currentMoney = PlayerPrefs.GetInt(offlineCashPrefKey, 0);
            difference = GetDifference();  
            if (difference.TotalSeconds > 0)
            {
                float t = (float)difference.TotalSeconds;              
                // Example: 2 hours away (7200 s) at 1000 per hour gives 2000, which at level 1 is
                // clamped to 1000. The int cast drops fractions of a coin.
                float add = t * moneyPerHour / 3600;
                currentMoney += (int)add;
                currentMoney = Mathf.Clamp(currentMoney, 0, maxMoney);
                PlayerPrefs.SetInt(offlineCashPrefKey, currentMoney);
                // The paid time is marked as counted, so a second run pays only the time since.
                PlayerPrefs.SetString(offlineTimerPrefKey, currentDate.ToBinary().ToString());
            }
            // The button is usable only when there is something to collect.
            if(currentMoney == 0)
            {
                takeButton.isEnabled = false;
            }else
            {
                takeButton.isEnabled = true;
            }
            UpdateMoneyLabel();
            UpdatePigSprite();
        }

        private System.TimeSpan GetDifference()
        {
            currentDate = System.DateTime.Now;
            // The time is kept as DateTime.ToBinary text; with no saved key the default is the
            // current moment, so the difference is zero and nothing is added.
            long outTicks = System.Convert.ToInt64(PlayerPrefs.GetString(offlineTimerPrefKey, currentDate.ToBinary().ToString()));
            oldDate = System.DateTime.FromBinary(outTicks);         
            System.TimeSpan timeDiff = currentDate.Subtract(oldDate);       
            return timeDiff;          
        }

        private void SetOfflineTime()
        {
            PlayerPrefs.SetString(offlineTimerPrefKey, System.DateTime.Now.ToBinary().ToString());
            PlayerPrefs.SetInt(offlineCashPrefKey, currentMoney);
        }

        private void UpdateUpgrade()
        {
            currentUpgradeLvl = PlayerPrefs.GetInt(offlineCashUpgradePrefKey, 1); 
            upgradePriceLabel.text = upgradePrice.ToString();
            hoursLabel.text = currentUpgradeLvl.ToString() + "h";
            if (currentUpgradeLvl >= maxUpgradeLvl)
            {
                upgradePriceLabel.gameObject.SetActive(false);
                upgradeButton.SetActive(false);
            }           
            // Level 3 at 1000 per hour caps the store at 3000.
            maxMoney = currentUpgradeLvl * moneyPerHour;
            UpdateMoneyLabel();
        }

        private void UpdatePigSprite()
        {
            if(currentMoney <= 0)
            {
                pig2DSprite.sprite2D = pigInactiveSprite;
            }else
            {
                pig2DSprite.sprite2D = pigActiveSprite;
            }
        }

        private void UpdateMoneyLabel()
        {
            if (moneyLabel)
            {
                moneyLabel.text = currentMoney.ToString() + " / " + maxMoney.ToString();
            }
            UpdateMoneySlider();
        }

        private void UpdateMoneySlider()
        {
            if (moneySlider)
            {
                // Fill is the share of the cap reached; 500 of 1000 gives 0.5.
                moneySlider.fillAmount = (float)currentMoney / (float)maxMoney;
            }
        }

        public void CollectMoney()
        {
            // All stored coins are paid out at once, then the saved value is zeroed straight away.
            RewardedVideoController.Instance.AddCurrency(currentMoney);
            currentMoney = 0;
            PlayerPrefs.SetInt(offlineCashPrefKey, currentMoney);
            takeButton.isEnabled = false;
            UpdatePigSprite();
            UpdateMoneyLabel();
            SoundPlayer.Instance.PlaySound(getRewardSound);
        }

        public void UpgradeOfflineContainer()
        {
            if (currentUpgradeLvl < maxUpgradeLvl)
            {
                // The price is charged (a negative AddCurrency) only after CanBuy.
                if (rvc.CanBuy(upgradePrice))
                {
                    rvc.AddCurrency(-upgradePrice);
                    ++currentUpgradeLvl;
                    PlayerPrefs.SetInt(offlineCashUpgradePrefKey, currentUpgradeLvl);
                    UpdateUpgrade();
                    rvc.PlaySuccess();
                }else
                {
                    rvc.PlayDeny();
                }
            }
        }

        //for Android
        void OnApplicationPause(bool pauseStatus)
        {
            // Leaving saves the time and coins; coming back recomputes earnings from that saved
            // time.
            if (!pauseStatus)
            {                
                Initialization();
            }
            else
            {
                SetOfflineTime();              
            }
        }

        //for Windows
        private void OnApplicationQuit()
        {
            SetOfflineTime();
        }
    }
}
