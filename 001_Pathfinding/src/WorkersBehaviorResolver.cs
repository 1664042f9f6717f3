/*
 * Chooses the next behavior for worker agents by trying options in a fixed order. First comes the
 * first resolver. Then, only for autonomous agents whose current behavior is missing or
 * interruptable, it tries resting in a house, collecting a gem, building at the closest
 * construction yard, collecting a fruit and collecting a rock. Last comes the fallback resolver.
 * Candidate structures and items are filtered through each agent's memory of unreachable targets.
 * Fruits, rocks and gems each keep three index-aligned reservation lists, shared by every agent
 * this instance resolves; binding adds a row and the behavior's BehaviorEnded event removes it,
 * and a closer agent may take an item over from its holder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Workers behavior resolver. This is behavior resolver for Mims of working type.
/// </summary>
public class WorkersBehaviorResolver : DefaultBehaviorResolver
{
    public WorkersBehaviorResolver()
        : base()
    {
        // Sets the fallback resolver's WanderInsideCommandArea flag once, so it applies to every
        // agent that falls through to the fallback at the end of OnResolveAgentBehavior.
        FallbackBehaviorResolver.WanderInsideCommandArea = true;
    }

    /// <summary>
    /// Accepts only agents whose AIType is Worker; a null agent is rejected with
    /// ArgumentNullException rather than reported as not proper.
    /// </summary>
    protected override bool OnIsProperResolverForAgent(IAgentAI agent)
    {
        if (agent == null)
        {
            throw new System.ArgumentNullException("agent");
        }

        return agent.AIType == AIType.Worker;
    }

    /// <summary>
    /// Returns true as soon as one step assigns a behavior, and steps below a successful one are
    /// never tried, so the order of the blocks is the priority order. Non-autonomous agents skip
    /// straight from the first resolver to the fallback resolver.
    /// </summary>
    protected override bool OnResolveAgentBehavior(IAgentAI agent)
    {
        if (agent == null)
        {
            throw new System.ArgumentNullException("agent");
        }

        // Behavior is resolved by first resolver
        if (FirstBehaviorResolver.ResolveAgentBehavior(agent))
        {
            return true;
        }

        var senses = agent as ISensesAI;
        // The cast yields null for agents that do not implement IStatusAI; such agents skip
        // resting entirely.
        var statusAI = agent as IStatusAI;
        
        // Autonomous behaviors: plans behavior when agent is free or interruptable
        if (agent.IsAutonomous.Value)
        {            
            // Recovery behavior. High priority
            if (agent.Behavior == null || agent.Behavior.Interruptable)
            {        
                // Resting to regain stamina. Medium priority
                if (statusAI != null)
                {
                    // Either low stamina or a health need triggers resting, but the agent only
                    // goes if at least one house passes the filters in GetPossibliReachableHouses.
                    if (statusAI.StaminaStatus.IsInNeedForRest || statusAI.HealthStatus.IsInNeedForRecovery)
                    {
                        IHouse[] possibleHouses = GetPossibliReachableHouses(agent);
                        if (possibleHouses.Length > 0)
                        {
                            // if possible, go recover 
                            agent.Behavior = new HousingBehavior(agent, false, true);
                            return true;
                        }
                        else
                        {
                            // else wander behavior is used by fallback. 
                        }
                    }
                }
            }

            // Relax behaviors. Lowest priority, can be interrupted at any time
            if (agent.Behavior == null || agent.Behavior.Interruptable)
            {             
                // Gems come first among the relax behaviors. They need at least one PSI tower and
                // at least one tower not remembered as unreachable, and then a gem target; if
                // GetGemTarget finds none, the method goes on to construction instead of
                // returning.
                bool canDoGem = CanCollectGems();
                if (canDoGem && GetPossibliReachablePSITowers(agent).Length > 0)
                {   
                    var nextGem = GetGemTarget(agent);
                    if (nextGem != null)
                    {
                        SetCollectGemBehavior(agent, nextGem);
                        return true;
                    }
                }
               
                // Construction yards need no separate target search: the closest eligible yard is
                // used directly, and when none qualifies the method moves on to fruits.
                var nextConstructionYard = GetClosestPossibliReachableConstructionYard(agent);
                if (nextConstructionYard != null)
                {
                    agent.Behavior = new ConstructSpecifiedBehavior(agent, nextConstructionYard, true, false, true);
                    return true;
                }

                // Fruits follow the same pattern as gems: a global check that any extractor can
                // accept fruit, then a per-agent check that some extractor is not remembered as
                // unreachable, then the target search.
                bool canDoFruits = CanCollectFruits();
                if (canDoFruits && GetPossibliReachableExtractors(agent).Length > 0)
                {
                    var nextFruit = GetFruitTarget(agent);
                    if (nextFruit != null)
                    {
                        SetCollectFruitBehavior(agent, nextFruit);
                        return true;
                    }
                }                
                
                // Rocks are the last autonomous option; their collectors must both accept
                // collectibles and list CollectibleType.Rock among their types.
                bool canDoRocks = CanCollectRocks();
                if (canDoRocks && GetPossibliReachableRockCollectors(agent).Length > 0)
                {
                    var nextRock = GetRockTarget(agent);
                    if (nextRock != null)
                    {
                        SetCollectRockBehavior(agent, nextRock);
                        return true;
                    }
                }                
            }
        }

        // Behavior is resolved by fallback resolver
        if (FallbackBehaviorResolver.ResolveAgentBehavior(agent))
        {
            return true;
        }

        // Behavior is not resolved, but that should not happen.
        // DefaultIdleBehavior should resolve behavior all the time, but this method is safer.
        return false;
    }

    /// <summary>
    /// Returns every house that is not in the agent's UnreachableHouses memory, has free room and
    /// is operational. An agent with no such memory unit gets an empty exclusion list, so every
    /// operational house with room counts. OnResolveAgentBehavior uses only the length of the
    /// result.
    /// </summary>
    private IHouse[] GetPossibliReachableHouses(IAgentAI agent)
    {  
        List<IHouse> unreachableHouses = null;
        UnreachableStructureBlackBoxMemoryUnit<IHouse> unreachableHousesUnit;
        if (agent.Memory.TryRetrive(BlackBoxMemoryUnitIdentifier.UnreachableHouses, out unreachableHousesUnit))
        {
            unreachableHouses = unreachableHousesUnit.ToList();
        }
        if (unreachableHouses == null)
        {
            unreachableHouses = new List<IHouse>();
        }

        IHouse[] houses = GameRoot.Instance.StructuresCollection.GetHouses();
        houses = houses.RemoveAll(x => unreachableHouses.Contains(x) || !x.HasFreeRoom() || !x.IsOpperational());

        return houses;
    }    

    /// <summary>
    /// Picks the yard with the smallest squared distance from the agent's character; squared
    /// distance keeps the order of true distance without a square root. Example: yards at offsets
    /// (3,0,0) and (0,2,0) get keys 9 and 4, so the second is chosen.
    /// </summary>
    private IConstructionYard GetClosestPossibliReachableConstructionYard(IAgentAI agent)
    {
        IList<IConstructionYard> constructionYards = GetPossibliReachableConstructionYards(agent);
        // A list that allows duplicate keys is needed because two yards at the same distance
        // produce equal keys.
        SortedListWithDuplicates<float, IConstructionYard> ordered = new SortedListWithDuplicates<float, IConstructionYard>();
        foreach (IConstructionYard constructionYard in constructionYards)
        {
            ordered.Add((agent.Character.Position - constructionYard.Position).sqrMagnitude, constructionYard);
        }
        // The count check guards FirstValue, so an empty candidate list returns null and
        // OnResolveAgentBehavior moves on to fruits.
        IConstructionYard closestCY = ordered.Count == 0 ? null : ordered.FirstValue;
        return closestCY;
    }

    /// <summary>
    /// Builds a new list from the structures collection, then drops yards in the agent's
    /// UnreachableConstructionYards memory, yards not available for construction and yards that are
    /// fully engaged.
    /// </summary>
    private IList<IConstructionYard> GetPossibliReachableConstructionYards(IAgentAI agent)
    {
        List<IConstructionYard> unreachableConstructionYards = null;
        UnreachableConstructionYardsBlackBoxMemoryUnit unreachableHousesUnit;
        if (agent.Memory.TryRetrive(BlackBoxMemoryUnitIdentifier.UnreachableConstructionYards, out unreachableHousesUnit))
        {
            unreachableConstructionYards = unreachableHousesUnit.ToList();
        }
        if (unreachableConstructionYards == null)
        {
            unreachableConstructionYards = new List<IConstructionYard>();
        }
        var constructionYards = new List<IConstructionYard>(GameRoot.Instance.StructuresCollection.GetConstructionYards());
        constructionYards.RemoveAll(x => unreachableConstructionYards.Contains(x));
        constructionYards.RemoveAll(x => !x.IsAvailableForConstruction || x.IsFullyEngaged());
        return constructionYards.Except(unreachableConstructionYards);
    }

    #region Collect fruits        

    /// <summary>
    /// True when at least one extractor anywhere can receive fruits. It stops at the first match
    /// and ignores reachability, which GetPossibliReachableExtractors checks per agent.
    /// </summary>
    private bool CanCollectFruits()
    {
        bool canCollectFruits = false;
        foreach (var extractor in GameRoot.Instance.StructuresCollection.GetExtractors())
        {
            if (extractor.CanReceiveFruits())
            {
                canCollectFruits = true;
                break;
            }
        }

        return canCollectFruits;
    }

    /// <summary>
    /// Keeps only extractors that can receive fruits and are not in the agent's
    /// UnreachableExtractors memory.
    /// </summary>
    private IExtractor[] GetPossibliReachableExtractors(IAgentAI agent)
    {
        List<IExtractor> unreachableExtractors = null;
        UnreachableExtractorsBlackBoxMemoryUnit unreachableExtractorUnit;
        if (agent.Memory.TryRetrive(BlackBoxMemoryUnitIdentifier.UnreachableExtractors, out unreachableExtractorUnit))
        {
            unreachableExtractors = unreachableExtractorUnit.ToList();
        }
        if (unreachableExtractors == null)
        {
            unreachableExtractors = new List<IExtractor>();
        }

        IExtractor[] extractors = GameRoot.Instance.StructuresCollection.GetExtractors();
        extractors = extractors.RemoveAll(x => !x.CanReceiveFruits() || unreachableExtractors.Contains(x));

        return extractors;
    }

    /// <summary>
    /// Row i of these three lists describes one reservation: the behavior holding it, the fruit,
    /// and how many times that fruit has been taken from a previous holder. They change together
    /// only through BindFruitToBehavior and UnbindFruitFromBehavior, which keeps the indexes
    /// aligned.
    /// </summary>
    private List<IBehavior> fruitReservingBehaviors = new List<IBehavior>();
    private List<IFruit> reservedFruits = new List<IFruit>();
    private List<int> fruitExpropriationCount = new List<int>();

    /// <summary>
    /// Finds the fruit this agent should collect. It first asks the fruits manager for the closest
    /// available BioFruit, excluding both the agent's unreachable fruits and every reserved fruit.
    /// It then scans the reserved fruits to see whether taking one over is better. Returns null
    /// when neither search yields a fruit.
    /// </summary>
    private IFruit GetFruitTarget(IAgentAI agent)
    {        
        var fruitsManager = GameRoot.Instance.ObjectsManager.FruitsManager;
        List<IFruit> unreachables = GetMemorizedUnreachableFruits(agent);
        // The capacity is the exact combined count, so the two AddRange calls fit without the list
        // growing.
        List<IFruit> usedUnreachables = new List<IFruit>(reservedFruits.Count + unreachables.Count);
        usedUnreachables.AddRange(unreachables);
        usedUnreachables.AddRange(reservedFruits);
        var nextFruit = fruitsManager.GetCloserAvailableFruit(agent.Character.Position, CollectibleType.BioFruit, usedUnreachables);
        // Starting from float.MaxValue lets any valid reserved fruit win when the manager found
        // nothing.
        var nextDist = nextFruit == null ? float.MaxValue : (agent.Character.Position - nextFruit.Rigidbody.position).sqrMagnitude;
        // The cap on takeovers equals the current number of worker Mims, and a fruit already taken
        // over that many times stays with its holder. Example: with 3 workers, a fruit whose count
        // is 3 is skipped, while one at 2 can still be taken.
        int maxDistraction = GameRoot.Instance.ObjectsManager.CharactersManager.MimsWorkersCount.Value; 
        for (int i = 0; i < reservedFruits.Count; i++)
        {
            if (fruitExpropriationCount[i] >= maxDistraction)
            {
                continue;
            }

            // A reserved fruit that this agent remembers as unreachable is never a takeover
            // candidate. SetCollectFruitBehavior puts a fruit into the old holder's unreachable
            // memory, so this check also keeps an agent from taking back a fruit it has just lost.
            if (unreachables.Contains(reservedFruits[i]))
            {
                continue;
            }

            // Only fruits that still exist, are collectible and are not being carried can be taken
            // over.
            if (!reservedFruits[i].IsDestroyed && reservedFruits[i].IsCollectible && !reservedFruits[i].IsCarried)
            {
                var fruitDist = (agent.Character.Position - reservedFruits[i].Rigidbody.position).sqrMagnitude;
                // A takeover needs two conditions: the fruit must be closer to this agent than the
                // best target so far, and its current holder's character must be farther from it
                // than this agent is. Example: the best free fruit is at squared distance 25 and a
                // reserved fruit is at 9 from this agent and 16 from its holder, so the reserved
                // fruit wins and 9 becomes the distance to beat.
                if (nextDist > fruitDist)
                {
                    var curFruitHandlerDist = (fruitReservingBehaviors[i].AgentAI.Character.Position - reservedFruits[i].Rigidbody.position).sqrMagnitude;
                    if (curFruitHandlerDist > fruitDist)
                    {
                        nextFruit = reservedFruits[i];
                        nextDist = fruitDist;
                    }
                }
            }
        }

        return nextFruit;        
    }

    /// <summary>
    /// Assigns a collect-to-extractor behavior for the fruit, first taking the fruit from its
    /// current holder if it is reserved. The takeover adds the fruit to the previous holder's
    /// unreachable memory, carries the takeover count forward plus one, and sets the previous
    /// holder's behavior to null.
    /// </summary>
    private void SetCollectFruitBehavior(IAgentAI agent, IFruit fruit)
    {
        if (agent == null)
        {
            throw new ArgumentNullException("agent");
        }

        if (fruit == null)
        {
            throw new ArgumentNullException("fruit");
        }

        int nextExpropCount = 0;
        // Scans from the end and stops at the first match, so only the latest reservation of this
        // fruit is taken over; for a fruit that is not reserved the count stays at zero.
        for (int i = reservedFruits.Count - 1; i >= 0; i--)
        {
            if (reservedFruits[i] == fruit)
            {
                AddCollectibleToUnreachables(fruitReservingBehaviors[i].AgentAI, fruit);
                nextExpropCount = fruitExpropriationCount[i] + 1;
                fruitReservingBehaviors[i].AgentAI.Behavior = null;
                break;
            }
        }

        // set collecting
        var collectBehavior = new CollectToExtractorBehavior(agent, fruit, false, true);
        // Records the new reservation with the carried-forward count; the row is removed when this
        // collect behavior raises BehaviorEnded.
        BindFruitToBehavior(collectBehavior, fruit, nextExpropCount);

        IBehavior next = collectBehavior;

        // set reclaim if any
        IBehavior reclaimBehavior = agent.ReclaimBehavior();
        // When the agent has a behavior to reclaim, both run side by side until the collect
        // behavior has found paths to both the item and the destination, and then it takes over;
        // if the collect behavior fails first, the reclaimed behavior goes on alone.
        if (reclaimBehavior != null)
        {
            // check reclaimer validity
            var behaviorChanger = new BehaviorChangerBehavior<IBehavior, CollectToExtractorBehavior>(
                agent,
                reclaimBehavior,
                collectBehavior,
                (prev, collect) => 
                    collect.PathToItemAndDestinationFound 
                        ? BehaviorChangerResult.BehaviorB 
                        : BehaviorChangerResult.Continue,
                false,
                true);

            next = behaviorChanger;   
        }

        // Either the plain collect behavior or the changer wrapping it becomes the agent's
        // behavior.
        agent.Behavior = next;
    }

    /// <summary>
    /// Reads the UnreachableCollectibles memory unit and converts it to fruits; rocks and gems read
    /// the same unit, each converting to its own type. Returns a new empty list when the agent has
    /// no such unit.
    /// </summary>
    private List<IFruit> GetMemorizedUnreachableFruits(IAgentAI agent)
    {
        UnreachableCollectiblesBlackBoxMemoryUnit unreachableFruitsMemory;
        if (agent.Memory.TryRetrive(BlackBoxMemoryUnitIdentifier.UnreachableCollectibles, out unreachableFruitsMemory))
        {
            return unreachableFruitsMemory.ToListAs<IFruit>(true);
        }
        else
        {
            return new List<IFruit>();
        }
    }

    /// <summary>
    /// Subscribes to BehaviorEnded and appends to all three lists in the same call, so their
    /// indexes stay aligned.
    /// </summary>
    private void BindFruitToBehavior(IBehavior behavior, IFruit fruit, int exproperiationsCount)
    {
        behavior.BehaviorEnded += BehaviorForFruitEnded;
        fruitReservingBehaviors.Add(behavior);
        reservedFruits.Add(fruit);
        fruitExpropriationCount.Add(exproperiationsCount);
    }

    /// <summary>
    /// Removes the row at the behavior's index from all three lists; a behavior that is not in the
    /// table raises GameException rather than being ignored.
    /// </summary>
    private void UnbindFruitFromBehavior(IBehavior behavior)
    {
        int index = fruitReservingBehaviors.IndexOf(behavior);
        if (index < 0)
        {
            throw new GameException("Unbinding non existing behavior");
        }
        fruitReservingBehaviors.RemoveAt(index);
        reservedFruits.RemoveAt(index);
        fruitExpropriationCount.RemoveAt(index);
    }

    /// <summary>
    /// Handler for BehaviorEnded. A sender that is not an IBehavior becomes null, is not found in
    /// the table and so raises GameException in UnbindFruitFromBehavior.
    /// </summary>
    private void BehaviorForFruitEnded(object sender, EventArgs args)
    {
        UnbindFruitFromBehavior(sender as IBehavior);
    }


    #endregion Collect fruits        



    #region Collect rocks        

    /// <summary>
    /// Works like CanCollectFruits but over collectible object collectors, and requires a collector
    /// that both can receive collectibles and accepts rocks.
    /// </summary>
    private bool CanCollectRocks()
    {
        bool canCollectRocks = false;
        foreach (var extractor in GameRoot.Instance.StructuresCollection.GetCollectibleObjectsCollectors())
        {
            if (extractor.CanReceiveCollectibles() && extractor.GetCollectibleTypes().Contains(CollectibleType.Rock))
            {
                canCollectRocks = true;
                break;
            }
        }

        return canCollectRocks;
    }

    /// <summary>
    /// Keeps collectors that are not in the agent's UnreachableCollectibleObjectsCollectors memory,
    /// can receive collectibles and accept rocks.
    /// </summary>
    private ICollectibleObjectsCollector[] GetPossibliReachableRockCollectors(IAgentAI agent)
    {
        List<ICollectibleObjectsCollector> unreachableCollectibleObjectsCollector = null;
        UnreachableCollectibleObjectsCollectorsBlackBoxMemoryUnit unreachableCollectibleObjectsCollectorUnit;
        if (agent.Memory.TryRetrive(BlackBoxMemoryUnitIdentifier.UnreachableCollectibleObjectsCollectors, out unreachableCollectibleObjectsCollectorUnit))
        {
            unreachableCollectibleObjectsCollector = unreachableCollectibleObjectsCollectorUnit.ToList();
        }
        if (unreachableCollectibleObjectsCollector == null)
        {
            unreachableCollectibleObjectsCollector = new List<ICollectibleObjectsCollector>();
        }

        ICollectibleObjectsCollector[] collectibleObjectsCollectors = GameRoot.Instance.StructuresCollection.GetCollectibleObjectsCollectors();
        collectibleObjectsCollectors = collectibleObjectsCollectors.RemoveAll(x => !x.CanReceiveCollectibles() || unreachableCollectibleObjectsCollector.Contains(x) || !x.GetCollectibleTypes().Contains(CollectibleType.Rock));

        return collectibleObjectsCollectors;
    }

    /// <summary>
    /// Same row layout as the fruit reservation lists, for rocks.
    /// </summary>
    private List<IBehavior> rockReservingBehaviors = new List<IBehavior>();
    private List<IRock> reservedRocks = new List<IRock>();
    private List<int> rockExpropriationCount = new List<int>();

    /// <summary>
    /// Same two-stage search as GetFruitTarget. It takes the rocks manager's closest available
    /// rock, excluding unreachable and reserved rocks, then scans reserved rocks for a takeover,
    /// limited by the worker count and by which agent is closer.
    /// </summary>
    private IRock GetRockTarget(IAgentAI agent)
    {
        var rocksManager = GameRoot.Instance.ObjectsManager.RocksManager;
        List<IRock> unreachables = GetMemorizedUnreachableRocks(agent);
        List<IRock> usedUnreachables = new List<IRock>(reservedRocks.Count + unreachables.Count);
        usedUnreachables.AddRange(unreachables);
        usedUnreachables.AddRange(reservedRocks);
        var nextRock = rocksManager.GetCloserAvailableRock(agent.Character.Position, usedUnreachables);
        var nextDist = nextRock == null ? float.MaxValue : (agent.Character.Position - nextRock.Rigidbody.position).sqrMagnitude;
        int maxDistraction = GameRoot.Instance.ObjectsManager.CharactersManager.MimsWorkersCount.Value; 
        for (int i = 0; i < reservedRocks.Count; i++)
        {
            if (rockExpropriationCount[i] >= maxDistraction)
            {
                continue;
            }

            if (unreachables.Contains(reservedRocks[i]))
            {
                continue;
            }

            if (!reservedRocks[i].IsDestroyed && reservedRocks[i].IsCollectible && !reservedRocks[i].IsCarried)
            {
                var rockDist = (agent.Character.Position - reservedRocks[i].Rigidbody.position).sqrMagnitude;
                if (nextDist > rockDist)
                {
                    var curRockHandlerDist = (rockReservingBehaviors[i].AgentAI.Character.Position - reservedRocks[i].Rigidbody.position).sqrMagnitude;
                    if (curRockHandlerDist > rockDist)
                    {
                        nextRock = reservedRocks[i];
                        nextDist = rockDist;
                    }
                }
            }
        }

        return nextRock;
    }

    /// <summary>
    /// Mirrors SetCollectFruitBehavior with a collect-to-collector behavior. A reserved rock is
    /// taken from its latest holder, which remembers it as unreachable and has its behavior set to
    /// null, and the takeover count is carried forward plus one.
    /// </summary>
    private void SetCollectRockBehavior(IAgentAI agent, IRock rock)
    {
        if (agent == null)
        {
            throw new ArgumentNullException("agent");
        }

        if (rock == null)
        {
            throw new ArgumentNullException("rock");
        }

        int nextExpropCount = 0;
        for (int i = reservedRocks.Count - 1; i >= 0; i--)
        {
            if (reservedRocks[i] == rock)
            {
                AddCollectibleToUnreachables(rockReservingBehaviors[i].AgentAI, rock);
                nextExpropCount = rockExpropriationCount[i] + 1;
                rockReservingBehaviors[i].AgentAI.Behavior = null;
                break;
            }
        }

        // set collecting
        var collectBehavior = new CollectToCollectorBehavior(agent, rock, false, true);
        BindRockToBehavior(collectBehavior, rock, nextExpropCount);

        IBehavior next = collectBehavior;

        // set reclaim if any
        IBehavior reclaimBehavior = agent.ReclaimBehavior();
        // As for fruits, the reclaimed behavior runs until the collect behavior has found paths to
        // the rock and its destination.
        if (reclaimBehavior != null)
        {
            // check reclaimer validity
            var behaviorChanger = new BehaviorChangerBehavior<IBehavior, CollectToCollectorBehavior>(
                agent, 
                reclaimBehavior, 
                collectBehavior,
                (prev, collect) => collect.PathToItemAndDestinationFound 
                    ? BehaviorChangerResult.BehaviorB 
                    : BehaviorChangerResult.Continue,
                false,
                true);

            next = behaviorChanger;
        }

        agent.Behavior = next;
    }

    /// <summary>
    /// Reads the same UnreachableCollectibles unit as the fruit and gem lookups, converted to
    /// rocks.
    /// </summary>
    private List<IRock> GetMemorizedUnreachableRocks(IAgentAI agent)
    {
        UnreachableCollectiblesBlackBoxMemoryUnit unreachableRocksMemory;
        if (agent.Memory.TryRetrive(BlackBoxMemoryUnitIdentifier.UnreachableCollectibles, out unreachableRocksMemory))
        {
            return unreachableRocksMemory.ToListAs<IRock>(true);
        }
        else
        {
            return new List<IRock>();
        }
    }

    /// <summary>
    /// Appends to the three rock lists together so their indexes stay aligned.
    /// </summary>
    private void BindRockToBehavior(IBehavior behavior, IRock rock, int exproperiationsCount)
    {
        behavior.BehaviorEnded += BehaviorForRockEnded;
        rockReservingBehaviors.Add(behavior);
        reservedRocks.Add(rock);
        rockExpropriationCount.Add(exproperiationsCount);
    }

    /// <summary>
    /// Same removal rule as for fruits: an unknown behavior raises GameException.
    /// </summary>
    private void UnbindRockFromBehavior(IBehavior behavior)
    {
        int index = rockReservingBehaviors.IndexOf(behavior);
        if (index < 0)
        {
            throw new GameException("Unbinding non existing behavior");
        }
        rockReservingBehaviors.RemoveAt(index);
        reservedRocks.RemoveAt(index);
        rockExpropriationCount.RemoveAt(index);
    }

    private void BehaviorForRockEnded(object sender, EventArgs args)
    {
        UnbindRockFromBehavior(sender as IBehavior);
    }

    #endregion Collect Rocks




    #region Collect gems      

    /// <summary>
    /// Only checks that at least one PSI tower exists; reachability is left to
    /// GetPossibliReachablePSITowers.
    /// </summary>
    private bool CanCollectGems()
    {
        if (GameRoot.Instance.StructuresCollection.PSITowersCount == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Removes towers in the agent's UnreachablePSITowers memory; unlike the other structure
    /// filters, it applies no capacity or state check.
    /// </summary>
    private PSITower[] GetPossibliReachablePSITowers(IAgentAI agent)
    {
        List<PSITower> unreachablePSITowers = null;
        UnreachablePSITowersBlackBoxMemoryUnit unreachabePSITowersUnit;
        if (agent.Memory.TryRetrive(BlackBoxMemoryUnitIdentifier.UnreachablePSITowers, out unreachabePSITowersUnit))
        {
            unreachablePSITowers = unreachabePSITowersUnit.ToList();
        }
        if (unreachablePSITowers == null)
        {
            unreachablePSITowers = new List<PSITower>();
        }

        PSITower[] psiTowers = GameRoot.Instance.StructuresCollection.GetPSITowers();
        psiTowers = psiTowers.RemoveAll(x => unreachablePSITowers.Contains(x));

        return psiTowers;
    }

    /// <summary>
    /// Same row layout as the fruit reservation lists, for gems.
    /// </summary>
    private List<IBehavior> gemReservingBehaviors = new List<IBehavior>();
    private List<IGem> reservedGems = new List<IGem>();
    private List<int> gemsExpropriationCount = new List<int>();

    /// <summary>
    /// Same search as GetFruitTarget over gems from the gems manager, with the same worker-count
    /// cap on takeovers and the same rule that the holder must be farther away than this agent.
    /// </summary>
    private IGem GetGemTarget(IAgentAI agent)
    {
        var gemsManager = GameRoot.Instance.ObjectsManager.GemsManager;
        List<IGem> unreachables = GetMemorizedUnreachableGems(agent);
        List<IGem> usedUnreachables = new List<IGem>(reservedGems.Count + unreachables.Count);
        usedUnreachables.AddRange(unreachables);
        usedUnreachables.AddRange(reservedGems);
        var nextGem = gemsManager.GetCloserAvailableGem(agent.Character.Position, usedUnreachables);
        var nextDist = nextGem == null ? float.MaxValue : (agent.Character.Position - nextGem.Rigidbody.position).sqrMagnitude;
        int maxDistraction = GameRoot.Instance.ObjectsManager.CharactersManager.MimsWorkersCount.Value; 
        for (int i = 0; i < reservedGems.Count; i++)
        {
            if (gemsExpropriationCount[i] >= maxDistraction)
            {
                continue;
            }

            if (unreachables.Contains(reservedGems[i]))
            {
                continue;
            }

            if (!reservedGems[i].IsDestroyed && reservedGems[i].IsCollectible && !reservedGems[i].IsCarried)
            {
                var gemDist = (agent.Character.Position - reservedGems[i].Rigidbody.position).sqrMagnitude;
                if (nextDist > gemDist)
                {
                    var curGemHandlerDist = (gemReservingBehaviors[i].AgentAI.Character.Position - reservedGems[i].Rigidbody.position).sqrMagnitude;
                    if (curGemHandlerDist > gemDist)
                    {
                        nextGem = reservedGems[i];
                        nextDist = gemDist;
                    }
                }
            }
        }

        return nextGem;
    }    

    /// <summary>
    /// Mirrors SetCollectFruitBehavior with a collect-to-PSI-tower behavior. It takes a gem over
    /// from its latest holder and wraps the new behavior in a changer when a reclaimed behavior
    /// exists.
    /// </summary>
    private void SetCollectGemBehavior(IAgentAI agent, IGem gem)
    {
        if (agent == null)
        {
            throw new ArgumentNullException("agent");
        }

        if (gem == null)
        {
            throw new ArgumentNullException("gem");
        }

        int nextExpropCount = 0;
        // Only the latest reservation of this gem is taken over; the count starts at zero when the
        // gem is not reserved.
        for (int i = reservedGems.Count - 1; i >= 0; i--)
        {
            if (reservedGems[i] == gem)
            {
                AddCollectibleToUnreachables(gemReservingBehaviors[i].AgentAI, gem);
                nextExpropCount = gemsExpropriationCount[i] + 1;
                gemReservingBehaviors[i].AgentAI.Behavior = null;
                break;
            }
        }

        // set collecting
        var behavior = new CollectToPSITowerBehavior(agent, gem, false, true);
        BindGemToBehavior(behavior, gem, nextExpropCount);

        IBehavior next = behavior;

        // set reclaim if any
        IBehavior reclaimBehavior = agent.ReclaimBehavior();
        if (reclaimBehavior != null)
        {
            // check reclaimer validity
            var behaviorChanger = new BehaviorChangerBehavior<IBehavior, CollectToPSITowerBehavior>(
                agent,
                reclaimBehavior,
                behavior,
                (prev, collect) =>
                    collect.PathToItemAndDestinationFound
                        ? BehaviorChangerResult.BehaviorB
                        : BehaviorChangerResult.Continue,
                false,
                true);

            next = behaviorChanger;         
        }

        agent.Behavior = next;
    }

    /// <summary>
    /// Same UnreachableCollectibles unit as for fruits and rocks, converted to gems.
    /// </summary>
    private List<IGem> GetMemorizedUnreachableGems(IAgentAI agent)
    {
        UnreachableCollectiblesBlackBoxMemoryUnit unreachableGemsMemory;
        if (agent.Memory.TryRetrive(BlackBoxMemoryUnitIdentifier.UnreachableCollectibles, out unreachableGemsMemory))
        {
            return unreachableGemsMemory.ToListAs<IGem>(true);
        }
        else
        {
            return new List<IGem>();
        }
    }

    /// <summary>
    /// Appends to the three gem lists together so their indexes stay aligned.
    /// </summary>
    private void BindGemToBehavior(IBehavior behavior, IGem gem, int exproperiationsCount)
    {
        behavior.BehaviorEnded += BehaviorForGemEnded;
        gemReservingBehaviors.Add(behavior);
        reservedGems.Add(gem);
        gemsExpropriationCount.Add(exproperiationsCount);
    }

    /// <summary>
    /// Same removal rule as for fruits: an unknown behavior raises GameException.
    /// </summary>
    private void UnbindGemFromBehavior(IBehavior behavior)
    {
        int index = gemReservingBehaviors.IndexOf(behavior);
        if (index < 0)
        {
            throw new GameException("Unbinding non existing behavior");
        }
        gemReservingBehaviors.RemoveAt(index);
        reservedGems.RemoveAt(index);
        gemsExpropriationCount.RemoveAt(index);
    }

    /// <summary>
    /// Handler for BehaviorEnded on gem behaviors; it removes the reservation row for the sender.
    /// </summary>
    private void BehaviorForGemEnded(object sender, EventArgs args)
    {
        UnbindGemFromBehavior(sender as IBehavior);
    }

    #endregion Collect gems               

    #region Memory

    /// <summary>
    /// Adds the collectible to the given agent's UnreachableCollectibles memory, creating and
    /// registering the unit first when the agent has none. It is called only on a takeover, so the
    /// previous holder does not pick the item again while it stays remembered.
    /// </summary>
    private void AddCollectibleToUnreachables(IAgentAI agentAI, ICollectibleObject collectible)
    {
        UnreachableCollectiblesBlackBoxMemoryUnit unreachableCollectiblesUnit;
        if (!agentAI.Memory.TryRetrive(BlackBoxMemoryUnitIdentifier.UnreachableCollectibles, out unreachableCollectiblesUnit))
        {
            unreachableCollectiblesUnit = new UnreachableCollectiblesBlackBoxMemoryUnit(10f, false);
            agentAI.Memory.Add(BlackBoxMemoryUnitIdentifier.UnreachableCollectibles, unreachableCollectiblesUnit);
        }

        // AddUnique keeps the item from being listed twice when the same agent loses it more than
        // once.
        unreachableCollectiblesUnit.AddUnique(collectible, true);
    }

    #endregion Memory
}
