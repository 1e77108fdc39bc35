/*
 * Wraps the Tapjoy SDK behind a singleton created on first use for three jobs: connecting, showing
 * placement content, and collecting the player's virtual currency. Init stores the connect
 * callback and subscribes the SDK handlers, so it must run before Show or GetPoint. A successful
 * connect creates the placement that Show later requests. Show's callback fires once content is
 * dismissed or any step fails, and that also clears isShow. GetPoint asks for the balance, spends
 * all of it and reports the amount spent, or 0 on any failure.
 */
using UnityEngine;
using TapjoyUnity;

public class TapjoyControl : MonoBehaviour {

	#region singleton
	static TapjoyControl inst = null;
	static Object lockObj = new Object();
	static TapjoyControl Inst
	{
		get {
			if(inst == null) {
				lock(lockObj) {
					if(inst == null) {
						inst = Factory.MakeTapjoyControlDontDestroy();
					}
				}
			}
			return inst;
		}
	}
	#endregion

	public delegate void ResultDelegate();
	public delegate void ResultDelegateBool(bool result);
	public delegate void ResultDelegateInt(int value);
	
	ResultDelegate resultDelegate;
	ResultDelegateBool resultDelegateBool;
	ResultDelegateInt resultDelegateInt;
	
	bool isShow = false;
	
	/// <summary>
	/// Stays null until a connect succeeds; RequestContent treats null as a failure.
	/// </summary>
	TJPlacement tapjoyPlacement;

	/// <summary>
	/// Holds the amount passed to the last spend request so the spend response can report it; it is
	/// created in InitData, so SpendCurrency needs Init first.
	/// </summary>
	IntEncrypt spendCurrency;
	/// <summary>
	/// True while a balance-and-spend round trip is in flight; EndGetCurrency clears it on every
	/// outcome.
	/// </summary>
	bool isCheckCurrency = false;

	public static void Init(ResultDelegateBool _resultDelegate = null) {
		Inst.InitData (_resultDelegate);
	}

	public static void Show(ResultDelegate _resultDelegate = null) {
		Inst.ShowContent (_resultDelegate);
	}

	public static void GetPoint(ResultDelegateInt _resultDelegate = null) {
		Inst.GetCurrencyBalance (_resultDelegate);
	}

	public static bool IsShow() {
		return Inst.isShow;
	}

	void InitData(ResultDelegateBool _resultDelegate = null) {
		resultDelegateBool = _resultDelegate;

		spendCurrency = new IntEncrypt (0, "SpendCurrency", false);

		Tapjoy.OnConnectSuccess += HandleConnectSuccess;
		Tapjoy.OnConnectFailure += HandleConnectFailure;

		Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
		Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure;
		Tapjoy.OnEarnedCurrency += HandleEarnedCurrency;
		Tapjoy.OnSpendCurrencyResponse += HandleSpendCurrencyResponse;
		Tapjoy.OnSpendCurrencyResponseFailure += HandleSpendCurrencyResponseFailure;
		
		TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
		TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
		TJPlacement.OnContentReady += HandlePlacementContentReady;
		TJPlacement.OnContentShow += HandlePlacementContentShow;
		TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;
	}
	
	void ShowContent(ResultDelegate _resultDelegate = null) {
		isShow = true;
		resultDelegate = _resultDelegate;
		
		RequestContent ();
	}

	void MakePlacement() {
		tapjoyPlacement = TJPlacement.CreatePlacement("mcronygames");
		if (tapjoyPlacement == null) {
			Debug.Log("tapjoyPlacement == null");
		}
	}
	
	void RequestContent() {
		if (tapjoyPlacement != null && Tapjoy.IsConnected) {
			tapjoyPlacement.RequestContent();
		} else {
			ExcuteResultDelegate ();
		}
	}
	
	void GetCurrencyBalance(ResultDelegateInt _resultDelegate = null) {
		// The callback is replaced on each call. If a round trip is already pending, a second call
		// gets 0 at once, and the pending result also goes to this newer callback.
		resultDelegateInt = _resultDelegate;

		if (!isCheckCurrency && Tapjoy.IsConnected) {
			isCheckCurrency = true;
			Tapjoy.GetCurrencyBalance ();
		} else {
			ExcuteResultDelegateInt (0);
		}
	}

	void SpendCurrency(int currency) {
		if (Tapjoy.IsConnected) {
			spendCurrency.Set(currency);
			Tapjoy.SpendCurrency (currency);
		} else {
			EndGetCurrency (0);
		}
	}

	#region Tiles handlers
	public void HandleConnectSuccess()
	{
		Debug.Log ("Tapjoy Connect Success");
		MakePlacement ();

		ExcuteResultDelegateBool (true);
	}

	public void HandleConnectFailure()
	{
		Debug.Log ("Tapjoy Connect Failure");
		ExcuteResultDelegateBool (false);
	}

	private void HandlePlacementRequestSuccess(TJPlacement placement)
	{
		Debug.Log ("HandlePlacementRequestSuccess : " + placement.GetName ());
	}
	
	private void HandlePlacementRequestFailure(TJPlacement placement, string error)
	{
		Debug.Log ("HandlePlacementRequestFailure  : " + error);
		ExcuteResultDelegate ();
	}
	
	private void HandlePlacementContentReady(TJPlacement placement)
	{
		Debug.Log ("HandlePlacementContentReady");
		// Ready content is shown and the callback waits for dismissal; otherwise the caller is
		// released right away.
		if (placement.IsContentReady()) { 
			placement.ShowContent();
		} else {
			ExcuteResultDelegate ();
		}
	}
	
	private void HandlePlacementContentShow(TJPlacement placement)
	{
		Debug.Log ("HandlePlacementContentShow");
	}
	
	private void HandlePlacementContentDismiss(TJPlacement placement)
	{
		Debug.Log ("HandlePlacementContentDismiss");
		ExcuteResultDelegate ();
	}

	public void HandleGetCurrencyBalanceResponse(string currencyName, int balance)
	{
		Debug.Log ("HandleGetCurrencyBalanceResponse: currencyName: " + currencyName + ", balance: " + balance);
		// The whole positive balance is spent. Example: a balance of 30 stores 30 in spendCurrency
		// and spends 30, and the spend response then passes 30 to the callback.
		if (balance > 0) {
			SpendCurrency (balance);
		} else {
			EndGetCurrency(0);
		}
	}
	
	public void HandleGetCurrencyBalanceResponseFailure(string error)
	{
		Debug.Log ("HandleGetCurrencyBalanceResponseFailure: " + error);
		EndGetCurrency (0);
	}
	
	public void HandleEarnedCurrency(string currencyName, int amount)
	{
		Debug.Log ("HandleEarnedCurrency: currencyName: " + currencyName + ", amount: " + amount);
	}
	
	public void HandleSpendCurrencyResponse(string currencyName, int balance)
	{
		Debug.Log ("HandleSpendCurrencyResponse: currencyName: " + currencyName + ", balance: " + balance);
		// Reports the amount stored before spending, not the balance the SDK passes here.
		EndGetCurrency (spendCurrency.Get ());
	}

	public void HandleSpendCurrencyResponseFailure(string error)
	{
		Debug.Log ("HandleSpendCurrencyResponseFailure: " + error);
		EndGetCurrency (0);
	}

	void EndGetCurrency(int value) {
		isCheckCurrency = false;
		ExcuteResultDelegateInt (value);
	}
	#endregion

	void ExcuteResultDelegate() {
		// Cleared on success and failure alike, so IsShow is true only between Show and the end of
		// that attempt.
		isShow = false;
		
		if (resultDelegate != null) {
			resultDelegate();
		}
	}

	void ExcuteResultDelegateBool(bool result) {
		if (resultDelegateBool != null) {
			resultDelegateBool(result);
		}
	}

	void ExcuteResultDelegateInt(int value) {
		if (resultDelegateInt != null) {
			resultDelegateInt(value);
		}
	}
}
