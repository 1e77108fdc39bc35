/*
 * Checks the character draw from the game-over screen. The starting 200 points pay for one draw,
 * which counts once and unlocks a character outside slots 0 and 2 to 4. With 199 points nothing is
 * drawn or spent.
 */
using Xunit;

public class GachaTest : GameTest
{
	[Fact]
	public void TwoHundredPointsDrawACharacterThatCanBePlayed()
	{
		StartGame();
		FallToGameOver();
		Host.Click("MoveGetCharacter", "OnClickMove");
		Assert.Equal(0, DataControl.BonusPoint);
		Assert.Equal(1, DataControl.GachaCount);
		GetCharacter drawn = Host.Find("GetCharacter").GetComponent<GetCharacter>();
		// The slot index is the digits after the sprite name's first three characters, up to its
		// first underscore.
		int index = int.Parse(drawn.characterImage.sprite.name.Substring(3).Split('_')[0]);
		Assert.DoesNotContain(index, new[] { 0, 2, 3, 4 });
		Assert.True(DataControl.GetUsableCharacter(index));

		Host.Click("GetCharacter", "OnClickSelect");
		Assert.Equal(index, DataControl.SelectCharacter);
		Assert.NotNull(Host.Find("Game"));
	}

	[Fact]
	public void FewerPointsDrawNothing()
	{
		DataControl.BonusPoint = 199;
		StartGame();
		FallToGameOver();
		Host.Click("GameOver", "OnClickSelectCharacter");
		Host.Click("SelectCharacter", "OnClickGetCharacter");
		Assert.Null(Host.Find("GetCharacter"));
		Assert.Equal(199, DataControl.BonusPoint);
		Assert.Equal(0, DataControl.GachaCount);
	}
}
