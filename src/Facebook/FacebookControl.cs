/*
 * Wraps the Facebook SDK for init, login, user and friend lookup and profile pictures, behind a
 * singleton that Factory makes on first use. Only one Init, Login or LoadUserInfo runs at a time:
 * IsExcuteFunc moves the state from wait to load, and a call made meanwhile gets false at once.
 * Each completion goes through CallResultDelegate, which restores wait and reports to the stored
 * delegate. LoadUserInfo chains /me and /me/friends into userInfoList, whose keys GetFriendIds
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Facebook.Unity;
using LitJson;

public class FacebookControl : MonoBehaviour {

	public delegate void ResultDelegate (bool result);
	private enum State{
		wait,
		load
	}

	#region Singleton

	private static FacebookControl inst = null;
	private static System.Object lockObj = new System.Object ();
	private static FacebookControl Inst
	{
		get
		{ 
			if (FacebookControl.inst == null)
			{
				lock(FacebookControl.lockObj)
				{
					if (FacebookControl.inst == null)
					{
						inst = Factory.MakeFacebookControlDontDestroy();
					}
				}
			}
			return FacebookControl.inst; 
		}
	}
	
	#endregion

	public static bool IsInitialized(){
		return FB.IsInitialized;
	}

	public static bool IsLoggedIn(){
		return FB.IsLoggedIn;
	}	
	
	public static string GetUserId(){
		if (IsLoggedIn()) {
			return Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
		}
		return null;
	}

	public static string GetName(string id){
		if (Inst.userInfoList.ContainsKey (id)) {
			return Inst.userInfoList[id].name;
		}
		return null;
	}

	/// <summary>
	/// Returns a new list of the keys, including the player's own id added from /me.
	/// </summary>
	public static List<string> GetFriendIds(){
		return new List<string>(Inst.userInfoList.Keys);
	}
	
	/*
	 * 초기화
	 */
	public static void Init(FacebookControl.ResultDelegate _delegate = null){
		if (!IsExcuteFunc ()) {
			if (_delegate != null) {
				_delegate(false);
			}
			return;
		}

		Inst.SetResultDelegate (_delegate);
		// When already initialized, it only logs app activation and reports true at once.
		if (!FB.IsInitialized) {
			FB.Init (CallbackInitialize, OnHideUnity);
		} else {
			FB.ActivateApp ();
			Inst.CallResultDelegate(true);
		}
	}

	/*
	 * 로그인
	 */
	public static void Login(FacebookControl.ResultDelegate _delegate = null){
		if (!IsExcuteFunc ()) {
			if (_delegate != null) {
				_delegate(false);
			}
			return;
		}
		
		Inst.SetResultDelegate (_delegate);
		// Reports false, then starts Init with no delegate, which replaces the caller's delegate;
		// the login itself is not attempted, so Login must be called again.
		if (!FB.IsInitialized) {
			Inst.CallResultDelegate(false);
			FacebookControl.Init();
			return;
		}
		if (FB.IsLoggedIn) {
			Inst.CallResultDelegate(true);
		}	else	{
			var perms = new List<string>();
			perms.Add("email");
			perms.Add("user_friends");
			perms.Add("public_profile");
			FB.LogInWithReadPermissions(perms, CallbackLogin);
		}
	}

	/*
	 * 유저 정보 읽어옴
	 */
	public static void LoadUserInfo(FacebookControl.ResultDelegate _delegate = null){
		if (!IsExcuteFunc ()) {
			if (_delegate != null) {
				_delegate(false);
			}
			return;
		}
		
		Inst.SetResultDelegate (_delegate);
		if (!FB.IsInitialized || !FB.IsLoggedIn) {
			Inst.CallResultDelegate(false);
			return;
		}
		
		// The list is rebuilt: the player comes from /me here, then the friends arrive in
		// CallbackLoadFriend, and only then is the delegate called.
		Inst.userInfoList.Clear ();
		FB.API("/me", HttpMethod.GET, CallbackLoadUserInfo);
	}

	/// <summary>
	/// The first request stores null and starts a download, so repeated calls return null without
	/// starting another until SendApi stores the sprite; a failed or skipped download keeps null.
	/// </summary>
	public static Sprite GetPiture(string userId){
		if (Inst.imageList.ContainsKey (userId)) {
			return Inst.imageList[userId];
		}
		Inst.imageList [userId] = null;
		Inst.StartCoroutine (Inst.SendApi(GetPictureURL(userId, 60, 60), userId));
		return null;
	}
	
	/*
	 * 로그아웃
	 */
	public static void LogOut(){
		// Cached names are cleared even if the SDK is not initialized; cached pictures stay.
		Inst.userInfoList.Clear ();
		if (IsInitialized ()) {
			if (IsLoggedIn ()) {
				FB.LogOut ();
			}
		}
	}

	#region 콜백
	
	private static void CallbackInitialize(){
		if (FB.IsInitialized) {
			FB.ActivateApp ();
		} else {
			Debug.Log ("Failed to Initialize the Facebook SDK");
		}
		Inst.CallResultDelegate(FB.IsInitialized);
	}
	
	private static void CallbackLogin(ILoginResult result){
		Inst.CallResultDelegate(FB.IsLoggedIn);
	}
	
	private static void CallbackLoadUserInfo(IGraphResult result){
		if (result.Error != null) {
			Inst.CallResultDelegate(false);
			return;
		}
		//다음 진행
		Inst.AddUserInfo (JsonMapper.ToObject (result.RawResult.ToString()));

		LoadFriend ();
	}

	private static void LoadFriend(){
		if (!FB.IsInitialized || !FB.IsLoggedIn) {
			Inst.CallResultDelegate(false);
			return;
		}
		FB.API("/me/friends", HttpMethod.GET, CallbackLoadFriend);
	}
	
	private static void CallbackLoadFriend(IGraphResult result){
		if (result.Error != null) {
			Inst.CallResultDelegate(false);
			return;
		}
		//날라온 데이터로 처리

		JsonData jsonData = JsonMapper.ToObject (result.RawResult.ToString ());
		// Each friend is keyed by id, overwriting any entry with the same id.
		JsonData tData = jsonData ["data"];
		int count = tData.Count;
		for (int i = 0; i < count; i++) {
			Inst.AddUserInfo (tData[i]);
		}
		Inst.CallResultDelegate(true);
	}
	
	private static void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown) {
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		} else {
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	private static string GetPictureURL(string facebookID, int width, int height) {
		// SendApi adds the host and API version in front of this path.
		return string.Format("/{0}/picture?g&width={1}&height={2}", facebookID, width, height);
	}
	
	#endregion

	private static bool IsExcuteFunc(){
		if (IsWait ()) {
			Inst.state = State.load;
			return true;
		} else {
			return false;
		}
	}

	private static bool IsWait(){
		return Inst.state == State.wait;
	}

	#region UserInfo
	public class UserInfo{
		public string id;
		public string name;
	}
	private Dictionary<string, UserInfo> userInfoList = new Dictionary<string, UserInfo>();
	/// <summary>
	/// A null value means a download was started, or skipped, and no sprite exists yet.
	/// </summary>
	private Dictionary<string, Sprite> imageList = new Dictionary<string, Sprite>();

	private void AddUserInfo(JsonData item){
		UserInfo t = new UserInfo ();
		t.name = item ["name"].ToString ();
		t.id = item ["id"].ToString ();
		userInfoList [t.id] = t;
	}
	#endregion

	
	private State state = State.wait;
	private FacebookControl.ResultDelegate resultDelegate;
	
	private void SetResultDelegate(FacebookControl.ResultDelegate _delegate){
		resultDelegate = _delegate;
	}

	/// <summary>
	/// The state returns to wait before the call, so the delegate can start the next operation.
	/// </summary>
	private void CallResultDelegate(bool result){
		state = State.wait;
		if (resultDelegate != null) {
			resultDelegate (result);
		}
	}

	private IEnumerator<WWW> SendApi(string path, string userId){
		// Ids of five characters or fewer are never fetched and stay null in imageList.
		if (userId.Length > 5) {
			WWW www = new WWW ("http://graph.facebook.com/v2.6"+path);
			yield return www;
			
			if (www.isDone && www.error == null) {
				// The sprite covers the whole texture, with its pivot at the centre.
				Inst.imageList[userId] = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(.5f,.5f));
			} else {
				Debug.Log(www.error+":"+userId);
			}
			
			www.Dispose ();
		}
	}
}
