/*
 * Routes a reward by type: money goes to RewardedVideoController and crystals to
 * Pet.CustomCurrencyData. Milk is only logged, and customs matches no case, so nothing happens.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardManager : MonoBehaviour
{
    public static RewardManager Instance;
    /// <summary>
    /// Numbered from 1: money 1, crystals 2, milk 3, customs 4.
    /// </summary>
    public enum RewardType { money = 1, crystals, milk, customs }

    void Awake()
    {
        Instance = this;
    }

    public void AddCurrency(RewardType type, int val)
    {
        switch (type)
        {
            case RewardType.money:
                Debug.Log("AddMoney+" + val);
                // A missing controller skips the payout, leaving only the log above.
                if (RewardedVideoController.Instance)
                {
                    RewardedVideoController.Instance.AddCurrency(val);
                }
                break;
            case RewardType.crystals:                
                if (Pet.CustomCurrencyData.Instance)
                {
                    Pet.CustomCurrencyData.Instance.AddCustomCurrency(val);
                    Debug.Log("Crystals Added +" + val);
                }
                else
				{
					Debug.Log("There is no CustomCurrencyData.Instance in scene!");
				}
                break;
            case RewardType.milk:
                Debug.Log("AddMilk+" + val);
                break;
        }
    }
}
