/*
 * Exposes one UI Text for a time display; it has no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoveTimeEventInactive : MonoBehaviour {

    public Text timeText;
}
