/*
 * Wraps Unity IAP behind static calls on a lazily created persistent singleton. The first access
 * to Inst creates the object through Factory. Its Start then registers the twelve dog products and
 * four point products as consumables and starts UnityPurchasing, whose OnInitialized callback
 * stores the controller and extension provider in static fields. BuyDog, BuyPoint and Restore
 * store the caller's delegate on the instance and then start a purchase or restore. The outcome
 * arrives later through ProcessPurchase, OnPurchaseFailed or the Apple restore callback, all
 * routed through ExcuteResultDelegate. Because only one delegate field exists, a new request
 * replaces the callback of any request still pending.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class IapControl : MonoBehaviour, IStoreListener
{
	public delegate void ResultDelegate(bool result, PurchaseEventArgs args);
	public delegate void ResultDelegateRestoreEnd();

	/// <summary>
	/// Null until OnInitialized runs; purchase and price lookups check this before using it.
	/// </summary>
	static IStoreController m_StoreController;
	static IExtensionProvider m_StoreExtensionProvider;
    
	ResultDelegate resultDelegate;
	ResultDelegateRestoreEnd resultDelegateRestoreEnd;

	public static string productPointPrefix = "jetdog.buypoint_";
	public static string productDogPrefix = "jetdog.buydog_";
	string[] productIds = new string[] {
		productDogPrefix + "wolly", productDogPrefix + "jjiny",
		productDogPrefix + "bull", productDogPrefix + "hao",
		productDogPrefix + "shiba", productDogPrefix + "corgi",
		productDogPrefix + "hiro", productDogPrefix + "daisy",
		productDogPrefix + "bella", productDogPrefix + "max",
		productDogPrefix + "chao", productDogPrefix + "coon"
	};
	string[] productPointIds = new string[] {
		productPointPrefix + "slot1", productPointPrefix + "slot2",
		productPointPrefix + "slot3", productPointPrefix + "slot4",
	};

	bool isInit;

	#region Public Functions
	private static IapControl inst = null;
	private static UnityEngine.Object lockObj = new UnityEngine.Object();

	/// <summary>
	/// The instance is created on the first read; every later read returns the same object.
	/// </summary>
	private static IapControl Inst
	{
		get
		{
			if (inst == null)
			{
				lock (lockObj)
				{
					if (inst == null)
						inst = Factory.MakeIapControlDontDestroy();
				}
			}

			return inst;
		}
	}

	/// <summary>
	/// The only effect beyond setting isInit is forcing Inst to exist. Store setup itself happens
	/// in Start on the created object.
	/// </summary>
	public static void Init()
	{
		if (!Inst.isInit)
		{
			Inst.isInit = true;
		}
	}

	/// <summary>
	/// Index 1 maps to slot 0; any other index maps to index minus 4. So 4 also gives slot 0, 5
	/// gives slot 1, and 15 gives slot 11. Indexes 0, 2, 3, and anything above 15 return without
	/// ever calling the delegate.
	/// </summary>
	public static void BuyDog(int charIndex, ResultDelegate _resultDelegate)
	{
		int productIndex = 0;
		if (charIndex == 1)
		{
			productIndex = 0;
		}
		else
		{
			productIndex = charIndex - 4;
			if (productIndex < 0 || productIndex >= Inst.productIds.Length)
			{
				return;
			}
		}

		Inst.resultDelegate = _resultDelegate;
		Inst.BuyProductID(Inst.productIds[productIndex]);
	}

	/// <summary>
	/// Picks the first store product whose id contains the lowercased name, so "Slot1" matches
	/// productPointPrefix + "slot1". Because this is a substring search, a shorter name would match
	/// whichever product comes first. Every failure path reports false through the delegate.
	/// </summary>
	public static void BuyPoint(string name, ResultDelegate _resultDelegate)
	{
		Inst.resultDelegate = _resultDelegate;
		if (m_StoreController == null)
		{
			Inst.ExcuteResultDelegate(false, "BuyPoint: m_StoreController == null");
			return;
		}

		Product[] products = m_StoreController.products.all;
		if (products == null)
		{
			Inst.ExcuteResultDelegate(false, "BuyPoint: products == null");
			return;
		}

		name = name.ToLower();
		for (int i = 0; i < products.Length; i++)
		{
			if (products[i].definition.id.Contains(name) == true)
			{
				Inst.BuyProductID(products[i].definition.id);
				return;
			}
		}

		Inst.ExcuteResultDelegate(false, "BuyPoint: no product");
	}

	/// <summary>
	/// Uses the same substring match as BuyPoint. Returns null before the store has initialized or
	/// when nothing matches, so callers must handle null.
	/// </summary>
	public static string GetLocalizePrice(string name)
	{
		if (m_StoreController == null)
			return null;

		Product[] products = m_StoreController.products.all;
		if (products == null)
			return null;

		name = name.ToLower();
		for (int i = 0; i < products.Length; i++)
		{
			if (products[i].definition.id.Contains(name) == true)
				return products[i].metadata.localizedPriceString;
		}
		return null;
	}

	public static void Restore(ResultDelegate _resultDelegate, ResultDelegateRestoreEnd _resultDelegateRestoreEnd)
	{
		Inst.RestorePurchases(_resultDelegate, _resultDelegateRestoreEnd);
	}

	public static void SendTapjoyPurchaseResult()
	{
		Inst.TapjoyPurchaseResult();
	}
	#endregion

	#region IStoreListener
	/// <summary>
	/// Store setup starts here and completes asynchronously. Purchases requested before
	/// OnInitialized fires fail with "Not initialized".
	/// </summary>
	void Start()
	{
		// If we haven't set up the Unity Purchasing reference
		if (IsInitialized() == false)
			InitializePurchasing();
	}


	bool IsInitialized()
	{
		return (m_StoreController != null && m_StoreExtensionProvider != null);
	}


    /// <summary>
    /// Every id is registered as Consumable, the dog purchases included.
    /// </summary>
    void InitializePurchasing()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

		for (int i = 0; i < productIds.Length; i++)
			builder.AddProduct(productIds[i], ProductType.Consumable);

		for (int i = 0; i < productPointIds.Length; i++)
			builder.AddProduct(productPointIds[i], ProductType.Consumable);

		UnityPurchasing.Initialize(this, builder);
	}


	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("OnInitialized: SUCCESS");
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
	}


	public void OnInitializeFailed(InitializationFailureReason error)
	{
        Debug.Log("OnInitialize: FAIL[" + error + "]");
		switch (error)
		{
		case InitializationFailureReason.AppNotKnown:
			Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
			break;
		case InitializationFailureReason.PurchasingUnavailable:
			Debug.Log("Billing disabled!");
			break;
		case InitializationFailureReason.NoProductsAvailable:
			Debug.Log("No products available for purchase!");
			break;
		}
	}

	/// <summary>
	/// On success this only starts the purchase and reports nothing yet; the delegate fires later
	/// from ProcessPurchase or OnPurchaseFailed. An unavailable product, an uninitialized store or
	/// a thrown exception reports false immediately.
	/// </summary>
	void BuyProductID(string productId)
	{
		try
		{
			if (IsInitialized())
			{

                Product product = m_StoreController.products.WithID(productId);
				if (product != null && product.availableToPurchase)
				{
					Debug.Log(string.Format("Purchasing Product:{0}", product.definition.id));
					m_StoreController.InitiatePurchase(product);
				}
				else
				{
					ExcuteResultDelegate(false, "BuyProductID: FAIL. Not purchasing product");
				}
			}
			else
			{
				ExcuteResultDelegate(false, "BuyProductID: FAIL. Not initialized");
			}
		}
		catch (Exception e)
		{
			ExcuteResultDelegate(false, "BuyProductID: FAIL. Exception during purchase" + e);
		}
	}


	/// <summary>
	/// A restore is attempted only on iOS and macOS. On other platforms, or before initialization,
	/// only the restore-end delegate fires. Restored items arrive through ProcessPurchase, which
	/// calls resultDelegate for each of them. The end delegate fires when Apple's callback returns.
	/// </summary>
	public void RestorePurchases(ResultDelegate _resultDelegate, ResultDelegateRestoreEnd _resultDelegateRestoreEnd)
	{
		this.resultDelegate = _resultDelegate;
		this.resultDelegateRestoreEnd = _resultDelegateRestoreEnd;

		if (!IsInitialized())
		{
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			ExcuteResultDelegateRestoreEnd();
			return;
		}

		if (Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log("RestorePurchases started ...");

			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			apple.RestoreTransactions(
				(bool result) =>
				{
					Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
					ExcuteResultDelegateRestoreEnd();
				}
			);
		}
		else
		{
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
			ExcuteResultDelegateRestoreEnd();
		}
	}


    /// <summary>
    /// Holds the last processed purchase so TapjoyPurchaseResult can report it after the game has
    /// handled the result.
    /// </summary>
    PurchaseEventArgs puchaseArgs;

	/// <summary>
	/// Returning Complete tells Unity IAP the purchase is finished and will not be delivered again.
	/// The delegate therefore has to grant the item during this call.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
        puchaseArgs = args;

		ExcuteResultDelegate(true, "ProcessPurchase: Success Receipt:" + args.purchasedProduct.receipt.ToString(), args);

		return PurchaseProcessingResult.Complete;
	}


	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		ExcuteResultDelegate(false, string.Format("OnPurchaseFailed: FAIL.Product: '{0}',PurchaseFailureReason: {1}",
			product.definition.storeSpecificId, failureReason));
    }

    /// <summary>
    /// Reads the product from the last ProcessPurchase, so SendTapjoyPurchaseResult belongs after a
    /// successful purchase. The decimal localizedPrice is converted to double for Tapjoy.
    /// </summary>
    void TapjoyPurchaseResult()
    {
        TapjoyUnity.Tapjoy.TrackPurchase(
        puchaseArgs.purchasedProduct.definition.id,
        puchaseArgs.purchasedProduct.metadata.isoCurrencyCode,
        Convert.ToDouble(puchaseArgs.purchasedProduct.metadata.localizedPrice),
        null);
    }
    #endregion

	#region ExcuteDelegate Functions
	/// <summary>
	/// With no delegate set, the message is only logged. Otherwise the message is dropped and only
	/// the flag and args reach the caller. Every failure path passes null args.
	/// </summary>
	public void ExcuteResultDelegate(bool result, string resultString, PurchaseEventArgs args = null)
	{
		if (resultDelegate != null)
		{
			resultDelegate(result, args);
		}
		else
		{
			Debug.Log("ExcuteResultDelegate:" + resultString);
		}
	}

	public void ExcuteResultDelegateRestoreEnd()
	{
		if (resultDelegateRestoreEnd != null)
		{
			resultDelegateRestoreEnd();
		}
	}
	#endregion
}
