using UnityEngine;

// 터치 무시하기 위하여 스크립트 붙임
public class IgnoreTouch : MonoBehaviour, ICanvasRaycastFilter
{
	/// <summary>
	/// Always false, so UI raycasts pass through this element to whatever lies behind it.
	/// </summary>
	public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
	{
		return false;
	}
}
