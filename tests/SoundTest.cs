/*
 * Plays an effect and a track by name and counts the logged plays. Both are then turned off and
 * the engine is reset keeping PlayerPrefs. Each count stays at one because nothing more plays.
 */
using UnityEngine;
using Xunit;

public class SoundTest : GameTest
{
	[Fact]
	public void EffectsAndMusicPlayByNameOnlyWhenOnAndOffIsKept()
	{
		Host.Wait(0.1f);
		SfxControl.Play("bonus");
		BgmControl.Play("main");
		Assert.Equal(1, Count("AudioSource.PlayOneShot bonus"));
		Assert.Equal(1, Count("AudioSource.Play main"));

		SfxControl.ToggleOnOff();
		BgmControl.ToggleOnOff();
		Engine.Reset(keepPlayerPrefs: true);
		Host.Wait(0.1f);
		SfxControl.Play("bonus");
		BgmControl.Play("main");
		Assert.Equal(1, Count("AudioSource.PlayOneShot bonus"));
		Assert.Equal(1, Count("AudioSource.Play main"));
	}
}
