/*
 * Rescales or overrides the emission rate of particle systems once at Start, either on the
 * target's own system or on every system found below the target. It can also switch emission off
 * when the resulting rate is zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetParticleEmmisonComponent : MonoBehaviour
{
    public Transform target;
    public bool recursive;
    public bool emmisionAsRatio = true;
    public float emmisionValue = 2;
    public bool enableEmmisionBasedOnValue = true;
    
    void Awake()
    {
        if (target == null)
        {
            target = transform;
        }
    }

	void Start ()
    {
        List<ParticleSystem> particleSystems = new List<ParticleSystem>();

        if (recursive)
        {
            ObjectUtils.FindComponentsDown<ParticleSystem>(target, particleSystems);
        }
        else
        {
            if (target.particleSystem != null)
            {
                particleSystems.Add(target.particleSystem);
            }    
        }
        foreach (ParticleSystem particleSystem in particleSystems)
        {
            // With emmisionAsRatio, a rate of 10 and a value of 2 give 20; otherwise every system
            // gets the value itself, 2.
            float emRate = emmisionAsRatio ? particleSystem.emissionRate * emmisionValue : emmisionValue;
            particleSystem.emissionRate = emRate;
            if (enableEmmisionBasedOnValue)
            {
                // A zero rate turns emission off, and any other rate turns it on.
                particleSystem.enableEmission = emRate != 0f;
            }
        }
        
	}
}
