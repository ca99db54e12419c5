/*
 * InnerTabs keeps a named group of InnerTab entries with one tab shown at a time, and remembers
 * the last opened index in PlayerPrefs under a key built from the group name. Each InnerTab
 * switches its objects and tab sprites, and when it is opened it asks its Optim_Par to load
 * through LoadCor.
 */
using UnityEngine;

[System.Serializable]
public class InnerTabs  {

    public string name;
    public InnerTab[] innerTab;

	public void Init()
    {
        if(innerTab.Length == 0)
            return;

        int lastOpenTabIndex = PlayerPrefs.GetInt("InnerTab_" + name + "_lastIndex", 0);

        // A stored index whose tab has no optimSelectInfo falls back to tab 0. A stored index past
        // the end is passed on unchanged and leaves every tab closed.
        if(lastOpenTabIndex < innerTab.Length && innerTab[lastOpenTabIndex].optimSelectInfo == null)
            OpenInnerTab(0);
        else
            OpenInnerTab(lastOpenTabIndex);
    }

    public void OpenInnerTab(int tabIndex)
    {
        for (int i = 0; i < innerTab.Length; i++)
        {
            innerTab[i].TabSetActive(false);
        }

        // An out-of-range index hides all tabs and leaves the saved index unchanged.
        if(tabIndex < innerTab.Length)
        {
            innerTab[tabIndex].TabSetActive(true);

            PlayerPrefs.SetInt("InnerTab_" + name + "_lastIndex", tabIndex);
        }
    }
}

[System.Serializable]
public class InnerTab  {
    public string name;

    [Header("Active")]

    public bool isTabActive;
    public GameObject[] tabGameObjects;
    public Optim_Par optimSelectInfo;

    [Header("Materials")]

    public Material[] materials;
    public string resourceSpritesPath;
    public string[] materialsName;

    [Header("TabSprite")]
    public UI2DSprite ui2dSpriteTab;
    public Sprite spriteOn;
    public Sprite spriteOff;

    public void TabSetActive(bool _isActive)
    {
        isTabActive = _isActive;
        
        for (int i = 0; i < tabGameObjects.Length; i++)
        {
            tabGameObjects[i].SetActive(_isActive); 
        }

        if(isTabActive && optimSelectInfo != null)
        {
            optimSelectInfo.LoadCor();
        }

        if(ui2dSpriteTab != null)
        {
            ui2dSpriteTab.sprite2D = _isActive ? spriteOn : spriteOff;
            
            if(ui2dSpriteTab.GetComponent<UIButton>() != null)
            {
                ui2dSpriteTab.GetComponent<UIButton>().normalSprite2D = _isActive ? spriteOn : spriteOff;
            }


        }


    }
}
