/*
 * Shop screen singleton. Awake publishes Instance so that each Amaze_Shop_Info, initialised from
 * Start, can call SelectItem back to restore its saved item. Each entry's position in shopsInfos
 * is cast to Amaze_SelectItem_Type, so the tab order must follow that enum. Showing the shop sets
 * timeScale to 0, hides the ball and pauses its move sound; hiding it restores time and the ball.
 * The last opened tab is kept in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using Amaze;

public class Amaze_Shop : MonoBehaviour {
	public static Amaze_Shop Instance;

	[Header("Shop")]
	public GameObject shopContainer;
	public UIScrollView shopScrollView;

	[Header("Shop Infos")]
	public Amaze_Shop_Info[] shopsInfos;

	#region UNITY
	//Awake
	void Awake () {
		Instance = this;
	}

	//Start
	void Start () {
		Init();
		// Closing the shop here also sets timeScale to 1 and marks the main controller as started.
		ShopSetActive(false);
	}

	//Init
	void Init () {
		for (int i = 0; i < shopsInfos.Length; i++) {
			shopsInfos [i].Init ((Amaze_SelectItem_Type)i);
		}
	}

	//Tools:FIX SHOP
	[ContextMenu("FixSHopItems")]
	public void FixSHopItems () {
		for (int j = 0; j < shopsInfos.Length; j++) {
			for (int i = 0; i < shopsInfos[j].items.Length; i++) {
				shopsInfos[j].items[i].itemIndex = i;
				shopsInfos[j].items[i].gameObject.name = "Amaze_" + ((Amaze_SelectItem_Type)j) + "_" + i.ToString();
			}
		}
	}
	#endregion

	#region SELECT ITEMS
	//Select Item
	public void SelectItem (Amaze_SelectItem_Type type, int index, bool isStartItit) {
		// Assigning currentItemNum saves the index and refreshes the highlight. Only Ball changes
		// game settings, and while isStartItit is true the ball and level colours are not
		// refreshed.
		shopsInfos [(int)type].currentItemNum = index;
		switch (type) {
		case Amaze_SelectItem_Type.Ball:
			Amaze_MainController.Instance.ballSettings.SetCurIndexSetting (index);

			if (!isStartItit) {
				Amaze_MainController.Instance.ball.UpdateBallSetting ();
				Amaze_MainController.Instance.levelController.UpdateColors ();
			}
			break;
		}
	}
	#endregion

	#region OPEN/CLOSE
	//Open Shop
	public void BtnOpenShop () {
		ShopSetActive(true);
		OpenShop(PlayerPrefs.GetInt ("Amaze_Shop_LastShopIndex", 0));
	}

	//Open Shop
	public void OpenShop (int _index) {
		for (int i = 0; i < shopsInfos.Length; i++) {
			shopsInfos [i].ShopSetActive (false);
		}
		shopsInfos [_index].ShopSetActive (true);

		PlayerPrefs.SetInt ("Amaze_Shop_LastShopIndex", _index);
		ResetScrollView();
		// The scroll reset runs once now and again after the frame ends. WaitForEndOfFrame does
		// not depend on timeScale, so it still fires while the shop has paused time.
		StartCoroutine (ResetScrollView_Cor ());
	}

	//Shop Set Active
	public void ShopSetActive (bool _active) {
		shopContainer.SetActive (_active);
		Time.timeScale = _active ? 0 : 1;

		if (_active) {
			Amaze_MainController.Instance.isStart = false;
			Amaze_MainController.Instance.ball.gameObject.SetActive (false);
			Amaze_MainController.Instance.ball.soundMove.Pause ();
		} else {
			Amaze_MainController.Instance.isStart = true;
			Amaze_MainController.Instance.ball.gameObject.SetActive (true);
		}
	}

	//Open Shop
	public void OpenShop () {
		ShopSetActive (true);
	}

	//Close Shop
	public void CloseShop () {
		ShopSetActive (false);
	}
	#endregion

	#region OTHER
	//Reset Scroll View
	void ResetScrollView () {
		if (shopScrollView != null) {
			shopScrollView.ResetPosition ();
		}
	}

	//Reset Scroll View (Cor)
	IEnumerator ResetScrollView_Cor () {
		yield return new WaitForEndOfFrame ();
		ResetScrollView ();
	}

	//Insert these methods to OnClick in UIButtons
	public void OpenShop_Balls () {
		OpenShop (0);
	}
	#endregion
}
