/*
 * Keeps a static instance and switches containers. Start shows the game container with the webcam
 * view, and the Open methods keep the webcam and current photo containers mutually exclusive.
 */
using UnityEngine;

public class SelectScript : MonoBehaviour
{
    public static SelectScript Instance;

    public GameObject gameContainer;

    [Header("Other Containers")]
    public GameObject webCamContaner;
    public GameObject currentPhotoContaner;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        ShowGame();
    }

    public void ShowGame()
    {
        gameContainer.SetActive(true);

        OpenWebCamContainer();
    }

    public void OpenWebCamContainer()
    {
        webCamContaner.SetActive(true);
        currentPhotoContaner.SetActive(false);
    }

    public void OpenCurrentPhotoContainer()
    {
        webCamContaner.SetActive(false);
        currentPhotoContaner.SetActive(true);
    }
}
