/*
 * Trigger zone: when an object named exactly "Player" enters, it records its own name as
 * DataControl.LevelName, disables its collider so this happens once, and calls
 * resultDelegateEnterPlayer.
 */
using UnityEngine;

public class Level : MonoBehaviour
{
  public delegate void ResultDelegate();
  public ResultDelegate resultDelegateEnterPlayer;

  private BoxCollider2D boxCollider2D;

  private void Awake()
  {
    boxCollider2D = GetComponent<BoxCollider2D> ();
  }

  private void OnTriggerEnter2D(Collider2D other)
  {
    if (other.gameObject.name.Equals("Player")) {
      // Level場所を記録
      DataControl.LevelName = gameObject.name;
      boxCollider2D.enabled = false;
      if (resultDelegateEnterPlayer != null) {
        resultDelegateEnterPlayer ();
      }
    }
  }
}
