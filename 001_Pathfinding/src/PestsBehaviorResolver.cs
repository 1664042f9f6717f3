/*
 * Picks a behavior for pest agents once the shared first resolver has had its chance. A sensing
 * pest goes after the closest edible fruit that is not remembered as unreachable. Any current
 * behavior except fruit eating can be replaced this way. Pests with no behavior wander, and
 * anything else goes to the fallback resolver.
 */
using System;
using UnityEngine;

/// <summary>
/// <see cref="IBehaviorResolver"/> implementation for <see cref="IPestAI"/> <see cref="IAgentAI"/> instances.
/// </summary>
public class PestsBehaviorResolver :
    DefaultBehaviorResolver
{
    /// <summary>
    /// Initializes a new instance of a <see cref="PestsBehaviorResolver"/>.
    /// </summary>
    public PestsBehaviorResolver()
    {
    }

    /// <summary>
    /// Determines if the implementation is proper for <see cref="IAgent"/> instance.
    /// </summary>
    protected override bool OnIsProperResolverForAgent(IAgentAI agent)
    {
        if (agent == null)
        {
            throw new ArgumentNullException("agent");
        }

        return agent.AIType == AIType.Pest;
    }

    /// <summary>
    /// Assigns a <see cref="IBehavior"/> to an <see cref="IAgent"/>.
    /// </summary>
    protected override bool OnResolveAgentBehavior(IAgentAI agent)
    {
        if (agent == null)
        {
            throw new ArgumentNullException("agent");
        }

        if (this.FirstBehaviorResolver.ResolveAgentBehavior(agent))
        {
            return true;
        }

        var sensesAgent = agent as ISensesAI;
        var eatAgent = agent as IEatAI;

        if (sensesAgent != null)
        {
            // Only an ongoing FruitEatBehavior is protected. Any other current behavior,
            // interruptable or not, can be replaced by a new fruit target.
            if ((agent.Behavior is FruitEatBehavior) == false)
            {
                System.Collections.Generic.List<ICollectibleObject> unreachableFruits = null;
                UnreachableCollectiblesBlackBoxMemoryUnit cFruitMemory;
                if (agent.Memory.TryRetrive(BlackBoxMemoryUnitIdentifier.UnreachableCollectibles, out cFruitMemory))
                {
                    unreachableFruits = cFruitMemory.ToList();
                }

                // When unreachable-collectibles memory is missing, every collectible passes the
                // filter. A closest collectible that is not a fruit becomes null through the cast.
                var fruit = sensesAgent.CollectiblesMemory.GetClosest(true, true, (item) =>
                {
                    if (unreachableFruits == null)
                    {
                        return true;
                    }
                    else
                    {
                        return !unreachableFruits.Contains(item);
                    }
                }) as IFruit;

                if (fruit != null && eatAgent.IsEatable(fruit))
                {
                    agent.Behavior = new FruitEatBehavior(agent, fruit, false, true);
                    return true;
                }
            }
            else
            {
                // While fruit is being eaten, resolution ends with success and no new fruit search
                // happens.
                return true;
            }
        }

        // This is reached when no edible fruit was found or the agent cannot sense. A pest that
        // already has a behavior is passed on to the fallback instead of wandering.
        if (agent.Behavior == null)
        {
            agent.Behavior = new HerbivorousWanderBehaviour(agent, true, true);
            return true;
        }

        //Fallback
        if (this.FallbackBehaviorResolver.ResolveAgentBehavior(agent))
        {
            return true;
        }

        return false;
    }
}
