/*
 * Root of the ranking scene: it reports itself to SceneControl in Start and goes back to Main on
 * the back button or Escape.
 */
using UnityEngine;

public class Rank : MonoBehaviour
{
	public GameObject ui;
	
	Transform uiTr;
	
	void Awake()
	{
		uiTr = ui.transform;
	}
	
	void Start()
	{
		SceneControl.EnterScene(gameObject, uiTr);
	}
	
	public void OnClickBack()
	{
		SceneControl.MoveMainScene(uiTr);
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnClickBack();
		}
	}
}
