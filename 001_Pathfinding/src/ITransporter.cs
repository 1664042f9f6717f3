/*
 * Transport vessel that takes off, lands and leaves. It exposes flight phase flags, phase
 * durations, assignable animation clips and an origin transform generator.
 */
using UnityEngine;

public interface ITransporter
{
    bool IsTakingoff { get; }
    bool IsLanding { get; }
    bool IsInSpace { get; }

    bool IsDocked { get; }

    float TakeoffDuration { get; }
    float LandingDuration { get; }

    void Takeoff();
    void Land();
    void Leave();

    void GenerateOriginTransform(Transform transform);

    void SetTakeoffAndLandingAnimation(AnimationClip takeoffAnimClip, AnimationClip landingAnimClip);

    GameObject GameObject { get; }
}
