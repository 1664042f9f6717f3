/*
 * Sets emission rate, or turns emission on or off, on particle systems under a transform. With
 * recursive set, this covers the transform and all its descendants through FindComponentsDown;
 * otherwise it covers only the transform's own particle system. A missing system means nothing
 * changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleUtils
{
    public static void SetEmmision( Transform transform, float value, bool recursive ) {
        var gethered = new List<ParticleSystem>();
        if( recursive ) {
           ObjectUtils.FindComponentsDown<ParticleSystem>( transform, gethered );
        } else if( transform.particleSystem != null ) {
            gethered.Add( transform.particleSystem );
        }

        foreach( var pp in gethered ) {
            pp.emissionRate = value;
        }
    }

    public static void SetEmmisionEnabled( Transform transform, bool value, bool recursive ) {
        var gethered = new List<ParticleSystem>();
        if( recursive ) {
            ObjectUtils.FindComponentsDown<ParticleSystem>( transform, gethered );
        } else if( transform.particleSystem != null ) {
            gethered.Add( transform.particleSystem );
        }

        foreach( var pp in gethered ) {
            pp.enableEmission = value;
        }
    }
}
