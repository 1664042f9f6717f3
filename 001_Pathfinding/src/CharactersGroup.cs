/*
 * Keeps an ordered set of characters that act as one group, with the first member as leader.
 * Joining makes a character non-autonomous and clears its behavior; it leaves again when
 * destroyed, when its AI turns autonomous, or through RemoveMember, which hands autonomy back.
 * Prey memories are pooled, so a character or position one member senses is added to every member.
 * Formation slots are laid out in rings around a point by member order, and
 * CalculatePositionInFormationWorld shortens a slot to what a straight walkable path reaches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharactersGroup
{
    public CharactersGroup()
    {
        Members = new ConsciousCollection<ICharacter>();
        Members.CollectionChanged += Members_CollectionChanged;
    }

    public event EventHandler<ValueChangedEventArgs<ICharacter>> LeaderChanged;
    public event EventHandler<CollectionChangedEventArgs> MembersCollectionChanged;

    public ICharacter Leader
    {
        // Index 0 is the leader, so SetLeader or removing the first member changes it.
        get { return MemebrsCount == 0 ? null : Members[0]; }
    }

    public int MemebrsCount
    {
        get { return Members.Count; }
    }

    private ConsciousCollection<ICharacter> Members
    {
        get;
        set;
    }

    /// <summary>
    /// Guards against re-entry: while a sensed prey is copied to every member, the memory events
    /// this causes must not start another copy round.
    /// </summary>
    private bool IsInStateOfSharingThePreys
    {
        get;
        set;
    }

    private void Members_CollectionChanged(object sender, CollectionChangedEventArgs<ICharacter> e)
    {
        var character = e.Item;
        ISensesAI sensesAI;

        switch (e.CollectionChangeType)
        {
            case CollectionChangeType.Added:
                character.Destroyed += Character_Destroyed;
                // Subscribed before autonomy is forced off; the handler reacts only to true, so
                // this false write does not remove the new member.
                character.AgentAI.IsAutonomous.ValueChanged += Character_IsAutonomous_ValueChanged;
                character.AgentAI.IsAutonomous.Value = false;
                sensesAI = character.AgentAI as ISensesAI;

                if (sensesAI != null)
                    sensesAI.PreysMemory.Collection_Changed += PreysMemoryCollection_Changed;

                // AddClosestPossibleMember must not perform any behavior change unless the char is non-autonomous and he has something to do
                // if he doesn't have thing to do, he need to stay in scene
                character.AgentAI.Behavior = null;
                break;

            case CollectionChangeType.Removed:
                character.Destroyed -= Character_Destroyed;
                character.AgentAI.IsAutonomous.ValueChanged -= Character_IsAutonomous_ValueChanged;
                sensesAI = character.AgentAI as ISensesAI;

                if (sensesAI != null)
                    sensesAI.PreysMemory.Collection_Changed -= PreysMemoryCollection_Changed;

                break;
        }

        if (MembersCollectionChanged != null)
            MembersCollectionChanged(this, e);
    }

    private void PreysMemoryCollection_Changed(object sender, CollectionChangedEventArgs<IMemoryUnitAboutSensedObject> e)
    {
        // Each AddCharacter or AddPosition below may raise this handler again from another
        // member's memory; the flag returns those calls early.
        if (IsInStateOfSharingThePreys)
            return;

        var newCharacter = e.Item.Object as ICharacter;
        var newPos = e.Item.Object as IVector3;

        if (newCharacter == null && newPos == null)
            return;

        IsInStateOfSharingThePreys = true;

        switch (e.CollectionChangeType)
        {
            // Only additions are shared; a prey dropped by one member stays in the others'
            // memories.
            case CollectionChangeType.Added:
                {
                    foreach (var member in Members)
                    {
                        var memberSensesAI = member.AgentAI as ISensesAI;

                        if (memberSensesAI != null)
                        {
                            if (newCharacter != null)
                                memberSensesAI.PreysMemory.AddCharacter(newCharacter);

                            if (newPos != null)
                                memberSensesAI.PreysMemory.AddPosition(newPos);
                        }
                    }
                }
                break;
        }

        IsInStateOfSharingThePreys = false;
    }

    private void Character_IsAutonomous_ValueChanged(object sender, ValueChangedEventArgs<bool> e)
    {
        // A member whose AI becomes autonomous again leaves the group; a change to false is
        // ignored.
        if (e.Value)
        {
            var agentAI = (sender as IValueObject<bool>).Owner as IAgentAI;

            if (agentAI != null)
            {
                RemoveMember(agentAI.Character);
            }
        }
    }

    private void Character_Destroyed(object sender, EventArgs e)
    {
        // Removes straight from the collection, so unlike RemoveMember it raises no LeaderChanged
        // and does not restore autonomy.
        Members.Remove(sender as ICharacter);
    }

    public bool AddUniqeMember(ICharacter character)
    {
        if (character == null)
            throw new System.ArgumentNullException("character");

        if (!Members.Contains(character))
        {
            Members.Add(character);

            // LeaderChanged fires here only when the group goes from empty to one member.
            if (Members.Count == 1 && LeaderChanged != null)
            {
                LeaderChanged(this, new ValueChangedEventArgs<ICharacter>(Leader));
            }

            return true;
        }

        return false;
    }

    public bool RemoveMember(ICharacter character)
    {
        // Captured before removal, because afterwards Leader already names the next member, or
        // null when the group is now empty.
        var characterWasLeader = false;
        if (character == Leader)
            characterWasLeader = true;

        var res = Members.Remove(character);

        if (characterWasLeader && LeaderChanged != null)
        {
            LeaderChanged(this, new ValueChangedEventArgs<ICharacter>(Leader));
        }

        // Hands control back to the character's own AI unless it is destroyed; character must not
        // be null.
        if (!character.IsDestroyed)
            character.AgentAI.IsAutonomous.Value = true;

        return res;
    }

    public void Disband()
    {
        var mems = GetMembers();

        // Removing the leader last means LeaderChanged fires once, with null, instead of each time
        // a new member moves to the front.
        System.Array.Reverse(mems);

        foreach (var mem in mems)
        {
            RemoveMember(mem);
        }
    }

    public ICharacter[] GetMembers()
    {
        return Members.ToArray();
    }

    public bool SetLeader(ICharacter character)
    {
        var characterIndex = Members.FindIndex(character);

        if (characterIndex < 0)
            return false;

        //check if already leader

        if (characterIndex == 0) //already leader
            return true;

        Members.RelocateItem(characterIndex, 0);

        if (LeaderChanged != null)
        {
            LeaderChanged(this, new ValueChangedEventArgs<ICharacter>(Leader));
        }

        return true;
    }

    public void ForeachMember(bool includeLeader, Action<ICharacter> action)
    {
        if (action == null)
            throw new System.ArgumentNullException("action");

        // Starting at 1 leaves out the leader.
        var begIndex = (includeLeader ? 0 : 1);

        for (int i = begIndex; i < Members.Count; i++)
        {
            action(Members[i]);
        }
    }

    public bool CalculatePositionInFormationWorld(Vector3 formationPosition, ICharacter character, out Vector3 targetPosition)
    {
        if (character == null)
            throw new ArgumentNullException();

        var index = Members.IndexOf(character);

        if (index < 0)
        {
            targetPosition = formationPosition;

            return false;
        }

        return CalculatePositionInFormationWorld(
                formationPosition,
                index,
                character.CharacterModel.PathfindingTags,
                out targetPosition);
    }

    public bool CalculatePositionInFormationWorld(Vector3 formationPosition, int characterNumber, UInt32 pathfindingTags, out Vector3 targetPosition)
    {
        var offset = GetPositionInFormation(characterNumber);

        // Walks the grid along a straight line from the formation point to the slot, for the given
        // pathfinding tags.
        var checkResult = MovementUtils.CheckStraightPathValidity(formationPosition, formationPosition + offset, pathfindingTags);

        if (!checkResult.IsLastValidCellValid)
        {
            targetPosition = formationPosition;

            return false;
        }

        targetPosition = checkResult.LastValidPointOnCell;

        // When the straight line is blocked partway, the point is pulled 0.5 back towards the
        // formation point: a last valid point 2 units away ends 1.5 units away, and one 0.5 or
        // closer collapses onto the formation point.
        if (!checkResult.IsStraightLineValid)
        {
            var xForm = targetPosition - formationPosition;

            var curMag = xForm.magnitude;

            if (curMag > 0.5f)
            {
                xForm = xForm * (curMag - 0.5f) / curMag;

                targetPosition = formationPosition + xForm;
            }
            else
            {
                targetPosition = formationPosition;
            }
        }

        return true;
    }

    public Vector3 GetPositionInFormation(int characterNumber)
    {
        return GetPositionInFormation(1, 1, characterNumber);
    }

    public bool GetPositionInFormation(ICharacter character, out Vector3 relativePosition)
    {
        var characterNumber = Members.IndexOf(character);

        if (characterNumber < 0)
        {
            relativePosition = Vector3.zero;

            return false;
        }

        relativePosition = GetPositionInFormation(1, 1, characterNumber);

        return true;
    }

    /// <summary>
    /// Slot 0 is the center; ring n has radius n times distanceBetweenRings and floor(2*pi*radius /
    /// distanceBetweenCharacters) spots, so with both at 1 the rings hold 6, 12 and 18 slots after
    /// the center.
    /// </summary>
    private Vector3 GetPositionInFormation(float distanceBetweenRings, float distanceBetweenCharacters, int characterNumber)
    {
        if (characterNumber == 0)
            return Vector3.zero;

        var ringNumber = 1;
        var reservedSpotsCount = 1;

        while (true)
        {
            var ringRad = distanceBetweenRings * ringNumber;
            var circumf = Mathf.PI * 2 * ringRad;
            var spotsAmount = Mathf.FloorToInt(circumf / distanceBetweenCharacters);

            if (reservedSpotsCount + spotsAmount > characterNumber)
            {
                //this is our ring

                var charactersInRing = Mathf.Min(MemebrsCount - reservedSpotsCount, spotsAmount);

                // Slots are spread evenly over the members that fit in this ring, in integer
                // degrees, so positions shift as members join or leave: with 4 members, slot 3 is
                // in ring 1 among min(3, 6) = 3, at (3-1)*360/3 = 240 degrees about the up axis
                // from forward.
                var angle = (characterNumber - reservedSpotsCount) * 360 / charactersInRing;
                var relativePos = Quaternion.AngleAxis(angle, Vector3.up) * (Vector3.forward * ringRad);

                return relativePos;
            }
            else
            {
                //go to next ring

                reservedSpotsCount += spotsAmount;
                ringNumber++;
            }
        }
    }
}
