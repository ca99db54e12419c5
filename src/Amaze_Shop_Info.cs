/*
 * Per-tab shop data. The currentItemNum setter saves the index under a key built from the tab name
 * and then re-highlights the items. Init loads the saved index, defaulting to 0, and hands it to
 * the shop, which assigns it again.
 */
using UnityEngine;
using Amaze;

[System.Serializable]
public class Amaze_Shop_Info {
	public string name;
	public GameObject objectShop;
	private Amaze_SelectItem_Type type;
	public Amaze_SelectItem[] items;

	//Current Item Num
	private int __currentItemNum = -1;
	public  int currentItemNum {
		get {
			return __currentItemNum;
		}
		set {
			__currentItemNum = value;
			PlayerPrefs.SetInt("Amaze_Shop_"+name+"_CurrentItemNum", __currentItemNum);
			UpdateSelectedItem();
		}
	}

	//Init
	public void Init (Amaze_SelectItem_Type _type) {
		type = _type;
		currentItemNum = PlayerPrefs.GetInt("Amaze_Shop_"+name+"_CurrentItemNum", 0);
		Amaze_Shop.Instance.SelectItem(type, currentItemNum, true);
	}

	//Update Selected Item
	public void UpdateSelectedItem () {
		for (int i = 0; i < items.Length; i++) {
			items[i].SetIsSelected(false);
		}
		// An index past the end of items leaves nothing highlighted.
		if (currentItemNum < items.Length) {
			items[currentItemNum].SetIsSelected(true);
		}
	}

	//Shop Set Active
	public void ShopSetActive (bool _active) {
		objectShop.SetActive (_active);
	}
}
