/*
 * On click, loads the configured minigame scene additively, guarded by the shared minigameLoaded
 * flag, and relabels sibling UI text every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PaintPop_BtnGame : MonoBehaviour {

	public string scene;

	void OnClick()
	{
        // The shared flag blocks a second additive load until something else clears it.
        if (!BroGame.minigameLoaded)
        {
            BroGame.minigameLoaded = true;
            SceneManager.LoadScene(scene, LoadSceneMode.Additive);
            if(BroGame.Instance != null)
            {
                BroGame.Instance.DeleteObjectsInMiniGames();
            }
        }
    }

    void Update()
    {
        foreach (UILabel label in transform.parent.GetComponentsInChildren<UILabel>())
        {
            // Runs every frame over every label under the parent, replacing each LVL with the
            // string shown.
            label.text = label.text.Replace("LVL", "关卡");
        }
    }
}
