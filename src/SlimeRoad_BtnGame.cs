/*
 * Loads the named scene additively, with the static BroGame.minigameLoaded flag blocking repeat
 * loads, then asks BroGame to clear minigame objects.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SlimeRoad_BtnGame : MonoBehaviour
{
    public string scene;

    void OnClick()
    {
        if (!BroGame.minigameLoaded)
        {
            BroGame.minigameLoaded = true;
            SceneManager.LoadScene(scene, LoadSceneMode.Additive);
            if (BroGame.Instance != null)
            {
                BroGame.Instance.DeleteObjectsInMiniGames();
            }
        }
    }
}
