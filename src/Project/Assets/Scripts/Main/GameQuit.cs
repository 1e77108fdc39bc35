/*
 * Backs a quit-confirmation panel. Closing removes the overlay the owner supplied and calls
 * resultDelegate so the owner can tear the panel down. Quitting removes the ad, covers the screen
 * with its own overlay, and exits the application after a 0.2 second delay.
 */
using UnityEngine;
using System.Collections;

public class GameQuit : MonoBehaviour
{
	public delegate void ResultDelegate();
	public ResultDelegate resultDelegate;
	
	[HideInInspector]
	public GameObject overlay;
	
	[HideInInspector]
	public string moreAppsUrl;
	
	GameObject quitOverlay;
		
	public void OnClickClose()
	{
		RemoveOverlay();
		
		ExcuteResultDelegate();
	}
	
	public void OnClickMoreApps()
	{
		Application.OpenURL(moreAppsUrl);
	}
	
	public void OnClickQuit()
	{
		AdControl.RemoveAd();
		
		MakeQuitOverlay();
		
		// The coroutine needs this component to stay alive for the 0.2 seconds; the quit overlay
		// made above is removed just before Application.Quit.
		StartCoroutine(CoroutineApplicationQuit());
	}
	
	IEnumerator CoroutineApplicationQuit()
	{
		yield return new WaitForSeconds(0.2f);
		
		RemoveQuitOverlay();
		
		Application.Quit();
	}
	
	void RemoveOverlay()
	{
		if (overlay != null)
		{
			PrefabControl.RemoveObject(overlay);
		}
	}
	
	void ExcuteResultDelegate()
	{
		if (resultDelegate != null)
		{
			resultDelegate();
		}
	}
	
	void MakeQuitOverlay()
	{
		// This guard keeps repeated quit taps from stacking overlays.
		if (quitOverlay == null)
		{
			quitOverlay = PrefabControl.MakeOverlay(transform.parent);
		}
	}
	
	void RemoveQuitOverlay()
	{
		if (quitOverlay != null)
		{
			PrefabControl.RemoveObject(quitOverlay);
			quitOverlay = null;
		}
	}
}
