/*
 * Base component for a UI item category, plus the per-item data shared by its entries. A subclass
 * overrides Load to fill gridItems. It uses FindAllItemsOnScene to collect the existing item views
 * into sceneObjects, and CreateMoreObjects to add views from sceneObjectPrefab when there are too
 * few. After that, SetGridSettings lays out the grid and RepositionScrollView resets the scroll.
 * The fe_ fields are inputs only for editor helper actions in subclasses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class Optim_Par : MonoBehaviour
{
	public string categoryName;
	
	[HideInInspector]
	public const int CountSpawnInFrame = 6;
	
	[Header("ResourceSpritesPath")]
	public string resourceSpritesPath;
	
	[Header("Objects On Scene")]
	public List<OptimPref_Par> sceneObjects;
	
	[Header("Scene Object Prefab")]
	public GameObject sceneObjectPrefab;
	
	[Header("Grid For Select Items")]
	
	public UIGrid gridItems;
	
	public UIGridSettings gridItemsSettings;
	
	public UIScrollView itemsScrollView;
	
	[Header("Sprite Size")]
	public int itemsSizeX;
	public int itemsSizeY;
	
	#region Editor
	[Header("For Editor")]
	public Sprite[] fe_sprites;
	public int fe_startPrice;
	public int fe_additionalPrice;
	public int[] fe_pricesArray;
	public GameObject[] fe_oldObjects;
	#endregion
	
	// Методы
	public virtual void Load()
	{
		
	}
	
	/// <summary>
	/// Starts a coroutine that calls the virtual Load right away and then waits once for the end of
	/// the frame.
	/// </summary>
	public void LoadCor()
	{
		StartCoroutine(Load_Cor());
	}
	
	IEnumerator Load_Cor()
	{
		Load();
		yield return new WaitForEndOfFrame();
	}
	
	/// <summary>
	/// Looks up the scroll view among the grid's parents when it is not assigned. It resets the
	/// position once now and once more at the end of the frame, after the grid has had a frame to
	/// lay out its children. Nothing happens if no scroll view is found.
	/// </summary>
	public void RepositionScrollView()
	{
		if (itemsScrollView == null)
		{
			itemsScrollView = gridItems.transform.GetComponentInParent<UIScrollView>();
		}
		
		if (itemsScrollView != null)
		{
			itemsScrollView.ResetPosition();
			
			StartCoroutine(ResetPositionScrollView_Cor());
		}
	}
	
	IEnumerator ResetPositionScrollView_Cor()
	{
		yield return new WaitForEndOfFrame();
		itemsScrollView.ResetPosition();
	}
	
	/// <summary>
	/// Rebuilds sceneObjects from the grid's direct children in their order, skipping children that
	/// have no OptimPref_Par.
	/// </summary>
	public virtual void FindAllItemsOnScene()
	{
		sceneObjects.Clear();
		
		for (int i = 0; i < gridItems.transform.childCount; i++)
		{
			OptimPref_Par optimPref_Par = gridItems.transform.GetChild(i).GetComponent<OptimPref_Par>();
			if (optimPref_Par != null)
			{
				sceneObjects.Add(optimPref_Par);
			}
		}
	}
	
	/// <summary>
	/// Appends count new instances of sceneObjectPrefab under the grid, so indexes in sceneObjects
	/// keep matching the item indexes.
	/// </summary>
	public virtual void CreateMoreObjects(int count)
	{
		for (int i = 0; i < count; i++)
		{
			GameObject newGO = GameObject.Instantiate(sceneObjectPrefab, gridItems.transform);
			
			sceneObjects.Add(newGO.GetComponent<OptimPref_Par>());
		}
	}
	
	/// <summary>
	/// Copies the stored layout onto an NGUI grid and enables it.
	/// </summary>
	public static void SetGridSettings(UIGrid grid, UIGridSettings settings)
	{
		grid.transform.localPosition = settings.positionGrid;
		grid.arrangement = settings.arrangement;
		grid.cellWidth = settings.cellWidth;
		grid.cellHeight = settings.cellHeight;
		grid.maxPerLine = settings.rowLimit;
		grid.enabled = true;
	}
}

/// <summary>
/// Per-item data shared by all categories. Subclasses copy it onto each item's view and lock
/// component.
/// </summary>
[System.Serializable]
public class OptimItemInfo_Par
{
	[Header("Enable")]
	public bool IsEnableItem;
	
	[Header("LockItem.cs")]
	public bool IsEnableLockItem = true;
	public TypeOfLock typeLock = TypeOfLock.Shop;
	public bool lockOnStart = true;
	public int price = 100;
	
	[Header("UI2dSprite")]
	public Sprite selectSprite;
	public string nameSprite;
	public string customPath;
	public bool isNew = false;
	
	public Pet.CurrencyType currencyType;
	public int itemIndex;
	public bool useGlobalLock;
}
