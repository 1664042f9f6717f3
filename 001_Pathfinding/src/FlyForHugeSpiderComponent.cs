/*
 * Plays a fly's flight animation at regular intervals near a HugeSpider. Start validates the
 * references, registers the flight clip, creates an Interval of flightIntervalTime and sets up the
 * not-flying object activation. It also prepares a looping sound at the fly's position, starting
 * it and then stopping it at once. While isFlying is false, Update advances the interval. When the
 * interval fires, Update starts a flight: it blocks the spider from hiding, makes the fly the
 * head's fallback target if none is set, plays the clip, swaps the activation groups and plays the
 * sound. While flying, Update waits for the clip's state to become disabled and then reverses each
 * of those steps.
 */
using System;
using UnityEngine;

public class FlyForHugeSpiderComponent : MonoBehaviour
{
    public HugeSpiderComponent hugeSpider;
    public Animation targetAnimation;
    public AnimationClip flightAnimClip;
    public Transform flyTransform;
    public SoundInfoData flySoundInfoData;
    public GameObjectsActivation activeOnIsFlying;
    public GameObjectsActivation activeOnIsNotFlying;
    public float flightIntervalTime = 10;

    private bool isFlying;

    public AnimationState FlightAnim { get; set; }

    private ISoundData FlySoundData { get; set; }

    private Interval FlightInterval { get; set; }

    private void Start()
    {
        if (flyTransform == null)
        { throw new NullReferenceException("flyTransform"); }

        // Falls back to the Animation component on this GameObject.
        if (targetAnimation == null)
        { targetAnimation = animation; }

        if (flightAnimClip == null)
        { throw new NullReferenceException("flightAnimClip"); }
        
        // The clip must be on targetAnimation before its state can be looked up by name.
        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(targetAnimation, flightAnimClip);
        FlightAnim = targetAnimation[flightAnimClip.name];
        
        FlightInterval = new Interval(flightIntervalTime);

        UpdateActive();

        IVector3 position = new Vector3Transform(flyTransform);

        // With _none, no sound handle is created, and later Play and Stop calls are skipped by the
        // null checks.
        if (flySoundInfoData.soundName != SoundName._none)
        {
            SoundInfo flySoundInfo = new SoundInfo(flySoundInfoData, false);
            flySoundInfo.Loop = true;
            flySoundInfo.Position = position;

            // The sound is started and then stopped at once, so Update has a handle it can play
            // and stop for each flight.
            FlySoundData = GameRoot.Instance.SoundManager.PlaySound(flySoundInfo);
            FlySoundData.Stop();
        }
    }

    private void Update()
    {
        // Frames with zero delta, such as paused frames, change no state and do not advance the
        // interval.
        if (Time.deltaTime == 0)
        { return; }

        if (isFlying == false)
        {
            // The interval advances only while not flying, so time spent in flight does not count
            // toward the next flight.
            int flightIterations = FlightInterval.Update(Time.deltaTime);
            if (flightIterations > 0)
            {
                isFlying = true;

                if (hugeSpider != null)
                {
                    hugeSpider.HidingAllowed = false;
                    
                    // Only an empty fallback is filled, so any target that is already set is kept.
                    if (hugeSpider.headLookAt.fallbackTrackedObject == null)
                    { hugeSpider.headLookAt.fallbackTrackedObject = flyTransform; }
                }

                targetAnimation.Play(FlightAnim.name);
                // Sample applies the flight pose right away, in the same frame the clip starts.
                targetAnimation.Sample();
                UpdateActive();

                if (FlySoundData != null)
                { FlySoundData.Play(); }
            }
        }
        else
        {
            // The flight state's enabled flag turning false is taken as the end of the flight
            // clip.
            if (FlightAnim.enabled == false)
            {
                if (hugeSpider != null)
                {
                    hugeSpider.HidingAllowed = true;
                    
                    // The fallback is cleared only if it is still the fly, so a target set by
                    // other code is left in place.
                    if (hugeSpider.headLookAt.fallbackTrackedObject == flyTransform)
                    { hugeSpider.headLookAt.fallbackTrackedObject = null; }
                }

                isFlying = false;
                UpdateActive();

                if (FlySoundData != null)
                { FlySoundData.Stop(); }
            }
        }
    }

    /// <summary>
    /// Exactly one of the two activation groups is active, chosen by isFlying.
    /// </summary>
    private void UpdateActive()
    {
        if (isFlying)
        {
            activeOnIsFlying.Activate();
            activeOnIsNotFlying.Deactivate();
        }
        else
        {
            activeOnIsFlying.Deactivate();
            activeOnIsNotFlying.Activate();
        }
    }
}
