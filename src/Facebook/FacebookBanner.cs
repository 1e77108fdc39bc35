/*
 * Shows one Audience Network banner sized to the screen. SetPid must come before LoadAd, which
 * creates the AdView only once; Show places it a single time using GetHeight. A load failure while
 * active disposes the view and calls the error delegate if the banner had been shown; Remove stops
 * that reporting.
 */
using UnityEngine;
using AudienceNetwork;

public class FacebookBanner : MonoBehaviour
{
	public delegate void ResultDelegate ();
	private bool isOn = true;
	private AdView adView;
	private bool isShow = false;
	private FacebookBanner.ResultDelegate resultDelegateError;
	private string pid = string.Empty;
	
	public void SetPid(string _pid){
		pid = _pid;
	}

	/*
	 * 광고 로딩
	 */
	public void LoadAd(FacebookBanner.ResultDelegate _resultDelegateError)
	{
		resultDelegateError = _resultDelegateError;
		if (adView == null) {
			
			adView = new AdView (pid, GetAdSize());
			adView.Register (gameObject);
			
			adView.AdViewDidLoad = AdViewDidLoad;
			adView.AdViewDidFailWithError = AdViewDidFailWithError;
			
			adView.LoadAd ();
			Debug.Log("FacebookBanner.LoadAd LoadAd");
		} else {
			Debug.Log("FacebookBanner.LoadAd Already LoadAd");
		}
	}

	public void Show ()
	{
		Debug.Log("FacebookBanner.Show");
		if(adView!=null && !isShow){
			Debug.Log("FacebookBanner.Show Show");
			isShow = true;
			adView.Show(GetHeight ());
		}
	}

	public bool IsUse(){
		return !(adView==null);
	}

	public void Remove(){
		isOn = false;
		RemoveAdView ();
	}
	
	#region Delegate methods

	private void AdViewDidLoad()
	{
		Debug.Log("FacebookBanner.AdViewDidLoad");
	}

	private void AdViewDidFailWithError(string error)
	{
		Debug.Log("FacebookBanner.AdViewDidFailWithError:"+error);
		// isShow is read before RemoveAdView resets it, so the delegate fires only for a banner
		// that had been shown.
		if (isOn) {
			//로딩 실패시 나중에 로드
			bool tIsShow = isShow;
			RemoveAdView();
			if(tIsShow){
				resultDelegateError();
			}
		}
	}
	
	private void OnDestroy()
	{
		RemoveAdView ();
	}
	
	#endregion
	
	private void RemoveAdView(){
		Debug.Log("FacebookBanner.RemoveAdView");
		if (adView != null) {
			Debug.Log("FacebookBanner.RemoveAdView Dispose");
			if(!isShow){
				Debug.Log("FacebookBanner.RemoveAdView Show");
				//강제로 보여지게해서 배너가 사라지게 만듬
				adView.Show(GetHeight());
			}
			
			adView.Dispose();
			adView = null;
		}
		isShow = false;
	}

	/// <summary>
	/// Returns the converted screen height minus the 50 or 90 banner height, and this value is
	/// passed to AdView.Show.
	/// </summary>
	private double GetHeight(){
		double height = AudienceNetwork.Utility.AdUtility.convert (Screen.height);
		switch (GetAdSize()) {
		case AdSize.BANNER_HEIGHT_50:
			return height - 50;
		case AdSize.BANNER_HEIGHT_90:
			return height - 90;
		}
		return 0;
	}

	private AdSize GetAdSize(){
		// A screen of 1920 px at 480 dpi is 4.0 inches, which gives the 50-high banner; above 4.5
		// inches gives 90, and a dpi of 0 divides to infinity and also gives 90.
		float inches = Screen.height / Screen.dpi;
		if (inches > 4.5f) {
			return AdSize.BANNER_HEIGHT_90;
		} else {
			return AdSize.BANNER_HEIGHT_50;
		}
	}
}
