/*
 * Drives the title screen. LoadScene either requests a promotion, when none has been opened yet,
 * the user is registered and PlayCount is at least 10, or shows the banner. Each failure in the
 * promotion chain falls back to the banner. Escape is ignored until the 0.5 second load delay
 * ends. The rank button fetches ranking data, stores it in DataControl, and pushes the local best
 * score if the server's is lower, then changes scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using LitJson;

public class Main : MonoBehaviour
{
	public GameObject ui;
	public GameObject field;
	
	public Image soundButtonImage;
	
	public string androidRecommend;
	public string iosRecommend;
	
	Transform uiTr;
	/// <summary>
	/// This input-blocking overlay is shown during network requests; the field is null when no
	/// overlay is up.
	/// </summary>
	GameObject overlay;
	/// <summary>
	/// The promotion panel instance; while it is non-null, Escape closes this panel before anything
	/// else.
	/// </summary>
	GameObject jalterenGameAds;
	GameObject gameQuit;
	
	/// <summary>
	/// Set after the 0.5s delay in LoadScene; until then Update returns at once.
	/// </summary>
	bool isLoad;
	
	//----- Adwords -------------------------------------------------
	public string trakingId = "YOUR_TRACKING_ID";
    public string conversionLabel = "YOUR_CONVERSION_LABEL";
    //---------------------------------------------------------------
    
	//----- MoreApps ------------------------------------------------
	string promotionUrlLink = string.Empty;
	string promotionClickGameId = string.Empty;
	string moreAppsUrl = "http://moreapps.example/moreapps.php?OS=0";
	//---------------------------------------------------------------
	
	void Awake()
	{
		uiTr = ui.transform;
		
		DataControl.AndroidRecommend = androidRecommend;
		DataControl.IosRecommend = iosRecommend;

		AdControl.Init(); //android則ち listイニシャライザをかける
		PluginsControl.Init(DataControl.AndroidRecommend, trakingId, conversionLabel);
	}
	void Start()
	{
		SceneControl.EnterScene(gameObject, uiTr);
		
		StartCoroutine(LoadScene());
	}
	
	IEnumerator LoadScene()
	{
		//広告の表示
		CheckAds();
		
		//サウンドボタンの表示。
		SetSoundButton();
		
		yield return new WaitForSeconds(0.5f);
		
		isLoad = true;
		BgmControl.Play("main");
		
		DataControl.CheckAdsId();
	}
	
	//広告の表示
	void CheckAds()
	{
		// All three conditions must hold. For example, a registered user with PlayCount 9 gets the
		// banner instead.
		if (!DataControl.IsOpenJalterenGameAds && DataControl.IsRegistUID() && DataControl.PlayCount >= 10)
		{
			OpenPromotion();
		}
		else
		{
			CreateAds();
		}
	}
	
	//promotionの表示。
	void OpenPromotion()
	{
		// The flag is set before the request, so it stays set even if this request fails.
		DataControl.IsOpenJalterenGameAds = true;
		
		MakeOverlay();
		ServiceControl.Send_Promotion(DataControl.UID, CallbackPromotion, CallbackPromotionError);
	}
	
	//Promotion取得が終了した時に返ってくる。
	void CallbackPromotion(JsonData item)
	{
		// A reply missing any of the three keys is handled like a failure: the overlay is removed
		// and the banner is shown.
		if ((!item.Keys.Contains("URLLINK")) || (!item.Keys.Contains ("IMAGELINK")) || (!item.Keys.Contains("CLICKGAMEID")))
		{
			RemoveOverlay();
			CreateAds();
			return;
		}
		// These are kept in fields because the texture arrives in a later callback that only
		// receives the image.
		promotionUrlLink = item["URLLINK"].ToString();
		promotionClickGameId = item["CLICKGAMEID"].ToString();
		ServiceControl.SendGetPromotionTexture(item["IMAGELINK"].ToString(), CallbackGetPromotionTexture, CallbackGetPromotionTextureError);
	}
	
	//Promotion取得が通信エラーで終了した時に返ってくる。
	void CallbackPromotionError()
	{
		RemoveOverlay();
		CreateAds();
	}
	
	void CallbackGetPromotionTexture(Texture2D texture)
	{
		RemoveOverlay();
		if (texture != null)
		{
			MakeJalterenGameAds(promotionUrlLink, promotionClickGameId, texture);
		}
		else
		{
			CreateAds();
		}
	}
	
	void CallbackGetPromotionTextureError()
	{
		RemoveOverlay();
		CreateAds();
	}
	
	void MakeJalterenGameAds(string url, string clickGameId, Texture2D texture)
	{
		if (jalterenGameAds == null)
		{
			jalterenGameAds = PrefabControl.MakeJalterenGameAds(uiTr);
			JalterenGameAds jalterenGameAdsController = jalterenGameAds.GetComponent<JalterenGameAds>();
			jalterenGameAdsController.urlLink = url;
			jalterenGameAdsController.clickGameId = clickGameId;
			// The sprite spans the whole texture, with its pivot at the centre.
			jalterenGameAdsController.gameAdsImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			jalterenGameAdsController.resultDelegate = ResultJalterenGameAds;
		}
	}
	
	/// <summary>
	/// JalterenGameAds broadcast is result.
	/// </summary>
	void ResultJalterenGameAds()
	{
		// Only the reference is cleared here, so the next Escape falls through to the quit-panel
		// branch.
		if (jalterenGameAds != null)
		{
			jalterenGameAds = null;
		}
		CreateAds();
	}
	
	void CreateAds()
	{
		AdControl.ShowBanner();
	}
	
	//startボタンの挙動
	public void OnClickStartButton()
	{
		BgmControl.Stop();
		SceneControl.MoveGameScene(uiTr);
	}
	
	//音ボタンの挙動
	public void OnClickSoundButton()
	{
		BgmControl.ToggleOnOff();
		SfxControl.ToggleOnOff();
		
		SetSoundButton();
		
		// Play is restarted only when the toggle turned sound back on.
		if (BgmControl.IsOn())
		{
			BgmControl.Play("main");
		}
	}
	
	//サウンドボタンの表示
	void SetSoundButton()
	{
		if (BgmControl.IsOn())
		{
			SetSoundButtonSprite("bt_sound_on");
		}
		else
		{
			SetSoundButtonSprite("bt_sound_off");
		}
	}
	
	//サウンドボタンの見た目。
	void SetSoundButtonSprite(string fileName)
	{
		StringBuilder textureUrl = new StringBuilder();
		// For example, this loads Image/Main/bt_sound_on through Resources.
		textureUrl.AppendFormat("Image/Main/{0}", fileName);
		soundButtonImage.sprite = Resources.Load<Sprite>(textureUrl.ToString());
	}
	
	//rankボタンの挙動
	public void OnClickRankButton()
	{
		//ID有無チェック。
		if (!DataControl.IsRegistUID())
		{
			// Without a registered UID no request is sent; the connection-error prefab is shown
			// instead.
			PrefabControl.MakeConnectionError(uiTr);
			return;
		}
		
		MakeOverlay();
		NetworkControl.SendGetRanking(DataControl.UID, CallbackGetRanking, CallbackGetRankingError);
	}
	
	void CallbackGetRanking(JsonData item)
	{
		RemoveOverlay();
		DataControl.RankData = item;
		DataControl.RemoveRankDataSamePicture();
		// This runs after RankData is assigned, because CheckHighScore reads MY_DATA from
		// DataControl.RankData rather than from its argument.
		CheckHighScore(item);
		SceneControl.MoveRankScene(uiTr);
	}
	
	/// <summary>
	/// 端末の値とserver値とを比べて、もし高い値があったら server に送る。
	/// （unity再インストールなどのため）
	/// </summary>
	void CheckHighScore(JsonData item)
	{
		if (item == null)
		{
			return;
		}
		
		JsonData myData = DataControl.RankData["MY_DATA"];
		if (myData == null)
		{
			return;
		}
		
		int bestScore = DataControl.BestScore;
		// SCORE is converted through its string form. For example, a server score of 120 against a
		// local 150 sends 150; equal scores send nothing.
		int serverScore = System.Convert.ToInt32(myData["SCORE"].ToString());
		if (serverScore < bestScore)
		{
			// Both callbacks are null, so the result of this send is not handled.
			NetworkControl.SendHighScore(DataControl.UID, bestScore, null, null);
		}
	}
	
	void CallbackGetRankingError()
	{
		RemoveOverlay();
		PrefabControl.MakeConnectionError(uiTr);
	}
	
	public void OnClickRecommend()
	{
		StringBuilder linkUrl = new StringBuilder();
		// Opening the store page unlocks the rate character right away.
		linkUrl.AppendFormat("market://details?id={0}", DataControl.AndroidRecommend);
		Application.OpenURL(linkUrl.ToString());
		
		DataControl.SetUsableCharacter((int)DataControl.SpecialCharacter.rate);
	}
	
	public void OnClickLike()
	{
		Application.OpenURL("https://www.facebook.com/profile.php?id=YOUR_PAGE_ID");
		
		DataControl.SetUsableCharacter((int)DataControl.SpecialCharacter.fblike);
	}
	
	public void OnClickMoreApps()
	{
		Application.OpenURL(moreAppsUrl);
	}
	
	void MakeOverlay()
	{
		overlay = PrefabControl.MakeOverlay(uiTr);
		Image image = overlay.GetComponent<Image>();
		// Alpha 0 keeps the overlay on screen but invisible.
		image.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
	}
	void RemoveOverlay()
	{
		if (overlay != null)
		{
			PrefabControl.RemoveObject(overlay);
			overlay = null;
		}
	}


	
	// Update is called once per frame
	void Update()
	{
		if (!isLoad) return;
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (jalterenGameAds != null)
			{
				jalterenGameAds.GetComponent<JalterenGameAds>().OnClickClose();
			}
			else if (gameQuit != null)
			{
				gameQuit.GetComponent<GameQuit>().OnClickClose();
			}
			else
			{
				MakeGameQuit();
			}
		}
	}
	
	void MakeGameQuit()
	{
		if (gameQuit == null)
		{
			gameQuit = PrefabControl.MakeGameQuit(uiTr);
			GameQuit gameQuitController = gameQuit.GetComponent<GameQuit>();
			// The panel reports a close through this delegate, which removes both the native ad
			// and the panel.
			gameQuitController.resultDelegate = CallbackGameQuit;
			gameQuitController.moreAppsUrl = moreAppsUrl;
			// The native ad goes under the same UI root, 70 units below its origin.
			MakeNativeAd();
		}
	}
	
	void CallbackGameQuit()
	{
		RemoveNativeAd();
		RemoveGameQuit();
	}
	
	void RemoveGameQuit()
	{
		if (gameQuit != null)
		{
			PrefabControl.RemoveObject(gameQuit);
			gameQuit = null;
		}
	}
	
	
	
	
	
	void MakeNativeAd()
	{
		if (AdControl.IsUseNative())
		{
			AdControl.ShowNative(uiTr, new Vector3(0.0f, -70.0f, 0.0f));
		}
	}
	void RemoveNativeAd()
	{
		AdControl.CloseNative();
	}
}
