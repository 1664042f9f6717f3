/*
 * Sends the agent to the closest structure of type T, measured by path length. A
 * PathsToStructuresFinder is created on the first update and started once to compute paths to
 * valid structures. When its paths are ready, the closest structure that passes the path check
 * becomes DestinationStructure, and a Navigator heads for its destination point. Structures
 * excluded by the finder or by the selection, and a placed destination the Navigator fails on, go
 * into the agent's memory unit of type U under the given identifier. Each check can be replaced
 * through a public delegate; otherwise the built-in default runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoToClosestStructureBehavior<T, U> : Behavior where T : IStructure
                                                     where U : UnreachableStructureBlackBoxMemoryUnit<T>, new()
{
    public GoToClosestStructureBehavior(IAgentAI agentAI, BlackBoxMemoryUnitIdentifier memoryUnitIdentifier, bool interruptable, bool interruptableByPlayer) :
        base(agentAI, interruptable, interruptableByPlayer)
    {
        this.MemoryUnitIdentifier = memoryUnitIdentifier;

        this.MovementAI = agentAI as IMovementAI;

        if (this.MovementAI == null)
            throw new GameException("'agentAI' is not of type IMovementAI");
    }

    /// <summary>
    /// Set once the finder has been started, so it is not started again while results are pending
    /// or after they are used.
    /// </summary>
    private bool searchingStructures;

    private IMovementAI MovementAI { get; set; }

    private IFollowPathState FollowPathState { get; set; }

    private PathsToStructuresFinder<T> PathsToStructuresFinder { get; set; }

    public T DestinationStructure { get; protected set; }

    private BlackBoxMemoryUnitIdentifier MemoryUnitIdentifier { get; set; }

    public Func<T, bool> IsStructureValidTargetDelegate { get; set; }

    public Func<PathFinder, T, bool> IsPathToStructureValidDelegate { get; set; }

    public Func<Vector3, T, bool> IsCurrentPathToStructureLastPointValidDelegate { get; set; }

    public Func<T, IVector3> GetDestinationPointDelegate { get; set; }

    private Navigator Navigator { get; set; }

    protected override void OnEnd()
    {
        if (this.Navigator!=null)
            this.Navigator.IsStopped.Value = true;
        
        if (this.PathsToStructuresFinder != null)
            this.PathsToStructuresFinder.Destroy();
    }

    protected override BehaviorResult OnUpdate(float dTime)
    {
        this.MovementAI.MovementType = MovementType.Walking;
        
        #region Setup

        // The finder locates structures by the same destination point the Navigator will use, so
        // the path checks and the movement agree.
        if (this.PathsToStructuresFinder == null)
        {
            this.PathsToStructuresFinder = new PathsToStructuresFinder<T>(AgentAI.Character, GameRoot.Instance.StructuresCollection);
            this.PathsToStructuresFinder.StructurePointDelegate = this.GetStructureRealPoint;
        }

        #endregion

        #region Check structure

        // A chosen structure that becomes invalid, for example destroyed, fails the behavior
        // rather than prompting a new choice.
        if (this.DestinationStructure != null && !this.OnIsStructureValidTarget(this.DestinationStructure))
        {
            return BehaviorResult.failed;
        }

        #endregion

        #region Find Structures

        // Whatever Start puts into excludedStructures is stored as unreachable right away.
        if (!this.searchingStructures && !this.PathsToStructuresFinder.PathsCalculated && !this.PathsToStructuresFinder.IsCalculatingPaths)
        {
            List<T> excludedStructures = new List<T>();

            this.PathsToStructuresFinder.Start(this.OnIsStructureValidTarget, excludedStructures);
            this.searchingStructures = true;

            this.AddStructuresToUnreachable(excludedStructures);
        }

        #endregion
        
        #region Calculate

        // The Navigator checks its path's last point with
        // OnIsCurrentPathToStructureLastPointValid. On failure, a destroyed structure simply
        // fails, while a structure still placed is also remembered as unreachable.
        if (this.Navigator != null && !this.Navigator.Update(dTime, (lastPoint) => OnIsCurrentPathToStructureLastPointValid(lastPoint, this.DestinationStructure)))
        {
            if (!this.DestinationStructure.IsDestroyed)
            {
                if (this.DestinationStructure.IsPlaced)
                    this.AddStructureToUnreachable(this.DestinationStructure);
            }

            return BehaviorResult.failed;
        }

        else if (this.DestinationStructure == null && this.PathsToStructuresFinder.PathsCalculated)
        {
            // Runs once the paths are ready and no destination has been chosen. A null choice
            // fails; otherwise a Navigator is created, and it is first updated on the next update.
            List<T> excludedStructures = new List<T>();

            this.DestinationStructure = this.PathsToStructuresFinder.GetCurrentClosestByPathStructure(this.OnIsPathToStructureValid, excludedStructures);
            
            this.AddStructuresToUnreachable(excludedStructures);

            if (this.DestinationStructure == null)
                return BehaviorResult.failed;

            this.Navigator = new Navigator(this.AgentAI, this.GetDestinationPoint(this.DestinationStructure));
        }

        // Completion uses TargetDistanceError on the flattened offset. With an error of 0.5, an
        // offset of (0.3, 2, 0.4) has length 0.5 and completes.
        if (this.Navigator != null && this.Navigator.Target.IsAvailable)
        {
            if (Vector3.Scale(this.AgentAI.Character.Position - this.Navigator.Target.Vector3, new Vector3(1, 0, 1)).magnitude <=
                this.MovementAI.LocomotionData.TargetDistanceError)
                return BehaviorResult.completed;
        }

        #endregion

        return BehaviorResult.running;
    }

    /// <summary>
    /// Destroyed structures are rejected before the delegate runs, so the delegate never sees them.
    /// </summary>
    private bool OnIsStructureValidTarget(T structure)
    {
        if (structure.IsDestroyed)
            return false;

        if (this.IsStructureValidTargetDelegate != null)
            return this.IsStructureValidTargetDelegate(structure);

        return this.IsStructureValidTarget(structure);
    }

    public bool IsStructureValidTarget(T structure)
    {
        return true;
    }

    private bool OnIsPathToStructureValid(PathFinder pathFinder, T structure)
    {
        if (this.IsPathToStructureValidDelegate != null)
            return this.IsPathToStructureValidDelegate(pathFinder, structure);

        return this.IsPathToStructureValid(pathFinder, structure);
    }
    /// <summary>
    /// Default path check: the path needs an available last point and must reach the exact
    /// destination.
    /// </summary>
    public bool IsPathToStructureValid(PathFinder pathFinder, T strucutre)
    {
        if (!pathFinder.IsLastPointAvailable())
            return false;

        if (!pathFinder.IsExactDestinationReachable)
            return false;

        return true;
    }
    private bool OnIsCurrentPathToStructureLastPointValid(Vector3 lastPoint, T structure)
    {
        if (this.IsCurrentPathToStructureLastPointValidDelegate!=null)
             return this.IsCurrentPathToStructureLastPointValidDelegate(lastPoint, structure);

        return this.IsCurrentPathToStructureLastPointValid(lastPoint, structure);
    }
    /// <summary>
    /// The default check requires the last point to match the destination point on x and z. Unity's
    /// Vector3 equality only tolerates a squared difference of about 1e-10, so almost any
    /// horizontal offset makes it false.
    /// </summary>
    public bool IsCurrentPathToStructureLastPointValid(Vector3 lastPoint, T structure)
    {
        return Vector3.zero == Vector3.Scale(this.GetStructureRealPoint(structure) - lastPoint, new Vector3(1, 0, 1));
    }

    public Vector3 GetStructureRealPoint(T structure)
    {
        return this.GetDestinationPoint(structure).Vector3;
    }

    public IVector3 GetDestinationPoint(T structure)
    {
        // A delegate replaces the default point, which follows the structure's Transform.
        // GetStructureRealPoint reads its Vector3 at call time.
        if(this.GetDestinationPointDelegate!=null)
            return this.GetDestinationPointDelegate(structure); 

        return OnGetDestinationPoint(structure);
    }
    private IVector3 OnGetDestinationPoint(T structure)
    {
        return new Vector3Transform(structure.Transform);
    }
    /// <summary>
    /// Creates the memory unit on first use with BaseLifetime 10 and DestroyWhenEmpty off, so an
    /// emptied unit stays registered, then adds only structures not already present.
    /// </summary>
    private void AddStructuresToUnreachable(IEnumerable<T> structures)
    {
        U unreachableStructures;
        if (!this.AgentAI.Memory.TryRetrive<U>(this.MemoryUnitIdentifier, out unreachableStructures))
        {
            unreachableStructures = new U();
            unreachableStructures.DestroyWhenEmpty = false;
            unreachableStructures.BaseLifetime = 10;
            this.AgentAI.Memory.Add(this.MemoryUnitIdentifier, unreachableStructures);
        }

        unreachableStructures.AddUniqueRange(structures, true);
    }
    private void AddStructureToUnreachable(T structure)
    {
        U unreachableStructures;
        if (!this.AgentAI.Memory.TryRetrive<U>(this.MemoryUnitIdentifier, out unreachableStructures))
        {
            unreachableStructures = new U();
            unreachableStructures.DestroyWhenEmpty = false;
            unreachableStructures.BaseLifetime = 10;
            this.AgentAI.Memory.Add(this.MemoryUnitIdentifier, unreachableStructures);
        }

        unreachableStructures.AddUnique(structure, true);
    }

    public override string ToString()
    {
        // Appends the agent root's Unity instance ID to the type name, so instances on different
        // agents get different strings.
        string name = base.GetType().Name + this.AgentAI.Character.AgentRoot.GetInstanceID();
        return name;
    }
}
