using UnityEngine;
using UnityEngine.UI;
using AudienceNetwork;

[RequireComponent(typeof(CanvasRenderer))]
[RequireComponent(typeof(RectTransform))]


public class FacebookNativeAd : MonoBehaviour
{
    public GameObject ad;
    [Header("Text:")]
    public Text title;
    public Text socialContext;
    [Header("Images:")]
    public Image coverImage;
    public Image iconImage;
    [Header("Buttons:")]
    public Text callToAction;
    public Button callToActionButton;

	/// <summary>
	/// SetPid must run before LoadAd, because LoadAd builds the NativeAd from whatever pid holds at
	/// that moment.
	/// </summary>
	private string pid = string.Empty;

    private NativeAd adView;
    private bool isLoad = false;
    private bool isShow = false;



	/// <summary>
	/// True only after the load callback has run and before Remove clears adView. After Remove this
	/// returns false even though isLoad stays set.
	/// </summary>
	public bool IsUse()
	{
		return (adView != null && isLoad);
	}

	public bool IsShow()
	{
		return isShow;
	}

	public void SetPid(string _pid)
	{
		pid = _pid;
	}

    /// <summary>
    /// Only the first call, or the first call after Remove, creates and loads an ad. Later calls do
    /// nothing while adView exists.
    /// </summary>
    public void LoadAd()
    {
        if (adView == null)
        {
            adView = new NativeAd(pid );

            // Native ads *require* you to indicate where the user can click to open the ad landing page.
            // This can be done by calling `RegisterGameObjectForImpression` and passing the object that
            // should be clickable. The button (i.e. Text) passed to `RegisterGameObjectForImpression` in
            // addition to the GameObject will have its text automatically populated with the correct Call
            // To Action text (i.e. Install Now / Use App / etc.)
            adView.RegisterGameObjectForImpression(gameObject, callToActionButton);

            // `NativeAdDidLoad` will be called once the ad has been loaded, we should take this opportunity
            // to update any UI elements, if needed.
            // `NativeAdDidFailWithError` will be called if the ad fails to load for any reason.
            adView.NativeAdDidLoad = NativeAdDidLoad;
            adView.NativeAdDidFailWithError = NativeAdDidFailWithError;

            // Let's load the ad!
            adView.LoadAd();
        }
    }

    /// <summary>
    /// The show request is remembered even before loading finishes, so NativeAdDidLoad can turn the
    /// panel on later. Without adView nothing is remembered.
    /// </summary>
    public void Show()
    {
        Debug.Log("FacebookNativeAd.Show");
        if (adView != null)
        {
            isShow = true;
            if (isLoad)
            {
                Debug.Log("FacebookNativeAd.Show Show");
                ad.SetActive(true);
            }
        }
    }

	public void Remove()
	{
		Debug.Log("FacebookNativeAd.Remove");
		if( adView != null )
		{
			adView.Dispose();
			adView = null;
		}
	}

    private void NativeAdDidLoad()
    {
        Debug.Log("FacebookNativeAd.NativeAdDidLoad");

        // `LoadIconImage` and `LoadCoverImage` will fetch the associated images on a separate thread, and once
        // finished, call the assigned delegates (`NativeAdDidLoadIconImage` and `NativeAdDidLoadCoverImage`).
        // The textures will be available in `adView.CoverImage` and `adView.IconImage` respectively.
        // NOTE: We're starting the Coroutines here to load the images as soon as the ad was returned from Facebook.
        StartCoroutine(adView.LoadIconImage(adView.IconImageURL));
        StartCoroutine(adView.LoadCoverImage(adView.CoverImageURL));

        // Now that the ad has loaded, we can populate our adView` with its data.
        title.text = adView.Title;
        socialContext.text = adView.SocialContext;
        callToAction.text = adView.CallToAction;
        // isLoad is set only after the texts are filled, so the panel shown next already has the
        // ad's text.
        isLoad = true;
        if (isShow)
        {
            ad.SetActive( true);
        }

    }


    private void NativeAdDidFailWithError(string error)
    {
        Debug.Log("FacebookNativeAd.NativeAdDidFailWithError:" + error);
    }

    /// <summary>
    /// OnGUI runs on every GUI event, so the sprites are re-read until the image coroutines have
    /// filled them.
    /// </summary>
    void OnGUI()
    {
        if (adView != null)
        {
            // Update the Images when the ad is finished loading
            coverImage.sprite = adView.CoverImage;
            iconImage.sprite = adView.IconImage;
        }
    }
}
