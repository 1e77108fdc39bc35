using UnityEngine;

public class BgmControl : MonoBehaviour {

	#region singleton
	static BgmControl inst = null;
	static Object lockObj = new Object();
	static BgmControl Inst
	{
		get {
			if(inst == null) {
				lock(lockObj) {
					if(inst == null) {
						inst = Factory.MakeBgmControlDontDestroy();
						inst.InitData();
					}
				}
			}
			return inst;
		}
	}
	#endregion

	AudioSource audioSource;

	string defualtPath = "Sound/Bgm/";

	bool isOn;

	bool isInit = false;

	void InitData() {
		if (!isInit) {
			isInit = true;
			isOn = PlayerPrefs.GetInt("BgmControl") == 0 ? true : false;

			audioSource = gameObject.AddComponent<AudioSource>();
			audioSource.loop = true;
		}
	}

	void PlayBgm(string fileName) {
		if (!isOn) return;

		audioSource.clip = Resources.Load<AudioClip>(defualtPath + fileName);
		audioSource.Play();
	}

	void OnOff() {
		isOn = !isOn;
		PlayerPrefs.SetInt("BgmControl", isOn ? 0 : 1);
		if (!isOn) audioSource.Stop();
	}

	public static void Play(string fileName) {
		Inst.PlayBgm (fileName);
	}

	public static void Stop() {
		Inst.audioSource.Stop();
	}

	public static void SetPitch(float pitch) {
		Inst.audioSource.pitch = pitch;
	}

	public static void ToggleOnOff() {
		Inst.OnOff ();
	}

	public static bool IsOn() {
		return Inst.isOn;
	}
}
