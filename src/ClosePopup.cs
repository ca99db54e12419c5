/*
 * Hides the assigned popup object when this object receives OnClick.
 */
using UnityEngine;

public class ClosePopup : MonoBehaviour {

    public GameObject popup;
    void OnClick()
    {
        popup.SetActive(false);
    }
}
