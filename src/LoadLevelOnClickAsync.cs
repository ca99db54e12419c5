using System.Collections;
using UnityEngine;

/// <summary>
/// Simple example script demonstrating how it's possible to create a loading screen using a coroutine.
/// </summary>

[AddComponentMenu("NGUI/Examples/Load Level On Click Async")]
public class LoadLevelOnClickAsync : MonoBehaviour
{
	/// <summary>
	/// Names the scene to load. The click does nothing when it is null or empty.
	/// </summary>
	public string levelName;

	void OnClick()
	{
		if (!string.IsNullOrEmpty(levelName)) StartCoroutine(LoadNewLevel());
	}

	/// <summary>
	/// This starts the loading screen's label coroutine next to the load. The yield holds this
	/// coroutine until the load completes.
	/// </summary>
	IEnumerator LoadNewLevel()
	{
		AsyncOperation async = Application.LoadLevelAsync(levelName);

		if (LoadingScreen.Instance)
			StartCoroutine(LoadingScreen.Instance.LabelUpdate());

		yield return async;
	}
}
