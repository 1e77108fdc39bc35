/*
 * Shows a point count and slides its background left so it fits the number of digits.
 */
using UnityEngine;
using UnityEngine.UI;

public class PointInfo : MonoBehaviour {

    public Image pointBg;
    public Text pointText;

    public void SetPoint(int point)
    {
        if (pointText != null)
        {
            pointText.text = point.ToString();
            // Each digit past the first moves the background left by three quarters of the font
            // size in integer math: size 40 and "123" give x = -60.
            pointBg.transform.localPosition = new Vector3(-(pointText.fontSize * 3 / 4) * (pointText.text.Length - 1), pointBg.transform.localPosition.y, pointBg.transform.localPosition.z);
        }
    }
}
