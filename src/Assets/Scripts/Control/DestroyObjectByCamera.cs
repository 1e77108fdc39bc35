/*
 * Destroys this object once it sits more than distance units below the main camera on the y axis.
 */
using UnityEngine;

/// <summary>
/// 카메라를 벗어나면 삭제.
/// </summary>
public class DestroyObjectByCamera : MonoBehaviour
{
    public float distance = 8f;

    private Transform thisTr;
    private Transform cameraTr;
    /// <summary>
    /// Ensures Destroy is scheduled only once.
    /// </summary>
    private bool isDestroy = false;

    /// <summary>
    /// 초기화.
    /// </summary>
    private void Start()
    {
        thisTr = transform;
        cameraTr = Camera.main.transform;
    }

    /// <summary>
    /// 갱신.
    /// </summary>
    void Update()
    {
        if (!isDestroy)
        {
            if (cameraTr.position.y - thisTr.position.y > distance)
            {
                isDestroy = true;
                Destroy(gameObject, 0.01f);
            }
        }
    }

}
