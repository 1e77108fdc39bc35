/*
 * Static helpers that each create a named prefab under the given parent through Factory.MakePrefab
 * and return the new GameObject. Popups go through MakePopup, which creates an Overlay before the
 * popup under the same parent and hands the overlay to the popup's script. The
 * GetCharacter-to-Item makers create only the prefab, with no overlay. The level and map makers
 * take the prefab name from the caller. Effects are created and, in the same call, passed to
 * Factory.RemovePrefab with a 1.0 second delay.
 */
using UnityEngine;

public class PrefabControl : MonoBehaviour
{
	/// <summary>
	/// Called on its own by SceneControl.MoveScene to cover the screen, and also by MakePopup.
	/// </summary>
	public static GameObject MakeOverlay(Transform parent)
	{
		return Factory.MakePrefab(parent, "Overlay");
	}

	/// <summary>
	/// Used, for example, by RankScroll.ClearSlot and AdControl.CloseNativeAd to delete objects
	/// made here.
	/// </summary>
	public static void RemoveObject(GameObject obj)
	{
		Factory.RemovePrefab(obj);
	}

	// 오버레이를 뒤에 깔고 팝업 생성
	static GameObject MakePopup<T>(Transform parent, string name, System.Action<T, GameObject> setOverlay) where T : Component
	{
		GameObject overlay = MakeOverlay(parent);
		GameObject obj = Factory.MakePrefab(parent, name);
		setOverlay(obj.GetComponent<T>(), overlay);
		return obj;
	}

	public static GameObject MakeGameOver(Transform parent)
	{
		return MakePopup<GameOver>(parent, "GameOver", (popup, overlay) => popup.overlay = overlay);
	}

	public static GameObject MakeContinue(Transform parent)
	{
		return MakePopup<Continue>(parent, "Continue", (popup, overlay) => popup.overlay = overlay);
	}

	public static GameObject MakeBuyPoint(Transform parent)
	{
		return MakePopup<BuyPoint>(parent, "BuyPoint", (popup, overlay) => popup.overlay = overlay);
	}

	public static GameObject MakeSelectCharacter(Transform parent)
	{
		return MakePopup<SelectCharacter>(parent, "SelectCharacter", (popup, overlay) => popup.overlay = overlay);
	}

	public static GameObject MakeNewRecord(Transform parent)
	{
		return MakePopup<NewRecord>(parent, "NewRecord", (popup, overlay) => popup.overlay = overlay);
	}

	public static GameObject MakeGameQuit(Transform parent)
	{
		return MakePopup<GameQuit>(parent, "GameQuit", (popup, overlay) => popup.overlay = overlay);
	}

	public static GameObject MakeJalterenGameAds(Transform parent)
	{
		return MakePopup<JalterenGameAds>(parent, "JalterenGameAds", (popup, overlay) => popup.overlay = overlay);
	}

	/// <summary>
	/// From here on, the prefab is created alone, with no overlay and no script wiring.
	/// </summary>
	public static GameObject MakeGetCharacter(Transform parent)
	{
		return Factory.MakePrefab(parent, "GetCharacter");
	}

	public static GameObject MakeConnectionError(Transform parent)
	{
		return Factory.MakePrefab(parent, "ConnectionError");
	}

	public static GameObject MakeNoticePoint(Transform parent)
	{
		return Factory.MakePrefab(parent, "NoticePoint");
	}

	public static GameObject MakeNoticeText(Transform parent)
	{
		return Factory.MakePrefab(parent, "NoticeText");
	}

	public static GameObject MakeMoveShop(Transform parent)
	{
		return Factory.MakePrefab(parent, "MoveShop");
	}

	public static GameObject MakeBubble(Transform parent)
	{
		return Factory.MakePrefab(parent, "Bubble");
	}

	public static GameObject MakeScoreInfo(Transform parent)
	{
		return Factory.MakePrefab(parent, "ScoreInfo");
	}

	public static GameObject MakePointInfo(Transform parent)
	{
		return Factory.MakePrefab(parent, "PointInfo");
	}

	public static GameObject MakeCharacterSlot(Transform parent)
	{
		return Factory.MakePrefab(parent, "CharacterSlot");
	}

	public static GameObject MakeRankSlot(Transform parent)
	{
		return Factory.MakePrefab(parent, "RankSlot");
	}

	public static GameObject MakeFacebookNativeAd(Transform parent)
	{
		return Factory.MakePrefab(parent, "FacebookNativeAd");
	}

	public static GameObject MakeNetworkLib(Transform parent)
	{
		return Factory.MakePrefab(parent, "NetworkLib");
	}

	public static GameObject MakeBestLine(Transform parent)
	{
		return Factory.MakePrefab(parent, "BestLine");
	}

	public static GameObject MakeFriendScore(Transform parent)
	{
		return Factory.MakePrefab(parent, "FriendScore");
	}

	public static GameObject MakeItem(Transform parent)
	{
		return Factory.MakePrefab(parent, "Item");
	}

	/// <summary>
	/// The prefab name comes from the caller, so any prefab that Factory.MakePrefab knows can be
	/// made through this method and the two map methods below.
	/// </summary>
	public static GameObject MakeLevel(Transform parent, string name)
	{
		return Factory.MakePrefab(parent, name);
	}

	public static GameObject MakeMapBG(Transform parent, string name)
	{
		return Factory.MakePrefab(parent, name);
	}

	public static GameObject MakeMapBGCloud(Transform parent, string name)
	{
		return Factory.MakePrefab(parent, name);
	}

	// 이펙트는 재생 후 삭제
	static GameObject MakeEffect(Transform parent, string name)
	{
		GameObject obj = Factory.MakePrefab(parent, name);
		Factory.RemovePrefab(obj, 1.0f);
		return obj;
	}

	public static GameObject MakeEffectBonus(Transform parent)
	{
		return MakeEffect(parent, "EffectBonus");
	}

	public static GameObject MakeEffectCrash(Transform parent)
	{
		return MakeEffect(parent, "EffectCrash");
	}

	public static GameObject MakeEffectLanding(Transform parent)
	{
		return MakeEffect(parent, "EffectLanding");
	}

	public static GameObject MakeEffectShoot(Transform parent)
	{
		return MakeEffect(parent, "EffectShoot");
	}

	public static GameObject MakeEffectWarning(Transform parent)
	{
		return MakeEffect(parent, "EffectWarning");
	}
}
