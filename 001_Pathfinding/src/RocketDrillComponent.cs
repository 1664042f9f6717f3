/*
 * Animates a rocket drill that runs on biomass from the FruitCollector structure found above it in
 * the hierarchy. Each extracted fruit adds its value to AccumulatedBioMass. Update spends
 * bioMassPerStrike of it to play a strike, with steam, rocket effects and an optional sound. When
 * the strike clip ends, Update raises DrillStrike and plays the strike-back clip. Progress effects
 * always show how close the next strike is.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RocketDrillComponent : MonoBehaviour
{
    /// <summary>
    /// The biomass cost of one strike, also the divisor for the progress fraction.
    /// </summary>
    public int bioMassPerStrike = 10;

    public Animation targetAnimation;
    public AnimationClip drillStrikeAnimClip;
    public AnimationClip drillStrikeBackAnimClip;
    public AnimationClip drillExtractAnimClip;
    public Transform steamEffectTransform;
    public Transform rocketEffectTransform;
    public Transform[] progressEffectTransforms;
    public float progressEffectMaxEmmision = 10f;
    public float progressEffectMinEmmision = 0f;
    public Transform strikingSoundSource;
    public SoundInfoData strikingSoundInfoData;

    public event System.EventHandler DrillStrike;

    /// <summary>
    /// Public and settable, so other code can add or drain biomass directly.
    /// </summary>
    public int AccumulatedBioMass { get; set; }

    private ParticleSystem[] SteamEffects
    {
        get;
        set;
    }
    private ParticleSystem[] RocketEffects
    {
        get;
        set;
    }
    private ParticleSystem[] ProgressEffects
    {
        get;
        set;
    }

    private AnimationState DrillStrikeAnim
    {
        get;
        set;
    }
    private AnimationState DrillStrikeBackAnim
    {
        get;
        set;
    }
    private AnimationState DrillExtractAnim
    {
        get;
        set;
    }
    private FruitCollector FruitCollector
    {
        get;
        set;
    }
    /// <summary>
    /// Set while the strike clip is playing. It marks the moment the clip finishes, when
    /// DrillStrike must be raised exactly once.
    /// </summary>
    private bool drillIsStriking;

    private void Awake()
    {
        // These clips are required because Update reads their AnimationState.enabled every frame.
        if (targetAnimation == null)
        {
            throw new System.NullReferenceException("targetAnimation");
        }
        if (drillStrikeAnimClip == null)
        {
            throw new System.NullReferenceException("drillStrikeAnimClip");
        }
        if (drillStrikeBackAnimClip == null)
        {
            throw new System.NullReferenceException("drillStrikeBackAnimClip");
        }
        if (drillExtractAnimClip == null)
        {
            throw new System.NullReferenceException("drillWorkAnimClip");
        }

        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(this.targetAnimation, this.drillStrikeAnimClip);
        this.DrillStrikeAnim = this.targetAnimation[this.drillStrikeAnimClip.name];
        this.DrillStrikeAnim.wrapMode = WrapMode.Once;

        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(this.targetAnimation, this.drillStrikeBackAnimClip);
        this.DrillStrikeBackAnim = this.targetAnimation[this.drillStrikeBackAnimClip.name];
        this.DrillStrikeBackAnim.wrapMode = WrapMode.Once;

        AnimationUtils.AddAnimationClipWhenDifferentOrMissing(this.targetAnimation, this.drillExtractAnimClip);
        this.DrillExtractAnim = this.targetAnimation[this.drillExtractAnimClip.name];
        // The extract clip loops on layer 1, above the strike clips.
        this.DrillExtractAnim.wrapMode = WrapMode.Loop;
        this.DrillExtractAnim.layer = 1;

        if (this.strikingSoundSource == null)
        {
            this.strikingSoundSource = this.transform;
        }
    }
    private void Start()
    {
        // Needs a StructureComponent higher in the hierarchy whose structure is a FruitCollector;
        // otherwise Start throws. It runs in Start rather than Awake, so the structure can be set
        // first.
        StructureComponent structureComponent = ObjectUtils.FindComponentUp<StructureComponent>(this.transform);
        this.FruitCollector = structureComponent.Structure as FruitCollector;
        if (this.FruitCollector == null)
        {
            throw new GameException("Structure is not FruitCollector or missing");
        }
        this.FruitCollector.FruitExtracted += FruitCollector_FruitExtracted;

        // Each effect group is optional. A missing group stays null, and the emission helpers
        // treat null as an empty array.
        if (this.steamEffectTransform != null)
        {
            this.SteamEffects = ObjectUtils.FindComponentsDown<ParticleSystem>(this.steamEffectTransform).ToArray();
        }
        if (this.rocketEffectTransform != null)
        {
            this.RocketEffects = ObjectUtils.FindComponentsDown<ParticleSystem>(this.rocketEffectTransform).ToArray();
        }

        if (this.progressEffectTransforms != null)
        {
            List<ParticleSystem> pSystemList = new List<ParticleSystem>();
            foreach (Transform effectTransform in this.progressEffectTransforms)
            {
                pSystemList.AddRange(ObjectUtils.FindComponentsDown<ParticleSystem>(effectTransform));
            }
            this.ProgressEffects = pSystemList.ToArray();
        }

        this.SetParticlesEmmisionEnabled(this.SteamEffects, false);
        this.SetParticlesEmmisionEnabled(this.RocketEffects, false);
    }

    private void FruitCollector_FruitExtracted(object sender, FruitCollector.FruitExtractedEventArgs e)
    {
        this.AccumulatedBioMass += e.Fruit.Value;
    }

    /// <summary>
    /// A null array is treated as empty, so absent effect groups are skipped.
    /// </summary>
    private void SetParticlesEmmisionEnabled(ParticleSystem[] particleSystems, bool enabled)
    {
        foreach (ParticleSystem pSystem in particleSystems ?? new ParticleSystem[0])
        {
            pSystem.enableEmission = enabled;
        }
    }
    private void SetParticlesEmissionRate(ParticleSystem[] particleSystems, float emissionRate)
    {
        foreach (ParticleSystem pSystem in particleSystems ?? new ParticleSystem[0])
        {
            pSystem.emissionRate = emissionRate;
        }
    }

    private void Update()
    {
        // A new strike starts only when enough biomass is stored and neither strike clip is still
        // running. If biomass is far ahead, one strike runs per cycle until it drops below the
        // cost.
        if (this.AccumulatedBioMass >= this.bioMassPerStrike && !this.drillIsStriking &&
            !this.DrillStrikeAnim.enabled && !this.DrillStrikeBackAnim.enabled)
        {
            this.AccumulatedBioMass -= this.bioMassPerStrike;
            this.targetAnimation.Play(this.DrillStrikeAnim.name);
            this.drillIsStriking = true;
            this.SetParticlesEmmisionEnabled(this.SteamEffects, true);
            this.SetParticlesEmmisionEnabled(this.RocketEffects, true);

            if (this.strikingSoundInfoData.soundName != SoundName._none)
            {
                SoundInfo strikingSound = new SoundInfo(this.strikingSoundInfoData);
                // A new SoundInfo is built for every strike and marked AutoDestroy.
                strikingSound.AutoDestroy = true;
                strikingSound.Position = new Vector3Transform(this.strikingSoundSource);
                GameRoot.Instance.SoundManager.PlaySound(strikingSound);
            }
        }

        // Once the strike clip has stopped, the event fires and the drill plays its return clip.
        // Resetting drillIsStriking makes this run once per strike.
        if (this.drillIsStriking && !this.DrillStrikeAnim.enabled && !this.DrillStrikeBackAnim.enabled)
        {
            if (this.DrillStrike != null)
            {
                this.DrillStrike(this, System.EventArgs.Empty);
            }

            this.targetAnimation.Play(this.DrillStrikeBackAnim.name);
            this.drillIsStriking = false;
            this.SetParticlesEmmisionEnabled(this.SteamEffects, false);
            this.SetParticlesEmmisionEnabled(this.RocketEffects, false);
        }

        // Emission blends linearly from the minimum to the maximum as biomass fills up. For
        // example, 5 of 10 biomass with min 0 and max 10 gives 5, and anything above the cost is
        // capped at the maximum.
        float progress = Mathf.Clamp01((float)this.AccumulatedBioMass / (float)this.bioMassPerStrike);
        this.SetParticlesEmissionRate(this.ProgressEffects, this.progressEffectMaxEmmision * progress +
            this.progressEffectMinEmmision * (1 - progress));
    }
}
