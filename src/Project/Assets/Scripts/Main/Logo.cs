/*
 * Runs the splash scene. It starts the purchase, data and Facebook services, then waits for the
 * Facebook chain to end. Every success or failure path there ends in LoadFacebook. It then moves
 * to the main scene no sooner than loadTime seconds after the scene began.
 */
using UnityEngine;
using System.Collections;

public class Logo : MonoBehaviour
{
	public GameObject ui;
	public GameObject field;
	
	Transform uiTr;
	
	float playTime;
	bool isMoveScene = false;
	bool isLoadFacebook = false;
	float loadTime = 1.5f;
	
	
	void Awake()
	{
		uiTr = ui.transform;
		
		Application.targetFrameRate = 60;
	}
	
	// Use this for initialization
	void Start()
	{
		SceneControl.EnterScene(gameObject, uiTr);
		
		StartCoroutine(PlaySound());
		
		IapControl.Init();
		DataControl.Init();
		
		FacebookControl.Init(CallbackFacebookInit);
	}
	
	IEnumerator PlaySound()
	{
		yield return new WaitForSeconds(0.5f);
		
		SfxControl.Play("logo");
	}
	
	void CallbackFacebookInit(bool result)
	{
		if (result)
		{
			if (FacebookControl.IsLoggedIn())
			{
				FacebookControl.LoadUserInfo(CallbackFacebookLoadUserInfo);
			}
			else
			{
				LoadFacebook();
			}
		}
		else
		{
			LoadFacebook();
		}
	}
	void CallbackFacebookLoadUserInfo(bool result)
	{
		if (!result)
		{
			FacebookControl.LogOut();
			LoadFacebook();
		}
		else
		{
			DataControl.LoadFriendData(LoadFacebook);
		}
	}
	void LoadFacebook()
	{
		isLoadFacebook = true;
	}
	
	// Update is called once per frame
	void Update()
	{
		playTime += Time.deltaTime;
		
		// isMoveScene is set first so the transition starts only once. The wait tops the splash up
		// to loadTime: for example, if loading finishes at 0.6s, MoveScene(0.9) runs; if it
		// finishes after 1.5s, the wait is 0.
		if (!isMoveScene && isLoadFacebook)
		{
			isMoveScene = true;
			if (playTime > loadTime)
			{
				StartCoroutine(MoveScene(0.0f));
			}
			else
			{
				StartCoroutine(MoveScene(loadTime - playTime));
			}
		}
	}
	
	IEnumerator MoveScene(float time)
	{
		yield return new WaitForSeconds(time);
		
		SceneControl.MoveMainScene(uiTr);
	}
}
