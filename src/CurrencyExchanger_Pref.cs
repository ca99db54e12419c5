/*
 * Offers a fixed exchange of one currency for another, with amounts, icons and localized button
 * text, and performs it through the CurrencyExchanger singleton. The exchange goes ahead only when
 * both the subtraction check and the addition check pass. Start caches the singleton and disables
 * this component if it is missing.
 */
using UnityEngine;

public class CurrencyExchanger_Pref : MonoBehaviour {

	[Header("Exchange Rate  ||| From / To ")]
	public int value_from = 1000;
	public int value_to = 1;
	[Header("Currency Types ||| From / To")]
	public CurrencyExchange_CurrencyType currencyFrom;
	public CurrencyExchange_CurrencyType currencyTo;
	[Header("UI")]
	public UILabel label_from;
	public UILabel label_to;
	public UI2DSprite icon_from;
	public UI2DSprite icon_to;

	public UIButton btnExchange;
	public UILabel labelBtn;

	CurrencyExchanger CE;

	void Start () {
		CE = CurrencyExchanger.Instance;
		if(CE == null)
		{
			Debug.LogError("CurrencyExchange.Instance == null");
			enabled = false;
			return;
		}
		UpdateChanger ();
	}

	private void UpdateChanger()
	{
		label_from.text = value_from + string.Empty;
		label_to.text 	= value_to + string.Empty;

		icon_from.sprite2D = CE.GetCurrencyIcon (currencyFrom);
		icon_to.sprite2D = CE.GetCurrencyIcon (currencyTo);

		if(LanguageTexts.Instance != null)
		{
			labelBtn.text = LanguageTexts.Instance.GetText("Change");
		}
	}

	public void BtnExchange()
	{
		if (IsCanExchange ()) 
		{
			CurrencyExchanger.Instance.Exchange(currencyFrom, currencyTo, value_from, value_to);
		}

		// The labels refresh even when the exchange was refused.
		UpdateChanger();
	}

	//Проверка на возможность снять и зачислить ресурс
	bool IsCanExchange()
	{
		if (!CE.CheckIsCanSubtract (currencyFrom, value_from)) 
		{
			return false;
		}
		if (!CE.CheckIsCanAdd (currencyTo, value_to)) 
		{
			return false;
		}
		return true;
	}

	void OnEnable()
	{
		// Unity calls OnEnable before Start on the first enable, so an empty cache leads to
		// initializing here.
		if(CE == null)
		{
			Start();
		}
		else
		{
			UpdateChanger();
		}
	}
}
