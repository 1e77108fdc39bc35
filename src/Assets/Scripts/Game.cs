/*
 * Runs one play session. On start it places the best-score line and friend markers in the field
 * and builds the score and point displays, then waits half a second before starting music and the
 * player. Touch input and player events arrive through delegates wired in Awake. The player's
 * game-over callback is handled once: it may send the score to the server, then opens either the
 * continue prompt or the game-over screen. Each popup is kept in a field that is non-null only
 * while it is open, and Update uses these fields to route Escape. Shared progress lives in
 * DataControl and is reset at the end of GameOverCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using TapjoyUnity;

public class Game : MonoBehaviour
{
  public GameObject ui;
  public GameObject field;
  public TouchScreen touchScreen;
  public Player player;
  public Map map;

  private Transform uiTr;
  private Transform fieldTr;

  private GameObject overlay;

  private SelectCharacter selectCharacter;
  private GetCharacter getCharacter;
  private bool isGameOver;
  private bool isBestScore;
  private JsonData newRecordItem;
  private bool isMakeNewRecord;

  private GameOver gameOver;
  private Continue continueUI;
  private BuyPoint buyPoint;
  public float continueRate = 0.5f;

  /// <summary>
  /// At most this many friend markers are drawn for the same score; each extra one at that score is
  /// shifted 0.6 to the right.
  /// </summary>
  private int maxShowfriendScore = 3;
  /// <summary>
  /// Counts friends per score while SetFriendScore runs, and is emptied when that method ends.
  /// </summary>
  private Dictionary<int, int> friendScoreCount = new Dictionary<int, int>();

  private ScoreInfo scoreInfo;
  private PointInfo pointInfo;
  /// <summary>
  /// Starts at -1 so the first SetScore call always passes. After that, a score lower than the last
  /// accepted one is ignored, while an equal one passes.
  /// </summary>
  private int prevSetScore = -1;

  private void Awake()
  {
    uiTr = ui.transform;
    fieldTr = field.transform;

    // Push and pull gestures map to the normal and out shots; both handlers do nothing once
    // isGameOver is set.
    touchScreen.resultDelegatePush = new TouchScreen.ResultDelegate(Shoot);
    touchScreen.resultDelegatePull = new TouchScreen.ResultDelegate(ShootOut);

    player.resultDelegateGameOver = new Player.ResultDelegate (GameOver);
    player.resultDelegateScore = new Player.ResultDelegateInt (SetScore);
    player.resultDelegateAddPoint = new Player.ResultDelegate (AddPoint);
  }

  private void Start ()
  {
    SceneControl.EnterScene (gameObject, uiTr);
    StartCoroutine (LoadScene ());
  }

  private IEnumerator LoadScene()
  {
    // ベストライン
    SetBestLine();
    // 友達スコア
    SetFriendScore();
    // スコア表示
    MakeScoreInfo();
    // ポイント表示
    MakePointInfo();
    // スコアリセット
    SetScore(DataControl.Score);
    SetPoint();

    yield return new WaitForSeconds(0.5f);

    // ゲーム開始
    BgmControl.SetPitch(1);
    BgmControl.Play ("game");
    player.Play ();

    // Raised once per scene load, after the delay; the value goes out with the score in SendScore.
    DataControl.PlayCount++;
    // Tapjoy TrackEvent
    Tapjoy.TrackEvent("Game", "GameStart", 1);
  }

  /**
   * ベストライン
   */
  private void SetBestLine()
  {
    int bestScore = DataControl.BestScore;
    // With no best score yet (0), no line is drawn.
    if (bestScore > 0)
    {
      GameObject obj = PrefabControl.MakeBestLine (fieldTr);
      // 表示位置調整
      obj.transform.position = new Vector3 (0, bestScore, 0);
    }
  }

  /**
   * 友達スコア
   */
  private void SetFriendScore()
  {
    JsonData friendData = DataControl.GetFriendData ();
    // Without friend data, no markers are made.
    if (friendData == null)
    {
      return;
    }
    // 自身のfb_id
    var fbId = FacebookControl.GetUserId();
    // FRIENDSのスコアリング
    for (int i = 0; i < friendData.Count; i++) {
      // fb_id
      var friendFbId = friendData [i] ["FB_ID"].ToString ();
      // ベストスコア
      var bestScore = System.Convert.ToInt32 (friendData [i] ["SCORE"].ToString ());
      // The player's own entry in the friend list is skipped, so it neither takes a slot nor gets
      // a marker.
      if (friendFbId.Equals (fbId)) {
        // 自分のフレンド情報は登録しない
        continue;
      }

      // メモリ
      if (friendScoreCount.ContainsKey(bestScore)) {
        friendScoreCount [bestScore]++;
      } else {
        friendScoreCount [bestScore] = 1;
      }

      if (friendScoreCount [bestScore] <= maxShowfriendScore) {
        MakeFriendScore (friendFbId, bestScore);
      }
    }

    // Clearing here is safe because each SetPicture call has already read its count before its
    // first yield.
    friendScoreCount.Clear ();
  }

  private void MakeFriendScore(string fbId, int score)
  {
    // フレンドのスコア
    StartCoroutine (SetPicture (fbId, score));
  }

  private IEnumerator SetPicture(string fbId, int score)
  {
    // オブジェクト表示
    GameObject obj = PrefabControl.MakeFriendScore (fieldTr);
    Transform objTr = obj.transform;
    // 表示位置調整
    objTr.position = new Vector3 (-1.8f + (friendScoreCount [score] - 1) * 0.6f, score, 0);

    // An id of "0" gets a marker with no photo.
    if (!fbId.Equals ("0")) {
      // プロフ写真のセット
      Sprite picture = null;

      // Polls every 0.2 seconds, and the loop ends only when a sprite comes back.
      while ((picture = FacebookControl.GetPiture (fbId)) == null) {
        // 読み込み待ち
        yield return new WaitForSeconds(0.2f);
      }

      // Only the first child renderer named "Picture" receives the photo.
      var spr = obj.GetComponentsInChildren<SpriteRenderer> ();
      for (var i = 0; i < spr.Length; i++) {
        if (spr [i].name.Equals ("Picture")) {
          spr [i].sprite = picture;
          break;
        }
      }
    }
  }
    
  /**
   * プレイヤーが射出した位置
   */
  private void Shoot()
  {
    if (!isGameOver)
    {
      player.ShootNormal();
    }
  }
  private void ShootOut()
  {
    if (!isGameOver)
    {
      player.ShootOut();
    }
  }

  private void Update()
  {
    // Escape does nothing while the get-character popup or the offer wall is open. Otherwise it
    // closes the buy-point popup first, then character select, and from the game-over screen it
    // goes to the main scene. During play every field is null, so the key has no effect.
    if (Input.GetKeyDown (KeyCode.Escape)) {
      if (getCharacter != null) {
        return;
      }
      if (TapjoyControl.IsShow ()) {
        return;
      }
      
      if (buyPoint != null) {
        buyPoint.OnClickClose ();
        return;
      }

      if (selectCharacter != null) {
        selectCharacter.OnClickClose ();
        return;
      }

      if (gameOver != null) {
        gameOver.OnClickMain ();
        return;
      }
    }
  }

  /**
   * スコアセット
   */
  private void SetScore(int _score)
  {
    // Updates that arrive after game over are dropped, so the score that was sent and stored stays
    // fixed.
    if (prevSetScore > _score || isGameOver) {
      return;
    }
    prevSetScore = _score;
    
    DataControl.Score = _score;
    // The map reacts to every accepted score, changing its background and items by height.
    map.CheckBgColor (_score);
    map.CheckItem (_score);
    if (scoreInfo != null) {
      scoreInfo.SetScore (_score);
      scoreInfo.SetBestScore (DataControl.BestScore);
    }
  }

  /**
   * ポイント加算
   */
  public void AddPoint()
  {
    // Each call adds exactly one bonus point and refreshes the point display.
    DataControl.BonusPoint++;
    SetPoint ();
  }

  private void SetPoint()
  {
    if (pointInfo != null) {
      pointInfo.SetPoint (DataControl.BonusPoint);
    }
  }

  /**
   * ゲームオーバー
   */
  private void GameOver()
  {
    // Guards against the player reporting game over more than once.
    if (!isGameOver)
    {
      isGameOver = true;
      BgmControl.Stop();

      // Computed before SetBestScore raises BestScore. It decides what is sent to the server and
      // whether the interstitial ad is skipped.
      isBestScore = (DataControl.BestScore < DataControl.Score);

      // UIDがなければリクエストなし
      if (DataControl.IsRegistUID())
      {
        SendScore ();
      }

      GameOverOrContinue ();
    }
  }

  /**
   * スコア送信
   */
  private void SendScore()
  {
    // 操作無効化
    MakeOverlay ();
    // The reply is handled in CallbackScore; there is no error callback.
    NetworkControl.SendScore(
      DataControl.UID,
      DataControl.Score,
      DataControl.SelectCharacter,
      DataControl.PlayCount,
      isBestScore,
      DataControl.BonusPoint,
      DataControl.IsContinue,
      DataControl.LevelInfo,
      CallbackScore,
      null
    );
  }

  /**
   * スコア送信後、BEST更新されていたら情報取得できる
   */
  private void CallbackScore(JsonData item)
  {
    // When BEST is true, the reply is kept for the new-record popup. It is shown now if the
    // game-over screen exists; otherwise GameOverCoroutine shows it later. isMakeNewRecord makes
    // sure it appears only once, whichever comes first.
    var isBest = (bool)item ["BEST"];
    if (isBest) {
      newRecordItem = item;
      if (gameOver != null) {
        MakeNewRecord ();
      }
    }
  }

  /**
   * コンティニュー or ゲームオーバー演出を起動
   */
  private void GameOverOrContinue()
  {
    // Removes the overlay that SendScore put up.
    RemoveOverlay ();

    // コンティニュー回数確認
    if (DataControl.ContinueCount < DataControl.MaxContinueCount) {
      if (DataControl.Score < 10) {
        // コンティニュー不可判定
        StartGameOver ();
      } else {
        StartContinue ();
      }
    } else {
      StartGameOver ();
    }
  }

  private void StartContinue()
  {
    StartCoroutine (ContinueCoroutine());
  }

  private void StartGameOver()
  {
    StartCoroutine (GameOverCoroutine());
  }
    
  private IEnumerator ContinueCoroutine ()
  {
    // The continue UI is built one frame later.
    yield return null;
    MakeContinue ();
  }

  /// <summary>
  /// Order matters here. BestScore is raised only after isBestScore was taken. The game-over screen
  /// is built before the displays are moved in front of it. DataControl is reset last, so the next
  /// scene starts from a score of 0 and no continue.
  /// </summary>
  private IEnumerator GameOverCoroutine ()
  {
    // 少し間を置いてからゲームオーバーUIを開く
    yield return new WaitForSeconds(0.5f);

    // ベストスコア更新確認
    SetBestScore ();
    // Tapjoy TrackEvent
    SendTapjoyGameOverScore (DataControl.Score);

    // ゲームオーバーUI
    MakeGameOver ();
    // スコアUIあれば最前面に移動
    ResetOrderScoreInfo ();
    // ポイントUIあれば最前面に移動
    ResetOrderPointInfo();

    // NEW RECORD
    MakeNewRecord ();

    // インタースティシャル広告表示
    if (!isBestScore) {
      AdControl.ShowInterstitial (DataControl.Score);
    }

    //コンティニュー回数をリセット
    DataControl.Score = 0;
    DataControl.IsContinue = false;
    DataControl.ContinueCount = 0;
    DataControl.LevelName = string.Empty;
  }

  /**
   * ベストスコア更新
   */
  private void SetBestScore()
  {
    // Only a strictly higher score replaces the best, which also updates the friend data and the
    // offer-wall user level.
    if (DataControl.BestScore < DataControl.Score) {
      DataControl.BestScore = DataControl.Score;
      DataControl.UpdateFriendDataByBestScore ();
      // TapJoy SetUserLevel
      Tapjoy.SetUserLevel (DataControl.Score);
    }
  }

  private void SendTapjoyGameOverScore(int score)
  {
    // 20ptごとに丸める
    var cutValue = 20;
    // Integer division rounds down to a multiple of 20: 57 gives 40, and 19 gives 0.
    var cutScore = score / cutValue * cutValue;
    Debug.Log ("SendTapjoyGameOverScore :" + cutScore);
    Tapjoy.TrackEvent("Game", "GameOverScore", cutScore.ToString(), null, 1);
  }

  private void MakeGameOver()
  {
    GameObject obj = PrefabControl.MakeGameOver (uiTr);
    gameOver = obj.GetComponent<GameOver> ();
    gameOver.resultDelegateBuyPoint = new GameOver.ResultDelegate (MakeBuyPoint);
    gameOver.resultDelegateSelectCharacter = new GameOver.ResultDelegate (MakeSelectCharacter);
		gameOver.resultDelegateGetCharacter = new GameOver.ResultDelegate (MakeGetCharacter);
		gameOver.resultDelegateUpdatePoint = new GameOver.ResultDelegate (UpdatePointInfo);
    // The integer Random.Range excludes its upper bound, so this picks sound 1 or 2.
    SfxControl.Play ("gameover_" + Random.Range(1, 3));
  }

  private void MakeNewRecord()
  {
    if (!isMakeNewRecord && (newRecordItem != null))
    {
      isMakeNewRecord = true;

      GameObject obj = PrefabControl.MakeNewRecord (uiTr);
      NewRecord newRecord = obj.GetComponent<NewRecord> ();
      newRecord.SetBestInfo (newRecordItem);
    }
  }

  /// <summary>
  /// Returns without any change if points are short, there is no candidate, or the popup is already
  /// open. Otherwise it counts and sends the draw, unlocks the character if it is new, deducts the
  /// cost even for a character already owned, and opens the popup.
  /// </summary>
  private void MakeGetCharacter()
  {
		int point = DataControl.BonusPoint;
		int cost = DataControl.GetCharacterCost;
		if (point < cost) {
			return;
		}
		int characterIndex = GetCharacterIndexByBonus ();
		if (characterIndex < 0) {
			return;
		}
		if (getCharacter != null) {
			return;
		}

    // ガチャ回数
    DataControl.GachaCount++;
    NetworkControl.SendSetGachaCount(
      DataControl.UID,
      DataControl.GachaCount,
      null,
      null
    );

		bool isNewCharacter = false;
		if (!DataControl.GetUsableCharacter (characterIndex)) {
			isNewCharacter = true;
			DataControl.SetUsableCharacter (characterIndex);					
		}

		DataControl.BonusPoint = point - cost;

		GameObject obj = PrefabControl.MakeGetCharacter (uiTr);
		getCharacter = obj.GetComponent<GetCharacter>();
		getCharacter.resultDelegateClose = new GetCharacter.ResultDelegate (RemoveGetCharacter);
		getCharacter.SetInfo (characterIndex, isNewCharacter);

		UpdatePointInfo ();
	}

	/// <summary>
	/// The candidates are indexes 1 to MaxCharacter-1 without the three special characters, so
	/// index 0 is never drawn. Returns -1 when no candidate remains.
	/// </summary>
	private int GetCharacterIndexByBonus()
	{
		var list = new List<int>();
		for (int i = 1, iz = DataControl.MaxCharacter; i < iz; i++) {
			if (i != (int)DataControl.SpecialCharacter.fblogin && i != (int)DataControl.SpecialCharacter.rate && i != (int)DataControl.SpecialCharacter.fblike) {
				list.Add (i);
			}
		}

		if (list.Count == 0) {
			return -1;
		}

		// 存在するキャラからランダムに抽選
		int randomIndex = Random.Range (0, list.Count);
		return list [randomIndex];
  }

  private void RemoveGetCharacter()
  {
    if (getCharacter != null)
    {
      PrefabControl.RemoveObject (getCharacter.gameObject);
      getCharacter = null;
    }
  }

  private void MakeSelectCharacter()
  {
    if (selectCharacter == null)
    {
      GameObject obj = PrefabControl.MakeSelectCharacter (uiTr);
      selectCharacter = obj.GetComponent<SelectCharacter> ();
      selectCharacter.resultDelegateClose = new SelectCharacter.ResultDelegate (RemoveSelectCharacter);
			selectCharacter.resultDelegateUpdatePointInfo = new SelectCharacter.ResultDelegate (UpdatePointInfo);
			selectCharacter.resultDelegateGetCharacter = new SelectCharacter.ResultDelegate (MakeGetCharacter);
    }
  }

  private void RemoveSelectCharacter()
  {
    if (selectCharacter != null)
    {
      PrefabControl.RemoveObject (selectCharacter.gameObject);
      selectCharacter = null;
    }
  }

  private void MakeOverlay()
  {
    overlay = PrefabControl.MakeOverlay (uiTr);
    Image img = overlay.GetComponent<Image> ();
    // A fully transparent overlay blocks input without being visible.
    img.color = new Color (0, 0, 0, 0);
  }

  private void RemoveOverlay()
  {
    if (overlay != null)
    {
      PrefabControl.RemoveObject (overlay);
      overlay = null;
    }
  }

  private void MakeContinue()
  {
    if (continueUI == null)
    {
      GameObject obj = PrefabControl.MakeContinue (uiTr);
      continueUI = obj.GetComponent<Continue> ();
      continueUI.resultDelegate = new Continue.ResultDelegate (CallbackContinue);
      continueUI.resultDelegateBuyPoint = new Continue.ResultDelegate (MakeBuyPoint);
      // スコアUIあれば最前面に移動
      ResetOrderScoreInfo ();
      // ポイントUIあれば最前面に移動
      ResetOrderPointInfo(); 
    }
  }

  private void CallbackContinue()
  {
    RemoveContinue ();
    StartGameOver ();
  }

  private void RemoveContinue()
  {
    if (continueUI != null) {
      PrefabControl.RemoveObject (continueUI.gameObject);
      continueUI = null;
    }
  }

  private void MakeBuyPoint()
  {
    if (buyPoint == null)
    {
      GameObject obj = PrefabControl.MakeBuyPoint (uiTr);
      buyPoint = obj.GetComponent<BuyPoint>();
      buyPoint.resultDelegate = new BuyPoint.ResultDelegate (CallbackBuyPoint);
			buyPoint.resultDelegateUpdatePointInfo = new BuyPoint.ResultDelegate (UpdatePointInfo);
      // The continue countdown is paused while the shop is open, and CallbackBuyPoint resumes it.
      if (continueUI != null) {
        continueUI.GetComponent<Continue>().StopCounting();
      }
    }
  }

  private void CallbackBuyPoint()
  {
    RemoveBuyPoint ();
    if (continueUI != null) {
      continueUI.GetComponent<Continue>().StartCounting();
    }
		UpdatePointInfo ();
  }
  private void RemoveBuyPoint()
  {
    if (buyPoint != null)
    {
      PrefabControl.RemoveObject (buyPoint.gameObject);
      buyPoint = null;
    }
  }

  /// <summary>
  /// Refreshes every open view that depends on the point total; views that are closed are skipped.
  /// </summary>
  private void UpdatePointInfo()
  {
    // 所持ポイントが変わった場合
    if (continueUI != null) {
      // コンティニュー価格変更
      continueUI.SetInfo ();
    }

    if (gameOver != null) {
      // ガチャ・共有価格変更
      gameOver.SetInfo ();
    }

    if (pointInfo != null) {
      pointInfo.SetPoint (DataControl.BonusPoint);
    }

    if (selectCharacter != null) {
      // キャラ購入表示状態変化
      selectCharacter.SetMoveGetCharacter ();
    }
  }

  /**
   * スコア表示
   */
  private void MakeScoreInfo()
  {
    if (scoreInfo == null)
    {
      GameObject obj = PrefabControl.MakeScoreInfo (uiTr);
      scoreInfo = obj.GetComponent<ScoreInfo> ();
    }
  }

  private void RemoveScoreInfo()
  {
    if (scoreInfo != null)
    {
      PrefabControl.RemoveObject (scoreInfo.gameObject);
      scoreInfo = null;
    }
  }

  private void ResetOrderScoreInfo()
  {
    if (scoreInfo != null)
    {
      ResetOrder (scoreInfo.gameObject);
    }
  }

  /**
   * ポイント表示
   */
  private void MakePointInfo()
  {
    if (pointInfo == null)
    {
      GameObject obj = PrefabControl.MakePointInfo (uiTr);
      pointInfo = obj.GetComponent<PointInfo>();
    }
  }

  private void RemovePointInfo()
  {
    if (pointInfo != null)
    {
      PrefabControl.RemoveObject (pointInfo.gameObject);
      pointInfo = null;
    }
  }

  private void ResetOrderPointInfo()
  {
    if (pointInfo != null)
    {
      ResetOrder (pointInfo.gameObject);
    }
  }

  /**
   * 表示順を変更
   */
  private void ResetOrder(GameObject obj)
  {
    // Detaching and reattaching makes the object the last child of the UI root, so it draws on
    // top. Its saved world position is then written back so it does not move.
    if (obj != null)
    {
      Vector3 worldPos = obj.transform.position;
      obj.transform.SetParent (null);
      obj.transform.SetParent (uiTr);
      obj.transform.position = worldPos;
    }
  }

}
