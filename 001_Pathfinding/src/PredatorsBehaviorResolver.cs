/*
 * Picks a behavior for predator agents once the shared first resolver has had its chance. An
 * autonomous predator that can attack and remembers prey is sent to attack, as long as its current
 * behavior can be interrupted. A non-autonomous predator with no behavior is put on sentry duty,
 * either group-aware or alone. Every other case goes to the fallback resolver.
 */
using System;
using UnityEngine;

/// <summary>
/// <see cref="IBehaviorResolver"/> implementation for <see cref="IPredatorAI"/> <see cref="IAgentAI"/> instances.
/// </summary>
public class PredatorsBehaviorResolver :
    DefaultBehaviorResolver
{
    /// <summary>
    /// Initializes a new instance of a <see cref="PredatorsBehaviorResolver"/>.
    /// </summary>
    public PredatorsBehaviorResolver()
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

        return agent.AIType == AIType.Predator;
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

        // At this step, autonomous predators can only be given an attack; any other behavior they
        // get comes from the fallback.
        if (agent.IsAutonomous.Value)
        {
            var sensesAgent = agent as ISensesAI;
            if (sensesAgent != null)
            {
                if (sensesAgent.PreysMemory.GetClosestCharacter() != null)
                {
                    // An uninterruptable current behavior is left in place even when prey is
                    // known.
                    if (agent.Behavior == null || agent.Behavior.Interruptable)
                    {
                        // The character model must allow attacking; if it does not, remembered
                        // prey is ignored.
                        if (agent.Character.CharacterModel.CanAttackEnemies && sensesAgent != null)
                        {
                            if (sensesAgent.PreysMemory.GetClosestCharacter() != null)
                            {
                                agent.Behavior = new AttackBehavior(agent, false, true);
                                return true;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            if (agent.Behavior == null)
            {
                // Group membership decides the sentry type. The group-aware sentry here gets false
                // as its last argument, where the guardian resolver passes true.
                var group = agent.Character.Group.CharactersGroup;
                if (group != null)
                {
                    var sentryBehavior = new GroupMemberSentryBehavior(agent, true, false, false);
                    agent.Behavior = sentryBehavior;
                    return true;
                }

                agent.Behavior = new SentryBehavior(agent, true, true);
                return true;
            }
        }

        //Fallback
        if (this.FallbackBehaviorResolver.ResolveAgentBehavior(agent))
        {
            return true;
        }

        // False means that neither the first resolver, the predator rules nor the fallback
        // resolver assigned a behavior.
        return false;
    }
}
