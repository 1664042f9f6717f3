/*
 * Runs two child behaviors side by side, with a condition delegate choosing each update whether
 * both, one or neither is updated; the delegate receives both children. A child whose result is
 * not running, including one passed over by the condition, is ended and released. When both are
 * gone, the result is completed only if both completed, otherwise failed. When one survives, it
 * replaces this behavior as AgentAI.Behavior and this update returns running.
 */
using UnityEngine;
using System;

public class BehaviorChangerBehavior<U, V> : Behavior where U: class, IBehavior where V: class, IBehavior {
	#region Static memebers

	#endregion

	#region Fields

	#endregion

	#region Constructors

	public BehaviorChangerBehavior (IAgentAI agentAI, U behaviorA, V behaviorB, Func<U,V, BehaviorChangerResult> behaviorChangerCondition, bool interruptable, bool interruptableByPlayer)
		: base (agentAI, interruptable, interruptableByPlayer)
	{
		if (behaviorA == null)
			throw new ArgumentNullException ("behaviorA");
		if (behaviorB == null)
			throw new ArgumentNullException ("behaviorB");
		if (behaviorChangerCondition == null)
			throw new ArgumentNullException ("behaviorChangerCondition");

		BehaviorChangerCondition = behaviorChangerCondition;
		BehaviorA = behaviorA;
		BehaviorB = behaviorB;
	}

	#endregion

	#region Properties
	private Func<U,V, BehaviorChangerResult> BehaviorChangerCondition { get; set; }
	private U BehaviorA { get; set; }
	private V BehaviorB { get; set; }
	#endregion

	/// <summary>
	/// Only the children still held are ended; a child already handed to the agent has had its
	/// reference cleared and is left alone.
	/// </summary>
	protected override void OnEnd ()
	{
		if (BehaviorA != null)
		{
			BehaviorA.End ();
			BehaviorA = null;
		}

		if (BehaviorB != null)
		{
			BehaviorB.End ();
			BehaviorB = null;
		}

		base.OnEnd ();
	}

	protected override BehaviorResult OnUpdate (float dTime)
	{
		var lastBehaviorChangeCondition = BehaviorChangerCondition.Invoke (BehaviorA, BehaviorB);

		// With these defaults, an unlisted condition value ends both children and the update
		// returns completed.
		BehaviorResult behaviorAResult = BehaviorResult.completed;
		BehaviorResult behaviorBResult = BehaviorResult.completed;

		switch (lastBehaviorChangeCondition)
		{
		case BehaviorChangerResult.Continue:
			behaviorAResult = BehaviorA.Update (dTime);
			behaviorBResult = BehaviorB.Update (dTime);
			break;
			
		case BehaviorChangerResult.BehaviorA:
			behaviorAResult = BehaviorA.Update (dTime);
			behaviorBResult = BehaviorResult.failed;
			break;
			
		case BehaviorChangerResult.BehaviorB:
			behaviorAResult = BehaviorResult.failed;
			behaviorBResult = BehaviorB.Update (dTime);
			break;
			
		case BehaviorChangerResult.None:
			behaviorAResult = BehaviorResult.failed;
			behaviorBResult = BehaviorResult.failed;
			break;
			
		default:
			break;
		}

		if (behaviorAResult != BehaviorResult.running)
		{
			BehaviorA.End ();
			BehaviorA = null;
		}
		if (behaviorBResult != BehaviorResult.running)
		{
			BehaviorB.End ();
			BehaviorB = null;
		}

		if (BehaviorA == null && BehaviorB == null)
		{
			if (behaviorAResult == BehaviorResult.completed &&
				behaviorBResult == BehaviorResult.completed)
				return BehaviorResult.completed;
			return BehaviorResult.failed;
		}
		if (BehaviorA == null || BehaviorB == null)
		{
			// Both references are cleared before the hand-off so that this wrapper's OnEnd cannot
			// end the surviving child.
			IBehavior leftOverBehavior = BehaviorA != null ? (IBehavior)BehaviorA : BehaviorB;
			BehaviorA = null;
			BehaviorB = null;

			AgentAI.Behavior = leftOverBehavior;

			return BehaviorResult.running;
		}
		return BehaviorResult.running;
	}
}
