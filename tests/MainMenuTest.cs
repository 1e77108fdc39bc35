/*
 * Drives the main menu reached from the logo scene. The sound toggle survives a reset that keeps
 * PlayerPrefs, and recommend and like unlock characters three and four while their pages are
 * logged. The back key opens and closes a quit dialog that borrows the native ad. Ten plays bring
 * up a promotion before the banner shows.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainMenuTest : GameTest
{
	[Fact]
	public void StartButtonOpensAGameAndTheSoundSettingIsKept()
	{
		StartToMain();
		Host.Click("Main", "OnClickSoundButton");
		Assert.Equal("bt_sound_off", Find<Image>("SoundButtonImage").sprite.name);

		// Resetting everything but PlayerPrefs shows that the sound setting is stored, not only
		// held in the running scene.
		Engine.Reset(keepPlayerPrefs: true);
		Host.Setup();
		StartToMain();
		Assert.Equal("bt_sound_off", Find<Image>("SoundButtonImage").sprite.name);

		Host.Click("Main", "OnClickStartButton");
		Assert.NotNull(Host.Find("Game"));
		Assert.Null(Host.Find("Main"));
	}

	[Fact]
	public void RecommendAndLikeUnlockCharactersThreeAndFourAndMoreAppsOpensItsPage()
	{
		StartToMain();
		Host.Click("Main", "OnClickRecommend");
		Host.Click("Main", "OnClickLike");
		Host.Click("Main", "OnClickMoreApps");

		Assert.True(DataControl.GetUsableCharacter(3));
		Assert.True(DataControl.GetUsableCharacter(4));
		Assert.Equal(1, Count("OpenURL market://details?id=YOUR_ANDROID_PACKAGE"));
		Assert.Equal(1, Count("OpenURL http://moreapps.example/moreapps.php"));
	}

	[Fact]
	public void BackKeyOpensTheQuitDialogWithItsNativeAdClosesItAndQuits()
	{
		StartToMain();
		Assert.Equal(1, Count("AdView.Show"));

		Host.Key("Escape");
		Assert.NotNull(Host.Find("GameQuit"));
		// While the dialog is open the native ad shares its parent. Closing the dialog moves the
		// ad back under AdControl.
		Assert.Same(Host.Find("GameQuit").transform.parent, Host.Find("FacebookNativeAd").transform.parent);

		Host.Key("Escape");
		Host.Wait(0.1f);
		Assert.Null(Host.Find("GameQuit"));
		Assert.Equal("AdControl", Host.Find("FacebookNativeAd").transform.parent.name);

		Host.Key("Escape");
		Host.Click("GameQuit", "OnClickQuit");
		Host.Wait(0.5f);
		Assert.True(Engine.HasQuit);
	}

	[Fact]
	public void ThePromotionOpensAfterTenPlaysAndItsClickOpensTheLink()
	{
		DataControl.PlayCount = 10;
		StartToMain();
		Host.Wait(0.2f);
		Assert.NotNull(Host.Find("JalterenGameAds"));
		Assert.Equal(0, Count("AdView.Show"));

		Host.Click("JalterenGameAds", "OnClickAds");
		Host.Wait(0.1f);
		Assert.Null(Host.Find("JalterenGameAds"));
		Assert.Equal(1, Count("OpenURL market://details?id=jetdog.promotion"));
		Assert.Equal(1, Count("AdView.Show"));
	}
}
