/*
 * Decides when to ask the player to rate the app and opens the rating window through
 * StarsRateController. In Both mode it waits for wall-clock time since a saved date. In Ingame
 * mode it adds frame time to ingameTimer and saves it periodically. The wait is firstShowTime
 * before the first show and secondShowTime after it, and the count, date or timer persist in
 * PlayerPrefs. showOnce stops it after one show, and players who already pressed Rate are skipped
 * unless isShowIfUserClickButtonRate is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Pet;

//Work with StarsRateController
public class RateDialog : MonoBehaviour {

    public static RateDialog Instance;
    public bool clearPrefs;
    public TimeCountType timeCountType;
    public GameObject dialogContainer;
    public AnalitycsEvent analitycsEvent;

    private string rateUrl;
    private int showCounts;
    private float currentShowTime;
    private System.DateTime currentDate;
    private System.DateTime oldDate;
    private System.TimeSpan difference;
    public bool dialogOpened;
                   
    /// <summary>
    /// Stored as int 1 or 0 under a PlayerPrefs key, so the flag persists across runs.
    /// </summary>
    public bool isUserClickButtonRate
    {
        get
        {
            if(PlayerPrefs.GetInt("IsUserClickButtonRate", 0)== 0)
                return false;
            else
                return true;
        }
        set
        {
            if (value)
                PlayerPrefs.SetInt("IsUserClickButtonRate", 1);
            else
                PlayerPrefs.SetInt("IsUserClickButtonRate", 0);
        }
    }
    [Header("User Click Button Rate")]
    public bool isShowIfUserClickButtonRate;

    public bool disableAll = true;
    public bool showOnce = true;
    public float ingameTimer;
    public float autoSaveTime = 30;
    [Header("Default value 3600 seconds = 1 hour")]
    public float firstShowTime = 3600;
    [Header("Default value 604800 seconds = 7 days")]
    public float secondShowTime = 604800;
    public bool canShowInRuntime = true;

    private string reminderLastDatePrefabName = "RateDialogReminderLastDate";
    private string reminderShowCountPrefabName = "RateDialogReminderShowCount";

    private void Awake()
    {
        Instance = this;
    }

    void Start () {
        // The store page address is built from the application identifier.
        rateUrl = "https://play.google.com/store/apps/details?id=" + Application.identifier;
        CreateAnalitycsEvent();
        CloseUserDialog();
        // With disableAll set nothing is loaded, and the runtime checks below also return early.
        if (!disableAll)
        {
            CheckShowCounts();
            CheckLastTimeOnStart();
        }
    }

    private void CreateAnalitycsEvent()
    {
        string _name = "RateDialogYesButtonClick";
        analitycsEvent = new AnalitycsEvent(_name);
    }

    //Set current show time
    private void CheckShowCounts()
    {
        showCounts = PlayerPrefs.GetInt(reminderShowCountPrefabName, 0);
        CheckCurrentShowTime();

        if (timeCountType == TimeCountType.Both)
        {
            // Starts the wall-clock wait on the first run only; later runs keep the date saved at
            // the last show or first launch.
            if (showCounts == 0 && !PlayerPrefs.HasKey(reminderLastDatePrefabName))
            {
                PlayerPrefs.SetString(reminderLastDatePrefabName, System.DateTime.Now.ToBinary().ToString());
            }             
        }
    }

    private void CheckCurrentShowTime()
    {
        currentShowTime = firstShowTime;
        if (showCounts > 0)
        {
            currentShowTime = secondShowTime;
        }
    }

    //Check the last time when user close the game
    private void CheckLastTimeOnStart()
    {      
        if (timeCountType == TimeCountType.Both)
        {
            currentDate = System.DateTime.Now;
            // A missing date defaults to now, making both dates equal so no dialog opens. Example:
            // a date saved 2 hours ago with firstShowTime 3600 gives 7200 s ≥ 3600, so the dialog
            // opens at start.
            long outTicks = System.Convert.ToInt64(PlayerPrefs.GetString(reminderLastDatePrefabName, currentDate.ToBinary().ToString()));
            oldDate = System.DateTime.FromBinary(outTicks);

            if (oldDate != currentDate)
            {
                difference = currentDate.Subtract(oldDate);               
                if (difference.TotalSeconds >= currentShowTime)
                {                     
                    ShowDialog();
                }
            }
        }else if (timeCountType == TimeCountType.Ingame)
        {
            // In Ingame mode the same key holds the accumulated play seconds as a float rather
            // than a date.
            ingameTimer = PlayerPrefs.GetFloat(reminderLastDatePrefabName);
        }
    }

    //Check current time to get dialog to show
    private void Update()
    {
        CheckRuntime();

    }

    private void CheckRuntime()
    {
        if (!disableAll)
        {
            if (timeCountType == TimeCountType.Both)
            {
                if (!dialogOpened && canShowInRuntime)
                {
                    currentDate = System.DateTime.Now;
                    // oldDate is set only by CheckLastTimeOnStart and ShowDialog, so the wait is
                    // measured from the saved date or the last show.
                    difference = currentDate.Subtract(oldDate);

                    if (difference.TotalSeconds >= currentShowTime)
                    {                       
                        ShowDialog();
                    }
                }
            }
            else if (timeCountType == TimeCountType.Ingame)
            {
                UpdateInGameTimer();
            }
        }
    }

    public void TryShowDialog()
    {
        // Compares ingameTimer whatever the mode; ShowDialog's own limits still apply.
        if (!disableAll && !dialogOpened && ingameTimer >= currentShowTime)
        {
            ShowDialog();
        }    
    }

  

    private void ShowDialog()
    {
        if (showOnce)
        {
            if (showCounts != 0)
            {
                return;
            }          
        }
        if (!isShowIfUserClickButtonRate)
        {
            if (isUserClickButtonRate)
            {
                Debug.Log("User click already click button rate");
                return;
            }
        }

        Debug.Log("ShowDialog");

        // Keeps the runtime checks from reopening the dialog until CloseUserDialog clears it.
        dialogOpened = true;

        // Counting the show before saving switches the wait to secondShowTime for the next prompt.
        ++showCounts;
        CheckCurrentShowTime();

        // Restarts the wall-clock wait from this moment, in memory and in PlayerPrefs.
        oldDate = currentDate;
        PlayerPrefs.SetString(reminderLastDatePrefabName, currentDate.ToBinary().ToString());

        PlayerPrefs.SetInt(reminderShowCountPrefabName, showCounts);

        if (timeCountType == TimeCountType.Ingame)
        {
            ingameTimer = 0;
            PlayerPrefs.SetFloat(reminderLastDatePrefabName, ingameTimer);
        }

        if (StarsRateController.Instance != null)
        {
            StarsRateController.Instance.OpenRateWindow();
        }
    }

    public void Rate()
    {
        // Saved first, so the dialog is not offered again unless isShowIfUserClickButtonRate is
        // set.
        isUserClickButtonRate = true;

        if (Analytics.Instance)
        {
            Analytics.Instance.AddLog(analitycsEvent);
        }

        Application.OpenURL(rateUrl);
        CloseUserDialog();
    }

    public void CloseUserDialog()
    {
        dialogOpened = false;
        dialogContainer.SetActive(false);
    }

    void UpdateInGameTimer()
    {
        if (showOnce)
        {
            if (showCounts != 0)
            {
                return;
            }
        }

        ingameTimer += Time.deltaTime;
        // Saves when the timer has just passed a multiple of autoSaveTime by under 10 ms; with
        // autoSaveTime 30, a timer of 30.005 gives 5 and saves, while 30.02 gives 20 and does not.
        if ((ingameTimer % autoSaveTime)*1000 < 10)
        {
            PlayerPrefs.SetFloat(reminderLastDatePrefabName, ingameTimer);
        }
        if (!dialogOpened && canShowInRuntime)
        {
            if (ingameTimer >= currentShowTime)
            {              
                ShowDialog();               
            }
        }
    }

    /// <summary>
    /// Applies the showOnce, disableAll and timer rules without checking dialogOpened, and only
    /// answers without opening anything.
    /// </summary>
    public bool IsNeedShowRateDialog_InGame()
    {
        if (showOnce)
        {
            if (showCounts != 0)
            {
                return false;
            }
        }
       
        if (!disableAll && ingameTimer >= currentShowTime)
        {
            return true;
        }

        return false;
    }


}
