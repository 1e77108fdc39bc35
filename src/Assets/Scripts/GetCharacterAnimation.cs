/*
 * Keeps the new-character flag and the completion callback set by SetInfo. Its public methods play
 * sounds, show the new badge only for a first-time unlock, enable the character Animator, and
 * finish by invoking the callback.
 */
using UnityEngine;

public class GetCharacterAnimation : MonoBehaviour
{
  public ResultDelegate resultDelegate;

  public Animator characterAnimation;
  public GameObject newImage;
  private bool isNew;

  public delegate void ResultDelegate();

  public void SetInfo(bool _isNew, ResultDelegate _resultDelegate)
  {
    isNew = _isNew;
    resultDelegate = _resultDelegate;
  }

  public void OnDing()
  {
    SfxControl.Play ("ding");
  }

  public void OnExplosion()
  {
    SfxControl.Play ("explosion");
  }

  public void OnNewAnimation()
  {
    if (isNew) {
      newImage.SetActive (true);
      SfxControl.Play ("new");
    }
  }

  public void OnCharacterAnimation()
  {
    if (characterAnimation != null)
    {
      characterAnimation.enabled = true;
    }
	}

  public void EndAnimation()
  {
    if (resultDelegate != null)
    {
      resultDelegate ();
    }
  }
}
