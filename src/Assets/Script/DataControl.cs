/*
 * Holds the player's saved data behind static properties on one instance that Factory creates on
 * first use, and runs the startup network work around it. Most values sit in IntEncrypt or
 * StringEncrypt wrappers built in LoadData with a default and a name; a few are plain fields kept
 * only in memory. InitData runs once: it builds the wrappers, registers a UID with the server if
 * none is stored, starts the Tapjoy point check, and starts a ten-minute event poll once a UID
 * exists. The friend and rank helpers edit JsonData received from the server, and Update counts
 * EventTime down once per second.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class DataControl : MonoBehaviour {
	private static DataControl inst = null;
	private static System.Object lockObj = new System.Object ();
	public delegate void ResultDelegate ();

	/// <summary>
	/// LoadData creates this many unlock flags and this many names, so both lists share indices 0
	/// to 15.
	/// </summary>
	private const int maxCharacter = 16;
	public enum SpecialCharacter
	{
		fblogin = 2,
		rate=3,
		fblike=4
	};

	/// <summary>
	/// Calling this again has no effect: the Inst getter already runs InitData on first use, and
	/// isInit stops any repeat.
	/// </summary>
	public static void Init(){
		DataControl.Inst.InitData ();
	}

	#region Data
	private StringEncrypt uid;
	private IntEncrypt isRegistAdsId;
	private IntEncrypt bestScore;
	private IntEncrypt isOpenJalterenGameAds;
	private IntEncrypt bonusPoint;
	private IntEncrypt selectCharacter;
	private IntEncrypt playCount;
	private IntEncrypt gachaCount;
	private List<IntEncrypt> characterList = new List<IntEncrypt>();
	private List<string> characterNameList = new List<string>();
	private JsonData rankData;
	private bool isInit = false;
	
	private int getCharacterCost = 200;
	private int continueCost = 10;
	private int buyBonusPoint = 1200;
	private int maxContinueCount = 5;

	private List<JsonData> friendList = new List<JsonData> ();

	public static string UID {
		get{ return Inst.uid.Get ();}
		set{ Inst.uid.Set (value);}
	}
	
	public static int BestScore {
		get{ return Inst.bestScore.Get ();}
		set{ Inst.bestScore.Set (value);}
	}

	public static int Score {
		get{ return Inst.score.Get ();}
		set{ Inst.score.Set (value);}
	}

	private IntEncrypt score;//Score


	public static int EventTime {
		get{ return Inst.eventTime;}
		set{ Inst.eventTime = value;}
	}
	
	private int eventTime = 21600;
	

	public static JsonData EventData {
		get{ return Inst.eventData;}
		set{ Inst.eventData = value;}
	}
	private JsonData eventData;
	

	public static bool IsContinue {
		get{ return Inst.isContinue;}
		set{ Inst.isContinue = value;}
	}
	
	private IntEncrypt continueCount;//이어하기 한 횟수
	private bool isContinue = false;//이어하기 상태인지
	

	public static string LevelName{
		get{ return Inst.levelName;}
		set{ Inst.levelName = value;}
	}

	public static int LevelInfo{
		get{ 
			// An empty LevelName gives 0; any other value must have the form Level<a>_<b> with
			// integers a and b, or the conversion throws.
			if(LevelName.Length<1)return 0;
			string prefix = "Level";
			int prefixLength = prefix.Length;
			string levelAndIndex = LevelName.Substring(prefixLength, LevelName.Length-prefixLength);
			string[] numbers = levelAndIndex.Split('_');
			// Level3_12 becomes 3*1000+12 = 3012, so an index of 1000 or more would overlap the
			// next level.
			return (Convert.ToInt32(numbers[0]))*1000+(Convert.ToInt32(numbers[1]));
     	}
	}
	
	private string levelName = string.Empty;
	

	public static bool IsOpenJalterenGameAds{
		get{ return Inst.isOpenJalterenGameAds.Get_Bool();}
		set{ Inst.isOpenJalterenGameAds.Set_Bool (value);}
	}
	

	public static JsonData RankData {
		get{ return Inst.rankData;}
		set{ Inst.rankData = value;}
	}
	

	public static int MaxCharacter{
		get{ return maxCharacter;}
	}
	
	public static int GetCharacterCost {
		get{ return Inst.getCharacterCost;}
	}
	
	public static int ContinueCost {
		get{ return Inst.continueCost;}
	}
	
	public static int BuyBonusPoint {
		get{ return Inst.buyBonusPoint;}
	}
	

	public static int BonusPoint{
		get{ return Inst.bonusPoint.Get ();}
		set{ Inst.bonusPoint.Set (value);}
	}
	

	public static int SelectCharacter{
		get{ return Inst.selectCharacter.Get ();}
		set{ Inst.selectCharacter.Set (value);}
	}
	

	public static int PlayCount{
		get{ return Inst.playCount.Get ();}
		set{ Inst.playCount.Set (value);}
	}
	

	public static int GachaCount{
		get{ return Inst.gachaCount.Get ();}
		set{ Inst.gachaCount.Set (value);}
	}
	

	public static string AndroidRecommend {
		get{ return Inst.androidRecommend;}
		set{ Inst.androidRecommend = value;}
	}
	private string androidRecommend;

	public static string IosRecommend {
		get{ return Inst.iosRecommend;}
		set{ Inst.iosRecommend = value;}
	}
	private string iosRecommend;

	public static bool IsRegistAdsId{
		get{ 
			return Inst.isRegistAdsId.Get_Bool();
		}
		set{
			Inst.isRegistAdsId.Set_Bool (value);
		}
	}

	public static int ContinueCount{
		get{ return Inst.continueCount.Get ();}
		set{ Inst.continueCount.Set (value);}
	}
	
	public static int MaxContinueCount{
		get{ return Inst.maxContinueCount;}
	}
	
	/// <summary>
	/// UID "0" is the LoadData default and the value reset after a failed registration, so it marks
	/// an unregistered player.
	/// </summary>
	public static bool IsRegistUID(){return !UID.Equals ("0");}

	public static void SetUsableCharacter(int index){
		if (GetUsableCharacter (index)) {
			return;
		}
		Inst.characterList [index].Set_Bool (true);
		//성공하면 무조건 전송
		if (IsRegistUID()) {
			// Sends the new total from GetUsableCharacterCount, which includes the default
			// character at index 0.
			NetworkControl.SendSetCharCount (UID, GetUsableCharacterCount());
		}
	}

	public static int GetCharacterIndex(string productId){
		// The prefix is removed by its length only, and the rest is compared with lower-cased
		// names, so a suffix of shiba returns 8; no match returns -1.
		string productCharacterName = productId.Substring (IapControl.productDogPrefix.Length);
		for (int i = 0; i < Inst.characterNameList.Count; i++) {
			if (Inst.characterNameList [i].ToLower ().Equals (productCharacterName)) {
				return i;
			}
		}
		return -1;
	}

	public static bool GetUsableCharacter(int index){
		return Inst.characterList [index].Get_Bool ();
	}
	
	public static int GetUsableCharacterCount(){
		int count = 0;
		for (int i = 0; i < Inst.characterList.Count; i++) {
			if (GetUsableCharacter (i)) {
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Index 0 and the fblogin, rate and fblike slots (2, 3, 4) are skipped, so only indices 1 and
	/// 5 to 15 are counted.
	/// </summary>
	public static int GetUsableCharacterCountByBuy(){
		int count = 0;
		for (int i = 0; i < Inst.characterList.Count; i++) {
			//폼폼 & 다른 하나 제외. 뽑기로 얻는거
			if(i== 0 || i == (int)DataControl.SpecialCharacter.rate
			   ||i == (int)DataControl.SpecialCharacter.fblogin
			   ||i == (int)DataControl.SpecialCharacter.fblike
			   ){
				continue;
			}
			if (GetUsableCharacter (i)) {
				count++;
			}
		}
		return count;
	}

	private void InitData(){
		if (isInit)
			return;
		isInit = true;
		LoadData ();
		CheckUID ();
		CheckTapjoy ();
		if (IsRegistUID ()) {
			CheckEvent ();
		}
	}

	public static string GetCharacterName(int index){
		return Inst.characterNameList [index];
	}
	
	private void LoadData(){
		// Each wrapper gets a default and a name; uid starts at "0", which IsRegistUID reads as
		// unregistered, and the bonus balance starts at 200.
		uid = new StringEncrypt ("0", "uid");
		isRegistAdsId = new IntEncrypt (0, "isRegistAdsId");
		bestScore = new IntEncrypt (0, "score");
		score = new IntEncrypt (0, "currentscore", false);
		isOpenJalterenGameAds = new IntEncrypt (0, "isOpenJalterenGameAds", false);
		bonusPoint = new IntEncrypt (200, "bonusPoint");
		selectCharacter = new IntEncrypt (0, "selectCharacter");
		playCount = new IntEncrypt (0, "playCount");
		gachaCount = new IntEncrypt (0, "gachaCount");
		continueCount = new IntEncrypt (0, "continueCount", false);
		for (int i = 0; i < maxCharacter; i++) {
			characterList.Add(new IntEncrypt(0, "character_"+(i+1)));
		}
		characterList [0].Set_Bool (true);
		
		// Names are added in slot order and must stay aligned with characterList.
		characterNameList.Add ("PomPom");
		characterNameList.Add ("Wolly");
		characterNameList.Add ("Bubba");
		characterNameList.Add ("Coca");
		characterNameList.Add ("Coni");
		characterNameList.Add ("JJiny");
		characterNameList.Add ("Bull");
		characterNameList.Add ("Hao");
		
		characterNameList.Add ("Shiba");
		characterNameList.Add ("Corgi");
		characterNameList.Add ("Hiro");
		characterNameList.Add ("Daisy");
		characterNameList.Add ("Bella");
		characterNameList.Add ("Max");
		characterNameList.Add ("Chao");
		characterNameList.Add ("Coon");
	}

	private void CheckUID(){
		if (!IsRegistUID()) {
			NetworkControl.SendRegist (CallbackRegist, CallbackRegistError);
		}
	}

	private void CallbackRegist(JsonData item){
		// Stores the server-issued id, passes it to Tapjoy, and starts the event poll that
		// InitData skipped while there was no UID.
		UID = item ["UID"].ToString ();
		TapjoyUnity.Tapjoy.SetUserID (UID);
		CheckEvent ();
	}
	
	private void CallbackRegistError(){
		// Keeping "0" makes CheckUID send the registration again at once, and this repeats on
		// every failure.
		UID = "0";
		//실패시 재실행
		CheckUID ();
	}

	private void CheckTapjoy(){
		TapjoyControl.Init (CallbackTapjotInit);
	}
	
	private void CallbackTapjotInit(bool result){
		if (result) {
			TapjoyControl.GetPoint(CallbackTapjoyGetPoint);
		}
	}
	
	/// <summary>
	/// Adds the Tapjoy points to the local balance and reports the same amount; zero or negative
	/// values are ignored.
	/// </summary>
	private void CallbackTapjoyGetPoint(int point){
		if (point > 0) {
			//포인트 늘림
			BonusPoint += point;
			NetworkControl.SendSetTapjoy(UID, point);
		}
	}

	/// <summary>
	/// Needs a registered UID, a false IsRegistAdsId and a non-empty id; the flag is set only in
	/// CallbackSetAdsId, so a send without a success reply is tried again on the next CheckAdsId.
	/// </summary>
	private void RegistAdsID(){
		if (!IsRegistUID ()) {
			return;
		}
		if (IsRegistAdsId) {
			return;
		}
		string adId = PluginsControl.GetAdId ();
		if (adId.Length > 0) {
			NetworkControl.SendSetAdsId (UID, adId, CallbackSetAdsId);
		}
	}

	private void CallbackSetAdsId (JsonData item){
		IsRegistAdsId = true;
	}

	private void CheckEvent(){
		StartCoroutine (CoroutineCheckEvent ());
	}

	/// <summary>
	/// Polls at once and then every 600 seconds for the life of this object, skipping the request
	/// while no UID exists but keeping the loop running.
	/// </summary>
	private IEnumerator<WaitForSeconds> CoroutineCheckEvent(){
		while (true) {
			if(IsRegistUID()){
				NetworkControl.SendGetEvent (UID, CallbackGetEvent, CallbackGetEventError);
			}
			yield return new WaitForSeconds(600f);//10분마다
		}
	}
	
	private void CallbackGetEvent(JsonData item){
		// EventTime is overwritten only when TIME_EVENT_SECOND is present; otherwise the countdown
		// keeps its current value.
		EventData = item;
		if (item ["TIME_EVENT_SECOND"] != null) {
			EventTime = Convert.ToInt32 (item ["TIME_EVENT_SECOND"].ToString ());
		}
	}
	
	private void CallbackGetEventError(){
		EventData = null;//이벤트 데이터 없음
	}

	#region LoadFriend
	
	/// <summary>
	/// Counts outstanding friend requests; each success or error callback decrements it, and
	/// CheckFriendLoad finishes when it reaches zero.
	/// </summary>
	private int loadFriendCount;
	public ResultDelegate resultDelegateLoadFriend;
	private bool isCheckFriendData = false;

	public static void LoadFriendData(ResultDelegate resultDelegate){
		Inst.resultDelegateLoadFriend = resultDelegate;
		if (!FacebookControl.IsLoggedIn ()) {
			Inst.ResultDelegateLoadFriend ();
			return;
		}
		if (Inst.isCheckFriendData) {
			Inst.ResultDelegateLoadFriend();
			return;
		}
		Inst.isCheckFriendData = true;
		// Once LoadUserInfo has run, these ids include the player's own, because it adds /me to
		// that list, so the player's own score row is requested as well.
		List<string> friendIds = FacebookControl.GetFriendIds ();
		string userId = FacebookControl.GetUserId ();
		Inst.loadFriendCount = friendIds.Count;
		for (int i = 0; i < Inst.loadFriendCount; i++) {
			NetworkControl.SendFacebookInfo (friendIds [i], userId, Inst.CallbackFacebookInfo, Inst.CallbackFacebookInfoError);
		}
	}
	
	public static void SortFriendData(){
		if (Inst.friendList.Count > 0) {
			Inst.friendList.Sort (delegate(JsonData a, JsonData b) {
				// Subtracting a from b gives descending SCORE order: 30 comes before 10.
				return Convert.ToInt32 (b ["SCORE"].ToString ()) - Convert.ToInt32 (a ["SCORE"].ToString ());
			});
		}
	}
	
	public static void ClearFriendData(){
		Inst.isCheckFriendData = false;
		Inst.friendList.Clear ();
		Inst.loadFriendCount = 0;
	}

	/// <summary>
	/// Returns null when logged out or when the list is empty; otherwise sorts friendList in place
	/// and returns a new JsonData array of its entries.
	/// </summary>
	public static JsonData GetFriendData(){
		if (!FacebookControl.IsLoggedIn ()) {
			return null;
		}
		if (Inst.friendList.Count == 0) {
			return null;
		}
		SortFriendData ();
		JsonData returnData = new JsonData ();
		int count = Inst.friendList.Count;
		for (int i = 0; i < count; i++) {
			returnData.Add(Inst.friendList[i]);
		}
		return returnData;
	}

	public static void UpdateFriendDataByBestScore(){
		int count = Inst.friendList.Count;
		if (count == 0) {
			return;
		}

		string userId = FacebookControl.GetUserId ();
		for (int i = 0; i < count; i++) {
			string tUserId = Inst.friendList[i]["FB_ID"].ToString();
			if( tUserId.Equals(userId)){
				int tScore = Convert.ToInt32 (Inst.friendList[i] ["SCORE"].ToString ());
				// Rewrites the player's own row with BestScore as a string when its SCORE is below
				// the current Score.
				if(tScore < Score){
					Inst.friendList[i]["SCORE"] = BestScore.ToString();
				}
			}
		}
	}

	private void CallbackFacebookInfo(JsonData item){
		loadFriendCount--;
		if (item ["DATA"] != null) {
			friendList.Add (item ["DATA"]);
		}
		CheckFriendLoad ();
	}

	private void CallbackFacebookInfoError(){
		loadFriendCount--;
		CheckFriendLoad ();
	}

	private void CheckFriendLoad(){
		if (loadFriendCount == 0) {
			NetworkControl.SendSetFriendCount (UID, friendList.Count, null, null);
			ResultDelegateLoadFriend ();
		}
	}

	/// <summary>
	/// Calls the stored delegate at most once, then clears it so a later completion does not notify
	/// the same caller again.
	/// </summary>
	private void ResultDelegateLoadFriend(){
		if (resultDelegateLoadFriend != null) {
			resultDelegateLoadFriend ();
		}
		resultDelegateLoadFriend = null;
	}
	
	#endregion
	
	/// <summary>
	/// Ranks are 1-based, so rank 3 updates index 2; a rank beyond the list length leaves that list
	/// unchanged.
	/// </summary>
	public static void UpdateRankDataByLogin(string fbId){
		if (RankData == null) {
			return;
		}
		RankData ["MY_DATA"] ["FB_ID"] = fbId;
		int myGlobalRank = Convert.ToInt32 (RankData ["MY_GLOBAL_RANK"].ToString ());
		if (RankData["GLOBAL_RANK"].Count >= myGlobalRank) {
			RankData["GLOBAL_RANK"][myGlobalRank-1]["FB_ID"] = fbId;
		}
		int myCountryRank = Convert.ToInt32 (RankData ["MY_COUNTRY_RANK"].ToString ());
		if (RankData ["COUNTRY_RANK"].Count >= myCountryRank) {
			RankData ["COUNTRY_RANK"] [myCountryRank - 1] ["FB_ID"] = fbId;
		}
	}

	/// <summary>
	/// Needs RankData to be set. In both rank lists, an id other than "0" and the player's own that
	/// already appears higher up is set to "0" in the later row: [A, B, A] becomes [A, B, "0"].
	/// </summary>
	public static void RemoveRankDataSamePicture(){
		string fbId = Inst.rankData ["MY_DATA"] ["FB_ID"].ToString ();
		JsonData rankInfo = Inst.rankData ["GLOBAL_RANK"];
		for (int i = 0; i < 2; i++) {
			if(i==1){
				rankInfo = Inst.rankData ["COUNTRY_RANK"];
			}
			for (int b = 0; b < rankInfo.Count; b++) {
				string tFbId = rankInfo[b]["FB_ID"].ToString();
				if(!tFbId.Equals("0") && !tFbId.Equals(fbId)){
					for(int a=0;a<b;a++){
						if(tFbId == rankInfo[a]["FB_ID"].ToString()){
							rankInfo[b]["FB_ID"] = "0";
							break;
						}
					}
				}
			}
		}
	}

	public static void CheckAdsId(){
		Inst.RegistAdsID ();
	}

	#endregion

	/// <summary>
	/// inst is assigned before InitData, so static properties read during loading return this
	/// instance instead of creating another.
	/// </summary>
	private static DataControl Inst
	{
		get
		{ 
			if (DataControl.inst == null)
			{
				lock(DataControl.lockObj)
				{
					if (DataControl.inst == null)
					{
						inst = Factory.MakeDataControlDontDestroy();
						inst.InitData();
					}
				}
			}
			return DataControl.inst; 
		}
	}

	/// <summary>
	/// Flushes PlayerPrefs on quit, on pause and resume, and on every focus change, because the
	/// flags are ignored.
	/// </summary>
	private void OnApplicationQuit(){
		PlayerPrefs.Save ();
	}
	
	private void OnApplicationPause(bool pauseStatus){
		PlayerPrefs.Save ();
	}

	private void OnApplicationFocus(bool focusStatus){
		PlayerPrefs.Save ();
	}

	private float playTime = 0f;
	/// <summary>
	/// Takes one second off EventTime, never going below 0, each time playTime passes 1.
	/// Subtracting 1 keeps the fraction (1.02 leaves 0.02), and a long frame leaves playTime above
	/// 1, so the remaining seconds are taken one per later frame.
	/// </summary>
	private void Update(){
		playTime += Time.deltaTime;
		if (playTime > 1f) {
			playTime--;
			if(EventTime-1 <0){
				EventTime = 0;
			}else{
				EventTime--;
			}

		}
	}
}
