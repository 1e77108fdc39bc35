using UnityEngine;
using LitJson;

public class NetworkControl : MonoBehaviour {

	#region singleton
	static NetworkControl inst = null;
	static Object lockObj = new Object();
	static NetworkControl Inst
	{
		get {
			if(inst == null) {
				lock(lockObj) {
					if(inst == null) {
						inst = Factory.MakeNetworkControlDontDestroy();
					}
				}
			}
			return inst;
		}
	}
	#endregion

	string mainPath = "http://jetdog.game-server.example/";

	public static void SendRegist(NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		JsonData data = new JsonData ();
		data["OS"] = NetworkLib.GetOS();
		Inst.Send ("regist.php", data, resultDelegate, errorDelegate);
	}

	public static void SendGetEvent(string uid, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		Inst.SendUid ("getevent.php", uid, resultDelegate, errorDelegate);
	}

	public static void SendSetTimeEvent(string uid, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		Inst.SendUid ("settimeevent.php", uid, resultDelegate, errorDelegate);
	}

	public static void SendSetGiftEvent(string uid, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		Inst.SendUid ("setgiftevent.php", uid, resultDelegate, errorDelegate);
	}

	public static void SendSetSpecialEvent(string uid, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		Inst.SendUid ("setspecialevent.php", uid, resultDelegate, errorDelegate);
	}

	public static void SendGetRanking(string uid, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		Inst.SendUid ("getranking.php", uid, resultDelegate, errorDelegate);
	}

	public static void SendSetCharCount(string uid, int charCount, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		Inst.SendValue ("setcharcount.php", uid, "CHAR_COUNT", charCount, resultDelegate, errorDelegate);
	}

	public static void SendSetTapjoy(string uid, int point, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		Inst.SendValue ("settapjoy.php", uid, "POINT", point, resultDelegate, errorDelegate);
	}

	public static void SendSetFriendCount(string uid, int friendCount, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		Inst.SendValue ("setfriendcount.php", uid, "FRIEND_COUNT", friendCount, resultDelegate, errorDelegate);
	}

	public static void SendSetGachaCount(string uid, int gachaCount, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		Inst.SendValue ("setgachacount.php", uid, "GACHA_COUNT", gachaCount, resultDelegate, errorDelegate);
	}

	public static void SendHighScore(string uid, int score, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		Inst.SendValue ("highscore.php", uid, "SCORE", score, resultDelegate, errorDelegate);
	}

	public static void SendSetAdsId(string uid, string adsId, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		JsonData data = new JsonData ();
		data["UID"] = uid;
		data["OS"] = NetworkLib.GetOS();
		data["ADS_ID"] = adsId;
		Inst.Send ("setadsid.php", data, resultDelegate, errorDelegate);
	}

	public static void SendScore(string uid, int score, int character, int playCount, bool isBest, int bonusPoint, bool isContinue, int level, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		JsonData data = new JsonData ();
		data["UID"] = uid;
		data["SCORE"] = score;
		data["CHARACTER"] = character;
		data["PLAY_COUNT"] = playCount;
		data["IS_BEST"] = isBest;
		data["BONUS_POINT"] = bonusPoint;
		data["IS_CONTINUE"] = isContinue;
		data["LEVEL"] = level;
		Inst.Send ("score.php", data, resultDelegate, errorDelegate);
	}

	public static void SendFacebook(string uid, string fbId, string name, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		JsonData data = new JsonData ();
		data["UID"] = uid;
		data["FB_ID"] = fbId;
		data["NAME"] = name;
		Inst.Send ("facebook.php", data, resultDelegate, errorDelegate);
	}

	public static void SendFacebookInfo(string fbId, string myFbId, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		JsonData data = new JsonData ();
		data["FB_ID"] = fbId;
		data["MY_FB_ID"] = myFbId;
		Inst.Send ("facebookinfo.php", data, resultDelegate, errorDelegate);
	}

	public static void SendBuyDog(string uid, string store, string productId, string transactionId, string json, string signature, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		JsonData data = new JsonData ();
		data["UID"] = uid;
		data["OS"] = NetworkLib.GetOS();
		data["STORE"] = store;
		data["PRODUCT_ID"] = productId;
		data["TRANSACTION_ID"] = transactionId;
		data["JSON"] = json;
		data["SIGNATURE"] = signature;
		Inst.Send ("buydog.php", data, resultDelegate, errorDelegate);
	}

	public static void SendRestoreDogIos(string uid, string store, string payload, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		JsonData data = new JsonData ();
		data["UID"] = uid;
		data["STORE"] = store;
		data["PAYLOAD"] = payload;
		Inst.Send ("restoredogios.php", data, resultDelegate, errorDelegate);
	}

	void SendUid(string path, string uid, NetworkLib.ResultDelegateJsonData resultDelegate, NetworkLib.ResultDelegate errorDelegate) {
		JsonData data = new JsonData ();
		data["UID"] = uid;
		Send (path, data, resultDelegate, errorDelegate);
	}

	void SendValue(string path, string uid, string key, int value, NetworkLib.ResultDelegateJsonData resultDelegate, NetworkLib.ResultDelegate errorDelegate) {
		JsonData data = new JsonData ();
		data["UID"] = uid;
		data[key] = value;
		Send (path, data, resultDelegate, errorDelegate);
	}

	void Send(string path, JsonData data, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
		GameObject obj = PrefabControl.MakeNetworkLib(transform);
		if (obj != null) {
			NetworkLib networkLib = obj.GetComponent<NetworkLib>();
			networkLib.SetTimeOut(5);
			networkLib.Send (mainPath + path, data, resultDelegate, errorDelegate);
		} else if (errorDelegate != null) {
			errorDelegate();
		}
	}
}
