/*
 * Applies sortingOrder to the renderer of this object's particle system once at start, logging an
 * error and doing nothing if either is absent.
 */
using UnityEngine;

public class ParticleSortingOrder : MonoBehaviour
{
    public int sortingOrder;

    // Use this for initialization
    void Start()
    {
        ParticleSystem ps = this.gameObject.GetComponent<ParticleSystem>();
        if (ps == null)
        {
            Debug.LogError(this.gameObject.name + " : particleSystem == null");
            return;
        }

        Renderer psr = ps.GetComponent<Renderer>();
        if (psr == null)
        {
            Debug.LogError(this.gameObject.name + " : renderer == null");
            return;
        }

        psr.sortingOrder = sortingOrder;
    }
}
