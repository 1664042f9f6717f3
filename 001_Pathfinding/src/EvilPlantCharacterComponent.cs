using Pathfinding;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Evil plant character component
/// </summary>
public class EvilPlantCharacterComponent : BaseCharacterComponent
{
    #region Inspector properties

    /// <summary>
    /// Type of ai behavior for this character
    /// </summary>
    public AIType aIType;

    /// <summary>
    /// Evil plant spitObject Prefab
    /// </summary>
    public GameObject spitObjectPrefab;

    /// <summary>
    /// SpawnGameObjectByCurvesAsGameEventComponent for spawn BubbleSpit object while EvilPlant hitting dragon
    /// </summary>
    public SpawnGameObjectByCurvesAsGameEventComponent spittingSpawnComponent;

    /// <summary>
    /// Spit animation position
    /// </summary>
    public float spitAnimationPosition = 0.5f;

    /// <summary>
    /// Layer touple for searching characters only for this character.
    /// </summary>
    public LayerMask charactersLayer;

    /// <summary>
    /// Layers touple for searching ground, which is walkable.
    /// </summary>
    [SerializeField] [HideInInspector] public TagMask dropWalkableMask;

    /// <summary>
    /// Evil plant character regenerate health
    /// </summary>
    public float regeneratePerSecond = 1;

    /// <summary>
    /// Timedelta for regenerate
    /// </summary>
    public float regeneartionIntervalValue = 1f;

    /// <summary>
    /// GaneObject when evilplant died
    /// </summary>
    public GameObject dyingEffectPrefab;

    #endregion

    #region Public properties

    /// <summary>
    /// Enable and disbale spitting behaviour
    /// </summary>
    public bool SpittingEnabled
    {
        get
        {
            return this.EvilPlantCharacterAgentAI.SpittingEnabled;
        }

        set
        {
            this.EvilPlantCharacterAgentAI.SpittingEnabled = value;

            if (this.spittingSpawnComponent != null)
            {
                this.spittingSpawnComponent.enabled = value;
            }
        }
    }

    private Interval RegenerationInterval { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// EvilPlant character AI
    /// </summary>
    public EvilPlantCharacterAgentAI EvilPlantCharacterAgentAI { get; set; }

    /// <summary>
    /// Called when script instance is being loaded
    /// </summary>
    private void Awake()
    {
        this.OnAwake();
    }

    protected override void OnAwake()
    {
        base.OnAwake();

        if (this.spittingSpawnComponent != null)
        {
            // This builds a template object in place of a loaded prefab. The spawn component
            // clones it, and each clone's Awake triggers a spit and then destroys itself.
            GameObject spitObject = new GameObject("EvilPlantSpit(prefab)");
            EvilPlantCharacterSpitComponent component = spitObject.AddComponent<EvilPlantCharacterSpitComponent>();
            component.autoDestroy = true;
            component.evilPlantCharacterComponent = this;

            // Parenting under the plant at zero offset keeps the template with the plant.
            spitObject.transform.parent = this.transform;
            spitObject.transform.localPosition = Vector3.zero;
            this.spittingSpawnComponent.prefab = spitObject;
        }

        // The interval is built from the inspector value at Awake, so changing that field later
        // does not alter the tick length.
        this.RegenerationInterval = new Interval(this.regeneartionIntervalValue);
        this.Character.CharactersLayer = this.charactersLayer;
        // The agent AI is created here, so SpittingEnabled and SpitObject work only after Awake
        // has run.
        this.Character.AgentAI = this.EvilPlantCharacterAgentAI = new EvilPlantCharacterAgentAI(this.Character,
                                                                                                this.aIType,
                                                                                                this.spitAnimationPosition,
                                                                                                this.spitObjectPrefab,
                                                                                                this.dropWalkableMask,
                                                                                                this.dyingEffectPrefab);

        this.EvilPlantCharacterAgentAI.StayAfterDeath = this.stayAfterDeath;

        // The check comes after the AI is assigned, so a missing bubblesTarget throws with the AI
        // already in place.
        if (this.bubblesTarget == null)
        {
            throw new System.NullReferenceException("bubblesTarget");
        }

        // The setter also enables the spawn component, keeping it in step with the AI flag.
        this.SpittingEnabled = true;
    }

    public UnityEngine.Transform bubblesTarget = null;

    public bool stayAfterDeath = false;

    /// <summary>
    /// Called after Awake()
    /// </summary>
    private void Start()
    {
        base.OnStart();
    }

    /// <summary>
    /// Called when an object will be destroyed
    /// </summary>
    private void OnDestroy()
    {
        base.OnDestroyed();
    }

    /// <summary>
    /// Called every fixed frame
    /// </summary>
    private void FixedUpdate()
    {
        this.Character.FixedUpdate(Time.fixedDeltaTime);
    }

    /// <summary>
    /// Called every frame
    /// </summary>
    private void Update()
    {
        // A paused frame (zero delta) skips character updates and regeneration.
        if (Time.deltaTime == 0)
        {
            return;
        }

        var dt = Time.deltaTime;
        this.Character.Update(dt);
        // A dead plant never regenerates, although the character update above still runs.
        if (this.Character.CharacterModel.IsDead)
        {
            return;
        }

        // Returns how many whole intervals elapsed this frame; zero means no regeneration tick.
        var intervalCount = this.RegenerationInterval.Update(dt);
        if (intervalCount == 0)
        {
            return;
        }

        IStatusAI aI = this.EvilPlantCharacterAgentAI;
        if (aI == null)
        {
            return;
        }

        // Amount per tick is rate × ticks × interval length, truncated to int. For example, 1 per
        // second with a 1 s interval over 2 ticks gives 2; 0.4 per second over 1 tick gives 0.
        var health = (int)(this.regeneratePerSecond * intervalCount * this.regeneartionIntervalValue);
        aI.ReplenishHealth(health);
    }

    /// <summary>
    /// Starts spitting
    /// </summary>
    public void SpitObject()
    {
        this.EvilPlantCharacterAgentAI.StartSpitting();
    }

    #endregion

    #region Nested types

    /// <summary>
    /// Spit gameObject component create
    /// </summary>
    private class EvilPlantCharacterSpitComponent : MonoBehaviour
    {
        /// <summary>
        /// EvilPlantBaseComponent
        /// </summary>
        public EvilPlantCharacterComponent evilPlantCharacterComponent;

        /// <summary>
        /// Whether to destroy the game object after spitting
        /// </summary>
        public bool autoDestroy;

        /// <summary>
        /// Call SpitObject when gameobject created
        /// </summary>
        private void Awake()
        {
            // The field is empty on the template when AddComponent runs Awake, so creating the
            // template never spits; only clones, which copy the field, do.
            if (this.evilPlantCharacterComponent != null)
            {
                this.evilPlantCharacterComponent.SpitObject();
            }

            // Once its Awake has triggered the spit, each instance destroys itself.
            if (this.autoDestroy)
            {
                ObjectUtils.Destroy(this.gameObject);
            }
        }
    }

    #endregion
}
