/*
 * On click, asks the BroSelect singleton to open the tab given by this button's mode and tabIndex.
 */
using UnityEngine;

public class BtnInnerTab : MonoBehaviour {

    public int mode;
    public int tabIndex;

    void OnClick()
    {
        BroSelect.Instance.OpenTab(mode, tabIndex);
    }

}
