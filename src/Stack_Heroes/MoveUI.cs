/*
 * Forwards a button click to the assigned callback, doing nothing when none is set.
 */
using UnityEngine;

public class MoveUI : MonoBehaviour {

    public delegate void ResultDelegate();
    public ResultDelegate resultDelegate;

    public void OnClickMove()
    {
        if (resultDelegate != null)
        {
            resultDelegate();
        }
    }
}
