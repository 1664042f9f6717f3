/// <summary>
/// Stops an agent and turns it toward a given target at construction, keeping the point returned by
/// the rotation request. It has no update logic of its own, so it runs until ended.
/// </summary>
public class LookAtBehavior : Behavior
{
    public LookAtBehavior(IAgentAI agentAI, IVector3 lookAtTarget, bool interruptable, bool interruptableByPlayer) :
		base(agentAI, interruptable, interruptableByPlayer)
	{
		MovementAI = agentAI as IMovementAI;
		
		if (MovementAI == null)
			throw new GameException("'agentAI' is not of type IMovementAI");
		
		if (lookAtTarget == null)
			throw new System.ArgumentNullException("lookAtTarget");
		
		MovementAI.StopMovement ();
		LookAtDirectionPoint = MovementAI.RotateToTarget(lookAtTarget);
	}

    private IMovementAI MovementAI { get; set; }
    private IVector3 LookAtTarget { get; set; }
    public IVector3 LookAtDirectionPoint { get; protected set; }
}
