/*
 * Collects play time while a game mode is active and, every saveTime seconds, adds the collected
 * seconds to both the permanent and the daily time-in-game achievements.
 */
using UnityEngine;


public class TimeCounter : MonoBehaviour
{
	public static TimeCounter Instance;
	public TimeCounterType type=TimeCounterType.None;
	public float saveTime;
	private float curTimer=0;
	/// <summary>
	/// Switching mode discards any time collected since the last report.
	/// </summary>
	public void ChangeType(TimeCounterType _newType)
	{
		type = _newType;
		curTimer = 0;
	}
	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		// With no mode set, the timer is frozen, so the time in between never counts.
		if (type == TimeCounterType.None) {
			return;
		}
		UpdateTimer ();
	}

	void UpdateTimer()
	{
		curTimer += Time.deltaTime;
		// Reports come in chunks: with saveTime 10 and frames summing to 10.02, both achievements
		// receive 10.02.
		if (curTimer < saveTime) {
			return;
		}
		// Without an AchieveManager the timer is not reset, so the time keeps growing and is
		// reported in one larger chunk once the manager appears.
		if (AchieveManager.Instance == null) {
			return;
		}
		// Every named mode credits the same two achievements; the mode only matters for whether
		// time is counted.
		switch (type) {
		case TimeCounterType.None:
			break;
		case TimeCounterType.InHelixGame:
			AchieveManager.Instance.AddLevel (AchieveManager.TypeAchive.TimeInGame, curTimer);
			AchieveManager.Instance.AddLevel (AchieveManager.TypeAchive.Daily_TimeInGame, curTimer);
			break;
		case TimeCounterType.InSlimeGame:
			AchieveManager.Instance.AddLevel (AchieveManager.TypeAchive.TimeInGame, curTimer);
			AchieveManager.Instance.AddLevel (AchieveManager.TypeAchive.Daily_TimeInGame, curTimer);
			break;
		case TimeCounterType.InSlimeHitGame:
			AchieveManager.Instance.AddLevel (AchieveManager.TypeAchive.TimeInGame, curTimer);
			AchieveManager.Instance.AddLevel (AchieveManager.TypeAchive.Daily_TimeInGame, curTimer);
			break;
		case TimeCounterType.InSlimeRoadGame:
			AchieveManager.Instance.AddLevel (AchieveManager.TypeAchive.TimeInGame, curTimer);
			AchieveManager.Instance.AddLevel (AchieveManager.TypeAchive.Daily_TimeInGame, curTimer);
			break;
		case TimeCounterType.InGameHG:
			AchieveManager.Instance.AddLevel (AchieveManager.TypeAchive.TimeInGame, curTimer);
			AchieveManager.Instance.AddLevel (AchieveManager.TypeAchive.Daily_TimeInGame, curTimer);
			break;
        case TimeCounterType.InPaintPopGame:
            AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.TimeInGame, curTimer);
            AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.Daily_TimeInGame, curTimer);
            break;
        case TimeCounterType.InSRGame:
            AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.TimeInGame, curTimer);
            AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.Daily_TimeInGame, curTimer);
            break;
        case TimeCounterType.InAmazeGame:
            AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.TimeInGame, curTimer);
            AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.Daily_TimeInGame, curTimer);
            break;
        default:
			break;
		}
		// Reset only after a report, so no collected time is counted twice.
		curTimer = 0;
	}
}
