using System;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The host's part in tests: builds objects the way a scene holds them.</summary>
public static class SceneKit
{
    /// <summary>A new object kept inactive, so its components can be wired before Awake.</summary>
    public static GameObject Inactive(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>Adds a component and sets its fields before the object wakes.</summary>
    public static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
    {
        T c = go.AddComponent<T>();
        setup?.Invoke(c);
        return c;
    }

    /// <summary>An active object holding one wired component.</summary>
    public static T Make<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
    {
        GameObject go = Inactive(name, parent);
        T c = Add(go, setup);
        go.SetActive(true);
        return c;
    }

    /// <summary>The coin controller with the labels and reward dialogs it reads.</summary>
    public static RewardedVideoController Coins() => Make<RewardedVideoController>("RVC", r =>
    {
        r.noLockItems = true;
        r.currencyLabel = Make<UILabel>("coins");
        r.rewardAmountLabel = Make<UILabel>("reward");
        r.rewardAmountLabelFree = Make<UILabel>("rewardFree");
        r.rewardDialogUI = new GameObject("dialog"); r.rewardDialogUIFree = new GameObject("dialogFree");
        r.bonusDialogUI_Coin = new GameObject("bonusCoin"); r.bonusDialogUI_Crystal = new GameObject("bonusCrystal");
        LockDialogs(r);
    });

    /// <summary>The lock dialogs that every video's result closes.</summary>
    public static void LockDialogs(RewardedVideoController r)
    {
        r.simpleLockDialogUI = new GameObject("simpleLock"); r.shopLockDialogUI = new GameObject("shopLock"); r.noMoneyDialogUI = new GameObject("noMoney");
    }

    /// <summary>An achievements list holding one achievement of each type.</summary>
    public static void Achievements(params AchieveManager.TypeAchive[] types)
    {
        var achieves = new Achieve[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            AchieveManager.TypeAchive type = types[i];
            achieves[i] = Add<Achieve>(Inactive("Achieve"), x =>
            {
                x.type = type; x.levels = new float[] { 100 }; x.rewards = new[] { 1 };
                x.rewardAmount = Make<UILabel>("amount"); x.label = Make<UILabel>("label");
                x.statusFill = Make<UI2DSprite>("fill"); x.btnGet = new GameObject("get"); x.dots = new GameObject[0];
            });
        }
        AchieveManager.Instance = Add<AchieveManager>(Inactive("Achievements"), m => { m.achieves = achieves; m.achieves_Daily = new Achieve[0]; });
    }
}
