/*
 * Editor tool, run from the Transfer context menu, that moves or copies a range of entries from
 * one Optim_Make list to another.
 */
using UnityEngine;
using System.Collections.Generic;


public class OptimTransfer : MonoBehaviour {
    [Header("From And To")]
    public Optim_Make optimFrom;
    public Optim_Make optimTo;
    public bool removeOld;

    [Header("Start index and count")]
    public int indexFrom;
    public int countItems;

   [ContextMenu("Transfer")]
    public void Transfer()
    {
        List<OptimItemInfo_Make> oiimList = new List<OptimItemInfo_Make>();
        // countItems acts as an end index: indexFrom 2 and countItems 5 take entries 2, 3 and 4,
        // stopping early at the end of the source.
        for (int i = indexFrom; i < countItems; i++)
        {
            if (i >= optimFrom.info.Count)
                break;

            oiimList.Add(optimFrom.info[i]);       

        }
        if (removeOld)
        {
            for (int i = 0; i < oiimList.Count; i++)
            {
                optimFrom.info.Remove(oiimList[i]);
            }            
        }
        // Entries are appended by reference, so without removeOld both lists share the same
        // objects.
        for (int i = 0; i < oiimList.Count; i++)
        {
            optimTo.info.Add(oiimList[i]);
        }


    }
}
