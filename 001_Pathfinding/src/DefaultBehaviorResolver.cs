/*
 * Combines two resolvers in sequence. The first gets a chance to settle the agent's behavior, and
 * the fallback is tried only if the first reports nothing resolved. This resolver counts as proper
 * whenever either part does, and the public methods reject a null agent before delegating to the
 * overridable On methods.
 */
using System;
public class DefaultBehaviorResolver : IBehaviorResolver
{
    public DefaultBehaviorResolver()
    {
        FirstBehaviorResolver = new FirstBehaviorResolver();
        FallbackBehaviorResolver = new FallbackBehaviorResolver();
    }

    public FirstBehaviorResolver FirstBehaviorResolver { get; protected set; }
    public FallbackBehaviorResolver FallbackBehaviorResolver { get; protected set; }

    public bool IsProperResolverForAgent(IAgentAI agent)
    {
        if (agent == null) throw new ArgumentNullException("agent");
        
        return OnIsProperResolverForAgent(agent);
    }

    public bool ResolveAgentBehavior(IAgentAI agent)
    {
        if (agent == null) throw new ArgumentNullException("agent");

        return OnResolveAgentBehavior(agent);
    }

    protected virtual bool OnIsProperResolverForAgent(IAgentAI agent)
    {
        return FirstBehaviorResolver.IsProperResolverForAgent(agent) || FallbackBehaviorResolver.IsProperResolverForAgent(agent);
    }

    protected virtual bool OnResolveAgentBehavior(IAgentAI agent)
    {
        bool resolved = false;

        // resolved stays false when the first resolver doesn't apply, which lets the fallback run.
        if (FirstBehaviorResolver.IsProperResolverForAgent(agent))
        {
            resolved = FirstBehaviorResolver.ResolveAgentBehavior(agent);
        }

        if (!resolved && FallbackBehaviorResolver.IsProperResolverForAgent(agent))
        {
            resolved = FallbackBehaviorResolver.ResolveAgentBehavior(agent);
        }

        return resolved;
    }
}
