// Stand-in for the A* Pathfinding Project's path modifiers (the library is not part of this program): the
// MonoModifier and PathModifier bases, StartEndModifier and ModifierConverter.
using UnityEngine;
using Pathfinding;

/// <summary>Puts the path's ends at the requested start and end points (moved into the end nodes' cells).</summary>
[System.Serializable]
public class StartEndModifier : PathModifier
{
    public override ModifierData input
    {
        get { return ModifierData.Vector; }
    }

    public override ModifierData output
    {
        get { return ModifierData.VectorPath; }
    }

    public override void Apply(Path p, ModifierData source)
    {
        ABPath ab = p as ABPath;
        if (ab == null || p.vectorPath.Count == 0)
        {
            return;
        }
        if (p.vectorPath.Count == 1)
        {
            p.vectorPath.Add(ab.endPoint);
        }
        p.vectorPath[0] = ab.startPoint;
        p.vectorPath[p.vectorPath.Count - 1] = ab.endPoint;
    }
}

namespace Pathfinding
{
    /// <summary>A modifier component; the Seeker on the same GameObject applies it.</summary>
    public abstract class MonoModifier : MonoBehaviour, IPathModifier
    {
        public int Priority { get; set; }
        public abstract ModifierData input { get; }
        public abstract ModifierData output { get; }

        public abstract void Apply(Path p, ModifierData source);

        public virtual void ApplyOriginal(Path p)
        {
        }

        public virtual void PreProcess(Path p)
        {
        }
    }

    /// <summary>A modifier object, applied by whoever holds it.</summary>
    [System.Serializable]
    public abstract class PathModifier : IPathModifier
    {
        public int Priority { get; set; }
        public abstract ModifierData input { get; }
        public abstract ModifierData output { get; }

        public abstract void Apply(Path p, ModifierData source);

        public virtual void ApplyOriginal(Path p)
        {
        }

        public virtual void PreProcess(Path p)
        {
        }
    }

    public static class ModifierConverter
    {
        /// <summary>
        /// Makes the path data that output asks for available from what input says is there: the kinds
        /// both share, or a vector path rebuilt from the nodes. Returns None when neither works.
        /// </summary>
        public static ModifierData Convert(Path p, ModifierData input, ModifierData output)
        {
            if ((input & output) != 0)
            {
                return input & output;
            }
            if ((input & (ModifierData.Nodes | ModifierData.Original)) == 0 || (output & ModifierData.Vector) == 0)
            {
                return ModifierData.None;
            }
            p.vectorPath.Clear();
            foreach (GraphNode node in p.path)
            {
                p.vectorPath.Add((Vector3)node.position);
            }
            return output & ModifierData.Vector;
        }
    }
}
