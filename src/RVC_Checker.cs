using UnityEngine;

//Script checks is there and RVC windows now, if yea then decrease camera depth. it is necceseary because if camera has big depth, it will be draw above rvc canvas
public class RVC_Checker : MonoBehaviour {

    public bool isEnabledRVC=false;
    public GameObject[] rvcWindows;


    [Header("Camera Settings")]
    public Camera slimeCamera;
    public float rvcDisabledDepth;
    public float rvcEnabledDepth;

    bool tempBool;


    /// <summary>
    /// Falls back to the main camera when none is assigned. Depth is set once here, then only when
    /// the state flips.
    /// </summary>
    void Start()
    {
        if (slimeCamera == null)
        {
            slimeCamera = Camera.main;
        }

        ChangeCameraDepth();

    }

    void ChangeCameraDepth()
    {
        slimeCamera.depth = (isEnabledRVC) ? rvcEnabledDepth : rvcDisabledDepth;
    }


    /// <summary>
    /// LateUpdate sees windows opened during this frame's Update.
    /// </summary>
    void LateUpdate()
    {
        tempBool = Check();
        if (tempBool != isEnabledRVC)
        {
            isEnabledRVC=tempBool;
            ChangeCameraDepth();
        }
    }


    /// <summary>
    /// Any single active window counts. activeSelf ignores whether parent objects are active.
    /// </summary>
    bool Check()
    {
        for (int i = 0; i < rvcWindows.Length; i++)
        {
            if (rvcWindows[i].activeSelf)
            {
                return true;
            }
        }
        return false;

    }

}
