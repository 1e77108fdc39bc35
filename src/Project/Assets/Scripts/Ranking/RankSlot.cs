/*
 * Fills one ranking row from a JSON entry with NAME, SCORE and FB_ID. An FB_ID of "0" means no
 * picture is shown. Any other id starts a coroutine that asks FacebookControl.GetPiture every 0.2
 * seconds until it returns a sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using LitJson;

public class RankSlot : MonoBehaviour
{
	public Text rankText;
	public Text nameText;
	public Text scoreText;
	public Image picture;
	public GameObject myRank;
	
	public void SetInfo(int rank, JsonData item, bool isMyRank)
	{
		rankText.text = rank.ToString();
		nameText.text = item["NAME"].ToString();
		scoreText.text = item["SCORE"].ToString();
		myRank.SetActive(isMyRank);
		
		string fbId = item["FB_ID"].ToString();
		if (!fbId.Equals("0"))
		{
			StartCoroutine(SetPicture(fbId));
		}
	}
	
	IEnumerator SetPicture(string fbId)
	{
		Sprite sprite = null;
		// There is no timeout: if no sprite ever comes, polling goes on until the slot is
		// destroyed, which stops its coroutines.
		while ((sprite = FacebookControl.GetPiture(fbId)) == null)
		{
			// 읽기 대기
			yield return new WaitForSeconds(0.2f);
		}
		picture.sprite = sprite;
	}
}
