/*
 * Leaves an agent with some behavior. An autonomous agent without one is given a wander, and a
 * non-autonomous one is given an idle. A non-autonomous agent on an invalid position is made to
 * wander until its position is valid again. It accepts every agent and reports success in every
 * case.
 */
using UnityEngine;

public class FallbackBehaviorResolver : IBehaviorResolver
{
    public FallbackBehaviorResolver()
    {
        
    }

    public bool WanderInsideCommandArea { get; set; }

    public bool IsProperResolverForAgent(IAgentAI agent)
    {
        if (agent == null) throw new System.ArgumentNullException("agent");
        
        return true;
    }

    public bool ResolveAgentBehavior(IAgentAI agent)
    {
        if (agent == null) throw new System.ArgumentNullException("agent");

        if (!agent.IsAutonomous.Value)
        {
            if(!agent.Character.IsPositionValid)
            {
                if (agent.Behavior == null || agent.Behavior is IdleBehavior)
                {                    
                    WanderBehavior newBehavior = new WanderBehavior(agent, true, true);
                    newBehavior.WanderInsideCommandArea = WanderInsideCommandArea;
                    agent.Behavior = newBehavior;
                }
            }

            // Once the position is valid again, a wander is dropped, so the null-behavior branch
            // below installs an idle instead.
            if (agent.Character.IsPositionValid && agent.Behavior is WanderBehavior)
                agent.Behavior = null;
        }

        if (agent.Behavior == null)
        {
			if (agent.IsAutonomous.Value)
            {
                WanderBehavior newBehavior = new WanderBehavior(agent, true, true);
                newBehavior.WanderInsideCommandArea = WanderInsideCommandArea;
                agent.Behavior = newBehavior;
            }
            else
            {
                IdleBehavior newBehavior = new IdleBehavior(agent, true, true);
                agent.Behavior = newBehavior;
            }
        }

        return true;
    }
}
