/*
 * A singleton, created on first use, that owns the game's Facebook ads: one banner, one
 * interstitial and two native ads, one for general use and one for game over. Init creates all
 * four once. The native ads start as prefab children of the singleton. ShowNative and
 * ShowNativeByGameOver move them under a scene transform, so they can be destroyed along with that
 * scene. IsUseNative and IsUseNativeByGameOver replace a destroyed ad with a new one, and the
 * Close methods remove the ad and load a replacement at once. The other static calls use the
 * fields directly, so they depend on Init having run.
 */
using UnityEngine;

public class AdControl : MonoBehaviour
{
	#region singleton
	static AdControl inst = null;
	static Object lockObj = new Object();
	static AdControl Inst
	{
		get {
			if(inst == null) {
				lock(lockObj) {
					if(inst == null) {
						inst = Factory.MakeAdControlDontDestroy();
					}
				}
			}
			return inst;
		}
	}
	#endregion

	string bannerPid = "YOUR_BANNER_PLACEMENT_ID";
	string interstitialPid = "YOUR_INTERSTITIAL_PLACEMENT_ID";
	string nativePid = "YOUR_NATIVE_PLACEMENT_ID";

	FacebookBanner banner;
	FacebookInterstitialAd interstitialAd;
	FacebookNativeAd nativeAd;
	FacebookNativeAd nativeAdByGameOver;

	bool isInit = false;

	public static void Init()
	{
		Inst.InitData();
	}

	void InitData()
	{
		// The isInit guard makes a second Init call do nothing, so no duplicate banner or
		// interstitial components are added.
		if (isInit) return;
		isInit = true;

		banner = gameObject.AddComponent<FacebookBanner>();
		banner.SetPid(bannerPid);
		banner.LoadAd(CallbackBannerError);

		interstitialAd = gameObject.AddComponent<FacebookInterstitialAd>();
		interstitialAd.SetPid(interstitialPid);
		interstitialAd.LoadAd();

		nativeAd = MakeNativeAd();
		nativeAdByGameOver = MakeNativeAd();
	}

	FacebookNativeAd MakeNativeAd()
	{
		FacebookNativeAd ad = PrefabControl.MakeFacebookNativeAd(transform).GetComponent<FacebookNativeAd>();
		ad.SetPid(nativePid);
		ad.LoadAd();
		return ad;
	}

	// 씬 이동으로 함께 사라진 광고는 새로 로드
	FacebookNativeAd CheckNativeAd(FacebookNativeAd ad)
	{
		// Unity's overloaded != treats a destroyed object as null, so an ad destroyed with its
		// scene is replaced here with a newly loaded one.
		return ad != null ? ad : MakeNativeAd();
	}

	// 로딩 실패시 다시 로드
	void CallbackBannerError()
	{
		banner.LoadAd(CallbackBannerError);
		banner.Show();
	}

	public static void ShowBanner()
	{
		Inst.banner.Show();
	}

	public static void ShowInterstitial(int score)
	{
		Inst.interstitialAd.ShowValue(score);
	}

	public static void ResetInterstitial()
	{
		Inst.interstitialAd.Reset();
	}

	public static bool IsUseNative()
	{
		Inst.nativeAd = Inst.CheckNativeAd(Inst.nativeAd);
		return Inst.nativeAd.IsUse();
	}

	public static bool IsUseNativeByGameOver()
	{
		Inst.nativeAdByGameOver = Inst.CheckNativeAd(Inst.nativeAdByGameOver);
		return Inst.nativeAdByGameOver.IsUse();
	}

	public static void ShowNative(Transform parent, Vector3 localPosition)
	{
		// Uses nativeAd as it is stored; only IsUseNative swaps in a new ad if the stored one was
		// destroyed.
		Inst.ShowNativeAd(Inst.nativeAd, parent, localPosition);
	}

	public static void ShowNativeByGameOver(Transform parent, Vector3 localPosition)
	{
		Inst.ShowNativeAd(Inst.nativeAdByGameOver, parent, localPosition);
	}

	public static void CloseNative()
	{
		Inst.nativeAd = Inst.CloseNativeAd(Inst.nativeAd);
	}

	public static void CloseNativeByGameOver()
	{
		Inst.nativeAdByGameOver = Inst.CloseNativeAd(Inst.nativeAdByGameOver);
	}

	public static void RemoveAd()
	{
		Inst.banner.Remove();
		Inst.interstitialAd.RemoveAdView();
		Inst.nativeAd.Remove();
		Inst.nativeAdByGameOver.Remove();
	}

	void ShowNativeAd(FacebookNativeAd ad, Transform parent, Vector3 localPosition)
	{
		Transform adTr = ad.transform;
		adTr.SetParent(parent);
		adTr.localPosition = localPosition;
		ad.Show();
	}

	/// <summary>
	/// Returns a newly loaded ad, so the caller's field never keeps pointing at the removed one.
	/// </summary>
	FacebookNativeAd CloseNativeAd(FacebookNativeAd ad)
	{
		ad.Remove();
		PrefabControl.RemoveObject(ad.gameObject);
		return MakeNativeAd();
	}
}
