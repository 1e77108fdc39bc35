/*
 * Game-over screen that reveals its buttons after a delay and shows one of two paired options at a
 * time: the timed-event button or its countdown, and the get-character button or the offer-wall
 * button. Game creates it and assigns delegates for the shop, character select, character get and
 * point refresh, which this class calls on clicks. Points earned from the timed event or the offer
 * wall are added to DataControl.BonusPoint and shown as a notice. They are then reported through
 * resultDelegateUpdatePoint, so Game refreshes its views and calls SetInfo back here. While a
 * network or offer-wall call is pending, an overlay under the screen's parent blocks input.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Text;
using LitJson;
using TapjoyUnity;

public class GameOver : MonoBehaviour
{
  public ResultDelegate resultDelegateBuyPoint;
  public ResultDelegate resultDelegateSelectCharacter;
	public ResultDelegate resultDelegateGetCharacter;
	public ResultDelegate resultDelegateUpdatePoint;
	[HideInInspector] public GameObject overlay;

  public GameObject title;
  public GameObject buttons;
  public GameObject moveTimeEventActive;
  public GameObject moveTimeEventInactive;
  public GameObject moveGetCharacter;
  public GameObject moveTapjoy;

  private Text timeText;

  private GameObject innerOverlay;
  private GameObject bubble;

  public delegate void ResultDelegate();

  public void SetInfo ()
	{
    SetMoveTimeEvent(DataControl.EventTime < 1);
    // Get-character is offered only with enough points and while the bought count stays below
    // MaxCharacter - 4. Example: with MaxCharacter 12 and 8 bought, 8 > 8 is false, so the
    // offer-wall button shows instead.
    SetMoveGetCharacter(DataControl.BonusPoint >= DataControl.GetCharacterCost && DataControl.MaxCharacter - 4 > DataControl.GetUsableCharacterCountByBuy());
	}

  private void Start ()
  {
    SetMoveUI ();
    StartCoroutine (ActiveButton ());
  }

  private void Update()
  {
    UpdateTimeEvent ();
  }

  public void UpdateTimeEvent()
  {
    // Runs every frame while the countdown is visible; when the time reaches exactly 0, the button
    // becomes active.
    if (moveTimeEventInactive.activeSelf) {
      // イベントまでの時間表示のみ更新
      var sec = DataControl.EventTime;
      if (sec == 0) {
        SetMoveTimeEvent (true);
      } else {
        // Example: 3725 seconds gives hour 1, minute 2, second 5, shown as 1:02:05.
        var hour = sec / 3600;
        var minute = (sec - hour * 3600) / 60;
        var second = sec % 60;
        var builder = new StringBuilder ();
        builder.AppendFormat ("{0}:{1:D2}:{2:D2}", hour, minute, second);
        timeText.text = builder.ToString ();
      }
    }
  }

  private void SetMoveUI ()
  {
    timeText = moveTimeEventInactive.GetComponent<MoveTimeEventInactive> ().timeText;

    moveTimeEventActive.GetComponent<MoveUI> ().resultDelegate = new MoveUI.ResultDelegate (OnClickTimeEvent);
    moveTapjoy.GetComponent<MoveUI> ().resultDelegate = new MoveUI.ResultDelegate (OnClickTapjoy);
    moveGetCharacter.GetComponent<MoveUI> ().resultDelegate = new MoveUI.ResultDelegate (OnClickGetCharacter);

    // Without a native ad, the title and buttons are given fixed positions and sizes. With one,
    // the prefab layout stays and the ad is placed in ActiveButton.
    if (!AdControl.IsUseNativeByGameOver ()) {
      title.transform.localPosition = new Vector3(0f, 220f, 0f);
      title.transform.localScale = new Vector3(1f, 1f, 1f);
      moveTimeEventInactive.transform.localPosition = new Vector3(-480, 60, 0);
      moveTimeEventInactive.GetComponent<RectTransform> ().sizeDelta = new Vector2 (480f, 80f);
      moveTimeEventActive.transform.localPosition = new Vector3(-480, 60, 0);
      moveTimeEventActive.GetComponent<RectTransform> ().sizeDelta = new Vector2 (480f, 80f);

      moveGetCharacter.transform.localPosition = new Vector3(-480, -50, 0);
      moveGetCharacter.GetComponent<RectTransform> ().sizeDelta = new Vector2 (480f, 80f);
      moveTapjoy.transform.localPosition = new Vector3(-480, -50, 0);
      moveTapjoy.GetComponent<RectTransform> ().sizeDelta = new Vector2 (480f, 80f);

      moveTimeEventActive.GetComponentInChildren<SoundButton> ().transform.localScale = new Vector3 (0.8f, 0.8f, 1f);
      moveGetCharacter.GetComponentInChildren<SoundButton> ().transform.localScale = new Vector3 (0.8f, 0.8f, 1f);
      moveTapjoy.GetComponentInChildren<SoundButton> ().transform.localScale = new Vector3 (0.8f, 0.8f, 1f);
    }
  }
  
  private void SetMoveTimeEvent(bool isActive)
  {
    moveTimeEventActive.SetActive (isActive);
    moveTimeEventInactive.SetActive (!isActive);
  }
  private void SetMoveGetCharacter(bool isActive)
  {
    moveGetCharacter.SetActive (isActive);
    moveTapjoy.SetActive (!isActive);
	}

  private IEnumerator ActiveButton ()
  {
    // The buttons appear after 0.7 seconds, and the get-character choice 0.2 seconds later.
    yield return new WaitForSeconds (0.7f);
    buttons.SetActive (true);

    SetMoveTimeEvent (DataControl.EventTime < 1);
    
    yield return new WaitForSeconds (0.2f);
    SetMoveGetCharacter(DataControl.BonusPoint >= DataControl.GetCharacterCost && DataControl.MaxCharacter - 4 > DataControl.GetUsableCharacterCountByBuy());


    if (AdControl.IsUseNativeByGameOver ()) {
      AdControl.ShowNativeByGameOver (transform, new Vector3 (0, -60, 0));
    }

    CheckEventBubble ();
  }

  public void OnClickShop()
  {
    RemoveBubble ();
    if (resultDelegateBuyPoint != null) {
      resultDelegateBuyPoint ();
    }
  }

  public void OnClickSelectCharacter()
  {
    if (resultDelegateSelectCharacter != null)
    {
      resultDelegateSelectCharacter ();
    }
  }

  public void OnClickRetry()
  {
    // Tapjoy TrackEvent
    Tapjoy.TrackEvent("Game", "GameRetry", 1);

    AdControl.CloseNativeByGameOver ();
    AdControl.ResetInterstitial ();

    SceneControl.MoveGameScene (transform.parent);
  }

  public void OnClickMain()
  {
    AdControl.CloseNativeByGameOver ();
    AdControl.ResetInterstitial ();

    SceneControl.MoveMainScene (transform.parent);
  }

  public void OnClickTimeEvent()
  {
    // Works only when the event is ready and a UID is registered.
    if (DataControl.EventTime > 0) {
      return;
    }

    if (!DataControl.IsRegistUID ()) {
      return;
    }

    MakeInnerOverlay ();
    // The error callback also removes the overlay, so input is not left blocked.
    NetworkControl.SendSetTimeEvent (DataControl.UID, CallbackTimeEvent, CallbackTimeEventError);
  }

  private void CallbackTimeEvent (JsonData item)
  {
    RemoveInnerOverlay ();
	
    // Each key is optional: the time is updated and points are added only if present.
    if (item.Keys.Contains ("EVENT_SECOND")) {
      DataControl.EventTime = System.Convert.ToInt32(item["EVENT_SECOND"].ToString());
    }

    if (item.Keys.Contains ("EVENT_POINT")) {
      var addPoint = System.Convert.ToInt32 (item ["EVENT_POINT"].ToString ());
      AddPoint (addPoint);
    }
  }

  private void CallbackTimeEventError ()
  {
    RemoveInnerOverlay ();
  }

  private void AddPoint (int addPoint)
  {
    DataControl.BonusPoint += addPoint;
    MakeNoticePoint (addPoint);
    if (resultDelegateUpdatePoint != null) {
      resultDelegateUpdatePoint ();
    }
  }

  // Tapjoy
  public void OnClickTapjoy()
  {
    MakeInnerOverlay ();
    // オファーウォール呼び出し
    TapjoyControl.Show (CallbackTapjoy);
  }

  private void CallbackTapjoy()
  {
    // 貯まったポイントを取得
    TapjoyControl.GetPoint (CallbackTapjoyGetPoint);
  }

  private void CallbackTapjoyGetPoint(int addPoint)
  {
    RemoveInnerOverlay ();
    // Only a positive amount is added, shown and reported to the server.
    if (addPoint > 0) {
      AddPoint(addPoint);
      NetworkControl.SendSetTapjoy(DataControl.UID, addPoint, null, null);
    }
  }

  private void OnClickGetCharacter ()
  {
    if (resultDelegateGetCharacter != null) {
      resultDelegateGetCharacter ();
    }
	}

  private void MakeInnerOverlay()
  {
    if (innerOverlay == null)
    {
      innerOverlay = PrefabControl.MakeOverlay (transform.parent);
    }
  }

  private void RemoveInnerOverlay()
  {
    if (innerOverlay != null) {
      PrefabControl.RemoveObject (innerOverlay);
      innerOverlay = null;
    }
  }

  private void MakeNoticePoint(int point)
  {
    GameObject obj = PrefabControl.MakeNoticePoint (transform.parent);
    Text t = obj.GetComponentInChildren<Text> ();
    t.text = "+ " + point;
  }

  private void CheckEventBubble()
  {
    // A bubble is made only if none exists, event data is present, and GIFT_EVENT or SPECIAL_EVENT
    // is positive. OnClickShop removes it.
    if (bubble == null) {
      if (DataControl.EventData == null) {
        return;
      }
      if (IsEventBubble ()) {
        MakeBubble (false);
        return;
      }
    }
  }

  private bool IsEventBubble()
  {
    JsonData item = DataControl.EventData;
    if (item.Keys.Contains ("GIFT_EVENT")
      && (System.Convert.ToInt32(item["GIFT_EVENT"].ToString ()) > 0)) {
      return true;
    }
    if (item.Keys.Contains ("SPECIAL_EVENT")
      && (System.Convert.ToInt32(item["SPECIAL_EVENT"].ToString ()) > 0)) {
      return true;
    }
    return false;
  }

  private void MakeBubble(bool isFreeBubble)
  {
    if (bubble == null) {
      bubble = PrefabControl.MakeBubble (transform);
    }
  }

  private void RemoveBubble()
  {
    if (bubble != null) {
      PrefabControl.RemoveObject (bubble);
      bubble = null;
    }
  }
}
