/*
 * Runs the point-shop panel. On start it puts up a blocking overlay and asks Tapjoy for earned
 * points, then lays out the event slots from DataControl.EventData and fills in the price labels.
 * Store purchases, the Tapjoy offer view and the gift, special and time event claims each follow
 * one pattern: create the buy overlay, call an outside service, and in the callback remove the
 * overlay, add to DataControl.BonusPoint, show a "+N" notice and tell the owner through
 * resultDelegateUpdatePointInfo. Update watches DataControl.EventTime so the time-event countdown
 * text is redrawn whenever the value changes.
 */
using LitJson;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// 포인트 구매.
/// </summary>
public class BuyPoint : MonoBehaviour
{
    public delegate void ResultDelegate();
    /// <summary>
    /// Called by OnClickClose after the panel's overlay is removed.
    /// </summary>
    public ResultDelegate resultDelegate;
    /// <summary>
    /// Called whenever points may have changed (Tapjoy credit, end of a purchase, event rewards) so
    /// the owner can refresh its point display.
    /// </summary>
    public ResultDelegate resultDelegateUpdatePointInfo;

    /// <summary>
    /// Not assigned in this class; OnClickClose removes it if it has been set.
    /// </summary>
    [HideInInspector]
    public GameObject overlay;
    public RectTransform bgRtr;
    public Transform giftEventSlot;
    public Transform specialEventSlot;
    public Transform fixSlotsTr;
    public Transform titleTr;
    public Transform tapjoyButtonTr;

    public Text giftEventText;
    public Text specialEventText;
    public Image timeEventButtonImage;
    public Text timeEventText;
    /// <summary>
    /// Indexed in parallel with buySlotIds and buyPoints. SetSlot loops over buyButtonText.Length,
    /// so buySlotIds needs at least as many entries.
    /// </summary>
    public Text[] buyButtonText;

    public string[] buySlotIds;
    /// <summary>
    /// Points credited for the product at the same index in buySlotIds.
    /// </summary>
    public int[] buyPoints;

    /// <summary>
    /// Created by MakeBuyOverlay and cleared by RemoveBuyOverlay, so at most one exists at a time.
    /// </summary>
    private GameObject buyOverlay;
    private int giftEventPoint;
    private int specialEventPoint;
    /// <summary>
    /// Set in IapBuyPoint and read in CallbackBuydog. Starting a second purchase before the first
    /// callback arrives would overwrite it.
    /// </summary>
    private int addBuyPoint;
    /// <summary>
    /// Last EventTime drawn by UpdateTimeEventText. It starts nonzero, so a first call with time 0
    /// still sets the ended sprite, and Update sees a change on the first frame.
    /// </summary>
    private int printTime = 9999;

    /// <summary>
    /// 초기화.
    /// </summary>
    private void Start()
    {
        // The Tapjoy query opens the overlay before SetSlot runs; CallbackTapjoyGetPoint closes
        // it.
        TapjoyGetPoint();
        SetSlot();
    }

    /// <summary>
    /// 갱신.
    /// </summary>
    private void Update()
    {
        int time = DataControl.EventTime;
        // UpdateTimeEventText stores printTime only when EventData exists. With no event data the
        // two values can stay different, and the call then repeats every frame and returns at
        // once.
        if (printTime != time)
        {
            UpdateTimeEventText();
        }
    }

    /// <summary>
    /// 탭조이 포인트 가져옴.
    /// </summary>
    private void TapjoyGetPoint()
    {
        MakeBuyOverlay();
        TapjoyControl.GetPoint(CallbackTapjoyGetPoint);
    }

    /// <summary>
    /// 탭조이 포인트 결과.
    /// </summary>
    /// <param name="addPoint"></param>
    private void CallbackTapjoyGetPoint(int addPoint)
    {
        RemoveBuyOverlay();
        // Zero or negative results only remove the overlay.
        if (addPoint > 0)
        {
            // 증가된 포인트만 넣어줌.
            DataControl.BonusPoint += addPoint;
            UpdatePointInfo();
            // Reports the credited amount to the server with no success or error handlers.
            NetworkControl.SendSetTapjoy(DataControl.UID, addPoint, null, null);
            MakeNoticePoint(addPoint);
        }
    }

    /// <summary>
    /// 이벤트 슬롯 설정.
    /// </summary>
    private void SetSlot()
    {
        // No event data means no server connection: the time button is locked and the layout with
        // no event slots is used.
        if (DataControl.EventData == null)
        {
            // 접속 없음.
            SetNullEventDataSlot();
        }
        else
        {
            JsonData eventData = DataControl.EventData;

            if (eventData.Keys.Contains("GIFT_EVENT"))
            {
                // The value is read through ToString and Convert.ToInt32, so a non-numeric value
                // throws. A missing key leaves the field at its previous value, which is why
                // EndGiftEvent writes "0" instead of removing the key.
                giftEventPoint = Convert.ToInt32(eventData["GIFT_EVENT"].ToString());
                giftEventText.text = giftEventPoint.ToString();
            }
            if (eventData.Keys.Contains("SPECIAL_EVENT"))
            {
                specialEventPoint = Convert.ToInt32(eventData["SPECIAL_EVENT"].ToString());
                specialEventText.text = specialEventPoint.ToString();
            }
            // 타임 이벤트는 게임오버와 같이 사용.
            UpdateTimeEventText();

            // Picks one of four layouts. For example, special 50 and gift 0 gives the special-only
            // layout. A negative value matches none of the first three tests and ends in the
            // layout with no event slots.
            if (specialEventPoint > 0 && giftEventPoint > 0)
            {
                // 두개다 있을 때.
                SetEventSlotTwo();
            }
            else if (specialEventPoint > 0 && giftEventPoint == 0)
            {
                // special만 있을 때.
                SetSpecialEventSlot();
            }
            else if (specialEventPoint == 0 && giftEventPoint > 0)
            {
                // gift만 있을 때.
                SetGiftEventSlot();
            }
            else
            {
                // 둘 다 없음.
                SetEventSlotNone();
            }
        }

        // 현지화 체크.
        for (int i = 0; i < buyButtonText.Length; i++)
        {
            // A null localized price falls back to a fixed label by index. Indices above 3 keep
            // whatever text they already have.
            string price = IapControl.GetLocalizePrice(buySlotIds[i]);
            if (price != null)
            {
                // 현지화 체크됨.
                buyButtonText[i].text = price;
            }
            else
            {
                // 설정값.
                switch (i)
                {
                    case 0:
                        buyButtonText[i].text = "$1.99";
                        break;
                    case 1:
                        buyButtonText[i].text = "$4.99";
                        break;
                    case 2:
                        buyButtonText[i].text = "$9.99";
                        break;
                    case 3:
                        buyButtonText[i].text = "$29.99";
                        break;
                }
            }
        }
    }

    /// <summary>
    /// 이벤트 데이터 null 일 때.
    /// </summary>
    private void SetNullEventDataSlot()
    {
        timeEventButtonImage.sprite = Factory.CreateSprite("Game/buypoint_bonus_lock");
        timeEventText.text = string.Empty;

        SetEventSlotNone();
    }

    /// <summary>
    /// 이벤트 슬롯 없음일 때.
    /// </summary>
    private void SetEventSlotNone()
    {
        // The background is 430 high with no event slots, 500 with one and 560 with two. The fixed
        // slots and the Tapjoy button move down as it grows, while the title stays at y 300.
        bgRtr.sizeDelta = new Vector2(480, 430);
        bgRtr.localPosition = new Vector3(0, 85, 0);
        specialEventSlot.gameObject.SetActive(false);
        giftEventSlot.gameObject.SetActive(false);
        fixSlotsTr.localPosition = new Vector3(0, 124, 0);
        tapjoyButtonTr.localPosition = new Vector3(165, -91, 0);
        titleTr.localPosition = new Vector3(0, 300, 0);
    }

    /// <summary>
    /// 스페셜 이벤트 슬롯 있을 때.
    /// </summary>
    private void SetSpecialEventSlot()
    {
        specialEventSlot.gameObject.SetActive(true);
        giftEventSlot.gameObject.SetActive(false);

        SetEventSlotOne(specialEventSlot);
    }

    /// <summary>
    /// 기프트 이벤트 슬롯 있을 때.
    /// </summary>
    private void SetGiftEventSlot()
    {
        specialEventSlot.gameObject.SetActive(false);
        giftEventSlot.gameObject.SetActive(true);

        SetEventSlotOne(giftEventSlot);
    }

    /// <summary>
    /// 이밴트 슬롯 하나 있을 때.
    /// </summary>
    /// <param name="slotTr">슬롯 트랜스폼.</param>
    private void SetEventSlotOne(Transform slotTr)
    {
        // The single visible slot takes y 220, the same spot the gift slot uses in the two-slot
        // layout.
        bgRtr.sizeDelta = new Vector2(480, 500);
        bgRtr.localPosition = new Vector3(0, 50, 0);
        slotTr.localPosition = new Vector3(0, 220, 0);
        fixSlotsTr.localPosition = new Vector3(0, 62, 0);
        tapjoyButtonTr.localPosition = new Vector3(165, -160, 0);
        titleTr.localPosition = new Vector3(0, 300, 0);
    }

    /// <summary>
    /// 이벤트 슬롯 둘 다 있음.
    /// </summary>
    private void SetEventSlotTwo()
    {
        giftEventSlot.gameObject.SetActive(true);
        specialEventSlot.gameObject.SetActive(true);

        bgRtr.sizeDelta = new Vector2(480, 560);
        bgRtr.localPosition = new Vector3(0, 20, 0);
        giftEventSlot.localPosition = new Vector3(0, 220, 0);
        specialEventSlot.localPosition = new Vector3(0, 158, 0);
        fixSlotsTr.localPosition = new Vector3(0, 0, 0);
        tapjoyButtonTr.localPosition = new Vector3(165, -220, 0);
        titleTr.localPosition = new Vector3(0, 300, 0);
    }

    /// <summary>
    /// 타임 이벤트 갱신.
    /// </summary>
    private void UpdateTimeEventText()
    {
        // Returns before printTime is updated, so the last drawn value is left unchanged.
        if (DataControl.EventData == null) return;

        int time = DataControl.EventTime;

        // When time reaches 0 the sprite and text change only on the step into 0, not on every
        // later call.
        if (time == 0)
        {
            // 타임 이벤트 끝남.
            if (printTime != 0)
            {
                // 중지된 시간이면 갱신을 한번만 함.
                timeEventButtonImage.sprite = Factory.CreateSprite("Game/bt_buypoint_0");
                timeEventText.text = string.Empty;
            }
        }
        else
        {
            // 타임 이벤트 동작됨.
            if (printTime == 0)
            {
                // 중지되어 있다가 시간 시작하면 갱신을 한번만 함.
                timeEventButtonImage.sprite = Factory.CreateSprite("Game/bt_buypoint_1");
            }

            // 시간 계산.
            int hour = time / 3600;
            // Example: time 3725 gives hour 1, minute (3725 - 3600) / 60 = 2, second 5, shown as
            // "1:02:05". Hours are not zero-padded.
            int minute = (time - hour * 3600) / 60;
            int second = time % 60;

            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("{0}:{1:D2}:{2:D2}", hour, minute, second);

            timeEventText.text = sb.ToString();
        }

        // Recording the drawn value is what stops Update from calling again until EventTime
        // changes.
        printTime = time;
    }

    /// <summary>
    /// 탭조이 버튼.
    /// </summary>
    public void OnClickTapjoy()
    {
        MakeBuyOverlay();
        // The overlay stays up while the Tapjoy view is open. Closing it runs CallbackTapjoy,
        // which queries points again, and that callback removes the overlay.
        TapjoyControl.Show(CallbackTapjoy);
    }

    /// <summary>
    /// 탭조이 뷰닫기.
    /// </summary>
    private void CallbackTapjoy()
    {
        TapjoyControl.GetPoint(CallbackTapjoyGetPoint);
    }

    /// <summary>
    /// 구매 1.
    /// </summary>
    public void OnClickBuySlot1()
    {
        MakeBuyOverlay();
        IapBuyPoint(0);
    }

    /// <summary>
    /// 구매 2
    /// </summary>
    public void OnClickBuySlot2()
    {
        MakeBuyOverlay();
        IapBuyPoint(1);
    }

    /// <summary>
    /// 구매 3.
    /// </summary>
    public void OnClickBuySlot3()
    {
        MakeBuyOverlay();
        IapBuyPoint(2);
    }

    /// <summary>
    /// 구매 4.
    /// </summary>
    public void OnClickBuySlot4()
    {
        MakeBuyOverlay();
        IapBuyPoint(3);
    }

    /// <summary>
    /// iap 포인트 구매.
    /// </summary>
    /// <param name="index">인덱스.</param>
    private void IapBuyPoint(int index)
    {
        // Stores the point amount before the store call so CallbackBuydog can credit it later.
        addBuyPoint = buyPoints[index];
        IapControl.BuyPoint(buySlotIds[index], CallbackBuyPoint);
    }

    /// <summary>
    /// 포인트 구매 이벤트.
    /// </summary>
    /// <param name="result">결과.</param>
    /// <param name="args">args.</param>
    public void CallbackBuyPoint(bool result, PurchaseEventArgs args)
    {
        // On success the receipt JSON is read for its Store and Payload fields. Payload is itself
        // a JSON string and is parsed again for json and signature, all of which go to the server.
        // Points are credited only when the server answers successfully.
        if (result)
        {
            JsonData receipt = JsonMapper.ToObject(args.purchasedProduct.receipt);

            JsonData payload = JsonMapper.ToObject(receipt["Payload"].ToString());

            NetworkControl.SendBuyDog(DataControl.UID,
                receipt["Store"].ToString(),
                args.purchasedProduct.definition.id,
                args.purchasedProduct.transactionID,
                payload["json"].ToString(),
                payload["signature"].ToString(),
                CallbackBuydog,
                CallbackBuydogError);
        }
        else
        {
            // 포인트 추가 실패.
            EndBuy();
        }
    }
    /// <summary>
    /// 바이독 결과.
    /// </summary>
    /// <param name="item"></param>
    public void CallbackBuydog(JsonData item)
    {
        // Credits the amount stored by IapBuyPoint, reports the purchase to Tapjoy and AdWords,
        // then EndBuy removes the overlay and notifies the owner.
        DataControl.BonusPoint += addBuyPoint;
        MakeNoticePoint(addBuyPoint);
        IapControl.SendTapjoyPurchaseResult();
        PluginsControl.SendAdwordsPurchase();
        EndBuy();
    }

    /// <summary>
    /// 바이독 에러 결과.
    /// </summary>
    public void CallbackBuydogError()
    {
        EndBuy();
    }

    /// <summary>
    /// Does not null the field, unlike RemoveBuyOverlay.
    /// </summary>
    private void RemoveOverlay()
    {
        if (overlay != null)
        {
            PrefabControl.RemoveObject(overlay);
        }
    }

    private void MakeBuyOverlay()
    {
        if (buyOverlay == null)
        {
            // The overlay is parented to this panel's parent, not to the panel itself.
            buyOverlay = PrefabControl.MakeOverlay(transform.parent);
        }
    }

    private void RemoveBuyOverlay()
    {
        if (buyOverlay != null)
        {
            PrefabControl.RemoveObject(buyOverlay);
            buyOverlay = null;
        }
    }

    /// <summary>
    /// Shared end of every purchase path (store failure, server error, success), so the overlay is
    /// always removed and the owner refreshed.
    /// </summary>
    private void EndBuy()
    {
        RemoveBuyOverlay();
        UpdatePointInfo();
    }

    /// <summary>
    /// 창닫기 버튼.
    /// </summary>
    public void OnClickClose()
    {
        RemoveOverlay();

        if (resultDelegate != null)
        {
            resultDelegate();
        }
    }

    private void UpdatePointInfo()
    {
        if (resultDelegateUpdatePointInfo != null)
        {
            resultDelegateUpdatePointInfo();
        }
    }

    /// <summary>
    /// 기프트 버튼.
    /// </summary>
    public void OnClickGift()
    {
        // With no registered UID the click does nothing and no overlay is created.
        if (!DataControl.IsRegistUID()) return;
        MakeBuyOverlay();
        NetworkControl.SendSetGiftEvent(DataControl.UID, CallbackSetGiftEvent, CallbackSetGiftEventError);
    }
    /// <summary>
    /// gift 이벤트 결과.
    /// </summary>
    /// <param name="item"></param>
    private void CallbackSetGiftEvent(JsonData item)
    {
        // The gift value is zeroed and the layout rebuilt before the response is checked, so the
        // gift slot hides whether or not points were granted.
        EndGiftEvent();
        if (!item.Keys.Contains("EVENT_POINT"))
        {
            MakeNoticeText("EVENT BONUS HAS EXPIRED");
            return;
        }
        // AddPoint ignores non-positive amounts.
        AddPoint(Convert.ToInt32(item["EVENT_POINT"].ToString()));
    }
    /// <summary>
    /// gift 결과 에러.
    /// </summary>
    private void CallbackSetGiftEventError()
    {
        EndGiftEvent();
    }
    /// <summary>
    /// gift 이벤트 끝냄.
    /// </summary>
    private void EndGiftEvent()
    {
        RemoveBuyOverlay();
        if (DataControl.EventData.Keys.Contains("GIFT_EVENT"))
        {
            // Writing "0" makes the following SetSlot read a gift value of 0 and drop the gift
            // slot from the layout.
            DataControl.EventData["GIFT_EVENT"] = "0";
        }
        SetSlot();
    }

    /// <summary>
    /// 스페셜 버튼.
    /// </summary>
    public void OnClickSpecial()
    {
        if (!DataControl.IsRegistUID()) return;
        MakeBuyOverlay();
        NetworkControl.SendSetSpecialEvent(DataControl.UID, CallbackSetSpecialEvent, CallbackSetSpecialEventError);
    }
    /// <summary>
    /// special 이벤트 결과.
    /// </summary>
    /// <param name="item"></param>
    private void CallbackSetSpecialEvent(JsonData item)
    {
        // Works the same way as the gift path, but zeroes SPECIAL_EVENT instead.
        EndSpecialEvent();
        if (!item.Keys.Contains("EVENT_POINT"))
        {
            MakeNoticeText("EVENT BONUS HAS EXPIRED");
            return;
        }
        AddPoint(Convert.ToInt32(item["EVENT_POINT"].ToString()));
    }
    /// <summary>
    /// special 이벤트 결과 에러.
    /// </summary>
    private void CallbackSetSpecialEventError()
    {
        EndSpecialEvent();
    }
    /// <summary>
    /// special 이벤트 끝냄.
    /// </summary>
    private void EndSpecialEvent()
    {
        RemoveBuyOverlay();
        if (DataControl.EventData.Keys.Contains("SPECIAL_EVENT"))
        {
            DataControl.EventData["SPECIAL_EVENT"] = "0";
        }
        SetSlot();
    }

    /// <summary>
    /// 시간 버튼.
    /// </summary>
    public void OnClickTime()
    {
        // The time event can be claimed only while no countdown is running.
        if (DataControl.EventTime > 0) return;
        if (!DataControl.IsRegistUID()) return;
        MakeBuyOverlay();
        NetworkControl.SendSetTimeEvent(DataControl.UID, CallbackSetTimeEvent, CallbackSetTimeEventError);
    }
    /// <summary>
    /// time 이벤트 결과.
    /// </summary>
    /// <param name="item"></param>
    private void CallbackSetTimeEvent(JsonData item)
    {
        // The layout is rebuilt first. A new EVENT_SECOND then restarts the countdown, and Update
        // picks up the change on the next frame, switching to the running sprite.
        EndTimeEvent();
        if (item.Keys.Contains("EVENT_POINT"))
        {
            AddPoint(Convert.ToInt32(item["EVENT_POINT"].ToString()));
        }
        if (item.Keys.Contains("EVENT_SECOND"))
        {
            DataControl.EventTime = Convert.ToInt32(item["EVENT_SECOND"].ToString());
        }
    }
    /// <summary>
    /// time 이벤트 결과 에러.
    /// </summary>
    private void CallbackSetTimeEventError()
    {
        EndTimeEvent();
    }
    /// <summary>
    /// time 이벤트 끝냄.
    /// </summary>
    private void EndTimeEvent()
    {
        RemoveBuyOverlay();
        SetSlot();
    }

    /// <summary>
    /// 포인트 추가.
    /// </summary>
    /// <param name="addPoint"></param>
    private void AddPoint(int addPoint)
    {
        if (addPoint > 0)
        {
            // Same credit, refresh and notice sequence as the Tapjoy callback, without the server
            // report.
            DataControl.BonusPoint += addPoint;
            UpdatePointInfo();
            MakeNoticePoint(addPoint);
        }
    }

    /// <summary>
    /// 노티스 텍스트.
    /// </summary>
    /// <param name="text"></param>
    private void MakeNoticeText(string text)
    {
        GameObject objNotice = PrefabControl.MakeNoticeText(transform.parent);
        // Sets the first Text found in the notice prefab's children.
        objNotice.GetComponentInChildren<Text>().text = text;
    }

    /// <summary>
    /// 포인트 획득 에니메이션.
    /// </summary>
    /// <param name="point"></param>
    private void MakeNoticePoint(int point)
    {
        GameObject objNoticePoint = PrefabControl.MakeNoticePoint(transform.parent);
        // For example, 50 is shown as "+ 50".
        objNoticePoint.GetComponentInChildren<Text>().text = "+ " + point.ToString();
    }
}
