/*
 * Edits a hand-built rank JSON in two steps: pictures repeated within a list are blanked, and a
 * login renames the player's own entries.
 */
using LitJson;
using Xunit;

public class RankDataTest : GameTest
{
	[Fact]
	public void AnotherPlayersPictureShowsOnceAndALoginTakesTheOwnRanks()
	{
		DataControl.RankData = JsonMapper.ToObject(@"{""MY_DATA"":{""FB_ID"":""9"",""NAME"":""me"",""SCORE"":5},
			""MY_GLOBAL_RANK"":3,""MY_COUNTRY_RANK"":1,
			""GLOBAL_RANK"":[{""FB_ID"":""7""},{""FB_ID"":""7""},{""FB_ID"":""9""},{""FB_ID"":""9""},{""FB_ID"":""0""}],
			""COUNTRY_RANK"":[{""FB_ID"":""9""},{""FB_ID"":""8""},{""FB_ID"":""8""}]}");
		DataControl.RemoveRankDataSamePicture();
		JsonData data = DataControl.RankData;
		// A repeat of an earlier ID within a list becomes "0", but the player's own ID 9 is kept
		// both times.
		Assert.Equal(new[] { "7", "0", "9", "9", "0" }, Ids(data["GLOBAL_RANK"]));
		Assert.Equal(new[] { "9", "8", "0" }, Ids(data["COUNTRY_RANK"]));

		DataControl.UpdateRankDataByLogin("42");
		Assert.Equal("42", data["MY_DATA"]["FB_ID"].ToString());
		// Only the entry at the player's rank is renamed. Global rank 3 is index 2 and country
		// rank 1 is index 0, so the second 9 stays.
		Assert.Equal(new[] { "7", "0", "42", "9", "0" }, Ids(data["GLOBAL_RANK"]));
		Assert.Equal(new[] { "42", "8", "0" }, Ids(data["COUNTRY_RANK"]));
	}

	static string[] Ids(JsonData list)
	{
		string[] ids = new string[list.Count];
		for (int i = 0; i < ids.Length; i++) ids[i] = list[i]["FB_ID"].ToString();
		return ids;
	}
}
