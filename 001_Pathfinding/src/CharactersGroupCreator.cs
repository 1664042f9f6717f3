/*
 * Builds character groups from nearby characters and recruits extra members by path reachability.
 * CreateGroup collects distinct characters within range that pass the target predicates, sorts
 * them by distance and joins them through their group sockets, so the closest becomes leader.
 * AddClosestPossibleMember starts pathfinding from every eligible ungrouped character to the
 * leader's position and, once all results are ready, adds the first one in the returned list that
 * is still eligible and whose path ends within 0.5 of that position.
 */
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

[System.Serializable]
public class CharactersGroupCreator
{
    public float range;
    public LayerMask targetLayer;
    public CharacterPredicatesCollection targets;
    public bool interruptableByPlayerOnly = true;

    public CharactersGroup CreateGroup(Vector3 position)
    {
        var charList = new List<ICharacter>();

        var col = PhysicsUtils.OverlapSphereFix(position, range, targetLayer.value);

        for (int i = 0; i < col.Length; i++)
        {
            var charComp = ObjectUtils.FindComponentUp<ICharacterComponent>(col[i].transform);

            if (charComp != null && charComp.Character != null && !(charComp.Character.IsDestroyed))
            {
                var character = charComp.Character;

                // With interruptableByPlayerOnly set, characters busy with a behavior the player
                // cannot interrupt are skipped; characters with no behavior still qualify.
                if (interruptableByPlayerOnly && character.AgentAI.Behavior != null && !character.AgentAI.Behavior.InterruptableByPlayer)
                    continue;

                // A character with several colliders is met more than once, hence the Contains
                // check.
                if (!charList.Contains(character) && targets.Result(character))
                {
                    charList.Add(character);
                }
            }
        }

        if (charList.Count > 0)
        {
            // Keyed by squared distance, which orders the same as distance; equal distances are
            // kept as duplicates.
            var sortedList = new SortedListWithDuplicates<float, ICharacter>();

            foreach (var c in charList)
            {
                sortedList.Add(new KeyValuePair<float, ICharacter>((c.Position - position).sqrMagnitude, c));
            }

            var grp = new CharactersGroup();

            foreach (var orderedChar in sortedList.Values)
            {
                orderedChar.Group.CharactersGroup = grp;
            }

            return grp;
        }

        return null;
    }

    public void AddClosestPossibleMember(CharactersGroup group)
    {
        if (group == null)
            throw new System.ArgumentNullException("group");

        var list = GameRoot.Instance.ObjectsManager.CharactersManager.GetCharacters(
                (obj) => IsCharacterValidForGroup(obj));

        if (list.Count > 0)
        {
            var driver = new PathFindersCollection<ICharacter>(null);
            // The group travels with the driver so the shared ready handler can find it.
            driver.Data = group;

            foreach (var character in list)
            {
                driver.Add(character, new Vector3Character(character, false), new Vector3Wrapper(group.Leader.Position), character.CharacterModel.PathfindingTags);
            }

            driver.IsReady.ValueChanged += PathFindersCollection_IsReady_ValueChanged;
            driver.Start();
        }
    }

    private bool IsCharacterValidForGroup(ICharacter character)
    {
        return (character.Enabled && !(character.Group.IsGroupMember) && targets.Result(character));
    }

    private void PathFindersCollection_IsReady_ValueChanged(object sender, ValueChangedEventArgs<bool> e)
    {
        if (!e.Value)
        {
            // The handler is detached on the first ready signal, so a change to false is treated
            // as an error.
            throw new GameException("You should not be there. It should be ditched after first IsReady.");
        }

        var driver = (sender as IValueObject<bool>).Owner as PathFindersCollection<ICharacter>;
        driver.IsReady.ValueChanged -= PathFindersCollection_IsReady_ValueChanged;

        var group = driver.Data as CharactersGroup;

        // The group may have emptied while the paths were computed.
        if (group.MemebrsCount == 0)
            return;

        var results = driver.GetResults(true);

        if (results.Count == 0)
            return;

        for (int i = 0; i < results.Count; i++)
        {
            var res = results[i];
            var character = res.Key;

            // Rechecked because the character may have joined another group or been disabled
            // meanwhile.
            if (IsCharacterValidForGroup(character) && res.PathFinder.IsLastPointAvailable())
            {
                if ((res.PathFinder.LastPoint() - res.PathFinder.BaseEnd).magnitude < 0.5f)
                {
                    character.Group.CharactersGroup = group;

                    // At most one member is added per call.
                    return;
                }
            }
        }
    }
}
