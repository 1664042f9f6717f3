/*
 * Picks a behavior for guardian agents. The shared first resolver gets the first chance to assign
 * one. After that, autonomous guardians are sent to a house when tired or hurt, and are sent to
 * attack when they remember prey. Non-autonomous guardians with no behavior are put on sentry
 * duty. Anything not settled by these rules goes to the fallback resolver, which the constructor
 * limits to wandering inside the command area.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// <see cref="IBehaviorResolver"/> implementation for <see cref="IGuardian"/> instances <see cref="IAgentAI"/> instances.
/// </summary>
public class GuardiansBehaviorResolver :
    DefaultBehaviorResolver
{
    /// <summary>
    /// Initializes a new instance of a <see cref="GuardiansBehaviorResolver"/>.
    /// </summary>
    public GuardiansBehaviorResolver()
    {
        // Set once at construction, so every fallback decision made for guardians keeps them
        // within their command area.
        this.FallbackBehaviorResolver.WanderInsideCommandArea = true;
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

        return agent.AIType == AIType.Guardian;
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

        // A behavior set by the first resolver takes priority over all the guardian rules below.
        if (this.FirstBehaviorResolver.ResolveAgentBehavior(agent))
        {
            return true;
        }

        var sensesAgent = agent as ISensesAI;
        var statusAgent = agent as IStatusAI;

        if (agent.IsAutonomous.Value)
        {
            // Rest and recovery are checked before attacking, so a tired guardian with a reachable
            // house is housed even when prey is in memory.
            if (agent.Behavior == null || agent.Behavior.Interruptable)
            {
                if (statusAgent != null)
                {
                    if (statusAgent.StaminaStatus.IsInNeedForRest || statusAgent.HealthStatus.IsInNeedForRecovery)
                    {
                        var pHouses = this.GetPossibliReachableHouses(agent);

                        // If filtering leaves no house, the agent does not rest and moves on to
                        // the attack check.
                        if (pHouses.Length != 0)
                        {
                            agent.Behavior = new HousingBehavior(agent, false, true);
                            return true;
                        }
                    }
                }
            }

            if (agent.Behavior == null || agent.Behavior.Interruptable)
            {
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
        else
        {
            // A non-autonomous guardian that already has a behavior keeps it at this step and is
            // passed on to the fallback resolver.
            if (agent.Behavior == null)
            {
                var group = agent.Character.Group.CharactersGroup;
                if (group != null)
                {
                    // Group members get the group-aware sentry, while guardians with no group
                    // stand sentry alone.
                    var sentryBehavior = new GroupMemberSentryBehavior(agent, true, false, true);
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

        return false;
    }

    /// <summary>
    /// Gets all the reachable <see cref="IHouse"/> instances.
    /// </summary>
    private IHouse[] GetPossibliReachableHouses(IAgentAI agent)
    {
        // A missing memory unit is treated the same as an empty list, which makes every house a
        // candidate.
        List<IHouse> unreachableHouses = null;

        UnreachableStructureBlackBoxMemoryUnit<IHouse> unreachableHousesMemoryUnit;
        if (agent.Memory.TryRetrive(BlackBoxMemoryUnitIdentifier.UnreachableHouses, out unreachableHousesMemoryUnit))
        {
            unreachableHouses = unreachableHousesMemoryUnit.ToList();
        }

        if (unreachableHouses == null)
        {
            unreachableHouses = new List<IHouse>();
        }

        var houses = GameRoot.Instance.StructuresCollection.GetHouses();
        // A house is kept only if it is not remembered as unreachable, has a free room and is
        // operational. For example, of three houses where one is full and one is unreachable, one
        // is left.
        houses = houses.RemoveAll(x => unreachableHouses.Contains(x) || !x.HasFreeRoom() || !x.IsOpperational());

        return houses;
    }
}
