// Stand-in for the Tapjoy SDK for Unity (TapjoyUnity), an offer-wall service that cannot be reached here.
// A plain stand-in: it connects by itself once a handler is subscribed and answers every call from a later frame.
// The offer wall is shown and dismissed at once; the currency balance is 0 unless a test awards some.
using UnityEngine;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public delegate void OnConnectSuccessHandler();
		public delegate void OnConnectFailureHandler();
		public delegate void OnCurrencyHandler(string currencyName, int amount);
		public delegate void OnErrorHandler(string error);

		static OnConnectSuccessHandler connectSuccess;
		static int balance;

		static Tapjoy()
		{
			Engine.Resetting += () =>
			{
				connectSuccess = null;
				OnConnectFailure = null;
				OnGetCurrencyBalanceResponse = OnEarnedCurrency = OnSpendCurrencyResponse = null;
				OnGetCurrencyBalanceResponseFailure = OnSpendCurrencyResponseFailure = null;
				IsConnected = false;
				balance = 0;
			};
		}

		public static event OnConnectSuccessHandler OnConnectSuccess
		{
			add
			{
				connectSuccess += value;
				Engine.Later(() =>
				{
					if (IsConnected) return;
					IsConnected = true;
					connectSuccess?.Invoke();
				});
			}
			remove { connectSuccess -= value; }
		}

		public static event OnConnectFailureHandler OnConnectFailure;
		public static event OnCurrencyHandler OnGetCurrencyBalanceResponse;
		public static event OnErrorHandler OnGetCurrencyBalanceResponseFailure;
		public static event OnCurrencyHandler OnEarnedCurrency;
		public static event OnCurrencyHandler OnSpendCurrencyResponse;
		public static event OnErrorHandler OnSpendCurrencyResponseFailure;

		public static bool IsConnected { get; private set; }

		// What the offer wall's server would credit after the player completed offers; only tests call it.
		public static void AwardCurrency(int amount) => balance += amount;

		public static void GetCurrencyBalance() => Engine.Later(() => OnGetCurrencyBalanceResponse?.Invoke("points", balance));

		public static void SpendCurrency(int amount)
		{
			Engine.Later(() =>
			{
				if (amount > balance)
				{
					OnSpendCurrencyResponseFailure?.Invoke("balance too low");
					return;
				}
				balance -= amount;
				OnSpendCurrencyResponse?.Invoke("points", balance);
			});
		}

		/// <summary>
		/// Only writes a log line, where the Tapjoy SDK passes the user ID on to its service.
		/// </summary>
		public static void SetUserID(string userId) => Debug.Log("Tapjoy.SetUserID " + userId);

		public static void SetUserLevel(int level) => Debug.Log("Tapjoy.SetUserLevel " + level);

		public static void TrackEvent(string category, string name, long value) => TrackEvent(category, name, null, null, value);

		/// <summary>
		/// Only writes a log line and leaves parameter2 out of it, where the Tapjoy SDK records the
		/// event with its service.
		/// </summary>
		public static void TrackEvent(string category, string name, string parameter1, string parameter2, long value)
		{
			Debug.Log("Tapjoy.TrackEvent " + category + " " + name + " " + parameter1 + " " + value);
		}

		/// <summary>
		/// Only logs; campaignId is ignored and no purchase is reported, unlike the Tapjoy SDK.
		/// </summary>
		public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId)
		{
			Debug.Log("Tapjoy.TrackPurchase " + productId + " " + currencyCode + " " + productPrice);
		}
	}

	public class TJPlacement
	{
		public delegate void PlacementHandler(TJPlacement placement);
		public delegate void PlacementErrorHandler(TJPlacement placement, string error);

		public static event PlacementHandler OnRequestSuccess;
		public static event PlacementErrorHandler OnRequestFailure;
		public static event PlacementHandler OnContentReady;
		public static event PlacementHandler OnContentShow;
		public static event PlacementHandler OnContentDismiss;

		static TJPlacement()
		{
			Engine.Resetting += () =>
			{
				OnRequestSuccess = OnContentReady = OnContentShow = OnContentDismiss = null;
				OnRequestFailure = null;
			};
		}

		readonly string name;
		bool ready;

		TJPlacement(string name) { this.name = name; }

		public static TJPlacement CreatePlacement(string name) => new TJPlacement(name);

		public string GetName() => name;

		public bool IsContentReady() => ready;

		public void RequestContent()
		{
			Engine.Later(() =>
			{
				OnRequestSuccess?.Invoke(this);
				ready = true;
				OnContentReady?.Invoke(this);
			});
		}

		public void ShowContent()
		{
			Debug.Log("TJPlacement.ShowContent " + name);
			ready = false;
			Engine.Later(() =>
			{
				OnContentShow?.Invoke(this);
				OnContentDismiss?.Invoke(this);
			});
		}
	}
}
