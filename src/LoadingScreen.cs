/*
 * Shows a loading overlay while a scene loads from the first build scene and hides it when loading
 * ends. Update polls the loading state each frame and calls Show or Hide. Show resets the stored
 * progress so UpdateProgress can move the bar forward again for the next load.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour {

    /// <summary>
    /// Set by Awake; with dontDestroy the first copy keeps it and later copies destroy themselves.
    /// </summary>
    public static LoadingScreen Instance;
    public bool dontDestroy;
    public string labelPerfix = "加载中";
    public GameObject loadingScreen;
    public UILabel loadingLabel;
    public bool isShown;
    public float labelUpdateTime = 1f;
    private int currentPoints;
    private int maxPoints = 3;

    [Header("Progress")]
    public UI2DSprite progressBarUI;
    public UILabel progressPercentLabelUI;
    private float oldValue;

    void Awake()
    {
        // Awake replaces whatever prefix was set in the inspector.
        labelPerfix = "加载中";

        if (dontDestroy)
        {
            DontDestroyOnLoad(gameObject);
            if (Instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
            }
        }
        else
        {
            Instance = this;
        }
        loadingLabel.text = labelPerfix; 
    }

    void Update()
    {
        if(Application.isLoadingLevel)
        {
            // Only a load started while build index 0 is the active scene opens the overlay;
            // isShown keeps Show from rerunning every frame.
            if (SceneManager.GetSceneByBuildIndex(0) == SceneManager.GetActiveScene() && !isShown)
            {
                Show();
            }
        }
        else
        {
            if(isShown)
                Hide();
        }        
    }

    public void Show()
    {       
        loadingScreen.SetActive(true);
        isShown = true;
        loadingLabel.text = labelPerfix;
        oldValue = 0f;
    }

    public void Hide()
    {
        
        loadingScreen.SetActive(false);
        isShown = false;
        loadingLabel.text = labelPerfix;
        currentPoints = 0;
        StopCoroutine("LabelUpdate");

    }

    /// <summary>
    /// Each tick adds one dot after labelUpdateTime real seconds; with maxPoints 3 the label goes
    /// prefix, one, two, three dots, then back to the bare prefix. The routine restarts itself by
    /// name so Hide's StopCoroutine("LabelUpdate") can end the chain.
    /// </summary>
    public IEnumerator LabelUpdate() {
        yield return new WaitForSecondsRealtime(labelUpdateTime);
        currentPoints++;
        if (currentPoints > maxPoints)
        {
            currentPoints = 0;
            loadingLabel.text = labelPerfix;
        }else{
            loadingLabel.text += ".";           
        }
        StartCoroutine("LabelUpdate");
    }

    public void UpdateProgress(float value)
    {
        // Progress only moves forward within a load; equal or lower values are ignored until Show
        // starts the next load from zero.
        if (value <= oldValue)
            return;
        
        if (progressBarUI != null)
        {
            progressBarUI.fillAmount = value;
        }

        if (progressPercentLabelUI != null)
        {
            // Truncated, so 0.456 shows as 45%.
            progressPercentLabelUI.text = ((int)(value * 100f)) + "%";
        }       
        oldValue = value;
    }

}
