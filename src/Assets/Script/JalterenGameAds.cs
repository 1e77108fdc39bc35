/*
 * Runs a promotion popup. Clicking the ad reports the click through ServiceControl and opens
 * urlLink. Both the ad button and the close button then call the optional resultDelegate and
 * destroy the popup along with its overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class JalterenGameAds : MonoBehaviour
{
	public Button gameAdsButton;
	public Image gameAdsImage;

	public delegate void ResultDelegate();

	[HideInInspector]
	public string urlLink;
	[HideInInspector]
	public string clickGameId;

	[HideInInspector]
	public ResultDelegate resultDelegate;

	[HideInInspector]
	public GameObject overlay;

	public void OnClickAds()
	{
		// 클릭횟수 알림
		ServiceControl.Send_ClickPromotion(clickGameId, null, null);

		// 링크로 사용자 전달
		Application.OpenURL(urlLink);

		if(resultDelegate != null )
		{
			resultDelegate();
		}

		SelfDestroy();
	}

	public void OnClickClose()
	{
		if (resultDelegate != null)
		{
			resultDelegate();
		}

		SelfDestroy();
	}

	/// <summary>
	/// The overlay is a separate object assigned from outside, so it must be destroyed on its own
	/// before this object.
	/// </summary>
	void SelfDestroy()
	{
		if (overlay != null)
			Destroy(overlay);

		Destroy(gameObject);
	}
}
