/*
 * Plays the game through touch and collision hooks. Holding the touch raises the player, and the
 * height tracks the score. Hitting the newest level appends another under Map, bonuses and items
 * change points and rocket mode, and a trap ends the game.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTest : GameTest
{
	/// <summary>
	/// Lists the names under Map that start with "Level"; the tests treat the last one as the
	/// newest.
	/// </summary>
	static string[] Levels() => Host.Find("Map").GetComponentsInChildren<Transform>().Select(t => t.name).Where(n => n.StartsWith("Level")).ToArray();

	[Fact]
	public void HoldingTheTouchRaisesThePlayerAndTheScoreAndEnteringALevelMakesTheNext()
	{
		StartGame();
		Fly(2f);
		int score = DataControl.Score;
		Assert.True(score >= 4);
		Assert.Equal(score, (int)Host.Find("Player").transform.position.y);
		Assert.Equal(score.ToString(), Find<Text>("ScoreText").text);

		string[] levels = Levels();
		Host.Hit(levels[0]);
		Assert.Equal(levels.Length + 1, Levels().Length);
		Assert.Equal(levels[0], DataControl.LevelName);
	}

	[Fact]
	public void ABonusAddsAPointAndAnItemStartsRocketModeUntilThreeBonuses()
	{
		StartGame();
		Fly(0.5f);
		int points = DataControl.BonusPoint;
		Host.Hit("Bonus");
		Assert.Equal(points + 1, DataControl.BonusPoint);
		Assert.Equal((points + 1).ToString(), Find<Text>("PointText").text);

		Host.Hit("ItemCol");
		float y = Host.Find("Player").transform.position.y;
		Host.Wait(1f);
		Assert.Equal("play", Find<Animator>("Rocket").trigger);
		Assert.True(Host.Find("Player").transform.position.y > y + 3f);
		Assert.True(Host.Find("BgmControl").GetComponent<AudioSource>().pitch > 1.5f);

		for (int i = 0; i < 3; i++)
		{
			Host.Hit("Bonus");
			Host.Wait(0.2f);
		}
		Assert.Equal("stop", Find<Animator>("Rocket").trigger);
	}

	[Fact]
	public void ATrapEndsTheGame()
	{
		StartGame();
		Fly(0.5f);
		Host.Hit("TrapCol");
		Host.Wait(1f);
		Assert.NotNull(Host.Find("GameOver"));
		Assert.Equal(1, Count("AudioSource.PlayOneShot damage"));
	}

	// Levels come by count (five of each, up to level five), never the same one twice running.
	[Fact]
	public void MapChoosesTheLevelByCountAndNeverTheSameTwiceRunning()
	{
		StartGame();
		for (int i = 0; i < 11; i++) Host.Hit(Levels().Last());
		string[] levels = Levels();
		Assert.Equal(12, levels.Length);
		for (int i = 0; i < levels.Length; i++)
		{
			// A name such as Level2_3 splits into stage 2 and variant 3. Indexes 0 to 4 are stage
			// 1, 5 to 9 are stage 2, and 10 and 11 are stage 3.
			string[] parts = levels[i].Substring(5).Split('_');
			Assert.Equal(i / 5 + 1, int.Parse(parts[0]));
			Assert.InRange(int.Parse(parts[1]), 1, 3);
			if (i > 0) Assert.NotEqual(levels[i - 1], levels[i]);
		}
		// LevelInfo joins stage and variant with 00, so Level3_2 gives 3002.
		Assert.Equal(int.Parse(levels[10].Substring(5).Replace("_", "00")), DataControl.LevelInfo);

		// A level of one kind is made again each time it comes.
		Host.Find("Map").GetComponent<Map>().levelCount[2] = 1;
		for (int i = 0; i < 2; i++) Host.Hit(Levels().Last());
		Assert.Equal(new[] { "Level3_1", "Level3_1" }, Levels().Skip(12));
	}
}
