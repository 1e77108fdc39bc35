/*
 * When the object named Player enters this trigger, it plays a warning sound, activates every
 * listed trap and places a warning effect under the game field at each trap's height. It then
 * removes itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrapTrigger : MonoBehaviour {

	Transform fieldTr;

	public List<GameObject> trapList = new List<GameObject>();
	
	void OnTriggerEnter2D(Collider2D col) {
		switch(col.gameObject.name) { 
		case "Player":
			SfxControl.Play ("warning");
			SetFieldTransform();

			for (int i=0; i<trapList.Count; i++) {
				trapList[i].SetActive(true);
				SetEffectWarning(trapList[i].transform);
			}

			Destroy(gameObject, 0.01f);
			break; 
		}
	}
	
	void SetFieldTransform() {
		if (fieldTr == null) {
			GameObject scene = SceneControl.GetScene();
			Game game = scene.GetComponent<Game>(); 
			fieldTr = game.field.transform;
		}
	}
	
	void SetEffectWarning(Transform trapTr) {
		if(fieldTr != null) {
			// Warnings sit at a fixed x of -2.1 or 2.1 on whichever side the trap is on; a trap at
			// exactly 0 counts as the right side.
			if (trapTr.position.x < 0) {
				MakeEffectWarning(new Vector3(-2.1f, trapTr.position.y, 0));
			} else {
				MakeEffectWarning(new Vector3(2.1f, trapTr.position.y, 0));
			}
		}
	}
	
	void MakeEffectWarning(Vector3 pos) {
		GameObject warning = PrefabControl.MakeEffectWarning(fieldTr);
		warning.transform.position = pos;
	}
}
