/*
 * Keeps the values for an ad-conversion ping after a purchase. Init stores the package name,
 * tracking id and conversion label on a singleton that is created on first use, then asks Unity
 * for the advertising id. CallbackAdvertisingId stores that id later. SendAdwordsPurchase puts all
 * four values into the conversion URL and starts CoroutineSend on the singleton, which waits for
 * the request, logs the outcome and disposes the request. Until Init has run and the id has
 * arrived, those values are still empty strings.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class PluginsControl : MonoBehaviour {

	#region singleton
	static PluginsControl inst = null;
	static Object lockObj = new Object();
	/// <summary>
	/// Lazy singleton with a double-checked lock: the first access creates the object through
	/// Factory.MakePluginsControlDontDestroy, and every later access returns that same object.
	/// </summary>
	static PluginsControl Inst
	{
		get {
			if(inst == null) {
				lock(lockObj) {
					if(inst == null) {
						inst = Factory.MakePluginsControlDontDestroy();
					}
				}
			}
			return inst;
		}
	}
	#endregion

	string packageName = string.Empty;
	string trakingId = string.Empty;
	string conversionLabel = string.Empty;
	string adId = string.Empty;

	public static void Init(string androidRecommend, string trakingId, string conversionLabel) {
		Inst.packageName = androidRecommend;
		Inst.trakingId = trakingId;
		Inst.conversionLabel = conversionLabel;
		Application.RequestAdvertisingIdentifierAsync(Inst.CallbackAdvertisingId);
	}

	public static string GetAdId() {
		return Inst.adId;
	}

	// Adwords 구매 전환 알림
	public static void SendAdwordsPurchase() {
		StringBuilder url = new StringBuilder();
		url.AppendFormat("http://www.googleadservices.com/pagead/conversion/{0}/?label={1}&bundleid={2}&rdid={3}&idtype=advertisingid", Inst.trakingId, Inst.conversionLabel, Inst.packageName, Inst.adId);
		Inst.StartCoroutine(Inst.CoroutineSend(new WWW(url.ToString())));
	}

	IEnumerator CoroutineSend(WWW www) {
		yield return www;
		Debug.Log("SendAdwordsPurchase: " + (www.error == null ? "sent" : www.error));
		www.Dispose();
	}

	/// <summary>
	/// A null id leaves adId as it was, which is an empty string if no id ever arrives.
	/// </summary>
	void CallbackAdvertisingId(string advertisingId, bool trackingEnabled, string error) {
		if (advertisingId != null) {
			adId = advertisingId;
		}
	}
}
