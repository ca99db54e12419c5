/*
 * Counts the lock items the player has already unlocked by checking whether the PlayerPrefs flag
 * "lockitem_" plus each entry's itemIndex equals 1. An entry counts only if it is enabled, has its
 * lock item enabled and is locked on start. CheckForVideoRewardIncrease sums these counts over the
 * forRVC_1 and forRVC_2 lists. CheckSlimesLockItems reports both the qualifying total and the
 * unlocked part for one Optim_Select. Instance is set in Awake, so callers must run after it.
 */
using UnityEngine;

public class OptimHelper : MonoBehaviour
{
    public static OptimHelper Instance;
    [Header("For RVC Video Chest")]


    public Optim_Select[] forRVC_1;
    public Optim_Make[] forRVC_2;

    [Header("For Achieves")]


    public Optim_Select fa_basic;
    public Optim_Select fa_other4;
    public Optim_Select fa_cosmic;
    public Optim_Select fa_volume;
    public Optim_Select fa_3d;

    /// <summary>
    /// Scratch value reused by the counting methods; it carries nothing from one call to the next.
    /// </summary>
    private bool tempBool;

    void Awake()
    {
        Instance = this;
    }
    public int CheckForVideoRewardIncrease()
    {
        int count = 0;

        // Example: two Optim_Select lists with 1 and 2 unlocked items plus one Optim_Make with 3
        // give 6.
        for (int i = 0; i < forRVC_1.Length; i++)
        {
            count += CheckCountBuyItems(forRVC_1[i]);
        }

        for (int i = 0; i < forRVC_2.Length; i++)
        {
            count += CheckCountBuyItems(forRVC_2[i]);
        } 

        return count;
    }

    public int CheckCountBuyItems(Optim_Select _optim_)
    {
        int count = 0;

        for (int i = 0; i < _optim_.info.Count; i++)
        {
            if (!_optim_.info[i].IsEnableItem)
                continue;

            if (!_optim_.info[i].IsEnableLockItem)
                continue;

            if (!_optim_.info[i].lockOnStart)
                continue;

            tempBool = PlayerPrefs.GetInt("lockitem_" + _optim_.info[i].itemIndex, 0) == 1 ? true : false;
            if (tempBool)
                count++;

        }

        return count;
    }

    public int CheckCountBuyItems(Optim_Make _optim_)
    {
        int count = 0;

        for (int i = 0; i < _optim_.info.Count; i++)
        {
            if (!_optim_.info[i].IsEnableItem)
                continue;

            if (!_optim_.info[i].IsEnableLockItem)
                continue;

            if (!_optim_.info[i].lockOnStart)
                continue;

            tempBool = PlayerPrefs.GetInt("lockitem_" + _optim_.info[i].itemIndex, 0) == 1 ? true : false;
            if (tempBool)
                count++;

        }

        return count;
    }

    public void CheckSlimesLockItems(Optim_Select _optim_, out int totalActiveLockItems, out int availableItems)
    {
        totalActiveLockItems = 0;
        availableItems = 0;

        for (int i = 0; i < _optim_.info.Count; i++)
        {
            if (!_optim_.info[i].IsEnableItem)
                continue;

            if (!_optim_.info[i].IsEnableLockItem)
                continue;

            if (!_optim_.info[i].lockOnStart)
                continue;

            // The total is counted before the pref check, so three qualifying entries with two
            // flagged give outputs of 3 and 2.
            totalActiveLockItems++;

            tempBool = PlayerPrefs.GetInt("lockitem_" + _optim_.info[i].itemIndex, 0) == 1 ? true : false;
            if (tempBool)
                availableItems++;
        }
    }


}
