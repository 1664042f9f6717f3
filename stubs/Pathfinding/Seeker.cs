// Stand-in for the A* Pathfinding Project's Seeker component and TagMask (the library is not part of this
// program): starts paths for its GameObject and runs each result through the modifiers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pathfinding;

/// <summary>
/// Starts one path at a time; a new StartPath drops the pending one. The result passes through
/// startEndModifier and the MonoModifier components on this GameObject, highest Priority first
/// (startEndModifier first among equals), before the callback gets it.
/// </summary>
public class Seeker : MonoBehaviour
{
    /// <summary>tagsChange becomes the paths' enabledTags.</summary>
    public TagMask traversableTags = new TagMask(-1, -1);
    public StartEndModifier startEndModifier = new StartEndModifier();
    Path path;
    OnPathDelegate callback;

    /// <summary>True when no path is pending.</summary>
    public bool IsDone()
    {
        return path == null || path.state == PathState.Returned;
    }

    public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
    {
        this.callback = callback;
        path = ABPath.Construct(start, end, OnPathComplete);
        path.enabledTags = traversableTags.tagsChange;
        AstarPath.StartPath(path, false);
        return path;
    }

    void OnPathComplete(Path p)
    {
        if (p != path)
        {
            return;
        }
        if (!p.error)
        {
            var modifiers = new List<IPathModifier> { startEndModifier };
            modifiers.AddRange(GetComponents<MonoModifier>());
            ModifierData data = ModifierData.All;
            foreach (IPathModifier modifier in modifiers.OrderByDescending(m => m.Priority))
            {
                ModifierData input = ModifierConverter.Convert(p, data, modifier.input);
                if (input != ModifierData.None)
                {
                    modifier.Apply(p, input);
                    data = modifier.output;
                }
            }
        }
        if (callback != null)
        {
            callback(p);
        }
    }
}

namespace Pathfinding
{
    /// <summary>Tag bit masks: tagsChange is the set of traversable tags.</summary>
    [System.Serializable]
    public class TagMask
    {
        public int tagsChange;

        public TagMask(int change, int set)
        {
            tagsChange = change;
        }

        /// <summary>Copies the values of another TagMask.</summary>
        public void SetValues(object other)
        {
            TagMask mask = (TagMask)other;
            tagsChange = mask.tagsChange;
        }
    }
}
