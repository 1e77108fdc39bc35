/*
 * Sends promotion requests to a promo server and fetches promotion images, through a singleton
 * created on first use that survives scene loads. Each JSON call builds a body with the OS and
 * game id, then passes it with the caller's success and error callbacks to a freshly made
 * NetworkLib object. Image fetches skip the JSON and use the given path as the whole address.
 */
using UnityEngine;
using LitJson;

public class ServiceControl : MonoBehaviour {

	#region singleton
	static ServiceControl inst = null;
	static Object lockObj = new Object();
	/// <summary>
	/// The factory creates the instance on first use; InitData only sets isInit, so nothing else is
	/// set up.
	/// </summary>
	static ServiceControl Inst
	{
		get {
			if(inst == null) {
				lock(lockObj) {
					if(inst == null) {
						inst = Factory.MakeServiceControlDontDestroy();
						Inst.InitData();
					}
				}
			}
			return inst;
		}
	}
	#endregion

	bool isInit = false;

	string mainPath = "http://ad.promo-server.example/";
	int gameId = 3;

	public static void Send_Promotion(string uid, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		JsonData data = new JsonData ();
		data["UID"] = uid;
		data["OS"] = NetworkLib.GetOS();
		data["GAME_ID"] = Inst.gameId;
		// The endpoint name is appended to mainPath, so it must be relative.
		Inst.Send ("promotion.php", data, resultDelegate, errorDelegate);
	}

	public static void Send_ClickPromotion(string clickGameId, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		JsonData data = new JsonData ();
		data["OS"] = NetworkLib.GetOS();
		data["SHOW_GAME_ID"] = Inst.gameId;
		data["CLICK_GAME_ID"] = clickGameId;
		Inst.Send ("clickpromotion.php", data, resultDelegate, errorDelegate);
	}

	public static void SendGetPromotionTexture(string path, NetworkLib.ResultDelegateTexture resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		Inst.Send (path, resultDelegate, errorDelegate);
	}

	void InitData() {
		if (!isInit) {
			isInit = true;
		}
	}

	void Send(string path, JsonData data, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		GameObject obj = PrefabControl.MakeNetworkLib(null);
		if (obj != null) {
			NetworkLib networkLib = obj.GetComponent<NetworkLib>();
			// JSON calls get a short 1.5 second timeout, while image downloads in the other
			// overload get 3 seconds.
			networkLib.SetTimeOut(1.5f);
			networkLib.Send (mainPath + path, data, resultDelegate, errorDelegate);
		} else {
			Destroy(obj);
			// If no NetworkLib object could be made, the error callback runs at once, before Send
			// returns.
			if (errorDelegate != null) {
				errorDelegate();
			}
		}
	}

	void Send(string path, NetworkLib.ResultDelegateTexture resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		GameObject obj = PrefabControl.MakeNetworkLib(transform);
		if (obj != null) {
			NetworkLib networkLib = obj.GetComponent<NetworkLib>();
			networkLib.SetTimeOut(3);
			networkLib.Send (path, resultDelegate, errorDelegate);
		} else {
			Destroy(obj);
			if (errorDelegate != null) {
				errorDelegate();
			}
		}
	}
}
