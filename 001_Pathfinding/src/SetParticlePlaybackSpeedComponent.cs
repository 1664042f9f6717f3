/*
 * Sets one playback speed on particle systems once at Start, either on the target's own system or
 * on all systems ObjectUtils.FindComponentsDown collects from the target. Awake falls back to this
 * object's transform when no target is assigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetParticlePlaybackSpeedComponent : MonoBehaviour
{
    public Transform target;
    public bool recursive;
    public float playbackSpeed = 1f;
    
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
            particleSystem.playbackSpeed = playbackSpeed;
        }
        
	}
}
