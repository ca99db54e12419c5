/*
 * Runs a tracing minigame on the slime. Shapes are stamped into a texture, drawn through an extra
 * material on the slime mesh, and the player must touch every marked point of a shape before it
 * expires. BtnGame toggles the game, and Init loads the shape prefabs, sets up mesh and texture,
 * and schedules the first shape. Each Update drains the timer, animates the progress bar, maps the
 * pointer into texture pixels, checks hits and advances each shape through fade-in, life and
 * fade-out. A finished shape is erased and the next is spawned only when the list is empty, and
 * each success pays coins and adds level progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pet;
using System;
using Firebase.Analytics;

public class OsuController : MonoBehaviour
{
    #region Singleton

    public static OsuController Instance;

    #endregion

    public bool isStarted = false;

    [Header("Material and Texture")]
    public Material osuMat;
    public Texture2D osuTex;

    [Header("Elements Prefabs")]
    public bool isPrefabsInit = false;
    public string prefabsPathPrefix;
    public GameObject[] osuElementsPrefabs;

    [Header("Elements")]
    public List<OsuElementInGame> elements;

    [Header("Mouse Positions Info")]
    public Vector3 mousePos;
    public Vector3 mousePos3;

    [Header("Color")]
    public Color currentColor;
    public Color[] randomColors;

    [Header("Indent")]
    public Indent indent;

    [Header("Effect Pass Point")]
    public bool isEnablePassEffect = false;
    public GameObject passEffectPrefab;
    public Transform slime;
    public Transform effectsParent;
    public Transform endPositionEffect;

    [Header("Coin Volume")]
    public float coinVolumeInGame;
    float basicCoinVolume;

    [Header("Reward")]
    public int[] rewardForOneElement;
    int __currentLevel;
    public int currentLevel
    {
        get
        {
            return __currentLevel;
        }
        set
        {
            __currentLevel = value;
            // Levels index straight into rewardForOneElement, so every level used must be a valid
            // index there. Resetting currentElements also recomputes the bar target for the new
            // level.
            currentRewardLabelUI.text = "+ " + rewardForOneElement[currentLevel];
            currentElements = 0;

            if (AchieveManager.Instance != null)
            {
                AchieveManager.Instance.SetLevel(AchieveManager.TypeAchive.OsuLevelReached, __currentLevel);
            }
        }
    }

    int __currentElements;

    public int currentElements
    {
        get
        {
            return __currentElements;
        }
        set
        {
            __currentElements = value;
            // The target is whole levels completed plus this level's fraction. At level 2 with 3
            // of 6 shapes it is 1 + 0.5 = 1.5, and the bar shows only the 0.5.
            fillAmountCountElementsBar = currentLevel - 1 + ((float)__currentElements / countElementsForNextLevel[currentLevel]);

            // Exact equality fires on the step that reaches the count. LevelUp then sets
            // currentLevel, whose setter resets this counter to zero.
            if (__currentElements == countElementsForNextLevel[currentLevel])
            {
                LevelUp();
            }
        }
    }

    public int[] countElementsForNextLevel;

    float fillAmountCountElementsBar;

    float currentFillAmountCountElementsBar;

    bool isFillAmountUp;

    public float fillAmountBasicSpeed;

    float curFillAmountSpeed;

    [Header("Time")]
    float __currentTimer;
    public float currentTimer
    {
        get
        {
            return __currentTimer;
        }
        set
        {
            // The value is clamped to 0..maxTimer. Each set moves the timer bar by 5 * deltaTime
            // of its gap to the new ratio, so the bar eases instead of jumping.
            __currentTimer = Mathf.Clamp(value, 0f, maxTimer);
            bar_Timer.fillAmount += ((__currentTimer / maxTimer) - bar_Timer.fillAmount) * Time.deltaTime * 5f;
        }
    }
    public float maxTimer;
    public float timerUpSuccess;

    public float failTimer;

    [Header("UI")]
    public GameObject gameWidgetUI;
    public UI2DSprite bar_CountElementsUI, bar_Timer;
    public UILabel currentRewardLabelUI;

    [Header("Button Game")]
    public Tab btnGameUI;

    #region Game Settings

    [Header("Size")]
    public int SizeX = 512;
    public int SizeY = 512;

    /// <summary>
    /// Compared with squared distance in texture pixels, so 225 gives a 15-pixel touch radius.
    /// </summary>
    public float maxSqrDistanceSuccess = 225f;

    [Header("Time")]
    public float formationTime = 0.3f;
    public float destroyTime = 0.3f;
    public float lifeTime = 3f;
    public float failTime = 1f;

    #endregion

    [Header("Tutorial")]
    public GameObject tutorialObject;
    bool isTutorial = false;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        gameWidgetUI.SetActive(false);
    }

    void ClearOsuTex()
    {
        Color blankColor = new Color(0f, 0f, 0f, 0f);
        BitmapDrawingExtensions.DrawFilledRectangle(osuTex, new Rect(0f, 0f, osuTex.width, osuTex.height), blankColor);
        osuTex.Apply();
    }

    public void BtnGame()
    {
        if (!isStarted)
        {
            Init();
            // The current coin volume is saved before it is lowered to the in-game value, so the
            // stop branch can restore it.
            basicCoinVolume = SwimmingObjectsController.Instance.coinSound.volume;
            SwimmingObjectsController.Instance.coinSound.volume = coinVolumeInGame;
        }
        else
        {
            // Stopping clears the texture, drops all shapes and hides the overlay with zero alpha.
            // A pending AddOsuElement_Cor then finds isStarted false and adds nothing.
            isStarted = false;
            ClearOsuTex();
            elements = new List<OsuElementInGame>();
            ChangeMaterialAlpha(0f);
            SwimmingObjectsController.Instance.coinSound.volume = basicCoinVolume;
        }

        if (Pet.Analytics.Instance != null)
        {
            AnalitycsEvent _event = new AnalitycsEvent(AnalitycsEventType.OsuGame.ToString());
            Pet.Analytics.Instance.AddLog(_event);
        }

        gameWidgetUI.SetActive(isStarted);

        BroGame.Instance.btnSettingsUI.SetActive(!isStarted);
        BroGame.Instance.btnSettingsUI.GetComponentInParent<UIGrid>().enabled = true;
    }

    void InitPrefabs()
    {
        // Loads 100 prefabs named with the suffixes " (1)" to " (100)" under prefabsPathPrefix,
        // once, guarded by isPrefabsInit.
        osuElementsPrefabs = new GameObject[100];

        for (int i = 1; i <= 100; i++)
        {
            osuElementsPrefabs[i - 1] = ResourcesLoader.LoadGameObject(prefabsPathPrefix + "OsuElement (" + i + ")");
        }

        isPrefabsInit = true;
    }

    public void Init()
    {
        if (!isPrefabsInit) InitPrefabs();

        isStarted = true;

        BroSelect.Instance.LoadGame(1, 0, 0, -1);

        {
            Material[] mats = new Material[2];
            // The slime keeps its first material and gets osuMat as a second material on the same
            // mesh.
            mats[0] = MeshDeformer.Instance.GetComponent<SkinnedMeshRenderer>().material;
            mats[1] = osuMat;
            MeshDeformer.Instance.GetComponent<SkinnedMeshRenderer>().materials = mats;
        }

        {
            MeshDeformer.Instance.springForce = 10f;
            MeshDeformer.Instance.sqrMagn_stopFollowToFingerLength = 10f;

            SlimeSettings.Instance.currentSettings.springForce = 10f;
            SlimeSettings.Instance.currentSettings.followFinger = 10f;

            BroGame.Instance.SettingsWasChanged();
        }

        // Height stays SizeY while width follows the screen aspect. At 1920x1080 with SizeX 512,
        // the width is 910, so texture pixels stay square on screen.
        osuTex.Resize((int)(SizeX * ((float)Screen.width / (float)Screen.height)), SizeY);

        ClearOsuTex();
        ChangeMaterialAlpha(0f);

        elements = new List<OsuElementInGame>();
        StartCoroutine(AddOsuElement_Cor());

        effectsParent.transform.position = slime.transform.position;
        effectsParent.transform.rotation = slime.transform.rotation;

        currentLevel = 1;
        currentElements = 0;
        currentTimer = maxTimer;
        currentFillAmountCountElementsBar = 00f;
        curFillAmountSpeed = fillAmountBasicSpeed;
    }

    IEnumerator AddOsuElement_Cor()
    {
        yield return new WaitForSeconds(0.5f);

        AddOsuElement();
    }

    void LevelUp()
    {
        // The level rises only while the next index fits rewardForOneElement, so at the last level
        // this does nothing. Reaching level 7 or higher grants one custom currency.
        if (currentLevel + 1 < rewardForOneElement.Length)
        {
            currentLevel += 1;
            if (currentLevel >= 7 && CustomCurrencyData.Instance)
                Pet.CustomCurrencyData.Instance.AddCustomCurrency(1, true);
        }
    }

    void LevelDown()
    {
        // At level 1 nothing is lost. Above it, a penalty first wipes the current progress, and a
        // penalty with no progress drops a level.
        if (currentLevel > 1)
        {
            if (currentElements == 0)
                currentLevel -= 1;
            else
                currentElements = 0;
        }
    }

    void Update ()
    {
        if (!isStarted) return;

        // The drain rate is 1 / (13 - 0.5 * level). Level 1 drains 1/12.5 = 0.08 per second and
        // level 10 drains 1/8 = 0.125, so higher levels drain faster.
        currentTimer -= Time.deltaTime * (1 / (13 - currentLevel * 0.5f));

        if (currentTimer <= 0f)
        {
            LevelDown();
            // Running out of time costs progress and refills the timer; it does not end the game.
            currentTimer = maxTimer;
        }

        if (failTimer > 0f)
        {
            failTimer -= Time.deltaTime;
        }

        if (currentFillAmountCountElementsBar != fillAmountCountElementsBar)
        {
            if (Mathf.Abs(currentFillAmountCountElementsBar - fillAmountCountElementsBar) >= 0.01f)
            {
                // The shown fill moves toward the target at curFillAmountSpeed per second. If a
                // step crosses the target, the direction test flips and the value snaps to it.
                // Gaps under 0.01 snap at once.
                isFillAmountUp = fillAmountCountElementsBar > currentFillAmountCountElementsBar;

                currentFillAmountCountElementsBar += curFillAmountSpeed * Time.deltaTime * (!isFillAmountUp ? -1f : 1f);

                if (isFillAmountUp != (fillAmountCountElementsBar > currentFillAmountCountElementsBar))
                {
                    currentFillAmountCountElementsBar = fillAmountCountElementsBar;
                    curFillAmountSpeed = fillAmountBasicSpeed;
                }
            }
            else
            {
                currentFillAmountCountElementsBar = fillAmountCountElementsBar;
                curFillAmountSpeed = fillAmountBasicSpeed;
            }
        }

        // Only the fractional part is shown, so the bar empties at each level boundary: 2.3 shows
        // as 0.3.
        bar_CountElementsUI.fillAmount = currentFillAmountCountElementsBar % 1f;

        mousePos = Input.mousePosition;

        // Converts screen pixels to texture pixels. On a 1920x1080 screen with a 910x512 texture,
        // screen x 960 maps to 455.
        mousePos3.x = ((float)mousePos.x / Screen.width) * osuTex.width;
        mousePos3.y = ((float)mousePos.y / Screen.height) * osuTex.height;

        UpdateGame();
        UpdateElements();
    }

    void UpdateGame()
    {
        // Hits are checked only while exactly one touch is down, and the position is taken from
        // Input.mousePosition.
        if (Input.touches.Length != 1)
        {
            return;
        }

        for (int i = 0; i < elements.Count; i++)
        {
            bool isCheckForCloseAllPoints = true;

            for (int j = 0; j < elements[i].points.Length; j++)
            {
                // Captured before point j is marked, so success fires only on the touch that
                // passes the last point. A completed shape keeps every flag true and cannot pay
                // again while it fades.
                var prevPointsCheck = !elements[i].CheckIsAllPointsPassed();

                if ((elements[i].points[j] - mousePos3).sqrMagnitude <= maxSqrDistanceSuccess)
                {
                    isCheckForCloseAllPoints = false;

                    if (!elements[i].pointsIsPassed[j])
                    {
                        elements[i].pointsIsPassed[j] = true;
                    }
                }

                if (prevPointsCheck && elements[i].CheckIsAllPointsPassed())
                {
                    ElementSuccess();

                    StartDestroyElement(elements[i], true);
                }
            }

            // A touch that is near none of this shape's points costs progress once, and the
            // penalty then waits failTime seconds before it can fire again.
            if (isCheckForCloseAllPoints && failTimer <= 0f)
            {
                failTimer = failTime;
                LevelDown();
            }
        }
    }

    public void ElementSuccess()
    {
        if (isEnablePassEffect)
        {
            // Spawns one effect per point of the first shape in the list. Texture coordinates are
            // scaled to a 20-unit span under the slime, and the effect is then reparented to
            // effectsParent keeping its world position.
            for (int i = 0; i < elements[0].points.Length; i++)
            {
                var effect = Instantiate(passEffectPrefab, slime);
                effect.transform.localPosition = new Vector3((elements[0].points[i].x / osuTex.width) * 20f, (elements[0].points[i].y / osuTex.height) * 20f, 0f);
                effect.transform.SetParent(effectsParent);
                effect.transform.localScale = Vector3.one;
                effect.GetComponent<OsuEffect>().ChangeColor(currentColor);
                effect.GetComponent<OsuEffect>().SetTweenPosition(endPositionEffect.position);

                Destroy(effect, effect.GetComponent<OsuEffect>().tweenPos.duration);

                // Coins are paid once, after the last effect's tween duration, through
                // AddCurrency_Cor rather than per effect.
                if (i + 1 == elements[0].points.Length)
                    StartCoroutine(AddCurrency_Cor(rewardForOneElement[currentLevel], effect.GetComponent<OsuEffect>().tweenPos.duration));
            }
        }
        else
        {
            RewardedVideoController.Instance.AddCurrency(rewardForOneElement[currentLevel]);
            SwimmingObjectsController.Instance.coinSound.Play();
        }

        // Progress and time are added after the payout, so a level-up caused here does not change
        // this shape's reward.
        currentElements += 1;
        currentTimer += timerUpSuccess;
    }

    IEnumerator AddCurrency_Cor(int value, float time)
    {
        yield return new WaitForSeconds(time);

        RewardedVideoController.Instance.AddCurrency(value);
        SwimmingObjectsController.Instance.coinSound.Play();

        yield return new WaitForSeconds(0.05f);

        SwimmingObjectsController.Instance.coinSound.Play();

        yield return new WaitForSeconds(0.05f);

        SwimmingObjectsController.Instance.coinSound.Play();
    }

    float tempFloat = 0f;
    bool tempBool = false;
    int tempInt = 0;

    /// <summary>
    /// Shapes step through three timed states. All shapes share osuMat, so every formation or
    /// destroy step sets that one material's alpha.
    /// </summary>
    void UpdateElements()
    {
        for (int i = 0; i < elements.Count; i++)
        {
            switch (elements[i].state)
            {
                case OsuElementState.S1_Formation:
                    {
                        elements[i].curFormationTimer -= Time.deltaTime;

                        // Alpha rises from 0 to 1 over formationTime. With 0.3 s total and 0.1 s
                        // left, alpha is 1 - 0.1/0.3 ≈ 0.67.
                        tempFloat = 1 - (elements[i].curFormationTimer / formationTime);
                        ChangeMaterialAlpha(tempFloat);

                        if (elements[i].curFormationTimer <= 0f)
                        {
                            elements[i].state = OsuElementState.S2_Life;
                        }
                    }
                    break;
                case OsuElementState.S2_Life:
                    {
                        elements[i].curLifeTimer -= Time.deltaTime;

                        if (elements[i].curLifeTimer <= 0f)
                        {
                            StartDestroyElement(elements[i], false);
                        }
                    }
                    break;
                case OsuElementState.S3_Destroy:
                    {
                        elements[i].curDestroyTimer -= Time.deltaTime;

                        tempFloat = elements[i].curDestroyTimer / destroyTime;
                        ChangeMaterialAlpha(tempFloat);

                        if (elements[i].curDestroyTimer <= 0)
                        {
                            // The finished shape's pixels are cleared before the next is placed,
                            // because AddOsuElement adds only when the list is empty.
                            DestroyElement(elements[i]);
                            AddOsuElement();
                        }
                    }
                    break;
            }
        }
    }

    void ChangeMaterialAlpha(float _alpha)
    {
        osuMat.color = new Color(osuMat.color.r, osuMat.color.g, osuMat.color.b, _alpha);
    }

    void ChangeMaterialColor(Color _color, bool isIgnoreAlpha = false)
    {
        if (isIgnoreAlpha)
        {
            osuMat.color = new Color(_color.r, _color.g, _color.b, osuMat.color.a);
        }
        else
        {
            osuMat.color = _color;
        }
    }

    void StartDestroyElement(OsuElementInGame elem, bool _isSuccess)
    {
        elem.isSuccess = _isSuccess;

        if (isTutorial)
        {
            tutorialObject.SetActive(false);
            isTutorial = false;
        }

        // Keeps a shape that is already fading from restarting its destroy timer; isSuccess is
        // still overwritten.
        if (elem.state != OsuElementState.S3_Destroy)
        {
            elem.curDestroyTimer = destroyTime;
            elem.state = OsuElementState.S3_Destroy;
        }
    }

    void DestroyElement(OsuElementInGame elem)
    {
        if (elements.Contains(elem))
        {
            elements.Remove(elem);

            // Only the shape's rectangle is changed, and only its alpha is zeroed.
            Color[] currentColors = osuTex.GetPixels((int)elem.spriteRect.x, (int)elem.spriteRect.y, (int)elem.spriteRect.width, (int)elem.spriteRect.height);

            for (int c = 0; c < currentColors.Length; c++)
            {
                currentColors[c].a = 0;
            }

            osuTex.SetPixels((int)elem.spriteRect.x, (int)elem.spriteRect.y, (int)elem.spriteRect.width, (int)elem.spriteRect.height, currentColors);
            osuTex.Apply();
        }
        else
        {
            Debug.LogError("Element Not Find");
        }
    }

    public void AddOsuElement()
    {
        if (isStarted &&  elements.Count == 0)
        {
            // The tutorial runs once, tracked by a PlayerPrefs flag written as soon as it starts,
            // and it always uses prefab index 1.
            if(PlayerPrefs.GetInt("OsuGameWasTutorialShow", 0) == 0)
            {
                isTutorial = true;
                PlayerPrefs.SetInt("OsuGameWasTutorialShow", 1);

                tutorialObject.SetActive(true);
                AddOsuElement(osuElementsPrefabs[1].GetComponent<OsuElement>());
            }
            else
            {
                AddOsuElement(osuElementsPrefabs[UnityEngine.Random.Range(0, osuElementsPrefabs.Length)].GetComponent<OsuElement>());
            }
        }
    }

    public void AddOsuElement(OsuElement elem)
    {
        Texture2D elemTex = elem.texture2D;

        Color[] elemColors = elemTex.GetPixels();

        // x lies in [indent.left, width - shapeWidth - indent.right), keeping the whole shape
        // inside the texture with margins. Tutorial shapes are centred instead.
        int x = UnityEngine.Random.Range(indent.left, osuTex.width - elem.texture2D.width - indent.right);
        int y = UnityEngine.Random.Range(indent.down, osuTex.height - elem.texture2D.height - indent.up);

        if(isTutorial)
        {
            x = osuTex.width / 2 - elem.texture2D.width / 2;
            y = osuTex.height / 2 - elem.texture2D.height / 2;
        }

        Vector3 startPos = new Vector3(x, y, 0f);

        osuTex.SetPixels((int)startPos.x, (int)startPos.y, elemTex.width, elemTex.height, elemColors);
        osuTex.Apply();

        // The colour always comes from randomColors[0]. Alpha is reset to 0 so the formation fade
        // starts hidden.
        currentColor = randomColors[0];

        ChangeMaterialColor(currentColor, false);
        ChangeMaterialAlpha(0f);

        OsuElementInGame newElem = new OsuElementInGame();
        newElem.spriteRect = new Rect((int)startPos.x, (int)startPos.y, elemTex.width, elemTex.height);
        newElem.points = new Vector3[elem.points.Length];
        newElem.pointsIsPassed = new bool[newElem.points.Length];

        for (int i = 0; i < elem.points.Length; i++)
        {
            // Prefab points are relative to the shape's bottom-left corner, so adding the
            // placement offset puts them in texture pixels, the same space as mousePos3.
            newElem.points[i] = elem.points[i] + startPos;
        }

        newElem.curLifeTimer = lifeTime;

        if (isTutorial)
        {
            newElem.curLifeTimer = 10f;
        }

        newElem.curFormationTimer = formationTime;
        newElem.state = OsuElementState.S1_Formation;

        elements.Add(newElem);
    }
}
