/*
 * A singleton, created on first use, that remembers the current scene's root object and switches
 * scenes. Scene roots report themselves through EnterScene, as Rank does from Start. Each Move
 * method creates an overlay under the given UI transform and then loads the named scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneControl : MonoBehaviour {

	#region singleton
	static SceneControl inst = null;
	static Object lockObj = new Object();
	static SceneControl Inst
	{
		get {
			if(inst == null) {
				lock(lockObj) {
					if(inst == null) {
						inst = Factory.MakeSceneControlDontDestroy();
					}
				}
			}
			return inst;
		}
	}
	#endregion

	GameObject scene;

	public static void EnterScene(GameObject scene, Transform uiTr) {
		Inst.scene = scene;
	}

	/// <summary>
	/// Returns null until some script has called EnterScene.
	/// </summary>
	public static GameObject GetScene() {
		return Inst.scene;
	}

	public static void MoveMainScene(Transform parent) {
		Inst.MoveScene (parent, "Main");
	}

	public static void MoveGameScene(Transform parent) {
		Inst.MoveScene (parent, "Game");
	}

	public static void MoveRankScene(Transform parent) {
		Inst.MoveScene (parent, "Rank");
	}

	void MoveScene(Transform parent, string sceneName) {
		// 화면을 덮고 씬 이동
		PrefabControl.MakeOverlay(parent);
		SceneManager.LoadScene(sceneName);
	}
}
