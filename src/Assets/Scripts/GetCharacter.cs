/*
 * Shows the character Game drew. SetInfo stores the index, starts the reveal animation and loads a
 * sprite whose path comes from the index (index 3 gives "Game/dog3_front_suit"). The select and
 * close buttons appear only when the animation calls EndAnimation.
 */
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class GetCharacter : MonoBehaviour
{
	public ResultDelegate resultDelegateClose;

	public Image characterImage;
	public GetCharacterAnimation getCharacterAnimation;
	public GameObject selectButton;
	public GameObject closeButton;

	private int characterIndex;

	public delegate void ResultDelegate();

	public void SetInfo (int _characterIndex, bool _isNewCharacter)
	{
    characterIndex = _characterIndex;

		// animation
		getCharacterAnimation.SetInfo(_isNewCharacter, EndAnimation);

		// 表示キャラ
		StringBuilder sb = new StringBuilder ();
		sb.AppendFormat ("dog{0}_front_suit", characterIndex);
		characterImage.sprite = Factory.CreateSprite ("Game/" + sb.ToString ());
	}

	public void EndAnimation()
	{
		selectButton.SetActive (true);
		closeButton.SetActive (true);
  }

  public void OnClickSelect ()
  {
    // Starts a new game with this character only if it is usable; otherwise the click does
    // nothing.
    if (DataControl.GetUsableCharacter (characterIndex)) {
      DataControl.SelectCharacter = characterIndex;
			SceneControl.MoveGameScene (transform.parent);
    }
	}

	public void OnClickClose()
	{
		if (resultDelegateClose != null) {
			resultDelegateClose ();
		}
	}
}
