/*
 * Runs a statue that captures characters, makes the captured workers pray in an arc in front of
 * it, and periodically casts weighted-random spells at enemies inside its attack trigger. A
 * character added through CaptureCharacter goes straight into the praying collection if it is a
 * mims worker; any other type becomes a predator and joins the praying collection only once its
 * stamina runs out. Each addition to the praying collection claims a slot in PrayingPositions, and
 * that slot decides where CalculatePrayingPosition places the character. FixedUpdate heals the
 * praying characters and turns the ones that have prayed long enough into predators, as long as
 * more than notChangingMimsesCount of them are praying. It also casts spells, whose stamina is
 * refilled through AddWorkSeconds. Awake must run before anything else because it creates the
 * collections; Start then finds the statue's own character, which the spell and work code rely on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoodBadStatueComponent : BaseDestroyableMonoBehaviour, IWorkTarget
{
    private Interval PrayingCharactersReplenishInterval { get; set; }

    private Interval SpellCastingInterval { get; set; }

    private ICharacter GoodBadStatueCharacter { get; set; }

    /// <summary>
    /// The characters currently praying. Its change events keep PrayingPositions and the
    /// per-character event subscriptions in step with its contents.
    /// </summary>
    private ConsciousCollection<ICharacter> PrayingCharacters { get; set; }

    /// <summary>
    /// Captured characters that are not mims workers. They stay here as predators until their
    /// stamina drops to zero or they are destroyed.
    /// </summary>
    private List<ICharacter> CapturedGuardiansCharacters { get; set; }

    /// <summary>
    /// A slot list parallel to the praying characters: the index of a character is its place in the
    /// praying arc, and a null entry is a free slot that the next added character reuses.
    /// </summary>
    private List<ICharacter> PrayingPositions { get; set; }

    public GameObject capturedCharacterAttachedEffectPrefab;
    public TriggerEventsComponent praingZoneTrigger;
    public GameObject praingZoneTrespassReactionPrefab;
    public CharacterPredicatesCollection trespassers;
    public Transform praingArcAnchor;
    public GameObject prayingCharacterDematerializePrefab;
    public GameObject predditorMaterializePrefab;
    public GameObject shadePrefab;
    public Transform shadeGenerationPlace;
    public IZoneComponent shadesFlyZone;
    public Transform capturedSoulsDestination;
    public TriggerEventsComponent attackTrigger;
    public Transform attackSource;
    public CharacterPredicatesCollection targets;

    public GameObject deathPrefab;
    public GameObjectsActivation activateOnDeath;

    /// <summary>
    /// The arc is centred on praingArcAnchor.forward, spans praingArcAngle degrees, and has rows
    /// spaced praingArcRowMarginDistance apart starting at praingArcFirstRowDistance; within a row,
    /// places are about praingArcSideMarginDistance apart.
    /// </summary>
    public float praingArcAngle = 45.0f;
    public float praingArcFirstRowDistance = 5.0f;
    public float praingArcMaxRows = 10;
    public float praingArcRowMarginDistance = 1.0f;
    public float praingArcSideMarginDistance = 1.0f;

    public float prayingWorkMultiplier = 1.0f;
    public float minWorkAmmountToAdd = 5.0f;
    public float prayingTimeChangedToPreditor = 5.0f;
    /// <summary>
    /// Only praying characters above this count can be turned into predators: with 6 really praying
    /// and a value of 4, at most 2 are converted per physics step.
    /// </summary>
    public int notChangingMimsesCount = 4;
    public float prayingCharactersHealthReplenishInterval = 2.0f;
    public int prayingCharactersHealthReplenishAmmount = 3;

    public int initialShades = 1;

    public StatueSpell[] statueSpells;

    public float spellCastingIntervalTime = 5.0f;

    public float initialEnergyRatio = 1.0f;

    /// <summary>
    /// Carries the fractional part of the work seconds between AddWorkSeconds calls, so small
    /// contributions are not lost.
    /// </summary>
    private float cummulatedWorkSecondsToAdd;

    /// <summary>
    /// A snapshot of the statue's state, taken once per casting attempt so that every spell's
    /// CanBeCast and the chosen CastSpell see the same targets and ratios.
    /// </summary>
    public class CastingSpellData
    {
        public GoodBadStatueComponent goodBadStatue;
        public int realPrayingCharactersCount;
        public ICharacter[] targetsInRange;
        public float healthRatio;
        public float energyRatio;

        public CastingSpellData(GoodBadStatueComponent goodBadStatue)
        {
            this.goodBadStatue = goodBadStatue;
            realPrayingCharactersCount = goodBadStatue.GetRealPrayingCharactersCount();
            targetsInRange = goodBadStatue.GetEnemiesInRange();
            var model = goodBadStatue.GoodBadStatueCharacter.CharacterModel;
            healthRatio = model.Health / model.MaxHealth;
            energyRatio = model.Stamina / model.MaxStamina;
        }
    }

    [Serializable]
    public class StatueSpell
    {
        public enum SpellTarget
        {
            None,
            Self, 
            Target,
            AllTargets
        }

        public GameObject spellPrefab;

        public float healthRatioCondition;
        public float energyRatioCondition;
        public int prayingCharactersCondition;
        public int targetCharactersInRangeCondition;

        public SpellTarget spellTarget = SpellTarget.Target;

        public int castCost = 10;

        public EqualityType healthEqualityCondition = EqualityType.GreaterOrEqual;
        public EqualityType energyEqualityCondition = EqualityType.GreaterOrEqual;
        public EqualityType prayingCharactersEqualityCondition = EqualityType.GreaterOrEqual;
        public EqualityType targetCharactersInRangeEqualityCondition = EqualityType.GreaterOrEqual;

        public float castPropabilityWeight = 1.0f;

        /// <summary>
        /// The stamina check uses the absolute castCost, not a ratio. Spells aimed at Target or
        /// AllTargets need at least one target in range. The remaining four checks compare each
        /// snapshot value with its threshold using that check's configured EqualityType; the counts
        /// are compared as floats.
        /// </summary>
        public bool CanBeCast(CastingSpellData castingSpellData)
        {
            if (castingSpellData.goodBadStatue.GoodBadStatueCharacter.CharacterModel.Stamina < castCost)
                return false;

            if (spellTarget == SpellTarget.Target || spellTarget == SpellTarget.AllTargets)
                if (castingSpellData.targetsInRange.Length <= 0)
                    return false;

            if (!EqualityTypeUtils.Compare(castingSpellData.healthRatio, healthRatioCondition, healthEqualityCondition))
                return false;
            if (!EqualityTypeUtils.Compare(castingSpellData.energyRatio, energyRatioCondition, energyEqualityCondition))
                return false;
            if (!EqualityTypeUtils.Compare<float>(castingSpellData.realPrayingCharactersCount, prayingCharactersCondition, prayingCharactersEqualityCondition))
                return false;
            if (!EqualityTypeUtils.Compare<float>(castingSpellData.targetsInRange.Length, targetCharactersInRangeCondition, targetCharactersInRangeEqualityCondition))
                return false;    
        
            return true;
        }

        /// <summary>
        /// Stamina is deducted only when the statue's AI exposes IStatusAI. None and Self both
        /// spawn the prefab at the statue, Target spawns one at a randomly chosen enemy, and
        /// AllTargets spawns one per enemy in the snapshot.
        /// </summary>
        public void CastSpell(CastingSpellData castingSpellData)
        {
            if (spellPrefab == null)
                throw new NullReferenceException("spellPrefab");

            var goodBadStatueStatus = castingSpellData.goodBadStatue.GoodBadStatueCharacter.AgentAI as IStatusAI;
            if (goodBadStatueStatus != null)
                goodBadStatueStatus.StaminaStatus.Stamina -= castCost;

            switch (spellTarget)
            {
                case SpellTarget.None:
                {
                    Vector3 position = castingSpellData.goodBadStatue.GoodBadStatueCharacter.Position;
                    Quaternion rotation = castingSpellData.goodBadStatue.GoodBadStatueCharacter.Orientation;
                    GameObject spell = UnityEngine.Object.Instantiate(spellPrefab, position, rotation) as GameObject;
                    break;
                }
                case SpellTarget.Self:
                {
                    Vector3 position = castingSpellData.goodBadStatue.GoodBadStatueCharacter.Position;
                    Quaternion rotation = castingSpellData.goodBadStatue.GoodBadStatueCharacter.Orientation;
                    GameObject spell = UnityEngine.Object.Instantiate(spellPrefab, position, rotation) as GameObject;
                    break;
                }
                case SpellTarget.Target:
                {
                    var target = castingSpellData.targetsInRange.GetRandomItem();
                    Vector3 position = target.Position;
                    Quaternion rotation = target.Orientation;
                    GameObject spell = UnityEngine.Object.Instantiate(spellPrefab, position, rotation) as GameObject;
                    break;
                }
                case SpellTarget.AllTargets:
                {
                    foreach (var target in castingSpellData.targetsInRange)
                    {
                        Vector3 position = target.Position;
                        Quaternion rotation = target.Orientation;
                        GameObject spell = UnityEngine.Object.Instantiate(spellPrefab, position, rotation) as GameObject;
                    }
                    break;
                }
            }           
        }
    }

    /// <summary>
    /// Creates the collections and intervals and rejects missing prefab or trigger references by
    /// throwing. shadeGenerationPlace and praingArcAnchor fall back to this object's transform.
    /// Subscribing to the praying collection before anything can be added keeps PrayingPositions in
    /// step from the first capture.
    /// </summary>
    void Awake()
    {
        PrayingPositions = new List<ICharacter>();
        PrayingCharactersReplenishInterval = new Interval(prayingCharactersHealthReplenishInterval);
        SpellCastingInterval = new Interval(spellCastingIntervalTime);

        if (shadePrefab == null)
            throw new NullReferenceException("shadePrefab");
        if (shadeGenerationPlace == null)
            shadeGenerationPlace = this.transform;

        if (praingArcAnchor == null)
            praingArcAnchor = this.transform;

        if (capturedCharacterAttachedEffectPrefab == null)
            throw new NullReferenceException("capturedCharacterAttachedEffectPrefab");

        if (prayingCharacterDematerializePrefab == null)
            throw new NullReferenceException("prayingCharacterDematerializePrefab");
        if (predditorMaterializePrefab == null)
            throw new NullReferenceException("predditorMaterializePrefab");

        if (attackTrigger == null)
            throw new NullReferenceException("attackTrigger");

        if (praingZoneTrigger == null)
            throw new NullReferenceException("praingZoneTrigger");
        praingZoneTrigger.TriggerEnter += PraingZoneTrigger_TriggerEnter;

        if (praingZoneTrespassReactionPrefab == null)
            throw new NullReferenceException("praingZoneTrespassReaction");

        PrayingCharacters = new ConsciousCollection<ICharacter>();
        PrayingCharacters.CollectionChanged += CapturedCharacters_CollectionChanged;

        CapturedGuardiansCharacters = new List<ICharacter>();

        DestroyableObjectComponent.AddToTarget(this.gameObject, this);

        if (attackSource == null)
            throw new NullReferenceException("attackSource");
    }

    /// <summary>
    /// Only reacts with a visual prefab when a living character that matches the trespassers
    /// predicates enters the praying zone; the character itself is not changed.
    /// </summary>
    void PraingZoneTrigger_TriggerEnter(object sender, TriggerEnterEventArgs e)
    {
        var characterComponent = e.Other.transform.FindComponentUp<ICharacterComponent>();
        if (characterComponent != null && characterComponent.Character != null && !characterComponent.Character.IsDestroyed)
        {
            ICharacter character = characterComponent.Character;
            if (trespassers.Result(character))
            {
                // Spawn react prefab on character position.
                Instantiate(praingZoneTrespassReactionPrefab, character.Position, character.Orientation);
            }
        }
    }

    /// <summary>
    /// If the statue is already destroyed, the behaviour is cleared instead of assigned. The slot
    /// index becomes an arc point, which is snapped to a terrain cell; if the point lies outside
    /// the grid, or no position in the cell can be found, the character keeps its current
    /// behaviour.
    /// </summary>
    private void SetGoodBadStatueWorkerBehaviorForCharacter(ICharacter character)
    {
        if (character.IsDestroyed)
            return;

        if (GoodBadStatueCharacter.IsDestroyed)
        {
            character.AgentAI.Behavior = null;
            return;
        }

        Vector3 position = CalculatePrayingPosition(PrayingPositions.FindIndex(character));
        CellF cell;
        Vector3 prayingPlace;
        if (GameRoot.Instance.TerrainGrid.GetCellFAtPoint(position, out cell) && 
            GameRoot.Instance.TerrainGrid.GetApproximatedPositionInCell(cell, out prayingPlace))
        {
            character.AgentAI.Behavior = new GoodBadStatueWorkerBehavior(character.AgentAI, this, 
                                            new Vector3Wrapper(prayingPlace),
                                            new Vector3Wrapper(this.transform.position), false, false);
        }        
    }

    /// <summary>
    /// Shades are spawned first. The statue's character is looked up below this object in the
    /// hierarchy, and its stamina starts at initialEnergyRatio of the maximum, for example 0.5 ×
    /// 100 gives 50.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < initialShades; i++)
            GenerateShade();

        var statueBody = this.transform.FindComponentDown<ICharacterComponent>();
        if (statueBody != null && statueBody.Character != null)
        {
            GoodBadStatueCharacter = statueBody.Character;
            GoodBadStatueCharacter.CharacterModel.HealthChanged += GoodBadStatueCharacter_HealthChanged;
        }
        GoodBadStatueCharacter.CharacterModel.Stamina = initialEnergyRatio * GoodBadStatueCharacter.CharacterModel.MaxStamina;
    }

    /// <summary>
    /// When health reaches zero or below, the death effect is spawned, the configured objects are
    /// activated, and the statue is destroyed through the base class.
    /// </summary>
    void GoodBadStatueCharacter_HealthChanged(object sender, ValueChangedEventArgs<float> e)
    {
        if (e.Value <= 0.0f)
        {
            if (deathPrefab != null)
                UnityEngine.Object.Instantiate(deathPrefab, this.transform.position, this.transform.rotation);

            activateOnDeath.Activate();
            Destroy();
        }
    }

    /// <summary>
    /// Fired by the praying collection. An added character takes the first free slot, or a new slot
    /// at the end, so the others keep their places in the arc. A removed character frees its slot,
    /// and its handlers are detached so that it is no longer managed by the statue.
    /// </summary>
    void CapturedCharacters_CollectionChanged(object sender, CollectionChangedEventArgs<ICharacter> e)
    {
        if (e.Item == null)
            return;
        
        switch (e.CollectionChangeType)
        {
            case CollectionChangeType.Added:
                int index = PrayingPositions.FindIndex(x => x == null);
                if (index >= 0)
                {
                    PrayingPositions[index] = e.Item;
                }
                else
                {
                    PrayingPositions.Add(e.Item);
                }
                SetGoodBadStatueWorkerBehaviorForCharacter(e.Item);
                e.Item.AgentAI.BehaviorChanged += Character_BehaviorChanged;
                e.Item.Destroyed += Character_Destroyed;
                break;
            case CollectionChangeType.Removed:
                int removedItemIndex = PrayingPositions.FindIndex(x => x == e.Item);
                if (removedItemIndex >= 0)
                {
                    PrayingPositions[removedItemIndex] = null;
                }
                e.Item.AgentAI.BehaviorChanged -= Character_BehaviorChanged;
                e.Item.Destroyed -= Character_Destroyed;
                break;
        }
    }

    /// <summary>
    /// Removing the destroyed character raises a Removed change, which frees its slot and unhooks
    /// this handler.
    /// </summary>
    void Character_Destroyed(object sender, EventArgs e)
    {
        PrayingCharacters.Remove(sender as ICharacter);
    }

    /// <summary>
    /// Puts a praying character back to work whenever something else replaces its behaviour, but
    /// leaves EscapeBehavior alone. A null behaviour and the worker behaviour itself are ignored,
    /// so the assignments made by SetGoodBadStatueWorkerBehaviorForCharacter do not trigger this
    /// handler again.
    /// </summary>
    void Character_BehaviorChanged(object sender, ValueChangedEventArgs<IBehavior> e)
    {
        if (e.Value != null)
        {
            var escapeBehavior = e.Value as EscapeBehavior;
            var goodBadStatueWorkerBehavior = e.Value as GoodBadStatueWorkerBehavior;
            if (escapeBehavior == null && goodBadStatueWorkerBehavior == null)
                SetGoodBadStatueWorkerBehaviorForCharacter((sender as IAgentAI).Character);
        }
    }

    /// <summary>
    /// Each shade gets a random yaw. It is told to bring captured souls back to the generation
    /// place and to fly inside shadesFlyZone.
    /// </summary>
    public void GenerateShade()
    {
        GameObject shade = Instantiate(shadePrefab, shadeGenerationPlace.position, Quaternion.AngleAxis(UnityEngine.Random.value * 360.0f, Vector3.up)) as GameObject;
        var shadeComponent = shade.transform.FindComponentDown<ShadeComponent>();
        if (shadeComponent != null)
        {
            shadeComponent.CapturedSoulsDestination = new Vector3Transform(shadeGenerationPlace);
            shadeComponent.GoodBadStatue = this;
            shadeComponent.flyZone = shadesFlyZone;
        }
    }

    /// <summary>
    /// Per-character praying time, stored as associated data on the character itself.
    /// </summary>
    private class PrayingCharacterData
    {
        public float timeOfPray;
    }

    float CurrentTime { get; set; }

    /// <summary>
    /// The steps run in a fixed order: healing on its interval, predator conversion, moving spent
    /// guardians into the praying group, and spell casting on its own interval. Loops that can
    /// remove entries go backwards, so removals do not shift the indices still to be visited.
    /// </summary>
    void FixedUpdate()
    {
        float deltaTime = Time.fixedDeltaTime;
        CurrentTime += deltaTime;

        if (PrayingCharactersReplenishInterval.Update(deltaTime) > 0)
        {
            for (int i = PrayingCharacters.Count - 1; i >= 0; i--)
            {
                ICharacter character = PrayingCharacters[i];
                if (character == null)
                    continue;

                var statusAI = character.AgentAI as IStatusAI;
                if (statusAI != null)
                {
                    statusAI.ReplenishHealth(prayingCharactersHealthReplenishAmmount);
                }
            }
        }

        // The conversion budget is recomputed each step. While it is positive, every character
        // with a Building value above zero gains praying time, and each conversion uses up one
        // unit of the budget.
        int realPrayingCharactersCount = GetRealPrayingCharactersCount();
        int charactersToChangeIntoPreditorsCount = realPrayingCharactersCount - notChangingMimsesCount;
        for (int i = PrayingCharacters.Count - 1; i >= 0; i--)
        {
            ICharacter character = PrayingCharacters[i];
            if (character == null)
                continue;

            PrayingCharacterData data;
            if (!character.TryGetAssociatedData<PrayingCharacterData>(typeof(PrayingCharacterData), out data))
            {
                data = new PrayingCharacterData();
                character.AddAssociatedData(typeof(PrayingCharacterData), data);
            }

            if (charactersToChangeIntoPreditorsCount > 0 && character.CharacterModel.Building > 0.0f)
            {
                data.timeOfPray += deltaTime;
                if (data.timeOfPray >= prayingTimeChangedToPreditor)
                {
                    charactersToChangeIntoPreditorsCount -= 1;
                    ChangeCharacterIntoPreditor(character);
                }
            }
        }

        // A guardian whose stamina reaches zero becomes neutral and joins the praying group, which
        // gives it a slot and the worker behaviour.
        for (int i = CapturedGuardiansCharacters.Count - 1; i >= 0; i--)
        {
            if (CapturedGuardiansCharacters[i].IsDestroyed)
            {
                CapturedGuardiansCharacters.RemoveAt(i);
            }
            else if (CapturedGuardiansCharacters[i].CharacterModel.Stamina <= 0)
            {
                CapturedGuardiansCharacters[i].AgentAI.AIType = AIType.Neutral;
                PrayingCharacters.Add(CapturedGuardiansCharacters[i]);
                CapturedGuardiansCharacters.RemoveAt(i);
            }
        }

        if (SpellCastingInterval.Update(deltaTime) > 0)
        {
            TryCastApproperiateSpell();
        }
    }

    /// <summary>
    /// The dematerialize prefab must contain at least one IDataConsumerComponent, otherwise a
    /// GameException is thrown. Each consumer receives the converted character. The character is
    /// removed from the praying group only after the effect has been spawned.
    /// </summary>
    void ChangeCharacterIntoPreditor(ICharacter character)
    {
        PrayingCharacterData data;
        if (!character.TryGetAssociatedData<PrayingCharacterData>(typeof(PrayingCharacterData), out data))
        {
            data = new PrayingCharacterData();
            character.AddAssociatedData(typeof(PrayingCharacterData), data);
        }

        // Spawn dematerialize effect prefab.
        GameObject dematerializePrefab = Instantiate(prayingCharacterDematerializePrefab,
                                                     character.Position,
                                                     character.Orientation) as GameObject;
        List<IDataConsumerComponent> consumers = dematerializePrefab.transform.FindComponentsDown<IDataConsumerComponent>();
        if (consumers.Count == 0)
        {
            throw new GameException("No IDataConsumerComponent on prayingCharacterDematerializePrefab");
        }
        foreach (var cons in consumers)
        {
            cons.ConsumeData(character);
        }

        // Appear on a mim worker, else on a nest, else in place.
        Tuple<Vector3, Quaternion> place = GetRandomPlaceForPreditor();
        if (place == null)
        {
            place = new Tuple<Vector3, Quaternion>(character.Position, character.Orientation);
        }
        GameObject spawnedPrefab = Instantiate(predditorMaterializePrefab, place.Item1, place.Item2) as GameObject;

        PrayingCharacters.Remove(character);
    }

    /// <summary>
    /// Takes the character away from player control: the AI is made autonomous, its senses memories
    /// are cleared, the selection component is destroyed, the orders menu is replaced with the
    /// character variant, and the user control state is reset if this character is currently
    /// selected. The character is then routed by type, its soul flag is cleared, and an effect is
    /// parented to it.
    /// </summary>
    public void CaptureCharacter(ICharacter character)
    {
        if (character != null && !character.IsDestroyed)
        {
            character.AgentAI.IsAutonomous.Value = true;
            var sensesAI = character.AgentAI as ISensesAI;
            if(sensesAI != null)
            {
                sensesAI.PreysMemory.Clear();
                sensesAI.ThreatsMemory.Clear();
                sensesAI.CollectiblesMemory.Clear();
            }

            var selectionAware = character.AgentRoot.GetComponent<SelectionAwareComponent>();
            if(selectionAware != null)
                GameObject.Destroy(selectionAware);
            var ordersMenu = character.AgentRoot.GetComponent<OrdersMenuModelProviderComponent>();
            if(ordersMenu != null)
            {
                GameObject.Destroy(ordersMenu);
                var characterOrdersMenu = character.AgentRoot.AddComponent<CharacterOrdersMenuModelProviderComponent>();
            }
            var userControlState = GameRoot.Instance.UserControlState as CharacterSelectedUserControlState;
            if(userControlState != null && userControlState.Character == character)
            {
                GameRoot.Instance.UserControlState = new DefaultUserControlState();
            }

            if (character.CharacterType == CharacterType.MimsWorker)
            {
                character.AgentAI.AIType = AIType.Neutral;
                PrayingCharacters.Add(character);
            }
            else
            {
                character.AgentAI.AIType = AIType.Predator;
                character.AgentAI.Behavior = null;
                CapturedGuardiansCharacters.Add(character);
            }

            // If this character was nourished from soul then release it.
            ShadeComponent.SoulData soulData;
            if (!character.TryGetAssociatedData<ShadeComponent.SoulData>(typeof(ShadeComponent.SoulData), out soulData))
            {
                soulData = new ShadeComponent.SoulData();
                character.AddAssociatedData(typeof(ShadeComponent.SoulData), soulData);
            }
            soulData.HasSoul = false;

            // Spawn captured soul effect if any.
            if (capturedCharacterAttachedEffectPrefab != null)
            {
                Transform toAttach = character.AgentRoot.transform;
                GameObject attachableEffect = Instantiate(capturedCharacterAttachedEffectPrefab, toAttach.position, toAttach.rotation) as GameObject;
                attachableEffect.transform.parent = toAttach;
            }
        }
    }

    /// <summary>
    /// Removing every praying character raises a Removed event for each one, which unhooks their
    /// handlers before the game object is destroyed.
    /// </summary>
    protected override void OnDestroyInDestroyable()
    {
        base.OnDestroyInDestroyable();

        for (int i = PrayingCharacters.Count - 1; i >= 0; i--)
        {
            ICharacter character = PrayingCharacters[i];
            if (character != null)
                PrayingCharacters.Remove(character);
        }

        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Walks the rows outward until the cumulative place count passes the index. A row's place
    /// count is its arc length divided by the side margin, plus one. With the defaults, row 0
    /// (distance 5) has arc length 3.93 and therefore 4 places, and row 1 (distance 6) has arc
    /// length 4.71 and 5 places. Index 5 is then place 1 in row 1, at an angle of −22.5 + 45 × 1/4
    /// = −11.25°. An index beyond the last row falls back to the centre of the first row.
    /// </summary>
    private Vector3 CalculatePrayingPosition(int index)
    {
        float arcAngle = praingArcAngle;
        float sideMargin = praingArcSideMarginDistance;
        float rowStep = praingArcRowMarginDistance;
        float firstDistance = praingArcFirstRowDistance;
        int accumulatedCount = 0;
        for (int i = 0; i < praingArcMaxRows; i++)
        {
            float distance = firstDistance + i * rowStep;
            float arcLength = 2.0f * Mathf.PI * distance * (arcAngle / 360.0f);
            int sideCount = (int)(arcLength / sideMargin + 1.0f);
            int prevAccumulatedCount = accumulatedCount;
            accumulatedCount += sideCount;
            if (accumulatedCount > index)
            {
                int indexInsideRow = index - prevAccumulatedCount;
                float angle = -arcAngle * 0.5f + arcAngle * (sideCount > 1 ? (((float)indexInsideRow) / (sideCount - 1)) : 0.5f);
                return praingArcAnchor.position + Quaternion.AngleAxis(angle, Vector3.up) * (praingArcAnchor.forward * distance);
            }
        }
        return praingArcAnchor.position + praingArcAnchor.forward * firstDistance;
    }

    /// <summary>
    /// Does nothing if no spells are configured or none pass CanBeCast. Otherwise one of the
    /// passing spells is picked at random, weighted by castPropabilityWeight.
    /// </summary>
    private void TryCastApproperiateSpell()
    {
        if (statueSpells == null || statueSpells.Length == 0)
            return;

        var castingSpellData = new CastingSpellData(this);

        // Get all spells which can be cast.
        var possibleSpells = Array.FindAll(statueSpells, x => x.CanBeCast(castingSpellData));

        if (possibleSpells.Length == 0)
            return;

        var weights = possibleSpells.Convert(x => x.castPropabilityWeight);

        var chosenSpell = possibleSpells.GetRandomItemByWeights(weights);

        chosenSpell.CastSpell(castingSpellData);
    }

    /// <summary>
    /// Prefers a random mims worker whose AI is still Worker, then a random PSI tower with no
    /// rotation; returns null when neither exists.
    /// </summary>
    private Tuple<Vector3, Quaternion> GetRandomPlaceForPreditor()
    {        
        List<ICharacter> possibleMimsesPlaces = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(x => x.CharacterType == CharacterType.MimsWorker && x.AgentAI.AIType == AIType.Worker);
        if (possibleMimsesPlaces.Count > 0)
        {
            ICharacter character = possibleMimsesPlaces[UnityEngine.Random.Range(0, possibleMimsesPlaces.Count)];
            return new Tuple<Vector3, Quaternion>(character.Position, character.Orientation);
        }

        PSITower[] possibleNestsPlaces = GameRoot.Instance.StructuresCollection.GetPSITowers();
        if (possibleNestsPlaces.Length > 0)
        {
            return new Tuple<Vector3, Quaternion>(possibleNestsPlaces[UnityEngine.Random.Range(0, possibleNestsPlaces.Length)].Position, Quaternion.identity);
        }
        return null;
    }

    /// <summary>
    /// Only characters that are not null, not destroyed, and have a Building value above zero are
    /// counted.
    /// </summary>
    int GetRealPrayingCharactersCount()
    {
        int cnt = 0;
        foreach (var character in PrayingCharacters)
        {
            if (character == null || character.IsDestroyed)
                continue;
            if (character.CharacterModel.Building > 0)
            {
                cnt++;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Collects the characters behind the colliders currently inside attackTrigger, keeping only
    /// enabled, living characters that the targets predicates accept against the statue.
    /// </summary>
    private ICharacter[] GetEnemiesInRange()
    {
        Collider[] colliders = this.attackTrigger.GetCollidersInside();
        List<ICharacter> targetsList = new List<ICharacter>(colliders.Length);
        foreach (var collider in colliders)
        {
            var targetCharacter = collider.transform.FindComponentUp<ICharacterComponent>();

            if (targetCharacter != null && targetCharacter.Character != null
                && !targetCharacter.Character.IsDestroyed && targetCharacter.Character.Enabled
                && targets.Result(GoodBadStatueCharacter, targetCharacter.Character))
            {
                targetsList.Add(targetCharacter.Character);
            }
        }

        return targetsList.ToArray();
    }

    /// <summary>
    /// Returns false once the statue is destroyed. Otherwise the multiplied seconds are
    /// accumulated, and only a whole amount strictly greater than minWorkAmmountToAdd is turned
    /// into stamina. For example, 5.9 floors to 5, which is not above 5, so it is kept; adding 0.2
    /// makes 6.1, so 6 is replenished and 0.1 remains.
    /// </summary>
    public bool AddWorkSeconds(float seconds)
    {
        if (IsDestroyed)
            return false;

        cummulatedWorkSecondsToAdd += (seconds * prayingWorkMultiplier);
        int workSecondstoAdd = Mathf.FloorToInt(cummulatedWorkSecondsToAdd);
        if (workSecondstoAdd > 0 && workSecondstoAdd > minWorkAmmountToAdd)
        {
            cummulatedWorkSecondsToAdd -= workSecondstoAdd;

            IStatusAI characterStatus = GoodBadStatueCharacter.AgentAI as IStatusAI;
            characterStatus.ReplenishStamina(workSecondstoAdd);
        }

        return true;
    }

    /// <summary>
    /// Draws every praying place. The loop stops when two consecutive calls return the same point,
    /// which happens once the index goes past the last row and every call returns the fallback
    /// position.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        var prev = Vector3.one * float.MaxValue;
        int index = 0;
        do
        {
            var position = CalculatePrayingPosition(index++);
            if (prev == position)
                break;
            prev = position;

            Gizmos.DrawLine(position, position - Vector3.up * 10.0f);
        } while (true);
    }
}
