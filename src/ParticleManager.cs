/*
 * Destroys its own GameObject when Unity reports its particle system has stopped.
 */
using UnityEngine;

public class ParticleManager : MonoBehaviour
{
    public void OnParticleSystemStopped()
    {
        Destroy(gameObject);
    }
}
