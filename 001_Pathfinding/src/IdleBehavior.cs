/// <summary>
/// Keeps an agent standing still. Movement stops on construction, idling on the status AI starts at
/// the first update and stops when the behavior ends, and the behavior never finishes on its own.
/// </summary>
public class IdleBehavior : Behavior
{
    public IdleBehavior(IAgentAI agentAI, bool interruptable, bool interruptableByPlayer) : 
        base(agentAI, interruptable, interruptableByPlayer)
	{
		MovementAI = agentAI as IMovementAI;
		StatusAI = agentAI as IStatusAI;
		
		if (MovementAI == null)
			throw new GameException("'agentAI' is not of type IMovementAI");
		
		if (StatusAI == null)
			throw new System.ArgumentNullException("'agentAI' is not of type IStatusAI");
		
		MovementAI.StopMovement();
	}

    private IMovementAI MovementAI { get; set; }
    private IStatusAI StatusAI { get; set; }
    private bool IdlingStarted { get; set; }

    protected override BehaviorResult OnUpdate(float dTime)
    {
        // The flag makes StartIdling run only once, however many updates follow.
        if (!IdlingStarted)
        {
            IdlingStarted = true;
            StatusAI.StartIdling();
        }
        return base.OnUpdate(dTime);
    }
    
    protected override void OnEnd()
    {
        StatusAI.StopIdling();
    }
}
