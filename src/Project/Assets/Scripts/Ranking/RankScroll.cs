/*
 * Base for the ranking lists. MakeSlot places one RankSlot prefab per JSON entry under this
 * transform, each 100 units below the previous one, and ClearSlot removes them all.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class RankScroll : MonoBehaviour
{
	List<GameObject> slotList = new List<GameObject>();
	float slotSize = 100.0f;
	
	/// <summary>
	/// Rank is index plus one. For example, the third entry (i = 2) goes at y = -200, shows rank 3
	/// and is marked as the player's own only if myRank is 3.
	/// </summary>
	protected void MakeSlot(ref JsonData data, int myRank)
	{
		int max = data.Count;
		for (int i = 0; i < max; i++)
		{
			GameObject slot = PrefabControl.MakeRankSlot(transform);
			slot.transform.localPosition = new Vector3(0.0f, -slotSize * i, 0.0f);
			slot.GetComponent<RankSlot>().SetInfo(i + 1, data[i], (i + 1) == myRank);
			slotList.Add(slot);
		}
	}
	
	protected void ClearSlot()
	{
		for (int i = 0; i < slotList.Count; i++)
		{
			PrefabControl.RemoveObject(slotList[i]);
		}
		slotList.Clear();
	}
}
