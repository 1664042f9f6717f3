/*
 * Chases a character by wrapping a GoToBehavior whose destination is a Vector3Character built from
 * the target, so the destination follows the character as it moves. The inner result is returned
 * unchanged. A failure also records the target in the agent's unreachable-characters memory.
 * Ending this behavior ends the inner one.
 */
using System;
using UnityEngine;

public class GoToCharacterBehavior : Behavior
{
    public GoToCharacterBehavior(IAgentAI agentAI, ICharacter target, bool interruptable, bool interruptableByPlayer)
        : base(agentAI, interruptable, interruptableByPlayer)
    {
        if (target == null)
            throw new ArgumentNullException("target");

        this.TargetCharacter = target;

        IVector3 targetCharacterDestination = new Vector3Character(this.TargetCharacter);
        this.GoToBehavior = new GoToBehavior(agentAI, targetCharacterDestination, interruptable, interruptableByPlayer);
        // Arrival counts at 0.1 horizontal units, and 5 is passed on as the inner GoToBehavior's
        // LastPointToTargetValidDistance.
        this.GoToBehavior.LastPointToTargetValidDistance = 5;
        this.GoToBehavior.SuccessfulDistanceFromTarget = 0.1f;
    }

    private ICharacter TargetCharacter { get; set; }

    private GoToBehavior GoToBehavior { get; set; }

    protected override BehaviorResult OnUpdate(float dTime)
    {
        // A destroyed or disabled target fails before the inner behavior runs, and is not marked
        // unreachable.
        if (this.TargetCharacter.IsDestroyed || !this.TargetCharacter.Enabled)
            return BehaviorResult.failed;

        BehaviorResult innerBehaviorResult = this.GoToBehavior.Update(dTime);
        if (innerBehaviorResult == BehaviorResult.failed)
            this.AddCharacterToUnreachable(this.TargetCharacter);

        return innerBehaviorResult;
    }

    protected override void OnEnd()
    {
        this.GoToBehavior.End();
        
        base.OnEnd();
    }

    /// <summary>
    /// The memory unit is created with arguments 5 and false on first use, and the character is
    /// added only if not already present.
    /// </summary>
    private void AddCharacterToUnreachable(ICharacter character)
    {
        UnreachableCharactersBlackBoxMemoryUnit unreachableCharactersMemoryUnit;
        if (!AgentAI.Memory.TryRetrive<UnreachableCharactersBlackBoxMemoryUnit>(BlackBoxMemoryUnitIdentifier.UnreachableCharacters, out unreachableCharactersMemoryUnit))
        {
            unreachableCharactersMemoryUnit = new UnreachableCharactersBlackBoxMemoryUnit(5, false);
            AgentAI.Memory.Add(BlackBoxMemoryUnitIdentifier.UnreachableCharacters, unreachableCharactersMemoryUnit);
        }

        unreachableCharactersMemoryUnit.AddUnique(character, true);
    }
}
