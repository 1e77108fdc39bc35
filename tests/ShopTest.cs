/*
 * Opens the shop from the game-over screen with the starting 200 points and checks each way to
 * earn more. The 50-point gift pays only once, and the 30-point time bonus starts its count. A
 * point pack pays only when UnityPurchasing is set to pay, and the offer wall adds what Tapjoy
 * awarded.
 */
using System.Linq;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTest : GameTest
{
	static void OpenShop()
	{
		StartGame();
		FallToGameOver();
		Host.Click("GameOver", "OnClickShop");
		Host.Wait(0.1f);
	}

	static string Notice() => Find<Text>("NoticeText").text;

	[Fact]
	public void TheGiftBonusAddsItsPointsOnceThenHasExpired()
	{
		OpenShop();
		Assert.Equal("50", Find<BuyPoint>("BuyPoint").giftEventText.text);
		Host.Click("BuyPoint", "OnClickGift");
		Host.Wait(0.1f);
		Assert.Equal(250, DataControl.BonusPoint);
		Assert.Equal("250", Find<Text>("PointText").text);

		Host.Click("BuyPoint", "OnClickGift");
		Host.Wait(0.1f);
		Assert.Equal(250, DataControl.BonusPoint);
		Assert.Equal("EVENT BONUS HAS EXPIRED", Notice());
	}

	[Fact]
	public void TheTimeBonusAddsItsPointsAndStartsItsCount()
	{
		OpenShop();
		Host.Click("BuyPoint", "OnClickTime");
		Host.Wait(1.1f);
		Assert.Equal(230, DataControl.BonusPoint);
		// One second after the claim, the count reads six hours less a second.
		Assert.Equal("5:59:59", Find<BuyPoint>("BuyPoint").timeEventText.text);

		Host.Click("BuyPoint", "OnClickTime");
		Host.Wait(0.1f);
		Assert.Equal(230, DataControl.BonusPoint);
	}

	[Fact]
	public void APointPackAddsNothingUnpaidAndItsPointsWhenPaid()
	{
		OpenShop();
		// A buy puts one Overlay under Ui while it runs, and the count falls back once the buy
		// ends.
		int overlays = Overlays();
		Host.Click("BuyPoint", "OnClickBuySlot2");
		Assert.Equal(overlays + 1, Overlays());
		Host.Wait(0.1f);
		Assert.Equal(200, DataControl.BonusPoint);
		Assert.Equal(overlays, Overlays());

		UnityPurchasing.SetStorePays(true);
		Host.Click("BuyPoint", "OnClickBuySlot2");
		Host.Wait(0.1f);
		// Pack two adds 600, so 200 becomes 800.
		Assert.Equal(800, DataControl.BonusPoint);
		Assert.Equal("+ 600", Find<Text>("NoticePoint").text);
		Assert.Equal(1, Count("Tapjoy.TrackPurchase jetdog.buypoint_slot2"));
	}

	static int Overlays() => Host.Find("Ui").GetComponentsInChildren<Transform>().Count(t => t.name == "Overlay");

	[Fact]
	public void TheOfferWallAddsThePointsEarnedThere()
	{
		OpenShop();
		Tapjoy.AwardCurrency(40);
		Host.Click("BuyPoint", "OnClickTapjoy");
		Host.Wait(0.2f);
		Assert.Equal(240, DataControl.BonusPoint);
		Assert.Equal(1, Count("TJPlacement.ShowContent"));
	}
}
