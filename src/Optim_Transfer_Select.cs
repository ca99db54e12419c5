using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Editor tool that moves or copies a range of item entries from one selectable category to
/// another.
/// </summary>
public class Optim_Transfer_Select : MonoBehaviour
{
	[Header("From And To")]
	public Optim_Select optimFrom;
	public Optim_Select optimTo;
	public bool removeOld;
	
	[Header("Start index and count")]
	public int indexFrom;
	public int countItems;
	
	/// <summary>
	/// Takes entries from index indexFrom up to but not including index countItems, and stops at
	/// the end of the source list. Example: 2 and 5 take entries 2, 3 and 4. Both lists then hold
	/// the same entry objects unless removeOld takes them out of the source.
	/// </summary>
	[ContextMenu("Transfer")]
	public void Transfer()
	{
		List<OptimItemInfo_Select> infoTemp = new List<OptimItemInfo_Select>();
		
		for (int i = indexFrom; i < countItems; i++)
		{
			if (i >= optimFrom.info.Count)
			{
				break;
			}
			infoTemp.Add(optimFrom.info[i]);
		}
		
		if (removeOld)
		{
			for (int i = 0; i < infoTemp.Count; i++)
			{
				optimFrom.info.Remove(infoTemp[i]);
			}
		}
		
		for (int i = 0; i < infoTemp.Count; i++)
		{
			optimTo.info.Add(infoTemp[i]);
		}
	}
}
