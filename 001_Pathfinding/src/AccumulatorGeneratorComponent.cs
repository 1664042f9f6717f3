/*
 * Builds an accumulator structure when the generator asks for structure data, starts its looping
 * work sound, and drives a fill animation and a full-charge particle effect every frame.
 * OnGenerateStructureData must run before Update reads Accumulator. It creates the accumulator,
 * subscribes to its Destroyed event so the looping sound is torn down, and prepares the animation
 * state that Update then positions from the energy ratio.
 */
using UnityEngine;

public class AccumulatorGeneratorComponent : StructureGeneratorComponent
{
    public Transform notificationPositions;

    public SoundInfoData workSound;
    public Transform workSoundSource;
    public Animation animationModel;
    public AnimationClip accumulatorFillStateAnim;
    public ParticleSystem accumulatorFullParticle;

    public float range = 10;
    public float energyCapacity = 100;

    IVector3 WorkSoundSourcePosition { get; set; }
    ISoundData WorkSoundData { get; set; }
    IAccumulator Accumulator { get; set; }
    AnimationState AccumulatorFillStateAnimationState { get; set; }

    /// <summary>
    /// SmoothDamp velocity that must persist across Update calls for the easing to stay continuous.
    /// </summary>
    float currentFillStateVelocity;

    #region StructureGeneratorComponent implementation
    protected override IStructure OnGenerateStructureData(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData)
    {
        this.Accumulator = new Accumulator(gameObject, orientation, prebuildData, new Vector3Transform(notificationPositions), range, energyCapacity);
        this.Accumulator.Destroyed += Accumulator_Destroyed;

        if (workSoundSource == null)
        {
            workSoundSource = Accumulator.GameObject.transform;
        }
        WorkSoundSourcePosition = new Vector3Transform(workSoundSource);

        // InitializeSound reads WorkSoundSourcePosition, so it has to come after the assignment
        // above.
        InitializeSound();
        
        // Initialize animation.
        if (accumulatorFillStateAnim != null)
        {
            if (animationModel == null)
            {
                // A fill clip without an Animation to play it on aborts generation.
                throw new System.NullReferenceException("animationModel");
            }

            AnimationUtils.AddAnimationClipWhenDifferentOrMissing(animationModel, accumulatorFillStateAnim);
            AccumulatorFillStateAnimationState = animationModel[accumulatorFillStateAnim.name];
            AccumulatorFillStateAnimationState.weight = 1;
            // Speed 0 keeps the clip from advancing on its own, because Update sets normalizedTime
            // directly.
            AccumulatorFillStateAnimationState.speed = 0;
            AccumulatorFillStateAnimationState.enabled = true;
        }

        return Accumulator;
    }
    #endregion

    void InitializeSound()
    {
        // A work sound is required, and a none sound name aborts generation.
        if (workSound.soundName == SoundName._none)
        {
            throw new GameException("workSound.soundName cannot be " + SoundName._none);
        }

        SoundInfo info = new SoundInfo(workSound, false);
        info.Position = WorkSoundSourcePosition;
        info.Loop = true;
        WorkSoundData = GameRoot.Instance.SoundManager.PlaySound(info);
    }

    void Accumulator_Destroyed(object sender, System.EventArgs e)
    {
        if (WorkSoundData != null && !WorkSoundData.IsDestroyed)
        {
            WorkSoundData.Destroy();
            WorkSoundData = null;
        }
    }

    void Update()
    {
        if (AccumulatorFillStateAnimationState != null)
        {
            // Fill ratio, e.g. 25 of 100 energy gives 0.25; a MaxEnergy of zero or less yields 0
            // instead of dividing.
            var normalizedTime = Accumulator.MaxEnergy <= 0 ? 0 : Accumulator.CurrentEnergy / Accumulator.MaxEnergy;
            // Eases toward the target with a 1 second smooth time, so sudden energy jumps animate
            // gradually.
            normalizedTime = Mathf.SmoothDamp(AccumulatorFillStateAnimationState.normalizedTime, normalizedTime, ref currentFillStateVelocity, 1);
            AccumulatorFillStateAnimationState.normalizedTime = normalizedTime;
        }
        if (accumulatorFullParticle != null)
        {
            // Emission is on only while current energy has reached the maximum.
            bool enableEmission = Accumulator.MaxEnergy <= Accumulator.CurrentEnergy;
            accumulatorFullParticle.enableEmission = enableEmission;
        }
    }
}
