/*
 * Plays games to their end and checks the continue and game-over screens. A new best is stored and
 * shown with a rank, and a continue costs points set by the score. An unpaid continue runs out
 * into the game-over screen, whose buttons lead on. The bonus buttons add points, and the
 * interstitial follows its own count. Bonus points start at 200 unless a test sets them first.
 */
using TapjoyUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameOverTest : GameTest
{
	[Fact]
	public void ANewBestIsSentKeptAndShownInTheNewRecord()
	{
		StartGame();
		Fly(1.5f);
		FallToGameOver();
		Host.Wait(0.5f);
		int best = DataControl.BestScore;
		Assert.True(best > 0);
		Assert.Equal(0, DataControl.Score);
		Assert.Equal(best.ToString(), Find<Text>("NewRecord").GetComponentInChildren<NewRecord>().scoreText.text);
		Assert.True(int.Parse(Host.Find("NewRecord").GetComponent<NewRecord>().rankText.text) >= 1);
		Assert.Equal(0, Count("InterstitialAd.Show YOUR_"));
	}

	[Fact]
	public void APaidContinueResumesAtTheSameHeightWithItsCostTaken()
	{
		StartGame();
		Fly(4f);
		Host.Wait(2f);
		// The cost is the score rounded down to tens, so a score of 37 costs 30 and the label
		// reads "200 / 30".
		int score = DataControl.Score, cost = 10 * (score / 10);
		Assert.True(score >= 10);
		Assert.Equal("200 / " + cost, Find<Continue>("Continue").pointText.text);

		Host.Click("Continue", "OnClickContinue");
		Host.Wait(0.1f);
		Assert.Equal(200 - cost, DataControl.BonusPoint);
		Assert.Equal(1, DataControl.ContinueCount);
		Assert.Equal(score, (int)Host.Find("Player").transform.position.y);
		Assert.Equal(score, DataControl.BestScore);
	}

	[Fact]
	public void UnpaidTheCountRunsOutToTheGameOverScreenWhoseButtonsLeadOn()
	{
		DataControl.BonusPoint = 5;
		StartGame();
		Fly(4f);
		Host.Wait(2f);
		Assert.NotNull(Host.Find("MoveShop"));
		Assert.Null(Host.Find("GameOver"));

		// Five points can't pay, so the count runs down; 12 more seconds is long enough for it to
		// close into the game-over screen.
		Host.Wait(12f);
		Assert.Null(Host.Find("Continue"));
		Assert.NotNull(Host.Find("GameOver"));
		Assert.Equal(5, DataControl.BonusPoint);
		Assert.True(DataControl.BestScore >= 10);

		Host.Click("GameOver", "OnClickRetry");
		Host.Wait(0.1f);
		Assert.Equal("0", Find<Text>("ScoreText").text);
		FallToGameOver();
		Host.Click("GameOver", "OnClickMain");
		Assert.NotNull(Host.Find("Main"));
	}

	[Fact]
	public void TheGameOverScreensTimeBonusAndOfferWallAddTheirPoints()
	{
		DataControl.BonusPoint = 100;
		StartGame();
		FallToGameOver();
		Host.Click("MoveTimeEventActive", "OnClickMove");
		Host.Wait(0.1f);
		// This is 100 plus the 30-point time bonus, after which the count shows six hours.
		Assert.Equal(130, DataControl.BonusPoint);
		Assert.Equal("6:00:00", Find<Text>("TimeText").text);

		Tapjoy.AwardCurrency(40);
		Host.Click("MoveTapjoy", "OnClickMove");
		Host.Wait(0.2f);
		Assert.Equal(170, DataControl.BonusPoint);
		Assert.Equal("170", Find<Text>("PointText").text);
	}

	// The interstitial comes at the first game over that is not a best, then at every third.
	[Fact]
	public void TheInterstitialShowsAtTheFirstGameOverThenEveryThirdNeverOnANewBest()
	{
		// These are running totals of shows. Games 0, 2, 3 and 4 end without a best, and game 1
		// flies to a new best. The first and fourth of the games without a best show the ad, so
		// the total goes 1, 1, 1, 1, 2.
		int[] shown = { 1, 1, 1, 1, 2 };
		StartGame();
		for (int game = 0; game < shown.Length; game++)
		{
			if (game == 1) Fly(1.5f);
			FallToGameOver();
			Assert.Equal(shown[game], Count("InterstitialAd.Show YOUR_"));
			Host.Click("GameOver", "OnClickRetry");
		}
	}
}
