using UnityEngine;

public class PlatformObjectsActiavtor : MonoBehaviour
{
    [Header("Only Android")]
    public GameObject[] onlyAndroid;

    [Header("Only IOS")]
    public GameObject[] onlyIOS;

    void Awake()
    {
        bool setActiveOnlyAndroid = false;
        bool setActiveOnlyIOS = false;

        #if UNITY_ANDROID   
        setActiveOnlyAndroid = true;
        #endif     

        #if UNITY_IOS   
        setActiveOnlyIOS = true;
        #endif     
        
        foreach (GameObject go in onlyAndroid)
            go.SetActive(setActiveOnlyAndroid);

        foreach (GameObject go in onlyIOS)
            go.SetActive(setActiveOnlyIOS);
    }
}
