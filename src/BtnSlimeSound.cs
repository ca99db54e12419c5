/*
 * On click, passes NUM to BroGame.ChangeSlimeSound; SetActiveSoundIcon forwards an on/off state to
 * the Tab component on the same object.
 */
using UnityEngine;

public class BtnSlimeSound : MonoBehaviour {

    public int NUM;

    void OnClick()
    {
        BroGame.Instance.ChangeSlimeSound(this.NUM);
    }

    public void SetActiveSoundIcon(bool _isActive)
    {
        GetComponent<Tab>().TabSetActive(_isActive);
    }

}
