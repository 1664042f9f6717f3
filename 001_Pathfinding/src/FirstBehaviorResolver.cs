/*
 * Handles the cases that take precedence. A non-fearless agent that remembers a threat is switched
 * to an EscapeBehavior, and a current behavior that can't be interrupted is kept. Returning true
 * stops the fallback from running, and false hands over to it.
 */
using UnityEngine;

public class FirstBehaviorResolver : IBehaviorResolver
{
    public FirstBehaviorResolver()
    {

    }

    public bool IsProperResolverForAgent(IAgentAI agent)
    {
        if (agent == null) throw new System.ArgumentNullException("agent");

        return true;
    }

    public bool ResolveAgentBehavior(IAgentAI agent)
    {
        if (agent == null) throw new System.ArgumentNullException("agent");

        ISensesAI senses = agent as ISensesAI;
        
        if (!agent.Character.CharacterModel.Fearless && senses != null && senses.ThreatsMemory.GetClosest() != null)
        {
            // An escape already in progress is kept rather than restarted.
            if (!(agent.Behavior is EscapeBehavior))
            {
                agent.Behavior = new EscapeBehavior(agent, false, false);
            }
            return true;
        }

        if (agent.Behavior != null && !agent.Behavior.Interruptable)
            return true;

        return false;
    }
}
