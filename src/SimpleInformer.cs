/*
 * A singleton message box. The window starts hidden, ShowInfo opens it with the given text, and
 * BtnOk closes it. Instance is set in Awake, so callers can rely on it from Start onward.
 */
using UnityEngine;

public class SimpleInformer : MonoBehaviour {

    public static SimpleInformer Instance;

    public GameObject informerWindow;
    public UILabel labelInfo;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        informerWindow.SetActive(false);
    }

    public void ShowInfo(string _textInfo)
    {
        informerWindow.SetActive(true);
        labelInfo.text = _textInfo;
    }

    public void BtnOk()
    {
        informerWindow.SetActive(false);
    }

}
