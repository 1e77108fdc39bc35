/*
 * Turns a held pointer into repeated push callbacks. One fires on press, and another fires each
 * time more than 0.1s of holding builds up. Release fires the pull callback.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchScreen : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public delegate void ResultDelegate();
	public ResultDelegate resultDelegatePush;
	public ResultDelegate resultDelegatePull;
    
	bool isPushDown  = false;
	float playTime;
	
	/// <param name="eventData">イベント情報クラス</param>
	public void OnPointerDown(PointerEventData eventData)
	{
		// A second press while held is ignored, so it does not fire an extra push or restart the
		// repeat timer.
		if (isPushDown)
		{
			return;
		}
		
		if (resultDelegatePush != null)
		{
			resultDelegatePush();
		}
		playTime = 0.0f;
		isPushDown = true;
	}
	
	void Update()
	{
		if (isPushDown)
		{
			playTime += Time.deltaTime;
			if (playTime > 0.1f)
			{
				if (resultDelegatePush != null)
				{
					resultDelegatePush();
				}
				playTime = 0.0f;
			}
		}
	}
	
	/// <param name="eventData">イベント情報クラス</param>
	public void OnPointerUp(PointerEventData eventData)
	{
		isPushDown = false;
		
		if (resultDelegatePull != null)
		{
			resultDelegatePull();
		}
	}
}
