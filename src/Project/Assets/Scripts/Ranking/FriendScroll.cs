/*
 * Rebuilds the friend ranking from stored friend data. The player's rank is the 1-based position
 * of their Facebook id in that data, or 0 when it is missing. SetSlots does nothing before Start.
 */
using UnityEngine;
using LitJson;

public class FriendScroll : RankScroll
{
	bool isStart;
	
	void Start()
	{
		isStart = true;
		
		SetSlots();
	}
	
	public void SetSlots()
	{
		if (!isStart)
		{
			return;
		}
		
		ClearSlot();
		
		JsonData data = DataControl.GetFriendData();
		if (data == null)
		{
			return;
		}
		
		string userId = FacebookControl.GetUserId();
		int myRank = 0;
		int max = data.Count;
		for (int i = 0; i < max; i++)
		{
			int index = i + 1;
			if (data[i]["FB_ID"].ToString().Equals(userId))
			{
				myRank = index;
				break;
			}
		}
		MakeSlot(ref data, myRank);
	}
}
