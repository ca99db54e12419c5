/*
 * Takes screenshots of the game view. Each capture hides switchoffObjects, waits for the end of
 * the frame, reads the whole screen into a texture, and then shows the objects again.
 * CapturePicture hands that texture to UIScript and to BroSelect for mode 5 and counts photo
 * achievements. CaptureDonePicture encodes it as PNG, saves it under persistentDataPath, moves it
 * into pathStart and shows a toast. The isProcessing flag stops a capture from starting while one
 * is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class GameScript_Photo : MonoBehaviour {

    public static GameScript_Photo Instance;

    [SerializeField] public AudioClip captureSound;

    public bool canCapture = true;
    public GameObject toastPrefab;
    public string productName = string.Empty;
    string pathStart;
    public GameObject[] switchoffObjects;

    bool isProcessing = false;

    public UIButton btnTakePicture;

    #region Singleton
    /// <summary>
    /// Instance is assigned in Awake and Init runs here too, so the save folder exists before any
    /// capture.
    /// </summary>
    void Awake()
    {
        Instance = this;
        Init();
    }
    #endregion

    void Start()
    {
    }

    void Init()
    {
        // A fixed external-storage path. Directory.CreateDirectory throws if the folder cannot be
        // made, which would end Awake at this point.
        pathStart = "/mnt/sdcard/Pictures";

        if (!Directory.Exists(pathStart))
        {
            Directory.CreateDirectory(pathStart);
        }
    }

    /// <summary>
    /// The capture sound plays as the webcam stops. With no WebCamHandler nothing happens, and no
    /// sound plays either.
    /// </summary>
    public void StopCamera()
    {
        if (WebCamHandler.Instance)
        {
            WebCamHandler.Instance.StopWebCam();
            SoundPlayer.Instance.PlaySound(captureSound, 1f);
        }
    }

    public void StartCamera()
    {
        if (WebCamHandler.Instance)
        {
            WebCamHandler.Instance.StartWebCam();
        }
    }

    void SwitchOffObjects(bool active)
    {
        foreach (GameObject item in switchoffObjects)
        {
            item.SetActive(active);
        }
    }

    /// <summary>
    /// isProcessing blocks a second start until the coroutine clears it at its very end.
    /// </summary>
    public void CapturePicture()
    {
        if (!isProcessing)
        {
            isProcessing = true;
            StartCoroutine(TakeScreen());
        }
    }

    public IEnumerator TakeScreen()
    {
        SwitchOffObjects(false);

        SoundPlayer.Instance.PlaySound(captureSound, 1f);
        // ReadPixels copies from the frame just rendered, so this waits until the end of the
        // frame, after the hidden objects have left the image.
        yield return new WaitForEndOfFrame();

        // RGB24 drops alpha. Because mipmaps are on, Apply builds the mip chain as well as
        // uploading the pixels.
        var textureAtlas = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);

        textureAtlas.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        textureAtlas.Apply();

        // The same texture object goes to both UIScript and BroSelect, so it is not destroyed
        // here.
        UIScript.Instance.BasePhotoTexture(textureAtlas);
        BroSelect.Instance.LoadGame_Mode5(textureAtlas, true);

        if (AchieveManager.Instance != null)
        {
            AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.PhotoSlime, 1);
            AchieveManager.Instance.AddLevel(AchieveManager.TypeAchive.Daily_PhotoSlime, 1);
        }

        SwitchOffObjects(true);

        // The button's collider stays off for six more frame ends, and only after that is a new
        // capture allowed.
        btnTakePicture.GetComponent<BoxCollider>().enabled = false;

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        btnTakePicture.GetComponent<BoxCollider>().enabled = true;
        isProcessing = false;
    }

    public void CaptureDonePicture()
    {
        // On this path isProcessing is set inside the coroutine rather than before it is started.
        if (!isProcessing)
        {
            StartCoroutine(TakeScreenDoneCapture());
        }
    }

    public IEnumerator TakeScreenDoneCapture()
    {
        SwitchOffObjects(false);

        SoundPlayer.Instance.PlaySound(captureSound, 1f);
        isProcessing = true;
        yield return new WaitForEndOfFrame();

        var textureAtlas = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);

        textureAtlas.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        textureAtlas.Apply();
        // The PNG bytes are taken before the texture is destroyed, so only the byte array lives
        // on.
        byte[] bytes2 = textureAtlas.EncodeToPNG();
        Destroy(textureAtlas);


        string dateTime = System.DateTime.Now.ToString("yyyy-MM-dd-HHmmssfff");
        string prefix = productName;
        var filename = prefix + "_" + dateTime + ".png";
        // Filename carries productName and a timestamp to the millisecond, so two captures in one
        // second keep their own names.
        var ImagePath = Path.Combine(Application.persistentDataPath, filename);


        // The final file lands in pathStart; the copy under persistentDataPath is only a step
        // before the move.
        string destinationFile = pathStart + "/" + filename;
        try
        {
            // If the write left no file, the move is skipped, yet the toast below still names the
            // destination.
            System.IO.File.WriteAllBytes(ImagePath, bytes2);
            if (System.IO.File.Exists(ImagePath))
            {
                System.IO.File.Move(ImagePath, destinationFile);
            }
        }
        catch
        {
            // A failed save still frees the capture and shows the hidden objects again.
            isProcessing = false;
            SwitchOffObjects(true);
            throw;
        }

        MakeToast("Capture image at " + destinationFile);


        isProcessing = false;

        SwitchOffObjects(true);
    }

    /// <summary>
    /// Spawns a toast at the prefab's own position; toastPrefab must carry a Toast component.
    /// </summary>
    void MakeToast(string message)
    {
        GameObject toastObject = Instantiate(toastPrefab, toastPrefab.transform.position, Quaternion.identity) as GameObject;
        toastObject.GetComponent<Toast>().SetText(message);
    }
}
