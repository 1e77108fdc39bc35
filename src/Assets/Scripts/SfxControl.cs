/*
 * Plays short sound effects through one shared AudioSource on a singleton created on first use,
 * with an on/off switch kept in PlayerPrefs. On first use every asset under the sound folder is
 * loaded and keyed by clip name. Each clip has its own minimum gap between plays, so rapid repeats
 * are dropped.
 */
using UnityEngine;
using System.Collections.Generic;

public class SfxControl : MonoBehaviour {

	#region singleton
	static SfxControl inst = null;
	static Object lockObj = new Object();
	static SfxControl Inst
	{
		get {
			if(inst == null) {
				lock(lockObj) {
					if(inst == null) {
						inst = Factory.MakeSfxControlDontDestroy();
						inst.InitData();
					}
				}
			}
			return inst;
		}
	}
	#endregion

	AudioSource audioSource;
	
	Dictionary<string, ClipData> audioClips = new Dictionary<string, ClipData>();
	string defualtPath = "Sound/Sfx/";
	float defaultIdleTime = 0.1f;

	bool isOn;
	
	bool isInit = false;

	void InitData() {
		if (!isInit) {
			isInit = true;
			// An absent key reads as 0, so sound starts on; OnOff stores 0 for on and 1 for off.
			isOn = PlayerPrefs.GetInt("SfxControl") == 0 ? true : false;
			
			audioSource = gameObject.AddComponent<AudioSource>();
			audioSource.loop = false;
			
			Object[] objs = Resources.LoadAll(defualtPath);
			for (int i=0; i<objs.Length; i++) {
				ClipData clipdata = new ClipData();
				clipdata.nextPlayTime = 0;
				clipdata.idleTime = defaultIdleTime;
				clipdata.audioClip = objs[i] as AudioClip;
				// Add throws if two assets share a name.
				audioClips.Add (clipdata.audioClip.name, clipdata);
			}
		}
	}

	void PlaySfx(string fileName) {
		if (!audioClips.ContainsKey(fileName)) return;
		
		if (!isOn) return;
		
		// Example: a clip played at 5.0 s with the default 0.1 s gap gets nextPlayTime 5.1, so a
		// call at 5.05 is skipped without sound and one at 5.2 plays.
		if (audioClips[fileName].nextPlayTime < Time.realtimeSinceStartup) {
			audioSource.PlayOneShot(audioClips[fileName].audioClip);
			audioClips[fileName].nextPlayTime = Time.realtimeSinceStartup + audioClips[fileName].idleTime;
		}
	}

	void SetSfxIdleTime(string fileName, float idleTime) {
		if(!audioClips.ContainsKey(fileName)) return;
		audioClips[fileName].idleTime = idleTime;
	}

	void OnOff() {
		isOn = !isOn;
		PlayerPrefs.SetInt("SfxControl", isOn ? 0 : 1);
	}

	public static void Play(string fileName) {
		Inst.PlaySfx (fileName);
	}

	public static void SetIdleTime(string fileName, float idleTime) {
		Inst.SetSfxIdleTime (fileName, idleTime);
	}

	public static void ToggleOnOff() {
		Inst.OnOff ();
	}

	public static bool IsOn() {
		return Inst.isOn;
	}

	class ClipData {
		public float nextPlayTime;
		public float idleTime;
		public AudioClip audioClip;

		public ClipData() {
			nextPlayTime = 0;
			audioClip = new AudioClip();
		}
	}
}
