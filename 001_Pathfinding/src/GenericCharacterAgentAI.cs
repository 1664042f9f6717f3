/*
 * Runs one game character's AI: movement, senses, attacks, web skill, work, eating, carrying,
 * status and special ability, with nearly all tuning read from the character's
 * AnimalModelComponent. The constructor wires locomotion, path following, the seeker's tags, three
 * sense memories plus a blackboard, and one spell-target component per spell type that forwards
 * into the private spell handlers. FixedUpdate moves the agent, fires queued attacks, advances the
 * current behavior and asks the shared BehaviorManager for a new one. Update handles death, the
 * web cooldown, memories, the falling scream and clearing behavior on death. Attack only queues a
 * SpawnAttackData entry, which FixedUpdate later turns into a projectile or direct damage.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pathfinding;

#endregion

/// <summary>
/// AI :
/// - Implements both IAttackAI and ISensesAI
/// </summary>
public class GenericCharacterAgentAI : Destroyable, IAgentAI, IMovementAI, ISensesAI, IStatusAI, IAttackAI, IWebSkillAI, IWorkAI, IEatAI, ICollectObjectAI, ISpecialAI
{
   /// <summary>
   /// The locomotionSuspended field initializer has already created the semaphore, so it can be
   /// subscribed to before Locomotion exists. The handler touches Locomotion only when the
   /// semaphore changes state.
   /// </summary>
   public GenericCharacterAgentAI(ICharacter character, AIType aIType, bool isAutonomous)
   {
      // handle locomotion suspension
      LocomotionSuspended.IsFreeChanged += this.LocomotionSuspended_IsFreeChanged;

      // The value object starts at false and gets the real flag before IsAutonomous_ValueChanged
      // is attached. That way the initial assignment never runs the handler, which reads Behavior.
      IsAutonomous = new ValueObject<bool>(this, false);
      IsAutonomous.Value = isAutonomous;
      IsAutonomous.ValueChanged += IsAutonomous_ValueChanged;

      SpawnAttackDataList = new List<SpawnAttackData>();

      AttackObjects = new List<GameObject>();

      Character = character;

      // Cached once. Later members read either this copy or Character.CharacterModel; the two can
      // only differ if Character or CharacterModel is reassigned through their public setters.
      CharacterModel = Character.CharacterModel;

      AIType = aIType;

      // Locomotion has to exist before FollowPath, which is handed this instance to steer.
      Locomotion = new Locomotion(character.CharacterModel);

      // follow path
      FollowPath = new FollowPath(character.Seeker, Locomotion, new Vector3Transform(character.AgentRoot.transform));

      // Set up the tags into the seeker
      Pathfinding.TagMask tagMask = new Pathfinding.TagMask((int)character.CharacterModel.PathfindingTags,
         (int)character.CharacterModel.PathfindingTags);
      // The model's PathfindingTags bits are passed as both TagMask arguments. The result is
      // written into the seeker's traversableTags, so pathfinding follows the same tag set that
      // PathfindingTags reports.
      Character.Seeker.traversableTags.SetValues(tagMask);

      // create the senses memories
      ThreatsMemory = new MemoryAboutSensedObjects(
         new Vector3Character(Character),
         Character.CharacterModel.ThreatsMemoryDuration);

      // Threats and preys get separate memories anchored on the character's position, each with
      // its own forget duration from the model.
      PreysMemory = new MemoryAboutSensedObjects(
         new Vector3Character(Character),
         Character.CharacterModel.PreysMemoryDuration);

      // Collectibles memory takes the character itself rather than a position wrapper.
      CollectiblesMemory = new MemoryAboutCollectibles(
         Character,
         Character.CharacterModel.CollectiblesMemoryDuration);

      // General blackboard memory; UpdateMemories advances it after every other memory.
      Memory = new BlackBoxMemory();

      // create the status component
      BlastSpellTargetDelegated onBlast = new BlastSpellTargetDelegated(OnBlast);
      // Each AddComponent adds a new component to AgentRoot, so building one AI per AgentRoot
      // keeps one target component per spell type. Spells reach this AI only through these
      // delegates.
      Character.AgentRoot.AddComponent<BlastSpellTargetComponent>().BlastSpellTarget = onBlast;

      HasteSpellTargetDelegated onHaste = new HasteSpellTargetDelegated(OnHaste);
      Character.AgentRoot.AddComponent<HasteSpellTargetComponent>().HasteSpellTarget = onHaste;

      SlowSpellTargetDelegated onSlow = new SlowSpellTargetDelegated(OnSlow);
      Character.AgentRoot.AddComponent<SlowSpellTargetComponent>().SlowSpellTarget = onSlow;

      ReplenishSpellTargetDelegated onReplenish = new ReplenishSpellTargetDelegated(OnReplenish);
      Character.AgentRoot.AddComponent<ReplenishSpellTargetComponent>().ReplenishSpellTarget = onReplenish;

      BurnSpellTargetDelegated onBurn = new BurnSpellTargetDelegated(OnBurn);
      Character.AgentRoot.AddComponent<BurnSpellTargetComponent>().BurnSpellTarget = onBurn;

      GrowthSpellTargetDelegated onGrowth = new GrowthSpellTargetDelegated(OnGrowth);
      Character.AgentRoot.AddComponent<GrowthSpellTargetComponent>().GrowthSpellTarget = onGrowth;

      BlindSpellTargetDelegated onBlind = new BlindSpellTargetDelegated(OnBlind);
      Character.AgentRoot.AddComponent<BlindSpellTargetComponent>().BlindSpellTarget = onBlind;

      DezintegrateSpellTargetDelegated onDezintegrate = new DezintegrateSpellTargetDelegated(OnDezintegrate);
      // Unlike the others, the dezintegrate delegate is stored in DezintegrateTarget, and its
      // handler receives a bare damage value.
      Character.AgentRoot.AddComponent<DezintegrateSpellTargetComponent>().DezintegrateTarget = onDezintegrate;
   }

   #region Behavior

   /// <summary>
   /// Raised by the Behavior setter and by ReclaimBehavior; the args carry only the new value,
   /// which is null after a reclaim.
   /// </summary>
   public event EventHandler<ValueChangedEventArgs<IBehavior>> BehaviorChanged;

   /// <summary>
   /// Backing field; ReclaimBehavior writes it directly to avoid calling End on the behavior it
   /// hands back.
   /// </summary>
   private IBehavior behavior;

   #endregion

   #region Pojo IAgentAI

   /// <summary>
   /// Check : suspended.                     
   /// </summary>
   public bool Suspended
   {
      // While true, FixedUpdate still runs Locomotion.Update but skips path following, queued
      // attacks, the behavior update and behavior resolution. Update is unaffected apart from its
      // final check.
      get;
      set;
   }

   public AIType AIType
   {
      get;
      set;
   }

   public Locomotion Locomotion
   {
      get;
      protected set;
   }

   public FollowPath FollowPath
   {
      get;
      protected set;
   }

   public ICharacter Character
   {
      get;
      set;
   }

   public AnimalModelComponent CharacterModel
   {
      get;
      set;
   }

   /// <summary>
   /// Assigning the instance already held does nothing. Assigning anything else, including null,
   /// ends the previous behavior and raises BehaviorChanged. FixedUpdate, Update, autonomy changes
   /// and OnDestroy all stop behaviors by assigning null here.
   /// </summary>
   public IBehavior Behavior
   {
      get
      {
         return behavior;
      }

      set
      {
         if (behavior == value)
            return;

         // The field is replaced before End runs, so anything End causes that reads Behavior sees
         // the new value rather than the ending one.
         IBehavior previous = behavior;
         behavior = value;

         if (previous != null)
            previous.End();

         if (BehaviorChanged != null)
            BehaviorChanged(this, new ValueChangedEventArgs<IBehavior>(behavior));
      }
   }

   /// <summary>
   /// Detaches the current behavior without calling End and returns it to the caller still live, or
   /// returns null if there was none. The event fires, with null, only when something was actually
   /// detached.
   /// </summary>
   public IBehavior ReclaimBehavior()
   {
      IBehavior result = behavior;
      behavior = null;

      if (result != null && BehaviorChanged != null)
         BehaviorChanged(this, new ValueChangedEventArgs<IBehavior>(behavior));

      return result;
   }

   public BlackBoxMemory Memory
   {
      get;
      protected set;
   }

   #endregion

   #region Attack

   /// <summary>
   /// Projectiles created by SpawnAttack. Update prunes entries whose GameObject has been destroyed
   /// (Unity null), and ReadyToAttack caps new attacks by this list's length.
   /// </summary>
   private List<GameObject> AttackObjects
   {
      get;
      set;
   }
   #endregion

   #region WebSkill

   /// <summary>
   /// Update decreases this by dTime every frame with no floor, so it drifts negative between uses.
   /// CanWebSkill treats any value at or below zero as ready, and DoWebSkill resets it to the
   /// skill's delay.
   /// </summary>
   private float WebSkillCooldownTime
   {
      get;
      set;
   }
   #endregion

   /// <summary>
   /// Attacks started by Attack whose hit is still waiting out TimeToAttack; FixedUpdate counts
   /// them down and fires them.
   /// </summary>
   private List<SpawnAttackData> SpawnAttackDataList
   {
      get;
      set;
   }

   #region Pojo IAutonomous

   public IValueObject<bool> IsAutonomous
   {
      get;
      protected set;
   }

   #region Pojo events

   /// <summary>
   /// Locomotion.Enabled copies the semaphore's new IsFree value, so locomotion runs only while no
   /// holder has the semaphore signalled.
   /// </summary>
   private void LocomotionSuspended_IsFreeChanged(object sender, ValueChangedEventArgs<bool> args)
   {
      Locomotion.Enabled = args.Value;
   }

   /// <summary>
   /// Player orders are never cut here. Switching to autonomous drops behaviors marked
   /// Interruptable, and switching to player control drops those marked InterruptableByPlayer. The
   /// two checks depend on opposite values of args.Value, so Behavior is never read after being
   /// cleared.
   /// </summary>
   private void IsAutonomous_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
   {
      if (Behavior == null)
         return;

      if (Behavior.PlayerOrder)
         return;

      if (args.Value && Behavior.Interruptable)
         Behavior = null;

      if (!args.Value && Behavior.InterruptableByPlayer)
         Behavior = null;
   }
   #endregion
   #endregion

   /// <summary>
   /// Order matters here. Locomotion integrates first, even when Suspended, and then path
   /// following, queued attacks and the behavior update follow. A behavior returning anything but
   /// running is cleared through the setter, which calls End. Resolution then runs for live,
   /// enabled characters each tick, whether or not a behavior is still running.
   /// </summary>
   public void FixedUpdate(float dTime)
   {
      // update locomotion
      Locomotion.Update(dTime);

      // suspend
      if (Suspended)
         return;

      // Path following pauses while the locomotion semaphore is held (for example, for 0.5 s after
      // a blast), so the path does not re-steer a stunned agent.
      if (LocomotionSuspended.IsFree)
      {
         // follow path
         FollowPath.Update(dTime);
      }

      // Iterating backwards lets RemoveAt run inside the loop without skipping entries. The timer
      // is decremented before the target check. Example: TimeToAttack 0.5 with dTime 0.25 reaches
      // 0 on the second tick and fires.
      for (int i = SpawnAttackDataList.Count - 1; i >= 0; --i)
      {
         SpawnAttackDataList[i].TimeToSpawnData -= dTime;

         // A missing or unavailable target drops the queued attack without any damage. The stamina
         // spent in Attack is not returned.
         if (SpawnAttackDataList[i].Target == null || !SpawnAttackDataList[i].Target.IsAvailable)
         {
            SpawnAttackDataList.RemoveAt(i);
            continue;
         }

         if (SpawnAttackDataList[i].TimeToSpawnData <= 0.0f)
         {
            // Ranged characters spawn a projectile here; others apply damage directly, see
            // SpawnAttack.
            SpawnAttack(SpawnAttackDataList[i].Target);
            SpawnAttackDataList.RemoveAt(i);
         }
      }

      // update the behavior
      if (Behavior != null && Behavior.Update(dTime) != BehaviorResult.running)
         Behavior = null;

      // resolve behavior
      if (!Character.IsDestroyed && Character.Enabled && !Character.CharacterModel.IsDead)
         GameRoot.Instance.BehaviorManager.ResolveBehaviorForAgent(this);
   }

   /// <summary>
   /// Runs once per frame: prune dead projectiles, handle a finished death, tick the web cooldown,
   /// refresh memories, check the falling scream, then clear the behavior of dead or disabled
   /// characters.
   /// </summary>
   public void Update(float dTime)
   {
      // cut the destroyed attack objects
      AttackObjects.RemoveAll((x) => { return x == null; });

      // Management of the death
      if (Character.CharacterModel.IsDead && Character.CharacterModel.DyingFinished)
      {
         // Death is handled only after the dying animation has finished. The ghost prefab is
         // optional, but Character.Destroy runs either way.
         GameObject deathGhost = Character.CharacterModel.deathGhostPrefab;

         if (deathGhost != null)
         {
            // The ghost appears at the character's position and orientation. The prefab must carry
            // a CharacterGhostComponent, since GetComponent's result is used directly.
            GameObject dgInstance = GameObject.Instantiate(deathGhost, Character.Position, Character.Orientation) as GameObject;
            CharacterGhostComponent cgc = dgInstance.GetComponent<CharacterGhostComponent>();
            cgc.SetDataFromCharacter(Character);
         }

         Character.Destroy();
      }

      WebSkillCooldownTime -= dTime;

      // update the memories
      UpdateMemories(dTime);

      // update falling scream
      UpdateFallingScreamSound();

      // Assigning null through the setter calls End on the running behavior, so dead or disabled
      // agents stop acting even though FixedUpdate no longer resolves one for them.
      if (Character.CharacterModel.IsDead || !Character.Enabled)
      {
         if (Behavior != null)
            Behavior = null;
      }

      if (Suspended)
         return;
   }

   /// <summary>
   /// First, every threat and prey is marked as not sensed. Characters in the view cone are then
   /// added to or refreshed in the matching memory and marked sensed. Known threats that are only
   /// within sight distance behind or beside the agent get their lifetime refreshed but stay
   /// unsensed. After that, dead, disabled, destroyed and allied characters are purged, lifetimes
   /// advance, and visible collectibles are merged in.
   /// </summary>
   private void UpdateMemories(float dTime)
   {
      // false all senses
      ThreatsMemory.SetIsInSensoriumForAll(false);
      PreysMemory.SetIsInSensoriumForAll(false);

      #region Updating the sense memory

      #region Update in sensorium
      // Only alive, unoccluded characters inside the sight cone; this list defines "in sensorium"
      // for this frame.
      IList<ICharacter> senseCharacters = GetAllCharactersInSensorium(true);

      for (int i = 0; i < senseCharacters.Count; ++i)
      {
         ICharacter sensedCharacter = senseCharacters[i];

         if (IsCharacterAThreat(sensedCharacter))
         {
            // GetRelation yields a single relation, so a sensed character lands in at most one of
            // the two memories in this loop.
            var ut = ThreatsMemory.AddCharacter(sensedCharacter, false);
            ut.ResetLiftime();
            ut.IsInSensorium = true;
         }

         if (IsCharacterAPrey(sensedCharacter))
         {
            var ut = PreysMemory.AddCharacter(sensedCharacter, false);
            ut.ResetLiftime();
            ut.IsInSensorium = true;
         }
      }

      // This is a 360-degree query of the same radius with occlusion checked, minus everything
      // already in the cone. A threat standing behind the agent stays remembered this way, but
      // only if ThreatsMemory already returns an entry for it; nothing new is added and preys are
      // not refreshed.
      IList<ICharacter> allInRange = GetAllCharactersInSightDistance(true, true);
      IEnumerable<ICharacter> outrange = allInRange.Except(senseCharacters);

      foreach (ICharacter character in outrange)
      {
         if (IsCharacterAThreat(character))
         {
            var ut = ThreatsMemory.GetMemoryAboutCharacter(character);

            if (ut != null)
            {
               ut.ResetLiftime();
               ut.IsInSensorium = false;
            }
         }
      }
      #endregion

      #region Cutting the units
      // cut the dead and disabled
      ThreatsMemory.RemoveAll((x) => { return IsDeadDisabledOrDestroyedCharacterPredicate(x) || IsCharacterAnAllyPredicate(x); });
      // Dead and allied entries are removed before lifetimes advance, so a character that just
      // turned ally or died disappears this frame rather than expiring later.
      ThreatsMemory.Update(dTime, true);

      PreysMemory.RemoveAll((x) => { return IsDeadDisabledOrDestroyedCharacterPredicate(x) || IsCharacterAnAllyPredicate(x); });
      PreysMemory.Update(dTime, true);

      // The collectible scan uses every layer (~0) and no occlusion test, so objects behind walls
      // inside the cone are still remembered.
      IList<ICollectibleObject> collectibles = GetAllCollectiblesInSensorium();
      CollectiblesMemory.AddRange(collectibles, true, false);
      CollectiblesMemory.Update(dTime);
      #endregion

      #endregion

      Memory.Update(dTime);
   }

   /// <summary>
   /// Handle of the scream currently playing, kept so the scream is not restarted while it is still
   /// alive.
   /// </summary>
   private ISoundData FallingScreamSoundData
   {
      get;
      set;
   }

   /// <summary>
   /// Triggers on the magnitude of vertical speed, so fast rising counts as well as falling.
   /// Example: with FallingScreamTriggerSpeed 10, a velocity.y of -12 gives 12 ≥ 10 and plays the
   /// sound once. It plays again only after the previous sound data reports IsDestroyed.
   /// </summary>
   private void UpdateFallingScreamSound()
   {
      ISoundInfo soundInfo = Character.CharacterModel.FallingScreamSoundInfo;

      if (soundInfo == null)
         return;

      Vector3 velocity = Character.CharacterModel.CharacterCollider.rigidbody.velocity;

      if (Character.CharacterModel.FallingScreamTriggerSpeed <= Mathf.Abs(velocity.y))
      {
         if (FallingScreamSoundData == null || FallingScreamSoundData.IsDestroyed)
            FallingScreamSoundData = GameRoot.Instance.SoundManager.PlaySound(soundInfo);
      }
   }

   // Pojo ISensesAI predicates

   private bool IsDeadDisabledOrDestroyedCharacterPredicate(object characterObj)
   {
      // Memory entries that are not an ICharacter make this return false, so remembered positions
      // survive the purge.
      ICharacter character = characterObj as ICharacter;

      if (character == null)
         return false;

      if (character.IsDestroyed)
         return true;

      if (!character.Enabled)
         return true;

      // check the health status
      IStatusAI statusAI = character.AgentAI as IStatusAI;

      if (statusAI != null && statusAI.HealthStatus.IsDead)
         return true;

      return false;
   }

   private bool IsCharacterAnAllyPredicate(object characterObj)
   {
      ICharacter character = characterObj as ICharacter;

      if (character == null)
         return false;

      // Compares the relation from this character's point of view; non-character entries return
      // false and are kept.
      return GameRoot.Instance.CharactersRelationsManager.GetRelation(Character, character) == CharactersRelation.Ally;
   }

   private IFruit GetCloserAvailableFruitInSensorium()
   {
      // Returns the first entry, in CollectiblesMemory order, that is a live fruit not being
      // carried and still collectible. No distance is computed here, and the result is null when
      // nothing qualifies.
      for (int i = 0; i < CollectiblesMemory.Count; ++i)
      {
         ICollectibleObject current = CollectiblesMemory[i].CollectibleObject;

         if (current.IsDestroyed)
            continue;

         IFruit fruit = current as IFruit;

         if (fruit == null)
            continue;

         if (fruit.IsCarried || !fruit.IsCollectible)
            continue;

         return fruit;
      }
      return null;
   }

   #region IAttackAI from IAgentAI

   /// <summary>
   /// Critical hits replace the normal damage rather than adding to it. With
   /// CriticalStrikeProbability 0.25, a Random.value of 0.25 or less (about one attack in four)
   /// uses CriticalStrikeDamage. A probability of 0 skips the roll entirely.
   /// </summary>
   private void SpawnAttack(IAttackTarget attackTarget)
   {
      int damage = Character.CharacterModel.AttackDamage;

      if (CharacterModel.CriticalStrikeProbability > 0.0f && UnityEngine.Random.value <= CharacterModel.CriticalStrikeProbability)
      {
         damage = CharacterModel.CriticalStrikeDamage;
      }

      if (Character.CharacterModel.AttackObjectPrefab != null)
      {
         Vector3 position;
         Quaternion rotation;

         // A configured spawn transform supplies both position and rotation. Without one, the
         // attack starts at the body centre with identity rotation.
         if (Character.CharacterModel.AttackObjectSpawnTransform != null)
         {
            Vector3 suggestedPosition = Character.CharacterModel.AttackObjectSpawnTransform.position;
            Quaternion suggestedRotation = Character.CharacterModel.AttackObjectSpawnTransform.rotation;

            position = suggestedPosition;
            rotation = suggestedRotation;
         }
         else
         {
            position = Character.BodyCenter;
            rotation = Quaternion.identity;
         }

         // The projectile carries the damage already rolled. It counts toward ReadyToAttack's cap
         // until its GameObject is destroyed.
         GameObject attackObject = AttackObjectComponent.InstantiateAttackObject(
            Character.CharacterModel.AttackObjectPrefab,
            Character,
            attackTarget,
            damage,
            position,
            rotation);

         // add the object to the released objects
         AttackObjects.Add(attackObject);
      }
      else
      {
         // Melee damage is applied immediately and names this character as the inflictor, which
         // lets the victim remember it.
         if (attackTarget.IsAvailable)
         {
            attackTarget.SufferDamage(Character, damage);
         }
      }
   }

   #endregion

   #region Spell callbacks

   /// <summary>
   /// Holds the locomotion semaphore for 0.5 s through a TaskManager task that releases the same
   /// access it signalled. During that time Locomotion is disabled and path following pauses. The
   /// blast damage has no inflictor, so LastDamageInflictor becomes null.
   /// </summary>
   private bool OnBlast(BlastSpellTargetDelegated sender, BlastSpellData spellData)
   {
      SemaphoreAccess access = LocomotionSuspended.GetSemaphoreAccess();
      access.Signal();

      GameRoot.Instance.TaskManager.Add(new TimeTriggeredTask<SemaphoreAccess>(0.5f,
         delegate(SemaphoreAccess through)
         {
            through.Release();
         },
         access));

      SufferDamage((int)spellData.Damage);

      return false;
   }

   /// <summary>
   /// Each immune flag shows an immune notification and ignores the spell entirely; the same
   /// pattern follows for slow, burn, blind and dezintegrate.
   /// </summary>
   private void OnHaste(HasteSpellData hasteSpellData)
   {
      if (CharacterModel.hasteImmune)
      {
         SpawnImmuneNotification();
         return;
      }

      CharacterModel.AddHaste(hasteSpellData.HasteDuration, hasteSpellData.HasteValue);
   }

   private void OnSlow(SlowSpellData slowSpellData)
   {
      if (CharacterModel.slowImmune)
      {
         SpawnImmuneNotification();
         return;
      }

      Character.CharacterModel.AddSlow(slowSpellData.SlowDuration, slowSpellData.SlowValue);
   }

   private void OnBurn(BurnSpellData burnSpellData, IVector3 burnPosition)
   {
      if (CharacterModel.burnImmune)
      {
         SpawnImmuneNotification();
         return;
      }

      Character.CharacterModel.AddBurn(burnSpellData.DamagePerSecond, burnSpellData.IncinerationDuration, burnPosition);
   }

   /// <summary>
   /// Amounts are ratios of the maximums, truncated toward zero. Example: a HealthRatioValue of 0.3
   /// with MaxHealth 55 gives 16.5, which becomes 16, and ReplenishHealth then clamps it to the
   /// missing health. The broadcast happens even if nothing was restored.
   /// </summary>
   private void OnReplenish(ReplenishSpellData replenishSpellData)
   {
      int health = (int)(replenishSpellData.HealthRatioValue * HealthStatus.MaxHealth);
      ReplenishHealth(health);

      int stamina = (int)(replenishSpellData.EnergyRatioValue * StaminaStatus.MaxStamina);
      ReplenishStamina(stamina);

      Messenger.Broadcast(MessangerMessage.ReplenishSpellReceived, new SpellReceivedMessage<ICharacter>(Character));
   }

   /// <summary>
   /// Growth only puts out burning; the spell data is not read.
   /// </summary>
   private void OnGrowth(GrowthSpellData growthSpellData)
   {
      CharacterModel.StopBurning();
   }

   private void OnBlind(BlindSpellData blindSpellData)
   {
      if (CharacterModel.blindImmune)
      {
         SpawnImmuneNotification();
         return;
      }

      Character.CharacterModel.AddBlind(blindSpellData.Duration, blindSpellData.Value);
   }

   /// <summary>
   /// Dezintegration damage carries no inflictor, so nothing is added to the threat or prey
   /// memories.
   /// </summary>
   private void OnDezintegrate(int damage)
   {
      if (CharacterModel.dezintegrateImmune)
      {
         SpawnImmuneNotification();
         return;
      }
      SufferDamage(damage);
   }
   #endregion

   #region IMovementAI from IAgentAI

   /// <summary>
   /// The model component itself provides the locomotion data, as it does for HealthStatus and
   /// StaminaStatus.
   /// </summary>
   public ILocomotionData LocomotionData
   {
      get
      {
         return Character.CharacterModel;
      }
   }

   public uint PathfindingTags
   {
      get
      {
         return Character.CharacterModel.PathfindingTags;
      }
   }

   public float Thickness
   {
      get
      {
         return Character.CharacterModel.ColliderThickness;
      }
   }

   public MovementType MovementType
   {
      get
      {
         return Character.CharacterModel.MovementType;
      }
      set
      {
         Character.CharacterModel.MovementType = value;
      }
   }

   /// <summary>
   /// Both layers are cleared, so neither a stale path nor a direct steering target keeps the agent
   /// moving.
   /// </summary>
   public void StopMovement()
   {
      FollowPath.SetTarget(null);
      Locomotion.SetTarget(null, null);
   }

   /// <summary>
   /// Hands the destination to path following. The returned state object can be polled for
   /// progress.
   /// </summary>
   public IFollowPathState Goto(IVector3 target)
   {
      FollowPath.SetTarget(target);
      return FollowPath.FollowPathState;
   }

   /// <summary>
   /// Bypasses pathfinding and steers straight at the target, clearing any current path first. The
   /// slowdown target is passed only when approach slowdown is requested.
   /// </summary>
   public void SetMovementTarget(IVector3 target, bool slowdownOnApproach)
   {
      FollowPath.SetTarget(null);

      IVector3 slowdownTarget = slowdownOnApproach ? (target) : (null);
      Locomotion.SetTarget(target, slowdownTarget);
   }

   /// <summary>
   /// Builds a point on the line toward the target at an absolute distance of half
   /// TargetDistanceError; for example, an error of 1 puts it 0.5 units ahead. That point serves as
   /// both the move target and the slowdown target.
   /// </summary>
   public Vector3PointOnLine RotateToTarget(IVector3 target)
   {
      IVector3 currentPosition = new Vector3Transform(Character.AgentRoot.transform);
      Vector3PointOnLine rotationTarget = new Vector3PointOnLine(currentPosition, target,
         Character.CharacterModel.TargetDistanceError * 0.5f, Vector3PointOnLine.LengthType.Absolute);

      FollowPath.SetTarget(null);
      Locomotion.SetTarget(rotationTarget, rotationTarget);

      return rotationTarget;
   }

   private Semaphore locomotionSuspended = new Semaphore();

   public Semaphore LocomotionSuspended
   {
      get
      {
         return locomotionSuspended;
      }
   }
   #endregion

   #region IWorkAI from IAgentAI

   /// <summary>
   /// The build animation starts only when its weight is zero, so repeated calls each tick do not
   /// restart it. Work time is scaled by the construction speed: 0.5 s at a multiplier of 1.5 adds
   /// 0.75 s. The return value is whatever AddWorkSeconds reports.
   /// </summary>
   public bool Work(IWorkTarget workTarget, float constructionWorkSeconds)
   {
      if (Character.CharacterModel.Building == 0.0f)
         Character.CharacterModel.Build();

      float speedMulti = Character.CharacterModel.GetSpeedMultiplierForConstructing();
      return workTarget.AddWorkSeconds(constructionWorkSeconds * speedMulti);
   }

   public void StopWorking()
   {
      Character.CharacterModel.BuildFadeOut();
   }
   #endregion

   #region IEatAI from IAgentAI

   public float EatFruitAngle
   {
      get
      {
         return Character.CharacterModel.EatAngle;
      }
   }

   public float EatFruitDistance
   {
      get
      {
         return Character.CharacterModel.EatDistance;
      }
   }

   /// <summary>
   /// A fruit is edible when its collectible type is in the model's FoodTypes.
   /// </summary>
   public bool IsEatable(IFruit fruit)
   {
      CollectibleType type = fruit.CollectibleType;
      return Character.CharacterModel.FoodTypes.Contains(type);
   }

   /// <summary>
   /// The fruit is marked not collectible at once, which keeps GetCloserAvailableFruitInSensorium
   /// and carriers from picking it during the swallow. With an eat clip, the swallow happens at
   /// EatNormalizedPosition × clip length (0.4 × 2 s gives 0.8 s), and nutrition is then added over
   /// 1 s by a task. Without a clip, nutrition is applied and the fruit destroyed immediately.
   /// </summary>
   public void Eat(IFruit fruit)
   {
      AnimalModelComponent amc = Character.CharacterModel;

      amc.Eat();
      fruit.IsCollectible = false;

      if (amc.eat != null)
      {
         float atTime = amc.EatNormalizedPosition * amc.eat.length;

         // The fruit is pulled toward the mouth bone if there is one, otherwise toward the model's
         // own transform.
         Transform parent = (amc.mouth != null) ? (amc.mouth) : (amc.transform);

         SwallowRigidbodyComponent.CreateSwallowGameObject(parent, fruit.Rigidbody, atTime,
            delegate()
            {
               // check, in case the ai was destroyed in the middle of this callback
               if (IsDestroyed || fruit.IsDestroyed)
                  return;

               NutritionThroughtTime ntt = new NutritionThroughtTime(amc, fruit.Value, 1.0f);

               GameRoot.Instance.TaskManager.Add(ntt);

               if (amc.EatFruitSoundInfo != null)
                  GameRoot.Instance.SoundManager.PlaySound(amc.EatFruitSoundInfo);
            });
      }
      else
      {
         // if no anim, eat suddenly

         amc.ChangeNutritionBy(fruit.Value);
         // Destroys the whole GameObject that holds the fruit's rigidbody.
         ObjectUtils.Destroy(fruit.Rigidbody.gameObject);

         if (amc.EatFruitSoundInfo != null)
            GameRoot.Instance.SoundManager.PlaySound(amc.EatFruitSoundInfo);
      }
   }

   #endregion

   #region ICollectObjectAI from IAgentAI

   /// <summary>
   /// The link to the object currently carried, or null when carrying nothing.
   /// </summary>
   private RigidBodyLinkJunction junction;

   /// <summary>
   /// Optional visual wrapper built from CollectPrefab around the carried collectible; it is
   /// released together with the junction.
   /// </summary>
   private WrappingForceComponent wrappingForceComponent;

   /// <summary>
   /// Any previous load is dropped first, so at most one object is carried. The CarryLinkComponent
   /// on AgentRoot is reused if present. For MimsWorker characters with the fruit-freeze upgrade, a
   /// decayable collectible stops decaying while carried.
   /// </summary>
   public ICollectibleJunction AttachCollectedObject(ICollectibleObject collectible)
   {
      DetachCollectedObject();

      CarryLinkComponent carryLink = ObjectUtils.AddOrRetriveComponent<CarryLinkComponent>(Character.AgentRoot);
      junction = new RigidBodyLinkJunction(carryLink);
      junction.Attach(collectible);

      var prefab = Character.CharacterModel.CollectPrefab;

      if (prefab != null)
      {
         var instance = GameObject.Instantiate(prefab) as GameObject;
         wrappingForceComponent = ObjectUtils.AddOrRetriveComponent<WrappingForceComponent>(instance);
         wrappingForceComponent.SetCollectible(collectible);
      }

      if (Character.CharacterType == CharacterType.MimsWorker)
      {
         IDecayable decayable = collectible as IDecayable;

         if (decayable != null && GameRoot.Instance.UpgradesManager.SkillFruitFreeze.IsUpgraded)
            decayable.IsDecaying = false;
      }

      return junction;
   }

   public void DetachCollectedObject()
   {
      if (junction != null)
      {
         if (Character.CharacterType == CharacterType.MimsWorker)
         {
            IDecayable decayable = junction.CollectibleObject as IDecayable;

            // Decay is switched back on for any decayable carried by a MimsWorker, whether or not
            // the upgrade was active at pickup.
            if (decayable != null)
               decayable.IsDecaying = true;
         }

         // The junction is broken before the reference is dropped, so the collectible is
         // physically released.
         junction.Break();
         junction = null;
      }

      if (wrappingForceComponent != null)
      {
         wrappingForceComponent.ReleaseAndDestroy();
         wrappingForceComponent = null;
      }
   }

   public float CollectAngle
   {
      get
      {
         return Character.CharacterModel.CollectAngle;
      }
   }

   public float CollectDistance
   {
      get
      {
         return Character.CharacterModel.CollectDistance;
      }
   }

   public float ThrowRange
   {
      get
      {
         return Character.CharacterModel.ThrowRange;
      }
   }

   /// <summary>
   /// Distance uses squared lengths and full 3D, while the angle uses the offset flattened onto the
   /// ground against Character.Forward. Example: with CollectDistance 2, an offset of (1, 1.5, 1)
   /// has a squared length of 4.25 &gt; 4 and fails. Since Vector3.Angle ranges over 0–180,
   /// CollectAngle is a half-width; an object straight to the side (90°) fails a 45° angle.
   /// </summary>
   public bool IsCollectibleObjectInRange(ICollectibleObject collectible)
   {
      Vector3 offset = collectible.Rigidbody.position - Character.Position;
      bool inDistance = offset.sqrMagnitude <= CollectDistance * CollectDistance;

      if (!inDistance)
         return false;

      offset.y = 0.0f;
      bool inAngle = Vector3.Angle(offset.normalized, Character.Forward) <= CollectAngle;

      if (!inAngle)
         return false;

      return true;
   }
   #endregion

   #region ISensesAI from IAgentAI

   /// <summary>
   /// Filled by UpdateMemories and by the SufferDamage and SufferStamina overloads when the model
   /// asks for inflictors to be remembered.
   /// </summary>
   public MemoryAboutSensedObjects ThreatsMemory
   {
      get;
      protected set;
   }

   public MemoryAboutSensedObjects PreysMemory
   {
      get;
      protected set;
   }

   public MemoryAboutCollectibles CollectiblesMemory
   {
      get;
      protected set;
   }

   public float SightDistance
   {
      get
      {
         return Character.CharacterModel.SightDistance;
      }
   }

   public float SightAngle
   {
      get
      {
         return Character.CharacterModel.SightAngle;
      }
   }

   public bool SightIsArc
   {
      get
      {
         return Character.CharacterModel.SightIsArc;
      }
   }

   public LayerMask SightOcclusionLayerMask
   {
      get
      {
         return Character.CharacterModel.SightOcclusionLayerMask;
      }
   }

   public bool IsPointInDistance(Vector3 point)
   {
      return PhysicsUtils.IsPointInDistance(Character.BodyCenter, point, SightDistance);
   }

   /// <summary>
   /// Half of pointSize is added as a radius. With SightDistance 10 and size 2, points up to 11
   /// away count.
   /// </summary>
   public bool IsPointInDistance(Vector3 point, float pointSize)
   {
      return PhysicsUtils.IsPointInDistance(Character.BodyCenter, point, SightDistance + pointSize * 0.5f);
   }


   public bool IsPointInAngle(Vector3 point)
   {
      return PhysicsUtils.IsPointInAngle(Character.BodyCenter, Character.Forward, point, SightAngle, true);
   }

   public bool IsPointOccluded(Vector3 point)
   {
      RaycastHit hitInfo;
      return PhysicsUtils.IsRayOccluded(Character.BodyCenter, point, SightOcclusionLayerMask, out hitInfo);
   }

   /// <summary>
   /// Combines distance, cone and optional occlusion in one call. The sight ray's length sets the
   /// range, and occluded and hitInfo report the raycast result.
   /// </summary>
   public bool IsPointInSensorium(Vector3 point, bool checkOcclusion, out bool occluded, out RaycastHit hitInfo)
   {
      Vector3 sightRay = Character.Forward * SightDistance;
      return PhysicsUtils.IsPointInSight(
         Character.BodyCenter, point,
         sightRay, SightAngle, true,
         checkOcclusion, SightOcclusionLayerMask,
         out occluded, out hitInfo);
   }

   /// <summary>
   /// Unlike the character queries, this starts at AgentRoot's position rather than the body
   /// centre, searches every layer and skips the occlusion test. Colliders without a live
   /// CollectibleObjectComponent target are ignored.
   /// </summary>
   public IList<ICollectibleObject> GetAllCollectiblesInSensorium()
   {
      Transform ct = Character.AgentRoot.transform;
      Vector3 position = ct.position;

      IList<Collider> inSensorium = PhysicsUtils.GetCollidersInSight(position, ct.forward * SightDistance,
         SightAngle, ~0, true);

      List<ICollectibleObject> result = new List<ICollectibleObject>(inSensorium.Count);

      foreach (Collider collider in inSensorium)
      {
         var collectibleComponent = collider.GetComponent<CollectibleObjectComponent>();

         if (collectibleComponent == null)
            continue;

         ICollectibleObject val = collectibleComponent.CollectibleObject;

         if (val == null)
            continue;

         if (val.IsDestroyed)
            continue;

         result.Add(val);
      }

      return result;
   }

   public IList<ICharacter> GetAllCharactersInSensorium(bool aliveOnly)
   {
      Transform ct = Character.AgentRoot.transform;
      Vector3 position = Character.BodyCenter;

      // Only the characters layer is searched, and the cone is shaped by SightIsArc.
      // FindComponentUp maps child colliders to their owning character.
      IList<Collider> inSensorium = PhysicsUtils.GetCollidersInSight(position, ct.forward * SightDistance,
         SightAngle, (int)Character.CharactersLayer, SightIsArc);

      List<ICharacter> result = new List<ICharacter>(inSensorium.Count);

      foreach (Collider collider in inSensorium)
      {
         ICharacterComponent component = ObjectUtils.FindComponentUp<ICharacterComponent>(collider.transform);

         if (component == null)
            continue;

         IAgentAI agentAI = component.Character.AgentAI;

         // skip if destroyed
         if (agentAI.IsDestroyed)
            continue;

         // skip itself
         if (agentAI == (this as IAgentAI))
            continue;

         // skip if dead
         if (aliveOnly)
         {
            // Dead characters are skipped only when aliveOnly is set and their AI exposes
            // IStatusAI.
            IStatusAI statuAI = component.Character.AgentAI as IStatusAI;

            if (statuAI != null && statuAI.HealthStatus.IsDead)
               continue;
         }

         // skip if occluded
         bool ro = PhysicsUtils.IsRayOccluded(position, component.Character.BodyCenter, SightOcclusionLayerMask);

         // Anything blocking the ray from this body centre to the other body centre on
         // SightOcclusionLayerMask hides that character.
         if (ro)
            continue;

         result.Add(component.Character);
      }

      return result;
   }

   /// <summary>
   /// Same filtering as the sensorium query, but with a 360° angle, so only the distance matters,
   /// and the occlusion test is optional.
   /// </summary>
   public IList<ICharacter> GetAllCharactersInSightDistance(bool aliveOnly, bool checkOcclusion)
   {
      Transform ct = Character.AgentRoot.transform;
      Vector3 position = Character.BodyCenter;

      IList<Collider> inSensorium = PhysicsUtils.GetCollidersInSight(position, ct.forward * SightDistance,
         360.0f, (int)Character.CharactersLayer, true);

      List<ICharacter> result = new List<ICharacter>(inSensorium.Count);

      foreach (Collider collider in inSensorium)
      {
         ICharacterComponent component = ObjectUtils.FindComponentUp<ICharacterComponent>(collider.transform);

         if (component == null)
            continue;

         IAgentAI agentAI = component.Character.AgentAI;

         // skip if destroyed
         if (agentAI.IsDestroyed)
            continue;

         // skip itself
         if (agentAI == (this as IAgentAI))
            continue;

         // skip if dead
         if (aliveOnly)
         {
            IStatusAI statuAI = component.Character.AgentAI as IStatusAI;

            if (statuAI != null && statuAI.HealthStatus.IsDead)
               continue;
         }

         if (checkOcclusion)
         {
            // skip if occluded
            bool ro = PhysicsUtils.IsRayOccluded(position, component.Character.BodyCenter, SightOcclusionLayerMask);

            if (ro)
               continue;

            result.Add(component.Character);
         }
         else
            result.Add(component.Character);
      }

      return result;
   }

   // pojo method
   private bool IsCharacterAThreat(ICharacter character)
   {
      // Relations are looked up from this character toward the other through the shared relations
      // manager.
      return GameRoot.Instance.CharactersRelationsManager.GetRelation(Character, character) == CharactersRelation.Threat;
   }

   private bool IsCharacterAPrey(ICharacter character)
   {
      return GameRoot.Instance.CharactersRelationsManager.GetRelation(Character, character) == CharactersRelation.Prey;
   }
   #endregion

   #region IAttackAI from IAgentAI

   public float AttackDistance
   {
      get
      {
         return Character.CharacterModel.AttackDistance;
      }
   }

   public float AttackAngle
   {
      get
      {
         return Character.CharacterModel.AttackAngle;
      }
   }

   public bool CanAttackEnemies
   {
      get
      {
         return Character.CharacterModel.CanAttackEnemies;
      }
   }

   /// <summary>
   /// Both the model's own readiness and the live projectile count must allow an attack. Example:
   /// with AttackObjectsSimultaneousCount 2 and two projectiles still flying, this is false. Queued
   /// melee hits are not counted.
   /// </summary>
   public bool ReadyToAttack
   {
      get
      {
         return Character.CharacterModel.ReadyToAttack && AttackObjects.Count < Character.CharacterModel.AttackObjectsSimultaneousCount;
      }
   }

   /// <summary>
   /// The animation and stamina cost happen now, and the hit itself comes TimeToAttack seconds
   /// later in FixedUpdate.
   /// </summary>
   public void Attack(IAttackTarget attackTarget)
   {
      Character.CharacterModel.Attack();

      StaminaStatus.Stamina -= Character.CharacterModel.AttackStaminaUsage;

      SpawnAttackDataList.Add(new SpawnAttackData(attackTarget, CharacterModel.TimeToAttack));
   }

   public bool IsAttackRanged
   {
      get
      {
         return Character.CharacterModel.IsAttackRanged;
      }
   }

   public bool IsAttackPointInDistance(Vector3 point)
   {
      return PhysicsUtils.IsPointInDistance(Character.BodyCenter, point, AttackDistance);
   }

   public bool IsAttackPointInDistance(Vector3 point, float pointSize)
   {
      return PhysicsUtils.IsPointInDistance(Character.BodyCenter, point, AttackDistance + pointSize * 0.5f);
   }

   public bool IsAttackAttackTargetInDistance(IAttackTarget attackTarget)
   {
      return IsAttackPointInDistance(attackTarget.Position.Vector3, attackTarget.Size);
   }

   public bool IsAttackPointInAngle(Vector3 point)
   {
      return PhysicsUtils.IsPointInAngle(Character.BodyCenter, Character.Forward, point, AttackAngle, true);
   }

   public bool IsAttackPointOccluded(Vector3 point)
   {
      RaycastHit hitInfo;
      return PhysicsUtils.IsRayOccluded(Character.BodyCenter, point, SightOcclusionLayerMask, out hitInfo);
   }

   /// <summary>
   /// A ray that hits the target's own collider, matched by its Object, counts as unoccluded. Any
   /// other hit blocks the attack.
   /// </summary>
   public bool IsAttackAttackTargetOccluded(IAttackTarget attackTarget)
   {
      RaycastHit hitInfo;
      if (PhysicsUtils.IsRayOccluded(Character.BodyCenter, attackTarget.Position.Vector3, SightOcclusionLayerMask, out hitInfo))
      {
         IAttackTargetComponent atc = ObjectUtils.FindComponentUp<IAttackTargetComponent>(hitInfo.collider.transform);

         if (atc != null && atc.AttackTarget != null && atc.AttackTarget.Object == attackTarget.Object)
            return false;

         return true;
      }

      return false;
   }
   #endregion

   #region IWebSkillAI from IAgentAI

   public bool WebSkillEnabled
   {
      get
      {
         return CharacterModel.webSkill.enabled;
      }
   }

   public float WebSkillDistance
   {
      get
      {
         return CharacterModel.webSkill.range;
      }
   }

   public float WebSkillAngle
   {
      get
      {
         return CharacterModel.webSkill.angle;
      }
   }

   /// <summary>
   /// Web use also requires CanAttackEnemies, so characters that cannot attack cannot web either.
   /// </summary>
   public bool CanWebSkill
   {
      get
      {
         return WebSkillCooldownTime <= 0.0f && Character.CharacterModel.CanAttackEnemies;
      }
   }

   /// <summary>
   /// The cooldown and attack animation start before the prefab check. The web projectile deals 0
   /// damage, starts at the mouth or body centre, and is not added to AttackObjects.
   /// </summary>
   public void DoWebSkill(IAttackTarget target)
   {
      WebSkillCooldownTime = CharacterModel.webSkill.delay;

      CharacterModel.Attack();

      if (CharacterModel.webSkill.webPrefab == null)
         throw new NullReferenceException("webPrefab");

      Vector3 sourcePosition = (CharacterModel.mouth != null) ? (CharacterModel.mouth.position) : (Character.BodyCenter);

      GameObject webSpell = AttackObjectComponent.InstantiateAttackObject(
         CharacterModel.webSkill.webPrefab,
         Character,
         target,
         0,
         sourcePosition,
         Quaternion.identity);
   }

   public bool IsWebSkillPointInDistance(Vector3 point)
   {
      return PhysicsUtils.IsPointInDistance(Character.BodyCenter, point, WebSkillDistance);
   }

   public bool IsWebSkillPointInDistance(Vector3 point, float pointSize)
   {
      // Half of pointSize extends the web range, as in the sight and attack overloads.
      return PhysicsUtils.IsPointInDistance(Character.BodyCenter, point, WebSkillDistance + pointSize * 0.5f);
   }

   public bool IsWebSkillAttackTargetInDistance(IAttackTarget attackTarget)
   {
      return IsWebSkillPointInDistance(attackTarget.Position.Vector3, attackTarget.Size);
   }

   public bool IsWebSkillPointInAngle(Vector3 point)
   {
      return PhysicsUtils.IsPointInAngle(Character.BodyCenter, Character.Forward, point, WebSkillAngle, true);
   }

   public bool IsWebSkillPointOccluded(Vector3 point)
   {
      RaycastHit hitInfo;
      return PhysicsUtils.IsRayOccluded(Character.BodyCenter, point, SightOcclusionLayerMask, out hitInfo);
   }

   /// <summary>
   /// Same self-hit rule as IsAttackAttackTargetOccluded, using the sight occlusion mask.
   /// </summary>
   public bool IsWebSkillAttackTargetOccluded(IAttackTarget attackTarget)
   {
      RaycastHit hitInfo;
      if (PhysicsUtils.IsRayOccluded(Character.BodyCenter, attackTarget.Position.Vector3, SightOcclusionLayerMask, out hitInfo))
      {
         IAttackTargetComponent atc = ObjectUtils.FindComponentUp<IAttackTargetComponent>(hitInfo.collider.transform);

         if (atc != null && atc.AttackTarget != null && atc.AttackTarget.Object == attackTarget.Object)
            return false;

         return true;
      }

      return false;
   }
   #endregion

   #region IStatusAI from IAgentAI

   #region IStatusAI from IAgentAI

   /// <summary>
   /// Set by every SufferDamage overload; it is null after anonymous or position-based damage.
   /// </summary>
   public ICharacter LastDamageInflictor
   {
      get;
      protected set;
   }

   public IHealth HealthStatus
   {
      get
      {
         return Character.CharacterModel;
      }
   }

   public IStamina StaminaStatus
   {
      get
      {
         return Character.CharacterModel;
      }
   }

   public bool IsIdling
   {
      get
      {
         // Any non-zero idle animation weight, including a fade-out in progress, counts as idling.
         return Character.CharacterModel.Idling != 0.0f;
      }
   }

   public void StartIdling()
   {
      Character.CharacterModel.Idle();
   }

   public void StopIdling()
   {
      Character.CharacterModel.IdleFadeOut();
   }

   /// <summary>
   /// Pojo IStatusAI : Health update.
   /// </summary>
   protected void OnSufferDamage(int damage)
   {
      // The raw damage is subtracted with no clamp here. The floating notification shows the
      // damage number, and the damage sound plays if the model has one.
      HealthStatus.Health -= damage;

      // spawn a notification
      IVector3 notificationPosition = new Vector3Wrapper(Character.BodyCenter);
      TextNotification tn = GameRoot.Instance.NotificationCenter.GetDamageNotification(notificationPosition,
         damage.ToString());
      ShowHideNotificationController shn = new ShowHideNotificationController(tn);

      ISoundInfo soundInfo = Character.CharacterModel.DamageSoundInfo;

      if (soundInfo != null)
         GameRoot.Instance.SoundManager.PlaySound(soundInfo);
   }

   /// <summary>
   /// Anonymous damage clears the last inflictor and leaves the memories untouched.
   /// </summary>
   public void SufferDamage(int damage)
   {
      LastDamageInflictor = null;

      OnSufferDamage(damage);
   }

   /// <summary>
   /// A destroyed inflictor still becomes LastDamageInflictor but is not added to either memory.
   /// Which memories receive a live inflictor depends on the model's two flags.
   /// </summary>
   public void SufferDamage(ICharacter inflictor, int damage)
   {
      if (inflictor == null)
         throw new ArgumentNullException("inflictor");

      if (!inflictor.IsDestroyed)
      {
         if (CharacterModel.OnSufferAddInflictorToThreats)
            ThreatsMemory.AddCharacter(inflictor, true);

         if (CharacterModel.OnSufferAddInflictorToPreys)
            PreysMemory.AddCharacter(inflictor, true);
      }

      LastDamageInflictor = inflictor;

      OnSufferDamage(damage);
   }

   /// <summary>
   /// The source position is remembered as a threat, which lets threat-driven behaviors react to
   /// damage without a known character.
   /// </summary>
   public void SufferDamage(IVector3 fromPosition, int damage)
   {
      if (fromPosition == null)
         throw new ArgumentNullException("fromPosition");

      ThreatsMemory.AddPosition(fromPosition, true);

      LastDamageInflictor = null;

      OnSufferDamage(damage);
   }

   public void SufferStamina(int stamina)
   {
      StaminaStatus.Stamina -= stamina;

      // spawn a notification
      IVector3 notificationPosition = new Vector3Wrapper(Character.BodyCenter);
      TextNotification tn = GameRoot.Instance.NotificationCenter.GetExhaustationNotification(notificationPosition,
         stamina.ToString());
      ShowHideNotificationController shn = new ShowHideNotificationController(tn);
   }

   /// <summary>
   /// Applies the same memory rule as SufferDamage(ICharacter, int), then deducts the stamina and
   /// shows the exhaustion notification.
   /// </summary>
   public void SufferStamina(ICharacter inflictor, int stamina)
   {
      if (!inflictor.IsDestroyed)
      {
         if (CharacterModel.OnSufferAddInflictorToThreats)
            ThreatsMemory.AddCharacter(inflictor, true);

         if (CharacterModel.OnSufferAddInflictorToPreys)
            PreysMemory.AddCharacter(inflictor, true);
      }

      SufferStamina(stamina);
   }

   /// <summary>
   /// The amount is clamped to the missing health. Example: Health 90, MaxHealth 100 and +25
   /// becomes +10. A result of zero skips both the notification and the change.
   /// </summary>
   public void ReplenishHealth(int health)
   {
      if (HealthStatus.Health + health > HealthStatus.MaxHealth)
         health = (int)(HealthStatus.MaxHealth - HealthStatus.Health);

      if (health == 0)
         return;

      // spawn a notification
      IVector3 notificationPosition = new Vector3Wrapper(Character.BodyCenter);
      TextNotification tn = GameRoot.Instance.NotificationCenter.GetHealthNotification(notificationPosition,
         health.ToString());
      ShowHideNotificationController shn = new ShowHideNotificationController(tn);

      HealthStatus.Health += health;
   }

   public void ReplenishStamina(int stamina)
   {
      // Clamped the same way as health, but a zero amount still shows a notification before the
      // addition.
      if (StaminaStatus.Stamina + stamina > StaminaStatus.MaxStamina)
         stamina = (int)(StaminaStatus.MaxStamina - StaminaStatus.Stamina);

      // spawn a notification
      IVector3 notificationPosition = new Vector3Wrapper(Character.BodyCenter);
      TextNotification tn = GameRoot.Instance.NotificationCenter.GetStaminaNotification(notificationPosition,
         stamina.ToString());
      ShowHideNotificationController shn = new ShowHideNotificationController(tn);

      StaminaStatus.Stamina += stamina;
   }
   #endregion
   #endregion

   #region ISpecialAI from IAgentAI

   public bool HasSpecial
   {
      get
      {
         // A character has a special only when its model has a special assigned.
         return CharacterModel.special != null;
      }
   }

   public bool IsSpecialing
   {
      get
      {
         return CharacterModel.Specialing != 0.0f;
      }
   }

   public bool IsSpecialReady
   {
      get
      {
         return CharacterModel.IsSpecialReady();
      }
   }

   /// <summary>
   /// Plays the special animation, then passes the caller's data to every ISpecialComponent on
   /// AgentRoot. With none attached, only the animation plays.
   /// </summary>
   public void DoSpecial(object data)
   {
      CharacterModel.Special();

      ISpecialComponent[] specialComponents = Character.AgentRoot.GetComponents<ISpecialComponent>();

      foreach (ISpecialComponent sc in specialComponents)
         sc.DoSpecial(Character, data);
   }
   #endregion

   /// <summary>
   /// Unsubscribes both handlers so the value object and semaphore no longer call into this AI,
   /// then ends the current behavior through the setter.
   /// </summary>
   protected override void OnDestroy()
   {
      IsAutonomous.ValueChanged -= IsAutonomous_ValueChanged;
      LocomotionSuspended.IsFreeChanged -= LocomotionSuspended_IsFreeChanged;

      Behavior = null;
   }

   private void SpawnImmuneNotification()
   {
      IVector3 notificationPosition = new Vector3Wrapper(Character.BodyCenter);
      ShowHideNotificationObject shn = GameRoot.Instance.NotificationCenter.GetImmuneNotification(notificationPosition);
      ShowHideNotificationController shc = new ShowHideNotificationController(shn);
   }

   /// <summary>
   /// One pending hit: the target and the seconds left before FixedUpdate spawns it.
   /// TimeToSpawnData is counted down in place and may go below zero on the tick it fires.
   /// </summary>
   protected class SpawnAttackData
   {
      public SpawnAttackData(IAttackTarget target, float timeToSpawn)
      {
         Target = target;
         TimeToSpawnData = timeToSpawn;
      }

      public IAttackTarget Target
      {
         get;
         protected set;
      }

      public float TimeToSpawnData
      {
         get;
         set;
      }
   }
}
