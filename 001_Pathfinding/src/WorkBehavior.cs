/*
 * Makes an agent work on a target. The agent turns toward the given position when created. Each
 * update advances the work by the elapsed time until the work AI reports it can't continue, which
 * completes the behavior. Ending the behavior stops both work and movement.
 */
using UnityEngine;

public class WorkBehavior : Behavior
{
    public WorkBehavior(IAgentAI agentAI, IWorkTarget workTarget, IVector3 workTargetPosition, bool interruptable, bool interruptableByPlayer) :
		base(agentAI, interruptable, interruptableByPlayer)
	{
		MovementAI = agentAI as IMovementAI;
		WorkAI = agentAI as IWorkAI;
		
		if (MovementAI == null)
			throw new GameException("'agentAI' is not of type IMovementAI");
		
		if (WorkAI == null)
			throw new GameException("'agentAI' is not of type WorkAI");
		
		if (workTarget == null)
			throw new System.ArgumentNullException("workTarget");
		
		WorkTarget = workTarget;
		
		MovementAI.RotateToTarget(workTargetPosition);
	}

	private IMovementAI MovementAI { get; set; }
    private IWorkAI WorkAI { get; set; }
    private IWorkTarget WorkTarget { get; set; }

    protected override void OnEnd()
	{
		WorkAI.StopWorking();
		MovementAI.StopMovement();
	}

	protected override BehaviorResult OnUpdate(float dTime)
	{
		if (!WorkAI.Work(WorkTarget, dTime))
		{
			return BehaviorResult.completed;
		}
		return BehaviorResult.running;
	}
}
