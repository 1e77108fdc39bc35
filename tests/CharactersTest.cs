/*
 * Opens the character screen from the game-over screen, drags the slot strip and clicks its select
 * and buy buttons. One test checks that an unpaid buy leaves a character locked and that choosing
 * an owned one changes the player's sprite. The other checks that selecting slots two to four
 * unlocks each of them.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CharactersTest : GameTest
{
	static void OpenCharacters()
	{
		StartGame();
		FallToGameOver();
		Host.Click("GameOver", "OnClickSelectCharacter");
		Host.Wait(0.1f);
	}

	// A finger scrolls the slots from the selected first character to another one.
	static void ScrollTo(int index)
	{
		// Each slot is 180 units wide and drags add up, so ScrollTo(5) then ScrollTo(1) lands on
		// slot 6. That is why the first test expects 6 to be selected.
		Host.Drag("Slots", -180f * index);
		Host.Wait(0.1f);
	}

	[Fact]
	public void AUsableCharacterPlaysAndALockedOneStaysLockedWhileUnpaid()
	{
		DataControl.SetUsableCharacter(6);
		OpenCharacters();
		ScrollTo(5);
		Assert.Equal("JJiny", Find<Text>("NameText").text);
		Host.Click("SelectCharacter", "OnClickSelect");
		Host.Click("SelectCharacter", "OnClickBuy");
		Host.Wait(0.1f);
		Assert.False(DataControl.GetUsableCharacter(5));
		Assert.NotNull(Host.Find("SelectCharacter"));

		ScrollTo(1);
		Assert.Equal("Bull", Find<Text>("NameText").text);
		Host.Click("SelectCharacter", "OnClickSelect");
		Assert.Equal(6, DataControl.SelectCharacter);
		Host.Wait(0.1f);
		Assert.Equal("dog6_front_suit(Clone)", Find<SpriteRenderer>("Player").sprite.name);
	}

	[Fact]
	public void FacebookLoginRatingAndLikingUnlockCharactersTwoThreeAndFour()
	{
		OpenCharacters();
		for (int index = 2; index <= 4; index++)
		{
			// Because drags add up, 2 then 1 then 1 visits slots 2, 3 and 4 in turn.
			ScrollTo(index == 2 ? 2 : 1);
			Assert.False(DataControl.GetUsableCharacter(index));
			Host.Click("SelectCharacter", "OnClickSelect");
			Host.Wait(0.2f);
			Assert.True(DataControl.GetUsableCharacter(index));
		}
		Assert.True(FacebookControl.IsLoggedIn());
		Assert.Equal(1, Count("OpenURL https://www.facebook.com/"));
	}
}
