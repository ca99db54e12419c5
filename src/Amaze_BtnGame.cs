/*
 * Loads the configured minigame scene additively on click, with a static flag blocking a second
 * load, then removes other minigame objects.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Amaze_BtnGame : MonoBehaviour {

    public string scene;

    void OnClick() {
        if (BroGame.minigameLoaded)
            return;

        BroGame.minigameLoaded = true;
        SceneManager.LoadScene(scene, LoadSceneMode.Additive);
        if(BroGame.Instance!=null)
        BroGame.Instance.DeleteObjectsInMiniGames();
    }

}
