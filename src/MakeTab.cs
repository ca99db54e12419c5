/*
 * A tab button in the slime maker. A click reports tabIndex to SlimeMaker through the method that
 * matches type, and TabSetActive shows the tab as on or off.
 */
using UnityEngine;
using System.Collections.Generic;

public class MakeTab : MonoBehaviour {

    public enum TypeMakeTab { textures, colors, items }

    public int tabIndex = 0;
    public TypeMakeTab type;

    public GameObject container;
    public Optim_Make optim_Make;

    public Sprite spriteOn;
    public Sprite spriteOff;

    public List<LockItem> tabLockItems;

    /// <summary>
    /// Sets both the shown sprite and the UIButton normal sprite, so the button's normal state
    /// shows the same image. The container is shown or hidden to match. optim_Make loads only when
    /// the tab turns on.
    /// </summary>
    public void TabSetActive(bool isOn)
    {
        GetComponent<UI2DSprite>().sprite2D = isOn ? spriteOn : spriteOff;
        if (GetComponent<UIButton>() != null)
        {
            GetComponent<UIButton>().normalSprite2D = isOn ? spriteOn : spriteOff;
        }

        if (container != null)
        {
            container.SetActive(isOn);
        }

        if (isOn && optim_Make != null)
        {
            optim_Make.Load();
        }
    }

    /// <summary>
    /// Each of the three enum values maps to one ChangeTab method on the SlimeMaker singleton.
    /// </summary>
    void OnClick()
    {
        switch (type)
        {
            case TypeMakeTab.textures: SlimeMaker.Instance.ChangeTab_Textures(tabIndex); break;
            case TypeMakeTab.colors: SlimeMaker.Instance.ChangeTab_Colors(tabIndex); break;
            case TypeMakeTab.items: SlimeMaker.Instance.ChangeTab_Items(tabIndex); break;
        }
    }

}
