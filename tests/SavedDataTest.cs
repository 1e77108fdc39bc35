/*
 * Saved values are stored encoded in PlayerPrefs and read back after a reset that keeps them.
 * Changing one stored value makes only that value read as its default.
 */
using UnityEngine;
using Xunit;

public class SavedDataTest : GameTest
{
	[Fact]
	public void KeptValuesReadBackAndATamperedOneReadsAsItsDefault()
	{
		DataControl.BestScore = 42;
		DataControl.BonusPoint = 321;
		DataControl.SetUsableCharacter(5);
		// The stored int differs from 42, so the score isn't kept in plain form.
		Assert.NotEqual("42", PlayerPrefs.GetInt("score_1").ToString());

		Engine.Reset(keepPlayerPrefs: true);
		Assert.Equal(42, DataControl.BestScore);
		Assert.Equal(321, DataControl.BonusPoint);
		Assert.True(DataControl.GetUsableCharacter(5));

		PlayerPrefs.SetInt("score_1", PlayerPrefs.GetInt("score_1") + 1);
		Engine.Reset(keepPlayerPrefs: true);
		Assert.Equal(0, DataControl.BestScore);
		Assert.Equal(321, DataControl.BonusPoint);
	}

	// A value kept only in memory, not in PlayerPrefs, reads back as it was set.
	[Fact]
	public void AnUnsavedValueReadsBackAsSet()
	{
		StringEncrypt unsaved = new StringEncrypt("0", "unsaved", false);
		unsaved.Set("abc");
		Assert.Equal("abc", unsaved.Get());
	}
}
