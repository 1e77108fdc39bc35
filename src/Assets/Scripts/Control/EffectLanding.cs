using UnityEngine;

/// <summary>
/// 낙하 효과.
/// </summary>
public class EffectLanding : MonoBehaviour
{
    /// <summary>
    /// 초기화.
    /// </summary>
    private void Start()
    {
        // Draws the particles above renderers with a lower order in the same sorting layer.
        gameObject.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 7;
    }
}
