using UnityEngine;

public class GenericCharacterComponent : BaseCharacterComponent
{
    public AIType aIType;
    public LayerMask charactersLayer;
    public bool debugMarker;
    public string currentBehavior;
    public bool isAutonomous = true;
    
    /// <summary>
    /// Unity calls the private Awake, which forwards to the overridable OnAwake.
    /// </summary>
    private void Awake()
    {
        OnAwake();
    }

    /// <summary>
    /// The layer and the AI are set after base setup, so Character must already exist at this
    /// point.
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();
        
        // The Character needs to know which layers are considered for other characters or obstacles.
        Character.CharactersLayer = charactersLayer;

        // Character needs an AgentAI depending on his type
        // The AI will reference the Character and drive it
        Character.AgentAI = new GenericCharacterAgentAI(Character, aIType, isAutonomous);
    }

    private void Start()
    {
        base.OnStart();
    }

    private void OnDestroy()
    {
        base.OnDestroyed();
    }

    private void FixedUpdate()
    {
        Character.FixedUpdate(Time.fixedDeltaTime);
    }

    /// <summary>
    /// Skipped while paused; FixedUpdate still runs on the fixed timestep.
    /// </summary>
    private void Update()
    {
        if (Time.deltaTime == 0)
        { return; }

        Character.Update(Time.deltaTime);
    }
}
