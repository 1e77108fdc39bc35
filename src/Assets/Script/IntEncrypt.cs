/*
 * Stores an integer as two separately scrambled copies. Each copy comes from its own chain of XOR,
 * add and subtract steps, keyed by the sum of the key string's character codes. Both copies can
 * optionally be saved under "<key>_1" and "<key>_2" in PlayerPrefs. Get reverses both chains and
 * returns the value only when they agree; otherwise it resets the stored value to the default.
 * Booleans are stored as 1 and 0.
 */
using UnityEngine;
using System.Security.Cryptography;

// 정수형 을 일반정수 -> 암호화 하여 저장 및 읽기
public class IntEncrypt
{
	int m_iEncrypt1 = 0;
	int m_iEncrypt2 = 0;
	int m_iDefault = 0;
	int m_iEnc_Key = 0;
	bool m_bSave_Load ;
	string m_szKey = string.Empty;

	public IntEncrypt(int iDefault, string szKey, bool bSave_Load = true)
	{
		m_iDefault = iDefault;
		m_szKey = szKey;
		m_bSave_Load = bSave_Load;

		// The key is a plain sum of character codes, so strings with the same characters in any
		// order, such as "ab" and "ba", produce the same scrambling.
		for (int i = 0; i < m_szKey.Length; i++)
		{
			m_iEnc_Key += (int)m_szKey[i];
		}


		if (m_bSave_Load)
		{
			LoadData();
		}
	}

	public void Set(int iData)
	{
		// Get undoes these steps in reverse order. Int arithmetic wraps on overflow in the default
		// unchecked context, so addition and subtraction still invert exactly.
		m_iEncrypt1 = ((((iData ^ GetKey1(0)) + GetKey1(1)) ^ GetKey1(2)) - GetKey1(3)) ^ GetKey1(4);
		m_iEncrypt1 = (m_iEncrypt1 + GetKey1(5)) ^ GetKey1(6);

		m_iEncrypt2 = ((((iData ^ GetKey2(0)) + GetKey2(1)) ^ GetKey2(2)) - GetKey2(3)) ^ GetKey2(4);
		m_iEncrypt2 = (m_iEncrypt2 + GetKey2(5)) ^ GetKey2(6);

		if (m_bSave_Load)
		{
			SaveData();
		}
	}

	public int Get()
	{
		int v1 = ((((m_iEncrypt1 ^ GetKey1(6)) - GetKey1(5)) ^ GetKey1(4)) + GetKey1(3)) ^ GetKey1(2);
		v1 = ((v1 - GetKey1(1)) ^ GetKey1(0));
		int v2 = ((((m_iEncrypt2 ^ GetKey2(6)) - GetKey2(5)) ^ GetKey2(4)) + GetKey2(3)) ^ GetKey2(2);
		v2 = (v2 - GetKey2(1)) ^ GetKey2(0);

		// A mismatch means the two stored copies no longer decode to the same number. The value
		// then falls back to the default and, when saving is on, is written back.
		if (v1 == v2)
			return v1;
		Set(m_iDefault);
		return m_iDefault;
	}

	public void Set_Bool(bool bData)
	{
		if (bData)
			Set(1);
		else
			Set(0);
	}

	public bool Get_Bool()
	{
		int iGetI = Get();

		// Any value other than 1, including 2 or -1, reads as false.
		if (iGetI == 1)
			return true;
		return false;
	}

	public void InitData()
	{
		Set(m_iDefault);
	}

	int GetKey1(int iKeyPos)
	{
		int iData = m_iEnc_Key;

		switch (iKeyPos)
		{
			case 1:
				iData += 10203;
				break;
			case 2:
				iData += 15223;
				break;
			case 3:
				iData += 53189;
				break;
			case 4:
				iData += 75223;
				break;
			case 5:
				iData += 65409;
				break;
			case 6:
				iData += 68802;
				break;
			default:
				iData += 14404;
				break;
		}


		return iData;
	}

	int GetKey2(int iKeyPos)
	{
		int iData = m_iEnc_Key;

		switch (iKeyPos)
		{
			case 1:
				iData += 77472;
				break;
			case 2:
				iData += 64354;
				break;
			case 3:
				iData += 11761;
				break;
			case 4:
				iData += 87932;
				break;
			case 5:
				iData += 51288;
				break;
			case 6:
				iData += 17278;
				break;
			default:
				iData += 78742;
				break;
		}


		return iData;
	}

	void SaveData()
	{
		PlayerPrefs.SetInt(m_szKey + "_1", m_iEncrypt1);
		PlayerPrefs.SetInt(m_szKey + "_2", m_iEncrypt2);
	}

	/// <summary>
	/// If either PlayerPrefs entry is missing, both copies are rewritten from the default.
	/// </summary>
	void LoadData()
	{
		if (PlayerPrefs.HasKey(m_szKey + "_1") && PlayerPrefs.HasKey(m_szKey + "_2"))
		{
			m_iEncrypt1 = PlayerPrefs.GetInt(m_szKey + "_1");
			m_iEncrypt2 = PlayerPrefs.GetInt(m_szKey + "_2");
		}
		else
			Set(m_iDefault);


	}

}
