/*
 * Stores a string, optionally in PlayerPrefs under a key, alongside a checksum held in an
 * IntEncrypt under that key plus CS. Whenever the stored or in-memory string no longer matches its
 * checksum, whether on load or on Get, it is reset to the default.
 */
using UnityEngine;
using System.Text;

public class StringEncrypt {
	
	bool isSaveLoad = false;
	
	private string originData;
	private IntEncrypt checkData;
	
	string defaultString = string.Empty;
	string key = string.Empty;
	
	public StringEncrypt(string _defaultString, string _key, bool _isSaveLoad = true) {
		defaultString = _defaultString;
		key = _key;
		isSaveLoad = _isSaveLoad;
		LoadData ();
	}
	
	void LoadData() {
		checkData = new IntEncrypt(0, key + "CS", isSaveLoad);

		if (isSaveLoad) {
			originData = PlayerPrefs.GetString(key);
			if (originData.Length.Equals(0)) {
				SetDefaultData();
			}
			else {
				int checkKey = CreateEncryptKey(originData);
				
				if (checkData.Get() != checkKey) {
					SetDefaultData();
				}
			}
			SaveData();
		} else {
			SetDefaultData();
		}
	}

	void SetDefaultData() {
		Set (defaultString);
	}
	
	public void Set(string _string) {
		originData = _string;
		SaveData ();
	}

	public void SaveData() {
		if (isSaveLoad) {
			PlayerPrefs.SetString(key, originData);
		}
		checkData.Set(CreateEncryptKey(originData));
	}

	public string Get() {
		int checkKey = CreateEncryptKey(originData);
		
		if (checkData.Get () != checkKey) {
			SetDefaultData();
		}
		
		return originData;
	}

	/// <summary>
	/// Mixes each of the first data.Length UTF-8 bytes into an int with a multiply and add,
	/// shifting left by 0 or 2 bits on even indexes and right by 1 bit on odd ones; overflow wraps.
	/// </summary>
	int CreateEncryptKey(string data) {
		byte[] byteArray = Encoding.UTF8.GetBytes(data.ToCharArray());
		
		int result = 0;
		for (int i=0; i<data.Length; i++) {
			if (i % 2 == 0) {
				result = (result + ((byteArray[i]) * (1983) + 29)) << (i % 4);
			} else {
				result = (result + ((byteArray[i]) * (1984) + 72)) >> (i % 2);
			}
		}
		
		return result;
	}
}
