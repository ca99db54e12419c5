using UnityEngine;

/// <summary>
/// Отображает или скрывает индикатор
/// </summary>
public class AB_Indicator : MonoBehaviour {
	[Header("Indicator Icon")]
	public GameObject indicatorIcon;

	/// <summary>
	/// Repeats the subscription in case OnEnable ran before IndicatorController's Awake set
	/// Instance; OnEnable drops an earlier one first, so the handler is held once.
	/// </summary>
	private void Start()
	{
		OnEnable ();
	}

	private void OnEnable()
	{
		if(IndicatorController.Instance != null)
		{
			IndicatorController.Instance.OnUpdateIndicator -= UpdateIndicator;
			IndicatorController.Instance.OnUpdateIndicator += UpdateIndicator;
			// Only flags a refresh. The controller recounts in its LateUpdate.
			IndicatorController.Instance.UpdateIndicators(false);
		}
	}

	private void OnDisable()
	{
		if(IndicatorController.Instance != null)
		{
			IndicatorController.Instance.OnUpdateIndicator -= UpdateIndicator;
		}
	}

	public void UpdateIndicator(bool _isActive)
	{
		if(indicatorIcon != null)
		{
			indicatorIcon.SetActive(_isActive);
		}
	}
}
