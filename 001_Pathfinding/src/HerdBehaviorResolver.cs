/*
 * Picks a behavior for herd agents once the shared first resolver has had its chance. A sensing
 * agent whose behavior can be interrupted goes after the closest edible fruit that is not
 * remembered as unreachable. An agent with no behavior wanders. Anything else goes to the fallback
 * resolver.
 */
using System;
using UnityEngine;

/// <summary>
/// <see cref="IBehaviorResolver"/> implementation for <see cref="IHerdAI"/> <see cref="IAgentAI"/> instances.
/// </summary>
public class HerdBehaviorResolver :
    DefaultBehaviorResolver
{
    /// <summary>
    /// Initializes a new instance of a <see cref="HerdBehaviorResolver"/>.
    /// </summary>
    public HerdBehaviorResolver()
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

        return agent.AIType == AIType.Herd;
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
            // A sensing agent whose current behavior cannot be interrupted keeps it. The method
            // then reports success without reaching the wander or fallback steps.
            if ((agent.Behavior == null || agent.Behavior.Interruptable))
            {
                System.Collections.Generic.List<ICollectibleObject> unreachableFruits = null;
                UnreachableCollectiblesBlackBoxMemoryUnit cFruitMemory;
                if (agent.Memory.TryRetrive(BlackBoxMemoryUnitIdentifier.UnreachableCollectibles, out cFruitMemory))
                {
                    unreachableFruits = cFruitMemory.ToList();
                }

                // When no unreachable-collectibles memory exists, the filter lets every
                // collectible through; otherwise it rejects the remembered ones. The result is
                // cast to IFruit, so a closest collectible that is not a fruit gives null.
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

                // If the closest fruit is not edible, there is no search for the next one, and the
                // agent falls through to wander or fallback.
                if (fruit != null && eatAgent.IsEatable(fruit))
                {
                    agent.Behavior = new FruitEatBehavior(agent, fruit, false, true);
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        // This is reached when the agent cannot sense or has no fruit to eat. An agent that still
        // has an interruptable behavior skips wandering and goes to the fallback.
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
