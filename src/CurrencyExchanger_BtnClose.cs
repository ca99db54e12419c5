/*
 * Closes the shared exchanger window on click; CurrencyExchanger.Instance must be set.
 */
using UnityEngine;

public class CurrencyExchanger_BtnClose : MonoBehaviour
{
    void OnClick()
    {
        CurrencyExchanger.Instance.CloseExchanger();
    }
}
