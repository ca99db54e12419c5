/*
 * A selectable shop entry. OnEnable works out whether the item is locked and tints its sprite to
 * match. SelectThis either forwards the item's type and itemIndex to the shop singleton or shows
 * the lock message.
 */
using UnityEngine;

public class Amaze_SelectItem : MonoBehaviour {
	[Header("Item Type")]
	public Amaze_SelectItem_Type itemType;

	[Header("Settings")]
	public int itemIndex; 
	public Color color;

	[Header("UI")]
	public Color colorUnlocked;
	public Color colorLocked;
	public UI2DSprite spriteBall;

	[Header("Unlock Settings")]
	public Amaze_SelectItem_LockType type;
	private bool isLocked;
	public float unlockValue;

	[Header("Is Select Item Sprite")]
	public GameObject selectedObj;

	//Set Is Selected
	public void SetIsSelected(bool _isSelected) {
		selectedObj.SetActive(_isSelected);
	}

	public void SelectThis() {
		if (!isLocked) {
			Amaze_Shop.Instance.SelectItem(itemType, itemIndex, false);
		} else {
			ShowLockText();
		}
	}

	//On Enable
	void OnEnable () {
		isLocked = CheckIsLock() ? true : false;
		spriteBall.color = isLocked == false ? colorUnlocked : colorLocked;
	}

	//Check For Is Lock
	bool CheckIsLock () {
		// Both lock types fall through to the final return, so every item is reported as unlocked.
		switch ( type) {
		case Amaze_SelectItem_LockType.None:
			break;
		case Amaze_SelectItem_LockType.LevelReached:
			break;
		}
		return false;
	}

	//Show Lock Text
	public void ShowLockText () {
		switch (type) {
		case Amaze_SelectItem_LockType.None:
			break;
		case Amaze_SelectItem_LockType.LevelReached:
			// Builds the message from two localized fragments with unlockValue between them.
			SimpleInformer.Instance.ShowInfo(LanguageTexts.Instance.GetText("ReachLevel_01") + "  " + unlockValue + "  " + LanguageTexts.Instance.GetText("ReachLevel_02"));
			break;
		}
	}
}
