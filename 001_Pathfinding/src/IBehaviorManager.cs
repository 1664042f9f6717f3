/*
 * Behavior manager holding a list of resolvers and resolving an agent's behavior, plus the
 * BehaviorChangerResult choices.
 */
using System.Collections.Generic;
using Pathfinding;
public enum BehaviorChangerResult
{
    None, BehaviorA, BehaviorB, Continue,
}
public interface IBehaviorManager
{
    List<IBehaviorResolver> BehaviorResolvers { get; }
    void ResolveBehaviorForAgent(IAgentAI agent);
}
