using System;
using System.Collections;
using System.Text;
using UnityEngine;
using LitJson;

public class NetworkLib : MonoBehaviour {

	public delegate void ResultDelegate();
	public delegate void ResultDelegateJsonData(JsonData item);
	public delegate void ResultDelegateTexture(Texture2D texture);

	float timeOut = 5f;

	public static int GetOS() {
		return Application.platform == RuntimePlatform.IPhonePlayer ? 1 : 0;
	}

	public void SetTimeOut(float _timeOut) {
		timeOut = _timeOut;
	}

	public void Send(string url, JsonData data, ResultDelegateJsonData resultDelegate = null, ResultDelegate errorDelegate = null) {
		WWW www = new WWW(url, Encoding.UTF8.GetBytes(data.ToJson()));
		StartCoroutine(CoroutineSend(www, () => ResultJsonData(www, resultDelegate), errorDelegate));
	}

	public void Send(string url, ResultDelegateTexture resultDelegate = null, ResultDelegate errorDelegate = null) {
		WWW www = new WWW(url);
		StartCoroutine(CoroutineSend(www, () => ResultTexture(www, resultDelegate), errorDelegate));
	}

	IEnumerator CoroutineSend(WWW www, Func<bool> result, ResultDelegate errorDelegate) {
		float playTime = 0f;
		yield return null;
		while (!www.isDone && playTime < timeOut) {
			playTime += Time.deltaTime;
			yield return null;
		}

		if (!www.isDone || www.error != null || !result()) {
			Debug.Log("NetworkLib error: " + (www.isDone ? www.error : "time out"));
			if (errorDelegate != null) {
				errorDelegate();
			}
		}
		www.Dispose();
		Destroy(gameObject);
	}

	bool ResultJsonData(WWW www, ResultDelegateJsonData resultDelegate) {
		JsonData item;
		try {
			item = JsonMapper.ToObject(www.text);
		} catch (Exception) {
			return false;
		}
		if (resultDelegate != null) {
			resultDelegate(item);
		}
		return true;
	}

	bool ResultTexture(WWW www, ResultDelegateTexture resultDelegate) {
		if (resultDelegate != null) {
			resultDelegate(www.texture);
		}
		return true;
	}
}
