/*
 * A UI button that plays the click sound before normal click handling, but only while it is
 * interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SoundButton : Button {
	
	#region UI
	public override void OnPointerClick(PointerEventData eventData) {
		if (interactable) {
			SfxControl.Play ("click");
		}
		base.OnPointerClick(eventData);
	}
	#endregion
}
