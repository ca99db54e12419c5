/*
 * Forwards a click from either entry to BroSelect.LoadGame with this object's four set values.
 */
using UnityEngine;

public class SelectLizun : MonoBehaviour
{

    public int NUM;
    public int settingsNum;

    public int mode = 1;

    public int itemsNum = -1;

    void OnClick()
    {
        BroSelect.Instance.LoadGame(mode, NUM, settingsNum, itemsNum);
    }

    public void Click()
    {
        OnClick();
    }
}
