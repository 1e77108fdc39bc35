/*
 * Shows one Audience Network interstitial on every third ShowValue call while an ad is loaded,
 * keeping the count in PlayerPrefs across restarts. LoadAd creates the ad after SetPid; the load
 * callback sets isLoad, and a failure disposes the ad. Once an ad has been shown, the next call
 * that does not show one disposes it and loads a fresh one through Reset.
 */
using UnityEngine;
using AudienceNetwork;

public class FacebookInterstitialAd : MonoBehaviour
{
	/// <summary>
	/// This is also the saved counter's default, so a fresh install with a loaded ad shows on its
	/// first call.
	/// </summary>
	private const int numberOfPlayToShowInterstitial = 3;

	private bool isShow = false;
	private InterstitialAd adView;
	private bool isLoad = false;
	private string pid = string.Empty;
	
	private const int achiveValue = 1;
	
	public void SetPid(string _pid){
		pid = _pid;
	}

	/*
	 * 광고 로딩
	 */
	public void LoadAd(){
		
		Debug.Log("FacebookInterstitialAd.LoadAd");
		if (adView == null) {
			// Create the interstitial unit with a placement ID (generate your own placement ID at developers.facebook.com)
			adView = new InterstitialAd(pid);
			
			// Register OnLoad and the OnFailedToReceiveAd delegates
			adView.Register(gameObject);
			adView.InterstitialAdDidLoad = InterstitialAdDidLoad;
			adView.InterstitialAdDidFailWithError = InterstitialAdDidFailWithError;
			
			// Start Loading the ad
			adView.LoadAd();
			Debug.Log("FacebookInterstitialAd.LoadAd LoadAd");
		}
	}

	public void ShowValue(int value){
		Debug.Log("FacebookInterstitialAd.ShowValue");
		if (!isAvailableShow(value)) {
			if(isShow)Reset();//시간을 날림
			return;
		}
		Show ();
	}
	
	public bool IsUse(){
		return !(adView==null) && isLoad;
	}

	public void Reset(){
		Debug.Log("FacebookInterstitialAd.Reset");
		if (isShow) {
			RemoveAdView();
			LoadAd ();
		}
	}

	/// <summary>
	/// Reached from ShowValue only with isLoad set, because isAvailableShow returns true only then.
	/// </summary>
	private void Show(){
		Debug.Log("FacebookInterstitialAd.Show");
		//광고 로드 되었는지 확인
		if(adView!=null && !isShow){
			isShow = true;
			//로드 되었을떄만 보여줌
			adView.Show();
			Debug.Log("FacebookInterstitialAd.Show Show");
		}
	}

	public void RemoveAdView(){
		Debug.Log("FacebookInterstitialAd.RemoveAdView");
		if (adView != null) {
			adView.Dispose ();
			adView = null;
			Debug.Log("FacebookInterstitialAd.RemoveAdView Dispose");
		}
		isLoad = false;
		isShow = false;
	}
	
	#region Delegate methods
	
	private void InterstitialAdDidLoad() {
		isLoad = true;
		Debug.Log("FacebookInterstitialAd.InterstitialAdDidLoad");
	}
	
	// Implement IABInterstitialAdDelegate.interstitialAdDidFailWithError
	private void InterstitialAdDidFailWithError(string error) {
		Debug.Log("FacebookInterstitialAd.InterstitialAdDidFailWithError:"+error);
		RemoveAdView ();
	}

	private void OnDestroy()
	{
		RemoveAdView ();
	}
	
	#endregion

	private bool isAvailableShow(int value){
		// A saved 2 gives 3, which with a loaded ad becomes 0 and shows an ad; the next calls give
		// 1 and 2. Without a loaded ad the count keeps rising.
		int n = PlayerPrefs.GetInt ("numberOfPlayToShowInterstitial", numberOfPlayToShowInterstitial) + 1;
		if (isLoad && n >= numberOfPlayToShowInterstitial) {
			n = 0;
		}
		PlayerPrefs.SetInt ("numberOfPlayToShowInterstitial", n);
		PlayerPrefs.Save ();
		return n == 0;
	}
}
