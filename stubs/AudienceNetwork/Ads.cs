// Stand-in for Facebook Audience Network (AudienceNetwork), an ad service that cannot be reached here.
// A plain stand-in: every ad loads from the next frame and showing it is only logged; its images are blank.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace AudienceNetwork
{
	public delegate void FBAdViewBridgeCallback();
	public delegate void FBAdViewBridgeErrorCallback(string error);

	public enum AdSize { BANNER_HEIGHT_50, BANNER_HEIGHT_90 }

	public class Ad : IDisposable
	{
		protected readonly string placementId;
		protected bool disposed;

		protected Ad(string placementId) { this.placementId = placementId; }

		/// <summary>
		/// Loading here always succeeds one frame later, so the DidFailWithError callbacks are
		/// never called; the real SDK loads over the network and can report an error.
		/// </summary>
		protected void Load(Action didLoad)
		{
			Engine.Later(() =>
			{
				if (!disposed) didLoad?.Invoke();
			});
		}

		public void Register(GameObject gameObject) { }

		public void Dispose() => disposed = true;
	}

	public class AdView : Ad
	{
		public FBAdViewBridgeCallback AdViewDidLoad;
		public FBAdViewBridgeErrorCallback AdViewDidFailWithError;

		public AdView(string placementId, AdSize size) : base(placementId) { }

		public void LoadAd() => Load(() => AdViewDidLoad?.Invoke());

		/// <summary>
		/// Only logs and returns true; the real AdView.Show displays the banner on screen.
		/// </summary>
		public bool Show(double y)
		{
			Debug.Log("AdView.Show " + placementId + " at " + y);
			return true;
		}
	}

	public class InterstitialAd : Ad
	{
		public FBAdViewBridgeCallback InterstitialAdDidLoad;
		public FBAdViewBridgeErrorCallback InterstitialAdDidFailWithError;

		public InterstitialAd(string placementId) : base(placementId) { }

		public void LoadAd() => Load(() => InterstitialAdDidLoad?.Invoke());

		public bool Show()
		{
			Debug.Log("InterstitialAd.Show " + placementId);
			return true;
		}
	}

	public class NativeAd : Ad
	{
		public FBAdViewBridgeCallback NativeAdDidLoad;
		public FBAdViewBridgeErrorCallback NativeAdDidFailWithError;

		public NativeAd(string placementId) : base(placementId) { }

		public string Title => "Native ad";
		public string SocialContext => placementId;
		public string CallToAction => "Install Now";
		public string IconImageURL => "icon";
		public string CoverImageURL => "cover";
		public Sprite IconImage { get; private set; }
		public Sprite CoverImage { get; private set; }

		public void RegisterGameObjectForImpression(GameObject gameObject, Button button) { }

		public void LoadAd() => Load(() => NativeAdDidLoad?.Invoke());

		public IEnumerator LoadIconImage(string url)
		{
			yield return null;
			IconImage = new Sprite { name = url };
		}

		public IEnumerator LoadCoverImage(string url)
		{
			yield return null;
			CoverImage = new Sprite { name = url };
		}
	}
}

namespace AudienceNetwork.Utility
{
	public static class AdUtility
	{
		public static double convert(double deviceSize) => deviceSize / 2.0;
	}
}
