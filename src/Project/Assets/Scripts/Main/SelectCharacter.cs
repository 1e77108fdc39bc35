/*
 * Builds a horizontal carousel with one slot per character and treats the slot nearest the centre
 * as the current choice. Scrolling calls OnValueChange, which finds the slot within 90 units of
 * centre. SetSelectCharacter then updates the name, scale, animation and buttons. Usable
 * characters start the game. The special ones unlock through Facebook login, store rating or page
 * like, and the rest are bought. A purchase goes from the store to the server, and only the
 * server's reply marks the character usable. externOverlay covers the screen during a login or
 * purchase, and the success and failure callbacks remove it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using System.Text;
using LitJson;

public class SelectCharacter : MonoBehaviour
{
	public delegate void ResultDelegate();
	/// <summary>
	/// When this is set, OnClickClose calls it instead of destroying the panel.
	/// </summary>
	public ResultDelegate resultDelegateClose;
	/// <summary>
	/// Called after a confirmed purchase.
	/// </summary>
	public ResultDelegate resultDelegateUpdatePointInfo;
	public ResultDelegate resultDelegateGetCharacter;
	
	/// <summary>
	/// Scroll Views
	/// </summary>
	public ScrollRect scrollRect;
	
	/// <summary>
	/// Slots
	/// </summary>
	public GameObject slots;
	
	/// <summary>
	/// Name Text
	/// </summary>
	public Text nameText;
	
	/// <summary>
	/// Select Button
	/// </summary>
	public Button selectButton;
	
	/// <summary>
	/// Buy Button
	/// </summary>
	public Button buyButton;
	
	/// <summary>
	/// Buy Button Text
	/// </summary>
	public Text buyButtonText;
	
	/// <summary>
	/// Restore Button
	/// </summary>
	public GameObject restoreButton;
	
	/// <summary>
	/// The get-character area. SetMoveGetCharacter hides it, or disables its button when the cost
	/// exceeds BonusPoint.
	/// </summary>
	public GameObject moveGetCharacter;
	
	
	[HideInInspector]
	public GameObject overlay;
	
	Transform thisTr;
	Transform slotsTr;
	
	Image selectButtonImage;
	
	List<GameObject> slotList = new List<GameObject>();
	/// <summary>
	/// Stays -1 until the first SetSelectCharacter, so that call resets no previous slot.
	/// </summary>
	int selectCharacter = -1;
	/// <summary>
	/// The spacing between slot centres. The 90-unit window in OnValueChange is half of this value.
	/// </summary>
	float slotSize = 180.0f;
	/// <summary>
	/// Extra content width added at each end of the row.
	/// </summary>
	float cushionSize = 150.0f;
	
	/// <summary>
	/// Content x at the last selection scan; OnValueChange rescans only after the content moves
	/// more than 5 units.
	/// </summary>
	float checkSlotsX;
	
	/// <summary>
	/// Awake
	/// </summary>
	void Awake()
	{
		thisTr = transform;
		slotsTr = slots.transform;
		
		selectButtonImage = selectButton.GetComponent<Image>();
		
		restoreButton.SetActive(false);
	}
	/// <summary>
	/// Start
	/// </summary>
	void Start()
	{
		MakeSlots();
		SetMoveGetCharacter();
		SetSelectCharacter(DataControl.SelectCharacter);
		SetForcePositionSlots(DataControl.SelectCharacter);
	}
	
	public void SetMoveGetCharacter()
	{
		// MaxCharacter - 4 is compared with GetUsableCharacterCountByBuy. Once the count reaches
		// it, the area is hidden; otherwise its button is disabled when GetCharacterCost is above
		// BonusPoint.
		if ((DataControl.MaxCharacter - 4) <= DataControl.GetUsableCharacterCountByBuy())
		{
			moveGetCharacter.SetActive(false);
		}
		else
		{
			if (DataControl.GetCharacterCost > DataControl.BonusPoint)  moveGetCharacter.GetComponentInChildren<SoundButton>().interactable = false;
		}
	}
	
	/// <summary>
	/// Make Slots
	/// </summary>
	void MakeSlots()
	{
		int maxCharacter = DataControl.MaxCharacter;
		// maxCharacter/2 is integer division. For example, 6 characters give -(540 - 90) = -450,
		// so the slots sit at -450, -270, -90, 90, 270 and 450.
		float startPosition = -1 * (slotSize * (maxCharacter/2) - (slotSize/2.0f));
		
		for (int i = 0; i < maxCharacter ; i++)
		{
			GameObject characterSlot = PrefabControl.MakeCharacterSlot(slotsTr);
			Transform slot = characterSlot.transform;
			Image image = characterSlot.GetComponentInChildren<Image>();
			
			slot.localPosition = new Vector3(startPosition, 0.0f, 0.0f);
			image.sprite = GetCharacterSprite(i);
			// A locked character shows as a black silhouette of the same sprite.
			if (DataControl.GetUsableCharacter(i))
			{
				image.color = Color.white;
			}
			else
			{
				image.color = Color.black;
			}
			
			slotList.Add(characterSlot);
			
			startPosition += slotSize;
		}
		
		// The content width is every slot plus 150 at each end; for example, 6 slots give 1080 +
		// 300 = 1380.
		slots.GetComponent<RectTransform>().sizeDelta  = new Vector2((slotSize*maxCharacter)+(cushionSize*2), 150.0f);
		// The view starts at the left end; Start then recentres it on the saved character.
		scrollRect.horizontalNormalizedPosition = 0.0f;
		
		checkSlotsX = slotsTr.localPosition.x;
	}
	
	Sprite GetCharacterSprite(int index)
	{
		StringBuilder sb = new StringBuilder();
		// For example, index 2 loads Game/dog2_front_suit.
		sb.AppendFormat("dog{0}_front_suit", index);
		return Factory.CreateSprite("Game/" + sb.ToString());
	}
	
	void SetForcePositionSlots(int index)
	{
		// Moving the content by the slot's negated offset puts that slot at the centre. For
		// example, a slot at -270 gives content x 270. The index must be within slotList.
		slotsTr.localPosition = -slotList[index].transform.localPosition;
	}
	
	public void OnValueChange()
	{
		if (Mathf.Abs(checkSlotsX - slotsTr.localPosition.x) > 5.0f)
		{
			checkSlotsX = slotsTr.localPosition.x;
			
			int maxCount = slotList.Count;
			for (int i = 0; i < maxCount; i++)
			{
				Transform slot = slotList[i].transform;
				Vector3 result = slotsTr.localPosition + slot.localPosition;
				// A slot counts as centred when its x plus the content x is strictly within 90 of
				// zero. Slots are 180 apart, so at most one qualifies at a time.
				if ((-1.0f*90.0f < result.x) && (result.x < 90.0f))
				{
					if (i != selectCharacter) SetSelectCharacter(i);
				}
			}
		}
	}
	
	void SetSelectCharacter(int index)
	{
		if (selectCharacter > -1)
		{
			// The previous slot shrinks to 0.8 and gets the deselect trigger before the new one is
			// enlarged.
			slotList[selectCharacter].transform.localScale = new Vector3(0.8f,0.8f,0.8f);
			slotList[selectCharacter].GetComponentInChildren<Animator>().SetTrigger("deselect");
		}
		
		selectCharacter = index;
		nameText.text = DataControl.GetCharacterName(selectCharacter);
		
		slotList[selectCharacter].transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		slotList[selectCharacter].GetComponentInChildren<Animator>().SetTrigger("select");
		
		if (DataControl.GetUsableCharacter(selectCharacter))
		{
			selectButton.interactable = true;
			buyButton.gameObject.SetActive(false);
			selectButtonImage.sprite = Factory.CreateSprite("Game/bt_play");
		}
		else
		{
			selectButton.interactable = true;
			buyButton.gameObject.SetActive(false);
			
			switch (selectCharacter)
			{
			case (int)DataControl.SpecialCharacter.fblogin:
				selectButtonImage.sprite = Factory.CreateSprite("Game/bt_fblogin");
				break;
			case (int)DataControl.SpecialCharacter.rate:
				selectButtonImage.sprite = Factory.CreateSprite("Game/bt_rate");
				break;
			case (int)DataControl.SpecialCharacter.fblike:
				selectButtonImage.sprite = Factory.CreateSprite("Game/bt_fblike");
				break;
			default:
				selectButton.interactable = true;
				selectButtonImage.sprite = Factory.CreateSprite("Game/bt_lock");
				buyButton.gameObject.SetActive(true);
				// The price lookup is keyed by the displayed name, so nameText must be set first.
				// A null result falls back to a fixed price text.
				string localizePrice = IapControl.GetLocalizePrice(nameText.text);
				if (localizePrice == null) buyButtonText.text = "$0.99";
				else buyButtonText.text = localizePrice;
				break;
			}
		}
	}
	
	/// <summary>
	/// OnClickSelect
	/// </summary>
	public void OnClickSelect()
	{
		if (DataControl.GetUsableCharacter(selectCharacter))
		{
			// Velocity is zeroed so the carousel stops moving before the scene change.
			scrollRect.velocity = Vector2.zero;
			DataControl.SelectCharacter = selectCharacter;
			SceneControl.MoveGameScene(transform.parent);
		}
		else
		{
			// Locked characters that are not special fall through with no action; OnClickBuy
			// handles those.
			switch (selectCharacter)
			{
			case (int)DataControl.SpecialCharacter.fblogin:
				OpenFacebookLogin();
				break;
			case (int)DataControl.SpecialCharacter.rate:
				OpenRate();
				break;
			case (int)DataControl.SpecialCharacter.fblike:
				OpenFbLike();
				break;
			}
		}
	}
	
	public void OnClickClose()
	{
		// The overlay handed in is destroyed first. With no close delegate the panel destroys
		// itself; otherwise the owner decides.
		if (overlay != null)    Destroy(overlay);
		
		if (resultDelegateClose == null)
		{
			Destroy(gameObject);
		}
		else
		{
			resultDelegateClose();
		}
	}
	
	public void OnClickRestore()
	{
		if (!DataControl.IsRegistUID())
		{
			return;
		}
	}
	
	/// <summary>
	/// Callback Iap Restore Dog.
	/// </summary>
	/// <param name="args">Arguments.</param>
	void CallbackIapRestoreDog(bool result, PurchaseEventArgs args)
	{
		Debug.Log("CallbackIapRestoreDog");
		
		// count up now restore count
		restoreSendCount++;
		
		// The receipt is parsed as JSON, and its Store and Payload fields are sent to the server.
		JsonData receipt = JsonMapper.ToObject(args.purchasedProduct.receipt);
		
		NetworkControl.SendRestoreDogIos(DataControl.UID, receipt["Store"].ToString(), receipt["Payload"].ToString(), CallbackRestoreDog, CallbackRestoreDogError);
	}
	
	/// <summary>
	/// Callback Restore Dog.
	/// </summary>
	/// <param name="item">Item.</param>
	void CallbackRestoreDog(JsonData item)
	{
		Debug.Log("CallbackRestoreDog");
		
		JsonData data = item["DATA"];
		for (int i = 0; i < data.Count; i++)
		{
			// A negative index means the name from the server matched no character, so it is
			// skipped.
			int result = DataControl.GetCharacterIndex(data[i].ToString());
			if (result < 0)
			{
				continue;
			}
			// The selected character goes through SetUsableCharacter so its buttons refresh too.
			// The others only have their slot whitened and their flag saved.
			if (selectCharacter == result)
			{
				SetUsableCharacter(result);
			}
			else
			{
				slotList[result].GetComponentInChildren<Image>().color = Color.white;
				DataControl.SetUsableCharacter(result);
			}
		}
		
		// 때문에 한번 보낸것에 대한 Send 체크를 해준다.
		restoreSendCount--;
	}
	
	/// <summary>
	/// Callback Restore Dog Error.
	/// </summary>
	void CallbackRestoreDogError()
	{
		Debug.Log("CallbackRestoreDogError");
		
		// 때문에 한번 보낸것에 대한 Send 체크를 해준다.
		restoreSendCount--;
	}
	
	/// <summary>
	/// Callbacks the iap restore dog end.
	/// </summary>
	void CallbackIapRestoreDogEnd()
	{
		Debug.Log("CallbackIapRestoreDogEnd");
		
		isEndRestore = true;
	}
	bool isEndRestore;
	/// <summary>
	/// Counts restore requests in flight: the store callback adds one and each server reply or
	/// error takes one away.
	/// </summary>
	int restoreSendCount;
	void Update()
	{
		// The overlay comes down only after the store signals the end and every reply has come
		// back.
		if (isEndRestore && restoreSendCount == 0)
		{
			isEndRestore = false;
			RemoveExternOverlay();
		}
	}
	
	/// <summary>
	/// OnClickBuy
	/// </summary>
	public void OnClickBuy()
	{
		// Owned characters and unregistered users return before the overlay is made, so no overlay
		// is left behind.
		if (DataControl.GetUsableCharacter(selectCharacter))
		{
			return;
		}
		
		if (!DataControl.IsRegistUID())
		{
			return;
		}
		
		scrollRect.velocity = Vector2.zero;
		MakeExternOverlay();
		
		IapControl.BuyDog(selectCharacter, CallbackIapBuyDog);
	}
	
	/// <summary>
	/// Callback Iap Buy Dog
	/// </summary>
	/// <param name="args">Arguments.</param>
	void CallbackIapBuyDog(bool result, PurchaseEventArgs args)
	{
		Debug.Log("CallbackIapBuyDog : " + result);
		
		if (result)
		{
			JsonData receipt = JsonMapper.ToObject(args.purchasedProduct.receipt);
			// Payload is itself a JSON string holding json and signature. These are sent together
			// with the store name, product id and transaction id.
			JsonData json = JsonMapper.ToObject(receipt["Payload"].ToString());
			
			NetworkControl.SendBuyDog(DataControl.UID, receipt["Store"].ToString(), args.purchasedProduct.definition.id, args.purchasedProduct.transactionID, json["json"].ToString(), json["signature"].ToString(), CallbackBuydog, CallbackBuydogError);
		}
		else
		{
			// A failed store purchase only removes the overlay; nothing is sent to the server.
			RemoveExternOverlay();
		}
	}
	
	/// <summary>
	/// Callback Buydog.
	/// </summary>
	/// <param name="item">Item.</param>
	public void CallbackBuydog(JsonData item)
	{
		Debug.Log("CallbackBuydog : " + item.ToJson());

		RemoveExternOverlay();
		
		buyButton.gameObject.SetActive(false);
		// The character is unlocked only after the server confirms the purchase.
		SetUsableCharacter(selectCharacter);
		
		IapControl.SendTapjoyPurchaseResult();
		
		PluginsControl.SendAdwordsPurchase();
		
		if (resultDelegateUpdatePointInfo != null)
		{
			resultDelegateUpdatePointInfo();
		}
	}
	
	public void CallbackBuydogError()
	{
		RemoveExternOverlay();
	}
	
	void OpenFacebookLogin()
	{
		// If the user is already logged in nothing happens, so no overlay is made.
		if (!FacebookControl.IsLoggedIn())
		{
			MakeExternOverlay();
			FacebookControl.Login(CallbackFacebookLogin);
		}
	}
	void CallbackFacebookLogin(bool result)
	{
		if (result)
		{
			FacebookControl.LoadUserInfo(CallbackLoadUserInfo);
		}
		else
		{
			RemoveExternOverlay();
		}
	}
	
	void CallbackLoadUserInfo(bool result)
	{
		if (result)
		{
			// The character unlocks as soon as user info loads. The friend list is then cleared
			// and reloaded before the overlay is removed.
			SetUsableCharacter((int)DataControl.SpecialCharacter.fblogin);
			DataControl.ClearFriendData();
			DataControl.LoadFriendData(CallbackLoadFriendData);
		}
		else
		{
			RemoveExternOverlay();
		}
	}
	/// <summary>
	/// Callbacks the load friend data.
	/// </summary>
	void CallbackLoadFriendData()
	{
		RemoveExternOverlay();
		// Rank data is updated with the new user id, then the id and name are sent to the server
		// with no callbacks.
		DataControl.UpdateRankDataByLogin(FacebookControl.GetUserId());
		NetworkControl.SendFacebook(DataControl.UID, FacebookControl.GetUserId(), FacebookControl.GetName(FacebookControl.GetUserId()), null, null);
	}
	
	/// <summary>
	/// Open Recommend
	/// </summary>
	void OpenRate()
	{
		StringBuilder linkUrl = new StringBuilder();
		linkUrl.AppendFormat("market://details?id={0}", DataControl.AndroidRecommend);
		Application.OpenURL(linkUrl.ToString());
		
		// Opening the store page unlocks the rate character at once.
		SetUsableCharacter((int)DataControl.SpecialCharacter.rate);
	}
	
	void OpenFbLike()
	{
		Application.OpenURL("https://www.facebook.com/profile.php?id=YOUR_PAGE_ID");
		
		SetUsableCharacter((int)DataControl.SpecialCharacter.fblike);
	}
	
	/// <summary>
	/// The shared unlock step. It saves the flag, switches to the play sprite, whitens the slot,
	/// and re-checks the get-character area because the owned count may have changed.
	/// </summary>
	void SetUsableCharacter(int index)
	{
		buyButton.gameObject.SetActive(false);
		DataControl.SetUsableCharacter(index);
		selectButtonImage.sprite = Factory.CreateSprite("Game/bt_play");
		
		slotList[index].GetComponentInChildren<Image>().color = Color.white;
		
		SetMoveGetCharacter();
	}
	GameObject externOverlay;
	
	void MakeExternOverlay() //ServiceControl からパクリ
	{
		// The guard keeps repeated taps from stacking overlays; the overlay is placed under this
		// panel's parent.
		if (externOverlay == null)
		{
			externOverlay = PrefabControl.MakeOverlay(thisTr.parent);
		}
	}
	
	void RemoveExternOverlay()
	{
		if (externOverlay != null)
		{
			PrefabControl.RemoveObject(externOverlay);
			externOverlay = null;
		}
	}
	
	public void OnClickGetCharacter()
	{
		if (resultDelegateGetCharacter != null)
		{
			resultDelegateGetCharacter();
		}
	}
}
