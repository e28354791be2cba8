/*
 * Gives a particle system the fixed random seed seedNumber, applying it in Awake and again on
 * every enable before playing, so each activation uses the same seed; the system defaults to this
 * object's own.
 */
using UnityEngine;

public class ParticleSystemRandomSeed : MonoBehaviour
{
    public uint seedNumber;
    public ParticleSystem getParticleSystem;
    public float heartAlp;

    void Awake()
    {
        if (null == getParticleSystem)
        {
            getParticleSystem = this.GetComponent<ParticleSystem>();
        }
        getParticleSystem.randomSeed = seedNumber;
    }

    void OnEnable()
    {
        getParticleSystem.randomSeed = seedNumber;
        getParticleSystem.Play();
    }
}
