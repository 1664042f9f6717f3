/// <summary>
/// Resolver that tests whether it fits an agent and resolves that agent's behavior, returning a
/// bool.
/// </summary>
public interface IBehaviorResolver
{
    bool IsProperResolverForAgent(IAgentAI agent);
    bool ResolveAgentBehavior(IAgentAI agent);
}
