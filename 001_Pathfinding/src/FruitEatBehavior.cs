/*
 * Walks the agent to one specific fruit and eats it once it is close enough and faced. Each update
 * first checks that this fruit is still the closest reachable edible one. It then tolerates a
 * short loss of sight, creates or advances a Navigator toward the fruit's rigidbody, and finally
 * tests range and angle on the ground plane. A fruit the Navigator fails to reach is recorded in
 * the agent's black-box memory under UnreachableCollectibles. That same memory filters later
 * closest-fruit searches, so the fruit is skipped while it stays there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FruitEatBehavior : Behavior
{
    public FruitEatBehavior(IAgentAI agentAI, IFruit fruit, bool interruptable, bool interruptableByPlayer)
        : base(agentAI, interruptable, interruptableByPlayer)
    {
        this.MovementAI = agentAI as IMovementAI;
        this.EatAI = agentAI as IEatAI;
        this.SensesAI = agentAI as ISensesAI;

        // All three interfaces must come from the same agent object, because each update uses
        // movement, eating and senses together.
        if (this.MovementAI == null)
            throw new GameException("'agentAI' is not of type IMovementAI");

        if (this.EatAI == null)
            throw new GameException("'agentAI' is not of type IEatAI");

        if (this.SensesAI == null)
            throw new GameException("'agentAI' is not of type ISensesAI");

        if (fruit == null)
            throw new ArgumentNullException("fruit");

        this.Fruit = fruit;
    }

    private IMovementAI MovementAI { get; set; }

    private IEatAI EatAI { get; set; }

    private ISensesAI SensesAI { get; set; }

    private IFruit Fruit { get; set; }

    private Navigator Navigator { get; set; }

    protected override void OnEnd()
    {
        // Stops the navigator so the agent stops following its path once the behavior ends.
        // Without a Navigator there is nothing to stop.
        if (this.Navigator != null)
            this.Navigator.IsStopped.Value = true;
    }

    protected override BehaviorResult OnUpdate(float dTime)
    {
        this.MovementAI.MovementType = MovementType.Walking;

        IFruit closestFruit = this.GetClosestReachableEatableFruit();
        // Fails as soon as the closest reachable edible fruit is a different one, or there is
        // none.
        if (this.Fruit != closestFruit)
            return BehaviorResult.failed;

        if (this.Fruit.IsDestroyed || !this.Fruit.IsCollectible)
            return BehaviorResult.failed;

        Transform agentTransform = this.AgentAI.Character.AgentRoot.transform;
        Vector3 agentPosition = agentTransform.position;

        Vector3 fruitPosition = this.Fruit.Rigidbody.position;

        // Beyond sight distance the fruit is only remembered. currentMemoryTime adds up, and after
        // more than memoryLifetime (3 s) of continuous absence the behavior completes. Any update
        // within sight resets the counter.
        if ((fruitPosition - agentPosition).magnitude > this.SensesAI.SightDistance)
        {
            this.currentMemoryTime += dTime;

            if (currentMemoryTime > this.memoryLifetime)
            {
                return BehaviorResult.completed;
            }
        }
        else
        {
            currentMemoryTime = 0;
        }

        // The first update only creates the Navigator, and navigation advances from the next
        // update on. A false result from Navigator.Update marks this fruit unreachable and fails.
        if (this.Navigator == null)
        {
            this.Navigator = new Navigator(this.AgentAI, new Vector3Rigidbody(this.Fruit.Rigidbody));
        }
        else if (!this.Navigator.Update(dTime, this.EatAI.EatFruitDistance, this.EatAI.EatFruitDistance * 0.5f, false))
        {
            this.AddFruitToUnreachableFruitsMemory(this.Fruit);
            return BehaviorResult.failed;
        }

        // Height is dropped so a fruit above or below the agent can still be in range.
        Vector3 directionToFruit = Vector3.Scale(this.Fruit.Rigidbody.position - agentPosition, new Vector3(1, 0, 1));

        bool isFruitInEatingRange = directionToFruit.magnitude <= this.EatAI.EatFruitDistance;
        // If the flattened direction is zero, its normalized value is zero and Unity's
        // Vector3.Angle returns 0, so the angle test passes.
        bool isFruitInEatingDirection = Vector3.Angle(directionToFruit.normalized, agentTransform.forward) <= this.EatAI.EatFruitAngle;

        if (isFruitInEatingRange && isFruitInEatingDirection)
        {
            this.EatAI.Eat(this.Fruit);
            return BehaviorResult.completed;
        }

        return BehaviorResult.running;
    }

    /// <summary>
    /// Fetches the shared unreachable-collectibles unit, creating and registering it with arguments
    /// 10 and false if it does not exist, then adds the fruit only if it is not already present.
    /// </summary>
    private void AddFruitToUnreachableFruitsMemory(IFruit fruit)
    {
        UnreachableCollectiblesBlackBoxMemoryUnit unreachableFruitsMemoryUnit;
        if (!this.AgentAI.Memory.TryRetrive<UnreachableCollectiblesBlackBoxMemoryUnit>(BlackBoxMemoryUnitIdentifier.UnreachableCollectibles, out unreachableFruitsMemoryUnit))
        {
            unreachableFruitsMemoryUnit = new UnreachableCollectiblesBlackBoxMemoryUnit(10f, false);
            this.AgentAI.Memory.Add(BlackBoxMemoryUnitIdentifier.UnreachableCollectibles, unreachableFruitsMemoryUnit);
        }

        unreachableFruitsMemoryUnit.AddUnique(fruit, true);
    }

    private IFruit GetClosestReachableEatableFruit()
    {
        // Fast path: when the unfiltered closest fruit is this one, it is returned without
        // consulting the unreachable memory or IsEatable.
        IFruit closestFruit = this.SensesAI.CollectiblesMemory.GetClosest(true, true, null) as IFruit;
        if (this.Fruit == closestFruit)
            return closestFruit;

        // The unreachable memory is copied into a list for the filter below. A null list means no
        // such unit exists, and every item passes.
        List<ICollectibleObject> unreachableFruits = null;
        UnreachableCollectiblesBlackBoxMemoryUnit unreachableFruitsMemoryUnit;
        if (this.AgentAI.Memory.TryRetrive<UnreachableCollectiblesBlackBoxMemoryUnit>(BlackBoxMemoryUnitIdentifier.UnreachableCollectibles, out unreachableFruitsMemoryUnit))
        {
            unreachableFruits = unreachableFruitsMemoryUnit.ToList();
        }

        closestFruit = this.SensesAI.CollectiblesMemory.GetClosest(true, true, (item) =>
        {
            if (unreachableFruits == null)
                return true;

            return !unreachableFruits.Contains(item);
        }) as IFruit;

        // An item that is not an IFruit becomes null through "as", and an uneatable fruit also
        // yields null. Since Fruit is never null, either case makes OnUpdate fail.
        if (closestFruit != null && this.EatAI.IsEatable(closestFruit))
            return closestFruit;

        return null;
    }

    /// <summary>
    /// Seconds the fruit has been continuously beyond sight distance.
    /// </summary>
    private float currentMemoryTime;

    private float memoryLifetime = 3f;
}
