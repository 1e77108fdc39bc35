/*
 * Builds the country ranking slots from the stored rank data and the player's country rank, when
 * rank data exists.
 */
using UnityEngine;
using LitJson;

public class CountryScroll : RankScroll
{
	void Start()
	{
		if (DataControl.RankData == null)
		{
			return;
		}
		JsonData data = DataControl.RankData["COUNTRY_RANK"];
		int myRank = System.Convert.ToInt32(DataControl.RankData["MY_COUNTRY_RANK"].ToString());
		MakeSlot(ref data, myRank);
	}
}
