/*
 * Starts loading the scene named by levelName as soon as the object starts, after one frame end;
 * OnClick runs the same steps. When a LoadingScreen exists, it starts that screen's label
 * coroutine and passes it async.progress every frame until the load is done. Without a
 * LoadingScreen the load still goes ahead, but no progress is shown.
 */
using UnityEngine;
using System.Collections;

public class LoadSceneGame : MonoBehaviour {

    public string levelName;

    void Start()
    {
        OnClick();
    }

    void OnClick()
    {
        if (!string.IsNullOrEmpty(levelName))
        {
            StartCoroutine(LoadNewLevel());
        }
    }

    IEnumerator LoadNewLevel()
    {
        yield return new WaitForEndOfFrame();

        AsyncOperation async = Application.LoadLevelAsync(levelName);

        if (LoadingScreen.Instance)
        {
            StartCoroutine(LoadingScreen.Instance.LabelUpdate());

            while (!async.isDone)
            {
                LoadingScreen.Instance.UpdateProgress(async.progress);
                yield return null;
            }

            yield return async;
        }
    }

}
