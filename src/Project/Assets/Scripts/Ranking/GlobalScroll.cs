/*
 * Builds the global ranking slots from the stored rank data and the player's global rank, when
 * rank data exists.
 */
using UnityEngine;
using LitJson;

public class GlobalScroll : RankScroll
{
	void Start()
	{
		if (DataControl.RankData == null)
		{
			return;
		}
		JsonData data = DataControl.RankData["GLOBAL_RANK"];
		int myRank = System.Convert.ToInt32(DataControl.RankData["MY_GLOBAL_RANK"].ToString());
		MakeSlot(ref data, myRank);
	}
}
