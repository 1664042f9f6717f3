/*
 * Runs the PSI tower's visuals and workers around a PSITower built by OnGenerateStructureData,
 * which relies on the capsule animation state that Awake prepares. A launch-and-return capsule
 * animation is started whenever the tower's Mims creation starts. Update pauses it halfway for
 * whatever part of the creation time the animation does not cover, then lets it finish. Changes to
 * the tower's maximum PSI character count grow or shrink a list of worker callers, one per
 * generation spot. Each caller summons an allied MimsWorker to its spot, puts it to work on the
 * tower and drives a particle effect from that worker's construction speed.
 */
using System.Collections.Generic;
using UnityEngine;

public class PSITowerStructureGeneratorComponent : StructureGeneratorComponent<PSITower>
{
    public TechnologyName[] levelUpgradesTechnologyNames;
    /// <summary>
    /// Per-level tables, passed unchanged into the PSITower constructor together with the
    /// technology names.
    /// </summary>
    public float[] upgradeTimeToNextLevel = new float[] { 1f };
    public float[] rangePerLevel = new float[] { 25f, 30f, 35f, 40f };
    public int[] psiPerLevel = new int[] { 10, 12, 15, 20 };
    public float psiReplenishRate = 2f;
    public float psiRepplenishNoEnergyMultiplier = 0.25f;
    public int accumulatorCapacity = 10;
    public float psiUnitGenerationTime = 1f;
    public Transform[] psiGenerationSpots;
    public GameObject psiGenerationEffectPrefab;
    public Transform spawnPoint;
    public Transform[] notificationPositions;
    public AnimationClip capsuleLaunchAndReturn;
    public Transform capsuleSoundSource;
    public SoundInfoData capsuleLaunchSound;
    public SoundInfoData capsuleLandSound;

    /// <summary>
    /// One entry per active generation spot; entry i always uses psiGenerationSpots[i], because
    /// Push indexes by the current count and Pop removes from the end.
    /// </summary>
    private List<PSITowerStructureGeneratorComponent.PSIGenerationWorkerCaller>
        PSIGenerationWorkerCallers = new List<PSITowerStructureGeneratorComponent.PSIGenerationWorkerCaller>();

    public AnimationState CapsuleLaunchAndReturnAnim
    {
        get;
        set;
    }
    public IVector3 CapsuleSoundSourcePosition
    {
        get;
        set;
    }
    public SoundInfo CapsuleLaunchSoundInfo
    {
        get;
        protected set;
    }
    public SoundInfo CapsuleLandSoundInfo
    {
        get;
        protected set;
    }
    private Vector3FirstActiveTransform NotificationPosition
    {
        get;
        set;
    }
    /// <summary>
    /// The three capsule flags form a small state machine: starting, then waiting, then landing.
    /// All three false means the capsule is idle and Update skips it.
    /// </summary>
    private float capsuleWaitTime;
    private bool capsuleStarting;
    private bool capsuleWaiting;
    private bool capsuleLanding;
    private float currentCapsuleWaitTime;

    private void Awake()
    {
        // These three references are used later without null checks, so a missing one stops the
        // component here, with the field name as the message.
        if (spawnPoint == null)
        {
            throw new System.NullReferenceException("spawnPoint");
        }
        if (capsuleLaunchAndReturn == null)
        {
            throw new System.NullReferenceException("capsuleLaunchAndReturn");
        }
        if (psiGenerationEffectPrefab == null)
        {
            throw new System.NullReferenceException("psiGenerationEffectPrefab");
        }

        AnimationUtils.AddAnimationClipWhenDifferent(base.animation, capsuleLaunchAndReturn);
        this.CapsuleLaunchAndReturnAnim = base.animation[capsuleLaunchAndReturn.name];
        this.CapsuleLaunchAndReturnAnim.wrapMode = WrapMode.Once;
        // Playing on layer 1 with WrapMode.Once gives a single pass, so Update can watch
        // normalizedTime go from 0 to 1.
        this.CapsuleLaunchAndReturnAnim.layer = 1;

        // A Vector3FirstActiveTransform is built over notificationPositions with true and handed
        // to the tower as its notification position.
        this.NotificationPosition = new Vector3FirstActiveTransform(notificationPositions, true);
    }
    protected override IStructure OnGenerateStructureData(GameObject gameObject,
        StructureOrientation orientation, IStructurePrebuildData prebuildData)
    {
        TechnologyData technologyData =
            GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.CreateMims);

        // The total creation time is the longer of the animation and the CreateMims technology
        // value at index 1. For example, a 4 s animation and a value of 10 give 10, so the capsule
        // waits 6 s; a value of 3 gives 4 and no wait.
        float animatedAndMimsCreationTime =
            Mathf.Max(this.CapsuleLaunchAndReturnAnim.length, technologyData.values[1]);
        this.capsuleWaitTime = animatedAndMimsCreationTime - this.CapsuleLaunchAndReturnAnim.length;
        // Keeps the wait from going negative.
        if (this.capsuleWaitTime < 0f)
        {
            this.capsuleWaitTime = 0f;
        }

        PSITower psi = new PSITower(gameObject, orientation, prebuildData, psiReplenishRate,
            psiRepplenishNoEnergyMultiplier, NotificationPosition, new Vector3Transform(spawnPoint),
            animatedAndMimsCreationTime, levelUpgradesTechnologyNames, upgradeTimeToNextLevel, rangePerLevel, psiPerLevel,
            accumulatorCapacity, psiGenerationSpots.Length, psiUnitGenerationTime);

        // Each creation start restarts the capsule sequence in OnMimsCreationStarted.
        psi.MimsCreateController.Started += OnMimsCreationStarted;

        // Without an assigned source, capsule sounds come from the tower's own transform.
        if (this.capsuleSoundSource == null)
        {
            this.capsuleSoundSource = psi.GameObject.transform;
        }
        this.CapsuleSoundSourcePosition = new Vector3Transform(this.capsuleSoundSource);
        // Must follow the line above, because InitializeSound copies CapsuleSoundSourcePosition
        // into both sound infos.
        InitializeSound();

        // Worker callers are created only through this event, never directly here, so the tower's
        // value changes decide how many spots are staffed.
        psi.CurrentMaxPSICharacters.ValueChanged += CurrentMaxPSICharacters_ValueChanged;
        psi.Destroyed += PSITower_Destroyed;

        return psi;
    }
    /// <summary>
    /// Destroys every worker caller when the tower is destroyed. This releases their called workers
    /// and effects, but it leaves the list itself untouched.
    /// </summary>
    private void PSITower_Destroyed(object sender, System.EventArgs e)
    {
        foreach (PSIGenerationWorkerCaller caller in PSIGenerationWorkerCallers)
        {
            caller.Destroy();
        }
    }

    /// <summary>
    /// Both capsule sounds are required: a _none sound name throws a GameException instead of
    /// playing nothing. Both sounds share one source position.
    /// </summary>
    private void InitializeSound()
    {
        if (this.capsuleLaunchSound.soundName == SoundName._none)
        {
            throw new GameException("capsuleLaunchSound.soundName cannot be " + SoundName._none);
        }
        this.CapsuleLaunchSoundInfo = new SoundInfo(this.capsuleLaunchSound, true);
        this.CapsuleLaunchSoundInfo.Position = this.CapsuleSoundSourcePosition;

        if (this.capsuleLandSound.soundName == SoundName._none)
        {
            throw new GameException("capsuleLandSound.soundName cannot be " + SoundName._none);
        }
        this.CapsuleLandSoundInfo = new SoundInfo(this.capsuleLandSound, true);
        this.CapsuleLandSoundInfo.Position = this.CapsuleSoundSourcePosition;
    }
    /// <summary>
    /// Rewinding first makes a start during a running sequence begin again at frame zero, and all
    /// the flags and the wait timer are reset to match.
    /// </summary>
    private void OnMimsCreationStarted(object sender, System.EventArgs args)
    {
        base.animation.Rewind(this.CapsuleLaunchAndReturnAnim.name);
        base.animation.Play(this.CapsuleLaunchAndReturnAnim.name);
        this.capsuleStarting = true;
        this.capsuleWaiting = false;
        this.capsuleLanding = false;
        this.currentCapsuleWaitTime = 0f;
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;

        // Workers are updated every frame, even when no capsule sequence is running.
        PsiGenerationMimsUpdate(deltaTime);

        if (!this.capsuleStarting && !this.capsuleWaiting && !this.capsuleLanding)
        {
            return;
        }

        // Past the midpoint of the clip, speed 0 freezes the capsule in mid-flight while the extra
        // creation time passes.
        if (this.capsuleStarting && this.CapsuleLaunchAndReturnAnim.normalizedTime > 0.5f)
        {
            this.CapsuleLaunchAndReturnAnim.speed = 0f;
            this.capsuleStarting = false;
            this.capsuleWaiting = true;
        }

        if (this.capsuleWaiting)
        {
            this.currentCapsuleWaitTime += deltaTime;
            // With a capsuleWaitTime of 0, this fires on the first waiting frame, so the animation
            // resumes at once.
            if (this.currentCapsuleWaitTime >= this.capsuleWaitTime)
            {
                this.CapsuleLaunchAndReturnAnim.speed = 1f;
                this.capsuleWaiting = false;
                this.capsuleLanding = true;
            }
        }

        // The sequence counts as over once the clip reaches its end.
        if (this.capsuleLanding && this.CapsuleLaunchAndReturnAnim.normalizedTime >= 1f)
        {
            this.capsuleLanding = false;
        }
    }

    public void PlayLaunchSound()
    {
        GameRoot.Instance.SoundManager.PlaySound(this.CapsuleLaunchSoundInfo);
    }
    public void PlayLandingSound()
    {
        GameRoot.Instance.SoundManager.PlaySound(this.CapsuleLandSoundInfo);
    }

    /// <summary>
    /// Brings the caller count to the new value. For example, with 2 callers, a value of 4 pushes
    /// two more and a value of 1 pops one.
    /// </summary>
    private void CurrentMaxPSICharacters_ValueChanged(object sender, ValueChangedEventArgs<int> args)
    {
        int psiGenerators = args.Value - this.PSIGenerationWorkerCallers.Count;
        if (psiGenerators > 0)
        {
            for (int i = 0; i < psiGenerators; i++)
            {
                PushPSIGenerationWorkerCaller();
            }
        }
        if (psiGenerators < 0)
        {
            for (int i = psiGenerators; i < 0; i++)
            {
                PopPSIGenerationWorkerCaller();
            }
        }
    }
    private void PushPSIGenerationWorkerCaller()
    {
        // The new caller takes the next unused spot, so the value must not exceed the length of
        // psiGenerationSpots.
        Transform workPlaceTransform = psiGenerationSpots[PSIGenerationWorkerCallers.Count];
        IVector3 position = new Vector3Transform(workPlaceTransform);
        IVector3 workTargetPosition = new Vector3TransformWithShift(workPlaceTransform, TransformVectorSpace.global, Vector3.forward,
            TransformVectorSpace.local);
        IQuaternion orientation = new QuaternionTransform(workPlaceTransform);
        this.PSIGenerationWorkerCallers.Add(new PSIGenerationWorkerCaller(position, orientation, this.Structure, psiGenerationEffectPrefab));
    }
    /// <summary>
    /// Removes the most recently added caller, so spots are released in reverse order. On an empty
    /// list it does nothing.
    /// </summary>
    private void PopPSIGenerationWorkerCaller()
    {
        if (this.PSIGenerationWorkerCallers.Count > 0)
        {
            this.PSIGenerationWorkerCallers[this.PSIGenerationWorkerCallers.Count - 1].Destroy();
            this.PSIGenerationWorkerCallers.RemoveAt(this.PSIGenerationWorkerCallers.Count - 1);
        }
    }
    /// <summary>
    /// Each caller gets the frame's delta time once.
    /// </summary>
    private void PsiGenerationMimsUpdate(float dTime)
    {
        for (int i = PSIGenerationWorkerCallers.Count - 1; i >= 0; i--)
        {
            PSIGenerationWorkerCaller workerCaller = PSIGenerationWorkerCallers[i];
            workerCaller.Update(dTime);
        }
    }

    /// <summary>
    /// Keeps one generation spot staffed. It asks a CharacterCaller for a MimsWorker, and once the
    /// worker stands on the spot it assigns a WorkBehavior against the tower. It leaves the spot
    /// free again when that work ends, the worker wanders off, or PSI storage is full.
    /// </summary>
    private class PSIGenerationWorkerCaller : Destroyable
    {
        /// <summary>
        /// This is 0.2 squared, so a working character may drift up to 0.2 units horizontally from
        /// its spot before its behavior is cleared.
        /// </summary>
        private const float SQR_MAX_DISTANCE_FROM_WORKPLACE = 0.040000003f;

        public PSIGenerationWorkerCaller(IVector3 workPlacePosition, IQuaternion workPlaceOrientation,
            IWorkTarget workTarget, GameObject psiGenerationEffectPrefab)
        {
            this.WorkPlacePosition = workPlacePosition;
            this.WorkPlaceOrientation = workPlaceOrientation;
            // The work target point sits one unit ahead of the spot along the spot's own forward
            // direction.
            this.WorkTargetPosition = new Vector3Wrapper(workPlacePosition.Vector3 + workPlaceOrientation.Quaternion * Vector3.forward);
            this.WorkTarget = workTarget;
            this.CharacterCaller = new CharacterCaller(workPlacePosition, CharacterType.MimsWorker, false, true);
            this.CharacterCaller.CanCallCharacterLastConditionDelegate = CanCallCharacterCondition;

            this.PSIGenerationEffectPrefab = psiGenerationEffectPrefab;
            Vector3 spawnPosition;
            // The effect is created only when the terrain grid yields a position for the spot.
            // Otherwise PSIGenerationEffect stays null, and every later emission call returns
            // early.
            if (GameRoot.Instance.TerrainGrid.GetApproximatedPositionInCell(workPlacePosition.Vector3, out spawnPosition))
            {
                this.PSIGenerationEffect = UnityEngine.Object.Instantiate(PSIGenerationEffectPrefab, spawnPosition,
                    workPlaceOrientation.Quaternion) as GameObject;
                // The prefab's original emission rate is stored as the full-speed value, then
                // zeroed so the effect stays quiet until a worker is present.
                this.BasePSIGenerationEffectEmmision = GetEffectEmmision();
                SetEffectEmmision(0f);
            }
        }

        private CharacterCaller CharacterCaller
        {
            get;
            set;
        }
        private ICharacter Character
        {
            get;
            set;
        }
        private IVector3 WorkPlacePosition
        {
            get;
            set;
        }
        private IVector3 WorkTargetPosition
        {
            get;
            set;
        }
        private IQuaternion WorkPlaceOrientation
        {
            get;
            set;
        }
        private IWorkTarget WorkTarget
        {
            get;
            set;
        }
        private GameObject PSIGenerationEffectPrefab
        {
            get;
            set;
        }
        private GameObject PSIGenerationEffect
        {
            get;
            set;
        }
        private float BasePSIGenerationEffectEmmision
        {
            get;
            set;
        }
        /// <summary>
        /// Stops calling, detaches the current worker by clearing its behavior, and hands the
        /// effect to a DestroyParticleComponent with its emission zeroed instead of destroying the
        /// object here.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            this.CharacterCaller.Destroy();
            this.CharacterCaller = null;
            if (this.Character != null)
            {
                this.Character.AgentAI.Behavior = null;
                this.Character = null;
            }
            if (this.PSIGenerationEffect != null)
            {
                this.AttachDestructionComponentToEffect();
                SetEffectEmmision(0f);
                this.PSIGenerationEffect = null;
            }
        }
        /// <summary>
        /// Only allies are eligible. Among allies, a character qualifies if it has no AI or
        /// behavior, if its behavior is interruptable, or if it is collecting to an extractor or
        /// PSI tower or building a specified structure.
        /// </summary>
        private bool CanCallCharacterCondition(ICharacter character)
        {
            if (GameRoot.Instance.CharactersRelationsManager.GetPlayerRelation(character) != CharactersRelation.Ally)
            {
                return false;
            }
            if (character.AgentAI == null || character.AgentAI.Behavior == null || character.AgentAI.Behavior.Interruptable)
            {
                return true;
            }
            if (character.AgentAI.Behavior is CollectToExtractorBehavior)
            {
                return true;
            }
            if (character.AgentAI.Behavior is CollectToPSITowerBehavior)
            {
                return true;
            }
            if (character.AgentAI.Behavior is ConstructSpecifiedBehavior)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns 0 when no ParticleSystem is found under the effect.
        /// </summary>
        private float GetEffectEmmision()
        {
            ParticleSystem pSys = ObjectUtils.FindComponentDown<ParticleSystem>(this.PSIGenerationEffect.transform);
            if (pSys != null)
            {
                return pSys.emissionRate;
            }
            return 0f;
        }
        private void SetEffectEmmision(float value)
        {
            if (this.PSIGenerationEffect == null)
            {
                return;
            }
            ParticleSystem pSys = ObjectUtils.FindComponentDown<ParticleSystem>(this.PSIGenerationEffect.transform);
            if (pSys != null)
            {
                pSys.emissionRate = value;
            }
        }
        private void AttachDestructionComponentToEffect()
        {
            ParticleSystem pSys = ObjectUtils.FindComponentDown<ParticleSystem>(this.PSIGenerationEffect.transform);
            if (pSys != null)
            {
                DestroyParticleComponent destructionComponent =
                    this.PSIGenerationEffect.AddComponent<DestroyParticleComponent>();
                destructionComponent.rootObject = this.PSIGenerationEffect.transform;
                destructionComponent.particleSystemObserved = pSys;
                destructionComponent.checkIsAlive = true;
                destructionComponent.checkEmmisionFinished = true;
                destructionComponent.emmisionMustBeDisabled = false;
            }
        }
        /// <summary>
        /// Runs each frame: the caller advances first, then the effect emission follows the current
        /// worker. For example, a base rate of 20 and a construction speed multiplier of 1.5 give
        /// 30.
        /// </summary>
        public void Update(float dTime)
        {
            this.CharacterCaller.Update(dTime);

            if (this.Character == null)
            {
                this.SetEffectEmmision(0f);
            }
            else
            {
                this.SetEffectEmmision(this.BasePSIGenerationEffectEmmision * this.Character.CharacterModel.GetSpeedMultiplierForConstructing());
            }

            if (this.Character != null)
            {
                // Distance is measured on the XZ plane only, since the y component is scaled to
                // zero.
                float sqrDistanceFromWorkplace =
                    Vector3.Scale(new Vector3(1f, 0f, 1f), this.WorkPlacePosition.Vector3 - this.Character.Position).sqrMagnitude;

                if (sqrDistanceFromWorkplace > SQR_MAX_DISTANCE_FROM_WORKPLACE)
                {
                    // Clearing the behavior of a worker that left the spot ends its work.
                    // Character is only reset to null through WorkBehavior_BehaviorEnded.
                    this.Character.AgentAI.Behavior = null;
                }
                return;
            }

            // With PSI storage full, calling stops and no new worker is accepted.
            if (GameRoot.Instance.ResourcesManager.PSIManager.IsFull)
            {
                this.CharacterCaller.Stop();
                this.Character = null;
                return;
            }

            // A call that ended without any character is reset so the spot keeps looking for a
            // worker.
            if (this.Character == null && this.CharacterCaller.CallingEnded && this.CharacterCaller.CalledCharacter == null)
            {
                this.CharacterCaller.Reset();
            }

            if (this.CharacterCaller.CalledCharacter != null)
            {
                ICharacter calledCharacter = this.CharacterCaller.CalledCharacter;

                float sqrDistanceFromWorkplace = Vector3.Scale(new Vector3(1f, 0f, 1f),
                    this.WorkPlacePosition.Vector3 - calledCharacter.Position).sqrMagnitude;
                // The arrival threshold is about 0.14 units, tighter than the 0.2 allowed drift. A
                // worker that has just arrived is therefore not ejected on the next frame.
                if (sqrDistanceFromWorkplace <= 0.020000001f)
                {
                    this.Character = calledCharacter;
                    this.CharacterCaller.Stop();

                    WorkBehavior workBehavior = new WorkBehavior(this.Character.AgentAI, this.WorkTarget,
                        this.WorkTargetPosition, false, true);
                    this.Character.AgentAI.Behavior = workBehavior;
                    workBehavior.BehaviorEnded += WorkBehavior_BehaviorEnded;
                }
            }
        }
        /// <summary>
        /// Unsubscribes from the finished behavior and frees the spot, so the next Update can call
        /// a new worker.
        /// </summary>
        private void WorkBehavior_BehaviorEnded(object sender, System.EventArgs args)
        {
            IBehavior behavior = sender as IBehavior;
            behavior.BehaviorEnded -= WorkBehavior_BehaviorEnded;

            Character = null;
        }
    }
}
