/*
 * Each time this object is enabled, it shakes a child body for playTime seconds. It then restores
 * the body's start position and disables itself, so enabling it again starts another shake.
 */
using UnityEngine;
using System.Collections;

public class ShakeField : MonoBehaviour
{
	public GameObject shakeFieldBody;
	
	public float playTime = 0.5f;
	public float rangeShakeX = 0.1f;
	public float rangeShakeY = 0.1f;
	
	Vector3 originPos;
	float shakeTime;
	Transform shakeFieldBodyTr;
	
	void Awake()
	{
		shakeFieldBodyTr = shakeFieldBody.transform;
		
		originPos = new Vector3(shakeFieldBodyTr.localPosition.x, shakeFieldBodyTr.localPosition.y, shakeFieldBodyTr.localPosition.z);
	}
	
	public void OnEnable()
	{
		shakeTime = Time.time + playTime;
		StartCoroutine("PlayShake");
	}
	
	IEnumerator PlayShake()
	{
		while (shakeTime > Time.time)
		{
			// Every 0.04s the body jumps to a random offset within rangeShakeX and rangeShakeY of
			// originPos; z is kept.
			yield return new WaitForSeconds(0.04f);
			
			shakeFieldBodyTr.localPosition = new Vector3(originPos.x + Random.Range(-rangeShakeX, rangeShakeX), originPos.y + Random.Range(-rangeShakeY, rangeShakeY), originPos.z);
		}
		
		shakeFieldBodyTr.localPosition = originPos;
		gameObject.SetActive(false);		
	}
}
