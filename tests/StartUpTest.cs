/*
 * Loads the logo scene and checks start-up: a UID is registered, 30 offer-wall points join the
 * starting 200, Facebook initializes and the logo sound plays. With the server stopped,
 * registration waits until it points back at the live one.
 */
using TapjoyUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartUpTest : GameTest
{
	[Fact]
	public void LogoRegistersAUidCollectsTapjoyPointsAndMovesToMain()
	{
		Tapjoy.AwardCurrency(30);
		StartToMain();

		Assert.NotEqual("0", DataControl.UID);
		Assert.Equal(230, DataControl.BonusPoint);
		Assert.True(FacebookControl.IsInitialized());
		Assert.Equal(1, Count("OnInitialized: SUCCESS"));
		Assert.Equal(1, Count("AudioSource.PlayOneShot logo"));
	}

	[Fact]
	public void RegistrationIsTriedAgainUntilTheServerAnswers()
	{
		UseServer(StoppedServer());
		SceneManager.LoadScene("Logo");
		Host.Wait(1f);
		Assert.False(DataControl.IsRegistUID());

		UseServer(server);
		Host.Wait(0.2f);
		Assert.True(DataControl.IsRegistUID());
	}
}
