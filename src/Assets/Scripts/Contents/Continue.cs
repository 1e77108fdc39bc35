/*
 * Shows a continue prompt that counts down from 10 once per second and closes itself after 0 has
 * been shown. The price is DataControl.ContinueCost times Score / 10 (integer division). If the
 * player has fewer bonus points, a MoveShop panel opens, and its result is forwarded through
 * resultDelegateBuyPoint. Continuing deducts the price, raises the continue count and reloads the
 * game scene. isCount gates both the countdown and SetInfo, so StopCounting and StartCounting let
 * the owner pause and re-arm the prompt.
 */
using LitJson;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 계속하기.
/// </summary>
public class Continue : MonoBehaviour
{
    public delegate void ResultDelegate();
    public ResultDelegate resultDelegate;
    /// <summary>
    /// Called when the MoveShop panel reports its result.
    /// </summary>
    public ResultDelegate resultDelegateBuyPoint;

    [HideInInspector]
    public GameObject overlay;
    public Text continueCountShadowText;
    public Text continueCountText;
    public Text numberText;
    public Text pointText;
    public Image gauge;

    private GameObject moveShop = null;
    private float playTime = 0f;
    /// <summary>
    /// Number shown on screen; it counts from TIME_CONTINUE down to 0.
    /// </summary>
    private int curNumber = TIME_CONTINUE;
    private bool isCount = true;

    private const int TIME_CONTINUE = 10;


    /// <summary>
    /// 초기화.
    /// </summary>
	void Start ()
    {
        SetInfo();
    }

    /// <summary>
    /// 정보 설정.
    /// </summary>
    public void SetInfo()
    {
        // Does nothing while counting is stopped. After StartCounting, calling it resets the
        // countdown to 10 and recomputes the price and gauge.
        if (isCount)
        {
            playTime = 0;
            curNumber = TIME_CONTINUE;

            SetCost();
            SetCounting();
            SetContinueCount();

            // 구매창 생성. 단가 * 스코어/10만큼 넣어줌.
            int cost = DataControl.ContinueCost * (DataControl.Score / 10);
            if (DataControl.BonusPoint < cost)
            {
                MakeMoveShop();
            }
        }
    }

    /// <summary>
    /// 가격 세팅.
    /// </summary>
    private void SetCost()
    {
        StringBuilder sb = new StringBuilder();
        int point = DataControl.BonusPoint;
        int cost = DataControl.ContinueCost * (DataControl.Score / 10);

        sb.AppendFormat("{0} / {1}", point, cost);
        pointText.text = sb.ToString();

        // The float cast keeps the ratio fractional: 30 points against a price of 60 fills half
        // the gauge.
        gauge.fillAmount = (float)point / cost;
    }

    /// <summary>
    /// 숫자 설정.
    /// </summary>
    private void SetCounting()
    {
        numberText.text = curNumber.ToString();
        SfxControl.Play("count");
    }

    /// <summary>
    /// 계속하기 부스트 카운트.
    /// </summary>
    private void SetContinueCount()
    {
        StringBuilder sb = new StringBuilder();
        // Shows the number of the continue about to be used, so ContinueCount 0 with a maximum of
        // 3 reads "(1/3)".
        sb.AppendFormat("({0}/{1})", DataControl.ContinueCount + 1, DataControl.MaxContinueCount);

        continueCountShadowText.text = sb.ToString();
        continueCountText.text = sb.ToString();
    }

    /// <summary>
    /// 갱신.
    /// </summary>
    private void Update()
    {
        if (isCount)
        {
            playTime += Time.deltaTime;

            if (playTime >= 1f)
            {
                // Resets to 0 instead of subtracting 1, so leftover time past each second is
                // dropped.
                playTime = 0;
                curNumber--;

                // 0 stays on screen for a full second before the prompt closes, about 11 seconds
                // in all.
                if (curNumber < 0)
                {
                    OnClickClose();
                }
                else
                {
                    SetCounting();
                }
            }
        }
    }

    /// <summary>
    /// 창닫기 버튼.
    /// </summary>
    public void OnClickClose()
    {
        // Stops the countdown first so Update cannot call close a second time.
        isCount = false;
        RemoveMoveShop();
        RemoveOverlay();
        ExcuteResult();
    }

    /// <summary>
    /// 결과 실행.
    /// </summary>
    private void ExcuteResult()
    {
        if (resultDelegate != null)
        {
            resultDelegate();
        }
    }

    /// <summary>
    /// 계속하기 버튼.
    /// </summary>
    public void OnClickContinue()
    {
        // 포인트 차감.
        int cost = DataControl.ContinueCost * (DataControl.Score / 10);
        // With too few points the click is ignored and the countdown keeps running.
        if (DataControl.BonusPoint < cost) return;

        isCount = false;
        DataControl.IsContinue = true;
        DataControl.ContinueCount++;
        DataControl.BonusPoint -= cost;

        // 베스트 스코어를 미리 넣어줌.
        if (DataControl.Score > DataControl.BestScore)
        {
            // Best score is stored now, before the game scene reloads.
            DataControl.BestScore = DataControl.Score;
        }

        SceneControl.MoveGameScene(transform.parent);
    }

    private void RemoveOverlay()
    {
        if (overlay != null)
        {
            PrefabControl.RemoveObject(overlay);
        }
    }

    /// <summary>
    /// 숫자 돌아가는 것 중지.
    /// </summary>
    public void StopCounting()
    {
        isCount = false;
    }

    public void StartCounting()
    {
        isCount = true;
    }

    /// <summary>
    /// BuyPoint 결과 실행.
    /// </summary>
    private void ExcuteBuyPoint()
    {
        if (resultDelegateBuyPoint != null)
        {
            resultDelegateBuyPoint();
        }
    }

    /// <summary>
    /// MoveShop 창 생성.
    /// </summary>
    private void MakeMoveShop()
    {
        if (moveShop == null)
        {
            moveShop = PrefabControl.MakeMoveShop(transform.parent);
            // The MoveShop panel's result is routed to ExcuteBuyPoint.
            moveShop.GetComponent<MoveUI>().resultDelegate = ExcuteBuyPoint;
        }
    }

    /// <summary>
    /// MoveShop 창 제거.
    /// </summary>
    private void RemoveMoveShop()
    {
        if (moveShop != null)
        {
            PrefabControl.RemoveObject(moveShop);
            moveShop = null;
        }
    }
}
