/*
 * Runs the in-game shop for glass skins, drop colours and line colours. Each HG_Shop_Info entry is
 * one tab whose saved selection is loaded at Start and applied through SelectItem, which forwards
 * the choice to the water, glass or drawing singleton. Opening the shop pauses time and turns off
 * play and drawing, remembering their previous state so closing can restore it. The index of the
 * last opened tab is saved and reopened next time.
 */
using System.Collections;
using UnityEngine;

public class HG_Shop : MonoBehaviour
{
    public static HG_Shop Instance;
    [Header("Shop")]
    public GameObject shopContainer;
    public UIScrollView shopScrollView;
    [Header("Shop Infos")]
    public HG_Shop_Info[] shopsInfos;

    private bool isActiveController = true;
    private bool isActiveDraw = true;

    private void Awake()
    {
        Instance = this;
    }
    private void Start()
    {
        Init();

        // Closing here restores the field defaults, which sets the controller's isStart to true
        // and enables drawing.
        ShopSetActive(false);
    }
    private void Init()
    {
        for (int i = 0; i < shopsInfos.Length; i++)
        {
            // Each array position is cast to the item type, so shopsInfos must be ordered like
            // HG_SelectItem_Type.
            shopsInfos[i].Init((HG_SelectItem_Type)i);
        }
    }
    [ContextMenu("FixSHopItems")]
    public void FixSHopItems()
    {
        for (int i = 0; i < shopsInfos.Length; i++)
        {
            for (int j = 0; j < shopsInfos[i].items.Length; j++)
            {
                shopsInfos[i].items[j].itemIndex = j;
                // Editor helper that renumbers every item and names it after its tab's type and
                // its position.
                shopsInfos[i].items[j].gameObject.name = "HG_" + (HG_SelectItem_Type)i + "_" + j;
            }
        }
    }

    public void SelectItem(HG_SelectItem_Type type, int index)
    {
        // The setter saves the index and refreshes the selection marks before the choice is
        // applied below.
        shopsInfos[(int)type].currentItemNum = index;

        switch (type)
        {
            case HG_SelectItem_Type.ColorDrop:
                HG_WaterController.Instance.SetColor(index);
                break;
            case HG_SelectItem_Type.GlassSkin:
                HG_Controller.Instance.glass.SetSkin(index);
                // Both glasses get the same skin, and SetSkin also saves that index under the
                // glass skin key.
                HG_Controller.Instance.glass2.SetSkin(index);
                break;
            case HG_SelectItem_Type.ColorLine:
                HG_Draw.Instance.SetColor(index);
                break;
        }
    }

    public void BtnOpenShop()
    {
        ShopSetActive(true);
        OpenShop(PlayerPrefs.GetInt("HG_Shop_LastShopIndex", 0));
    }
    public void OpenShop(int _index)
    {
        for (int i = 0; i < shopsInfos.Length; i++)
        {
            shopsInfos[i].ShopSetActive(false);
        }

        shopsInfos[_index].ShopSetActive(true);

        PlayerPrefs.SetInt("HG_Shop_LastShopIndex", _index);

        ResetScrollView();
        // The scroll view is reset now and again at the end of the frame; WaitForEndOfFrame still
        // fires while timeScale is 0.
        StartCoroutine(ResetScrollView_Cor());
    }
    public void ShopSetActive(bool _active)
    {
        shopContainer.SetActive(_active);
        // A timeScale of 0 pauses physics and scaled timers while the shop is open.
        Time.timeScale = _active ? 0 : 1;

        if (_active)
        {
            // The current play and drawing states are stored so that closing the shop can put them
            // back.
            isActiveController = HG_Controller.Instance.isStart;
            isActiveDraw = HG_Draw.Instance.isDrawEnabled;

            HG_Controller.Instance.isStart = false;
            HG_Draw.Instance.DrawSetEnable(false);
        }
        else
        {
            HG_Controller.Instance.isStart = isActiveController;
            HG_Draw.Instance.DrawSetEnable(isActiveDraw);
        }
    }

    public void OpenShop()
    {
        ShopSetActive(true);
    }
    public void CloseShop()
    {
        ShopSetActive(false);
    }

    private void ResetScrollView()
    {
        if (shopScrollView != null)
        {
            shopScrollView.ResetPosition();
        }
    }
    private IEnumerator ResetScrollView_Cor()
    {
        yield return new WaitForEndOfFrame();
        ResetScrollView();
    }

    public void OpenShop_GlassSkin()
    {
        OpenShop(0);
    }
    public void OpenShop_ColorDrop()
    {
        OpenShop(1);
    }
    public void OpenShop_ColorLine()
    {
        OpenShop(2);
    }
}
/// <summary>
/// One shop tab, holding its content object, tab button, item list and the selected item index,
/// which is saved per tab name.
/// </summary>
[System.Serializable]
public class HG_Shop_Info
{
    public string name;
    public GameObject objectShop;
    public HG_Shop_Tab tab;
    private HG_SelectItem_Type type;
    public HG_SelectItem[] items;

    private int __currentItemNum;
    public int currentItemNum
    {
        get
        {
            return __currentItemNum;
        }
        set
        {
            __currentItemNum = value;

            // The preference key is built from the tab name, so tabs with the same name would
            // share one saved selection.
            PlayerPrefs.SetInt("HG_Shop_" + name + "_CurrentItemNum", __currentItemNum);
            UpdateSelectedItem();
        }
    }
    public void Init(HG_SelectItem_Type _type)
    {
        type = _type;
        // The saved index passes through the setter, which writes it back and marks the item, and
        // then SelectItem applies it and sets it once more.
        currentItemNum = PlayerPrefs.GetInt("HG_Shop_" + name + "_CurrentItemNum", 0);

        HG_Shop.Instance.SelectItem(type, currentItemNum);
    }
    public void UpdateSelectedItem()
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i].SetIsSelected(false);
        }
        // An index past the end of the item list leaves every item unselected.
        if (currentItemNum < items.Length)
        {
            items[currentItemNum].SetIsSelected(true);
        }
    }
    public void ShopSetActive(bool _active)
    {
        objectShop.SetActive(_active);
        tab.TabSetActive(_active);
    }
}
