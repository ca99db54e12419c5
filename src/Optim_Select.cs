/*
 * Builds the item list for a selectable category at runtime, and offers editor actions that fill
 * info in bulk. Load_Cor gathers and hides the existing item views, then sizes the decorative
 * boards. It merges saved lock state from PlayerPrefs into info, seeding PlayerPrefs once per
 * category from a StreamingAssets text file. It then shows one view per enabled entry, with its
 * sprite, SelectLizun values and lock. Item setup is spread over frames, six items at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Pet;

public class Optim_Select : Optim_Par
{
	[Header("INFO")]
	public List<OptimItemInfo_Select> info;
	
	[Header("Boards")]
	public List<GameObject> listBoards;
	public UIGrid gridBoards;
	public UIGridSettings gridBoardsSettings;
	public int gridBoards_RowLimit = 1;
	public GameObject boardPrefab;
	/// <summary>
	/// Boards shown per enabled item, rounded up in CheckBoards.
	/// </summary>
	public float boardsPerSelectItem = 0.5f;
	
	#region Editor
	[Header("For Editor")]
	public int fe_mode;
	
	/// <summary>
	/// Nothing in this class reads or writes dict.
	/// </summary>
	private IDictionary<string, string[]> dict = new Dictionary<string, string[]>();
	#endregion
	
	// Методы
	public override void Load ()
	{
		StartCoroutine(Load_Cor());
	}
	
	/// <summary>
	/// Counts info entries with IsEnableItem set; disabled entries do not count toward boards.
	/// </summary>
	private int GetCountEnableItemsFromOptim()
	{
		int count = 0;
		for (int i = 0; i < info.Count; i++)
		{
			if (info[i].IsEnableItem)
			{
				count++;
			}
		}
		return count;
	}
	
	/// <summary>
	/// Makes the board count match the enabled items, then lays out the board grid. Example: 5
	/// enabled items at 0.5 gives CeilToInt(2.5) = 3. If only 2 boards exist, 1 is created; boards
	/// past index 2 are hidden.
	/// </summary>
	private void CheckBoards()
	{
		FindAllBoardsOnScene();
		
		int count = Mathf.CeilToInt(GetCountEnableItemsFromOptim() * boardsPerSelectItem);
		
		if (listBoards.Count < count)
		{
			CreateMoreBoards(count - listBoards.Count);
		}
		
		for (int i = 0; i < listBoards.Count; i++)
		{
			if (i < count)
			{
				listBoards[i].SetActive(true);
			}
			else
			{
				listBoards[i].SetActive(false);
			}
		}
		
		SetGridSettings(gridBoards, gridBoardsSettings);
	}
	
	/// <summary>
	/// Every view is hidden first, so a view whose entry is disabled stays hidden.
	/// </summary>
	private IEnumerator Load_Cor()
	{
		FindAllItemsOnScene();
		
		for (int i = 0; i < sceneObjects.Count; i++)
		{
			sceneObjects[i].gameObject.SetActive(false);
		}
		
		SetGridSettings(gridItems, gridItemsSettings);
		
		RepositionScrollView();
		
		// Boards
		CheckBoards();
		
		// The first load of a category, and only when it is not Crystal_Select, copies the text
		// file into PlayerPrefs. The flag is set at the end of this coroutine.
		int firstStart = PlayerPrefs.GetInt(categoryName + "_firststart", 0);
		
		if (firstStart == 0 && categoryName != "Crystal_Select")
		{
			LoadText();
		}
		
		for (int i = 0; i < info.Count; i++)
		{
			if (categoryName != "Crystal_Select")
			{
				// Saved row is comma-separated: field 2 is "True"/"False" for the lock and field 3
				// is the lock type. A row the table lacks reads as the entry's own lock settings.
				string[] array = PlayerPrefs.GetString("items_" + categoryName + "_" + i, ",," + info[i].IsEnableLockItem + "," + info[i].typeLock).Split(new char[]
				                                                                                {
					','
				});
				// A nonzero int stored under "<category>_<index>" clears the lock whatever the row
				// says. Otherwise only the exact text "True" keeps it locked.
				if (PlayerPrefs.GetInt(categoryName + "_" + i, 0) == 0)
				{
					if (array[2] == "True")
					{
						info[i].IsEnableLockItem = true;
					}
					else
					{
						info[i].IsEnableLockItem = false;
					}
				}
				else
				{
					info[i].IsEnableLockItem = false;
				}
				// Any value other than "Shop", including an empty field, gives a Simple lock.
				if (array[3] == "Shop")
				{
					info[i].typeLock = TypeOfLock.Shop;
				}
				else
				{
					info[i].typeLock = TypeOfLock.Simple;
				}
			}
			
			if (i < info.Count)
			{
				// Items are visited in order, so at most one view is missing at a time and one is
				// created.
				if (sceneObjects.Count <= i)
				{
					CreateMoreObjects(1);
				}
				
				// At i = 6, 12, 18 and so on, the grid is laid out and the coroutine waits for the
				// end of the frame. This spreads spawning and sprite loading over several frames.
				if (i != 0 && i % CountSpawnInFrame == 0)
				{
					gridItems.enabled = true;
					
					gridItems.Reposition();
					
					yield return new WaitForEndOfFrame();
				}
				
				if (info[i].IsEnableItem)
				{
					
					sceneObjects[i].gameObject.SetActive(true);
					
					(sceneObjects[i] as OptimPref_Select).iconNew.SetActive(info[i].isNew);
					
					UI2DSprite ui2dsprite = (sceneObjects[i] as OptimPref_Select).ui2dSprite;
					
					// A customPath is loaded as given and wins over nameSprite. nameSprite is
					// appended to resourceSpritesPath. If both are empty, the sprite already on
					// the view is kept.
					if (!string.IsNullOrEmpty(info[i].customPath))
					{
						ui2dsprite.sprite2D = ResourcesLoader.LoadSprite(info[i].customPath);
					}
					else if (!string.IsNullOrEmpty(info[i].nameSprite))
					{
						ui2dsprite.sprite2D = ResourcesLoader.LoadSprite(resourceSpritesPath + info[i].nameSprite);
					}
					
					// The size is forced only when both dimensions are set, so 0 keeps the view's
					// own size.
					if (itemsSizeX != 0 && itemsSizeY != 0)
					{
						ui2dsprite.width = itemsSizeX;
						ui2dsprite.height = itemsSizeY;
					}
					
					SelectLizun selectLizun = (sceneObjects[i] as OptimPref_Select).selectLizun;
					
					selectLizun.mode = info[i].mode;
					selectLizun.NUM = info[i].NUM;
					selectLizun.settingsNum = info[i].settingsNum;
					selectLizun.itemsNum = info[i].itemsNum;
					
					CustomCurrencyLI lockItem = (sceneObjects[i] as OptimPref_Select).lockItem;
					
					// The lock gets the category and the loop index i, not the entry's itemIndex,
					// so each item's lock is tied to its position in info.
					if (info[i].IsEnableLockItem)
					{
						lockItem.gameObject.SetActive(true);
						
						lockItem.categoryName = this.categoryName;
						lockItem.typeLock = info[i].typeLock;
						lockItem.currencyType = info[i].currencyType;
						lockItem.lockOnStart = info[i].lockOnStart;
						lockItem.useGlobalLock = info[i].useGlobalLock;
						lockItem.itemIndex = i;
						lockItem.price = info[i].price;
						
						lockItem.InitLockItem();
					}
					else
					{
						lockItem.gameObject.SetActive(false);
					}
				}
				else
				{
					sceneObjects[i].gameObject.SetActive(false);
				}
			}
			else
			{
				sceneObjects[i].gameObject.SetActive(false);
			}
		}
		
		PlayerPrefs.SetInt(categoryName + "_firststart", 1);
		
		SetGridSettings(gridItems, gridItemsSettings);
		
		RepositionScrollView();
		
		// Frees sprites from earlier loads that no view references any more.
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// New boards go under gridBoards and are appended, so indexes continue after the existing
	/// boards.
	/// </summary>
	public void CreateMoreBoards(int count)
	{
		for (int i = 0; i < count; i++)
		{
			GameObject newGO = GameObject.Instantiate(boardPrefab, gridBoards.transform);
			
			listBoards.Add(newGO);
		}
	}
	
	/// <summary>
	/// Treats every direct child of gridBoards as a board.
	/// </summary>
	private void FindAllBoardsOnScene()
	{
		listBoards.Clear();
		
		for (int i = 0; i < gridBoards.transform.childCount; i++)
		{
			listBoards.Add(gridBoards.transform.GetChild(i).gameObject);
		}
	}


	#region Editor
			
	/// <summary>
	/// Editor helper; copies sprites by index and still runs when sizes differ, stopping at the
	/// shorter of fe_sprites and info.
	/// </summary>
	[ContextMenu("Set_Sprites")]
	public void Set_Sprites()
	{
		if (info.Count != fe_sprites.Length)
		{
			Debug.LogError("Careful : Array sizes do not match");
		}
		
		for (int i = 0; i < fe_sprites.Length && i < info.Count; i++)
		{
			if (fe_sprites[i] != null)
			{
				info[i].selectSprite = fe_sprites[i];
			}
		}
	}
	
	/// <summary>
	/// Numbers the entries in sequence from the first entry's NUM. Example: if info[0].NUM is 5,
	/// the entries become 5, 6, 7 and so on. It needs at least one entry.
	/// </summary>
	[ContextMenu("Set_NUM")]
	public void Set_NUM()
	{
		int num = info[0].NUM;
		
		for (int i = 1; i < info.Count; i++)
		{
			num++;
			info[i].NUM = num;
		}
	}

	/// <summary>
	/// Same sequence as Set_NUM, applied to settingsNum.
	/// </summary>
	[ContextMenu("Set_settingsNum")]
	public void Set_settingsNum()
	{
		int num = info[0].settingsNum;
		
		for (int i = 1; i < info.Count; i++)
		{
			num++;
			info[i].settingsNum = num;
		}
	}
	
	[ContextMenu("Set_Mode")]
	public void Set_Mode()
	{
		for (int i = 0; i < info.Count; i++)
		{
			info[i].mode = fe_mode;
		}
	}
	
	/// <summary>
	/// Same sequence as Set_NUM, applied to itemIndex.
	/// </summary>
	[ContextMenu("Set_LockItemIndex")]
	public void Set_LockItemIndex()
	{
		int index = info[0].itemIndex;
		
		for (int i = 1; i < info.Count; i++)
		{
			index++;
			info[i].itemIndex = index;
		}
	}
	
	/// <summary>
	/// Linear prices. Example: start 100 and additional 50 give 100, 150, 200 and so on.
	/// </summary>
	[ContextMenu("Set_Prices_StartAndAdditional")]
	public void Set_Prices_StartAndAdditional()
	{
		for (int i = 0; i < info.Count; i++)
		{
			info[i].price = fe_startPrice + (fe_additionalPrice * i);
		}
	}
	
	/// <summary>
	/// Entries of 0 or less keep their current price.
	/// </summary>
	[ContextMenu("Set_PricesFromArray")]
	public void Set_PricesFromArray()
	{
		if (info.Count != fe_pricesArray.Length)
		{
			Debug.LogError("Careful : Array sizes do not match");
		}
		
		for (int i = 0; i < fe_pricesArray.Length; i++)
		{
			if (fe_pricesArray[i] > 0)
			{
				info[i].price = fe_pricesArray[i];
			}
		}
	}
	
	[ContextMenu("Set_LockItemType_Simple")]
	public void Set_LockItemType_Simple()
	{
		for (int i = 0; i < info.Count; i++)
		{
			info[i].typeLock = TypeOfLock.Simple;
		}
	}
	
	[ContextMenu("Set_LockItemType_Shop")]
	public void Set_LockItemType_Shop()
	{
		for (int i = 0; i < info.Count; i++)
		{
			info[i].typeLock = TypeOfLock.Shop;
		}
	}
	
	[ContextMenu("Set_CurrencyType_Money")]
	public void Set_CurrencyType_Money()
	{
		for (int i = 0; i < info.Count; i++)
		{
			info[i].currencyType = Pet.CurrencyType.Money;
		}
	}
	
	[ContextMenu("Set_CurrencyType_Crystals")]
	public void Set_CurrencyType_Crystals()
	{
		for (int i = 0; i < info.Count; i++)
		{
			info[i].currencyType = Pet.CurrencyType.Crystals;
		}
	}
	
	/// <summary>
	/// Builds info from older scene objects. If the counts differ, info is replaced with new
	/// default entries, one per old object, and all existing data is discarded. Null slots keep
	/// their defaults. An object with no lock child gets its lock disabled.
	/// </summary>
	[ContextMenu("Set_CopySettingsFromOldObjects")]
	public void Set_TryCopySettingsFromOldObjects()
	{
		if (info.Count != fe_oldObjects.Length)
		{
			info = new List<OptimItemInfo_Select>();
			
			for (int i = 0; i < fe_oldObjects.Length; i++)
			{
				info.Add(new OptimItemInfo_Select());
			}
		}
		
		for (int i = 0; i < fe_oldObjects.Length && i < info.Count; i++)
		{
			if (fe_oldObjects[i] != null)
			{
				info[i].IsEnableItem = fe_oldObjects[i].activeSelf;
				
				UI2DSprite ui2dsprite = fe_oldObjects[i].GetComponent<UI2DSprite>();
				
				if (ui2dsprite != null)
				{
					info[i].selectSprite = ui2dsprite.sprite2D;
				}
				
				SelectLizun selectLizun = fe_oldObjects[i].GetComponent<SelectLizun>();
				
				if (selectLizun != null)
				{
					info[i].mode = selectLizun.mode;
					info[i].NUM = selectLizun.NUM;
					info[i].settingsNum = selectLizun.settingsNum;
					info[i].itemsNum = selectLizun.itemsNum;
				}
				else
				{
					Debug.LogError("SelectLizun  Dont found");
				}
				
				CustomCurrencyLI lockItem = fe_oldObjects[i].GetComponentInChildren<CustomCurrencyLI>(true);
				
				if (lockItem != null)
				{
					info[i].IsEnableLockItem = lockItem.gameObject.activeSelf;
					
					info[i].typeLock = lockItem.typeLock;
					info[i].itemIndex = lockItem.itemIndex;
					info[i].lockOnStart = lockItem.lockOnStart;
					info[i].useGlobalLock = lockItem.useGlobalLock;
					info[i].price = lockItem.price;
				}
				else
				{
					info[i].IsEnableLockItem = false;
					Debug.Log("LockItem  Dont found");
				}
			}
		}
	}
	
	/// <summary>
	/// Stores each assigned sprite's asset name, which Load_Cor later loads from
	/// resourceSpritesPath.
	/// </summary>
	[ContextMenu("Set_SpriteNames")]
	public void Set_SpriteNames()
	{
		for (int i = 0; i < info.Count; i++)
		{
			if (info[i].selectSprite != null)
			{
				info[i].nameSprite = info[i].selectSprite.name;
			}
		}
	}
	
	[ContextMenu("Set_DeleteAllSprites")]
	public void Set_DeleteAllSprites()
	{
		for (int i = 0; i < info.Count; i++)
		{
			info[i].selectSprite = null;
		}
	}
	
	/// <summary>
	/// Loads every configured sprite path, so a bad path shows up as a failed load.
	/// </summary>
	[ContextMenu("CheckAllSprites")]
	public void CheckAllSprites()
	{
		for (int i = 0; i < info.Count; i++)
		{
			if (!string.IsNullOrEmpty(info[i].customPath))
			{
				ResourcesLoader.LoadSprite(info[i].customPath);
			}
			else if (!string.IsNullOrEmpty(info[i].nameSprite))
			{
				ResourcesLoader.LoadSprite(resourceSpritesPath + info[i].nameSprite);
			}
		}
	}

	/// <summary>
	/// Blocks the main thread until the request finishes; on failure no content is returned.
	/// </summary>
	string ReadFileFromStreamingAsset(string file_name)
	{
		using WWW www = new WWW(file_name);
		while (!www.isDone);

		if (www.error == null)
		{
			return www.text;
		}
		else
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// Reads "&lt;category&gt;.txt" from StreamingAssets. Each line with at least two comma fields
	/// is stored whole under "items_&lt;field0&gt;_&lt;field1&gt;". Load_Cor reads these keys per
	/// index, so field 1 must be the item index. A missing or unreadable file stores nothing.
	/// </summary>
	private void LoadText()
	{
		string path = System.IO.Path.Combine(Application.streamingAssetsPath, this.categoryName + ".txt");
		string text = ReadFileFromStreamingAsset(path).Replace("\r\n", "\n");
		string[] array = text.Split(new char[]
		                            {
			'\n'
		});
		for (int i = 0; i < array.Length; i++)
		{
			string[] array2 = array[i].Split(new char[]
			                                 {
				','
			});
			if (array2.Length < 2)
			{
				continue;
			}
			PlayerPrefs.SetString(string.Concat(new string[]
			                                    {
				"items_",
				array2[0],
				"_",
				array2[1]
			}), array[i]);
		}
		PlayerPrefs.Save();
	}

	#endregion
}

/// <summary>
/// Adds the values that Load_Cor copies onto each view's SelectLizun.
/// </summary>
[System.Serializable]
public class OptimItemInfo_Select : OptimItemInfo_Par
{
	public int NUM;
	public int settingsNum;
	[Header("SelectLizun.cs")]
	public int mode = 1;
	public int itemsNum = -1;
}

[System.Serializable]
public class UIGridSettings
{
	public Vector3 positionGrid;
	public UIGrid.Arrangement arrangement;
	public float cellWidth;
	public float cellHeight;
	/// <summary>
	/// Becomes the grid's maxPerLine.
	/// </summary>
	public int rowLimit = 2;
}
