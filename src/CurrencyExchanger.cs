/*
 * Moves value between two currencies and shows or hides the exchange window. Money is held by
 * RewardedVideoController and crystals by CustomCurrencyData. The first OpenExchanger call loads
 * the window from Resources and anchors it to prefabParent, and later calls only toggle it.
 * Exchange checks the balance, then checks that the target exists, and applies the debit and
 * credit through ChangeCurrencyValue only if both checks pass.
 */
using UnityEngine;
using Pet;

public class CurrencyExchanger : MonoBehaviour
{
    public static CurrencyExchanger Instance;

    [Header("UI")]
    public GameObject exchangeWindow;

    [Header("Prefab")]
    public Transform prefabParent;
    public string prefabPath;
    bool isPrefabSpawned = false;

    [Header("Currency Sprites")]
    public Sprite[] currencySprites;

    void Awake()
    {
        Instance = this;
    }
    [ContextMenu("OpenExchanger")]
    public void OpenExchanger()
    {
        // If exchangeWindow was set in the Inspector, the first open still replaces it with a new
        // copy of the prefab.
        if (!isPrefabSpawned)
        {
            exchangeWindow = Instantiate(Resources.Load<GameObject>(prefabPath), prefabParent);
            // Zero offsets pin all four edges of the panel to the parent.
            exchangeWindow.GetComponent<UIPanel>().SetAnchor(prefabParent.gameObject, 0, 0, 0, 0);
            isPrefabSpawned = true;
        }
        exchangeWindow.SetActive(true);
    }
    [ContextMenu("CloseExchanger")]
    public void CloseExchanger()
    {
        // Assumes the window already exists, either set in the Inspector or created by an earlier
        // OpenExchanger call.
        exchangeWindow.SetActive(false);
    }

    void Start()
    {
        
    }

    public void Exchange(CurrencyExchange_CurrencyType currencyFrom, CurrencyExchange_CurrencyType currencyTo, int value_from, int value_to)
    {
        // A short balance, such as 30 money against a value_from of 50, returns without a log and
        // changes nothing.
        if (!CheckIsCanSubtract(currencyFrom, value_from))
        {
            return;
        }

        if (!CheckIsCanAdd(currencyTo, value_to))
        {
            Debug.Log("Can`t Add");
            return;
        }


        // The debit goes through the same add routine as a negative amount.
        ChangeCurrencyValue(currencyFrom, - value_from);
        ChangeCurrencyValue(currencyTo, value_to);
    }

    /// <summary>
    /// True only when the owning singleton exists and holds at least value; any other enum value
    /// falls through to false.
    /// </summary>
    public bool CheckIsCanSubtract(CurrencyExchange_CurrencyType currencyType, int value)
    {
        switch (currencyType)
        {
            case CurrencyExchange_CurrencyType.Money:
                if(RewardedVideoController.Instance != null && RewardedVideoController.Instance.currency >= value)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            case CurrencyExchange_CurrencyType.Crystals:
                if(CustomCurrencyData.Instance != null && CustomCurrencyData.Instance.currentValue >= value)
                {  
                    return true;
                }
                else
                {
                    return false;
                }
        }
        return false;
    }

    /// <summary>
    /// Only checks that the target singleton exists; no upper limit is applied to the amount.
    /// </summary>
    public bool CheckIsCanAdd(CurrencyExchange_CurrencyType currencyType, int value)
    {
        switch (currencyType)
        {
            case CurrencyExchange_CurrencyType.Money:
                if (RewardedVideoController.Instance != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            case CurrencyExchange_CurrencyType.Crystals:
                if (CustomCurrencyData.Instance != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
        }
        return false;
    }

    /// <summary>
    /// Adds value, which may be negative, to the chosen currency. A balance below zero afterwards
    /// is logged as an error but left as it is.
    /// </summary>
    public void ChangeCurrencyValue(CurrencyExchange_CurrencyType currencyType, int value)
    {
        switch (currencyType)
        {
            case CurrencyExchange_CurrencyType.Money:
                RewardedVideoController.Instance.AddCurrency(value, false);
                if (RewardedVideoController.Instance.currency < 0)
                {
                    Debug.LogError("Error");
                }
                break;
            case CurrencyExchange_CurrencyType.Crystals:
                CustomCurrencyData.Instance.AddCustomCurrency(value, false);
                if (CustomCurrencyData.Instance.currentValue < 0)
                {
                    Debug.LogError("Error");
                }
                break;
        }
    }    

    public Sprite GetCurrencyIcon(CurrencyExchange_CurrencyType currencyType)
    {
        // The enum's integer value is the array index, so the sprites must follow the enum order.
        return currencySprites[(int)currencyType];
    }
}
