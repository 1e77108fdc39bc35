/*
 * Registers and scores players on the server through NetworkControl, then opens the ranking from
 * the main menu and reads its slots. The global and country lists run best first, ranked from 1,
 * with the player's own row marked. Friends appear only after a login. With a stopped server the
 * rank button opens the connection error.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RankingTest : GameTest
{
	[Fact]
	public void RankButtonFillsTheListsBestFirstAndBackReturnsToMain()
	{
		StartToMain();
		// A second player scores 50, and the player's own UID from start-up scores 7.
		NetworkControl.SendRegist(item => NetworkControl.SendHighScore(item["UID"].ToString(), 50));
		NetworkControl.SendHighScore(DataControl.UID, 7);
		Host.Wait(0.1f);

		Host.Click("Main", "OnClickRankButton");
		Host.Wait(0.1f);
		foreach (string list in new[] { "GlobalScroll", "CountryScroll" })
		{
			RankSlot[] slots = Host.Find(list).GetComponentsInChildren<RankSlot>();
			int[] scores = slots.Select(s => int.Parse(s.scoreText.text)).ToArray();
			// The server is shared by every test, so a list may hold rows from earlier tests.
			// Hence the checks ask for at least two rows and look only at friend-named rows.
			Assert.True(scores.Length >= 2);
			Assert.Equal(scores.OrderByDescending(s => s), scores);
			Assert.Equal(Enumerable.Range(1, slots.Length).Select(r => r.ToString()), slots.Select(s => s.rankText.text));
			RankSlot mine = Assert.Single(slots, s => s.myRank.activeSelf);
			Assert.Equal("Player " + DataControl.UID, mine.nameText.text);
			Assert.Equal("7", mine.scoreText.text);
		}
		Assert.Empty(Host.Find("FriendScroll").GetComponentsInChildren<RankSlot>());

		Host.Key("Escape");
		Assert.NotNull(Host.Find("Main"));
	}

	[Fact]
	public void AfterAFacebookLoginTheFriendListShowsTheFriendsBestFirst()
	{
		StartToMain();
		foreach (string[] friend in new[] { new[] { "100000000000003", "25" }, new[] { "100000000000002", "40" } })
			NetworkControl.SendRegist(item =>
			{
				NetworkControl.SendFacebook(item["UID"].ToString(), friend[0], "Friend " + friend[1]);
				NetworkControl.SendHighScore(item["UID"].ToString(), int.Parse(friend[1]));
			});
		FacebookControl.Login();
		Host.Wait(0.1f);

		// A reset that keeps PlayerPrefs carries the login into a fresh start before the ranking
		// opens.
		Engine.Reset(keepPlayerPrefs: true);
		Host.Setup();
		StartToMain();
		Host.Click("Main", "OnClickRankButton");
		Host.Wait(0.1f);
		string[] names = Host.Find("FriendScroll").GetComponentsInChildren<RankSlot>().Select(s => s.nameText.text).ToArray();
		Assert.Equal(new[] { "Friend 40", "Friend 25" }, names.Where(n => n.StartsWith("Friend")));
	}

	[Fact]
	public void WithoutAUidTheRankButtonOpensTheConnectionError()
	{
		// The stopped server leaves start-up without a UID.
		UseServer(StoppedServer());
		StartToMain();
		Host.Click("Main", "OnClickRankButton");
		Assert.NotNull(Host.Find("ConnectionError"));
		Assert.NotNull(Host.Find("Main"));
	}
}
