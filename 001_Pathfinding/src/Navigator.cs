/*
 * Moves an agent toward a target, choosing on each update between walking straight at the target
 * and following a computed path. The straight line is rechecked on a timer by a grid test from the
 * agent's root, then by two short probes from its left and right edges. If the line fails or the
 * target is occluded, it switches to the path returned by the movement AI's Goto. Update returns
 * false when the target is gone or the path's end is judged unusable, and true otherwise,
 * including when stopped or arrived. Setting IsStopped to true halts movement and drops both
 * modes. CalculatePathDistanceToTarget reports distance for whichever mode is active.
 */
using System;
using UnityEngine;
using Pathfinding;

public class Navigator
{
    /// <summary>
    /// Interval between straight-line checks, in the same units as dTime.
    /// </summary>
    private const float TIME_TO_CHECK_STRAIGHT_PATH = .5f;
    
    private bool isStraightPathSet;
    private IFollowPathState followPathState;
    
    /// <summary>
    /// Starting at 0 makes the first Update run the check immediately.
    /// </summary>
    private float timeLeftToCheckStraightPath = 0;

    /// <summary>
    /// Throws when agent or target is null, or when the agent does not also implement IMovementAI.
    /// </summary>
    public Navigator( IAgentAI agent, IVector3 target ) {        
        if( agent == null ) {
            throw new NullReferenceException("agent");
        }       
        this.AgentAI = agent;
        if( target == null ) {
            throw new NullReferenceException("target");
        }
        this.Target = target;        
        this.MovementAI = this.AgentAI as IMovementAI;
        if( this.MovementAI == null ) {
            throw new GameException("agent is not of type IMovementAI");
        }
        
        this.IsStopped = new ValueObject<bool>( this, false );
        this.IsStopped.ValueChanged += IsStopped_ValueChanged;
    }

    /// <summary>
    /// Clears movement when the value changes to true.
    /// </summary>
    private void IsStopped_ValueChanged( object sender, ValueChangedEventArgs<bool> args ) {
        if( args.Value ) {
            this.MovementAI.StopMovement();            
            this.followPathState = null;
            this.isStraightPathSet = false;
        }
    }

    public IVector3 Target  { get; protected set; }
    
    public IAgentAI AgentAI  { get; protected set; }

    /// <summary>
    /// True in straight mode at once, and in path mode only after the path has been calculated.
    /// </summary>
    public bool IsReady  {
        get {
            if( this.isStraightPathSet || 
                ( this.followPathState != null && this.followPathState.PathCalculated ) ) {
                return true;
            }
            return false;
        }
    }

    private IMovementAI MovementAI { get; set; }

    public IValueObject<bool> IsStopped  { get; protected set; }
    
    public bool Update( float dTime ) {
        return Update( dTime, null, null, false ); 
    }

    public bool Update( float dTime, Func<Vector3, bool> isLastPointOnPathValidDelegate ) {
        return Update( dTime, isLastPointOnPathValidDelegate, null, false ); 
    }

    /// <summary>
    /// A path end counts as valid when it lies within the given distance of an available target,
    /// e.g. limit 2 with the end 1.5 away passes.
    /// </summary>
    public bool Update( float dTime, float lastPointToTargetValidDistance ) {
        return Update( dTime, (lastPoint) => {
            if( !this.Target.IsAvailable ) {
                return false;
            }
            return (this.Target.Vector3 - lastPoint).magnitude <= lastPointToTargetValidDistance;
        }, null, false ); 
    }

    /// <summary>
    /// Also treats the target as reached once the agent is within distanceFromTargetToKeep of it.
    /// </summary>
    public bool Update( float dTime, float lastPointToTargetValidDistance, float distanceFromTargetToKeep, bool isTargetOccluded ) {
        return Update( dTime, (lastPoint) => {
            if( !this.Target.IsAvailable ) {
                return false;
            }
            return (this.Target.Vector3 - lastPoint).magnitude <= lastPointToTargetValidDistance;
        }, 
            (distanceToTarget) => {
                return distanceFromTargetToKeep >= distanceToTarget;
            }, 
            isTargetOccluded
        ); 
    }
   
    public bool Update( float dTime, Func<Vector3,bool> isLastPointOnPathValidDelegate, Func<float,bool> distanceToTargetReachedDelegate,
                        bool isTargetOccluded ) {
        // A stopped navigator reports success without moving.
        if( this.IsStopped.Value ) {
            return true;
        }

        // Losing the target clears both modes and stops movement, and is the only case that fails
        // before any path result.
        if( !this.Target.IsAvailable ) {
            this.isStraightPathSet = false;
            this.followPathState = null;
            this.MovementAI.StopMovement();
            return false;
        }

        Vector3 targetPosition = this.Target.Vector3;
        Transform characterRootTranform = this.AgentAI.Character.AgentRoot.transform;
        Vector3 characterRootPosition = characterRootTranform.position;

        var distanceToTarget = ( targetPosition - characterRootPosition ).magnitude;
        // Without a delegate, arrival depends only on TargetDistanceError.
        bool targetInDkmAutoAttackDistance = null == distanceToTargetReachedDelegate ? false : distanceToTargetReachedDelegate( distanceToTarget );

        // && binds tighter than ||, so being within TargetDistanceError counts as arrival even
        // when the target is occluded; the keep-distance rule needs a clear view.
        if( !isTargetOccluded && targetInDkmAutoAttackDistance || distanceToTarget <= this.MovementAI.LocomotionData.TargetDistanceError ) {            
            this.isStraightPathSet = false;
            this.followPathState = null;
            this.MovementAI.RotateToTarget( this.Target );
            return true;
        }

        // Between timed checks the previous straight-line decision is reused.
        bool isStraightLineValid = this.isStraightPathSet;

        timeLeftToCheckStraightPath -= dTime;

        if( timeLeftToCheckStraightPath <= 0f ) {
            // Adding the interval rather than resetting it keeps the cadence steady, e.g. 0.1 left
            // minus dTime 0.3 gives -0.2, then 0.3.
            timeLeftToCheckStraightPath += TIME_TO_CHECK_STRAIGHT_PATH; 

            var checkResult = MovementUtils.CheckStraightPathValidity( characterRootPosition, targetPosition, this.MovementAI.PathfindingTags );
            isStraightLineValid = checkResult.IsStraightLineValid;

            if( isStraightLineValid && null != isLastPointOnPathValidDelegate && checkResult.IsLastValidCellValid &&
                isLastPointOnPathValidDelegate( checkResult.LastValidPointOnCell ) ) {
                isStraightLineValid = true;
            }                                 
        }

        isStraightLineValid &= !isTargetOccluded;

        if( isStraightLineValid ) {
            // Probes one-unit segments from points half the agent's thickness to each side, each
            // aimed at the target, so the agent's width must fit at least at the start of the
            // line.
            float halfThickness = this.MovementAI.Thickness * 0.5f;
            
            Vector3 rightVecN = characterRootTranform.right;
            
            Vector3 rightPoint = characterRootPosition + rightVecN * halfThickness;
            Vector3 leftPoint = characterRootPosition - rightVecN * halfThickness;

            Vector3 leftToTargetN = ( targetPosition - leftPoint ).normalized;
            Vector3 rightToTargetN = ( targetPosition - rightPoint ).normalized;

            var res1 = MovementUtils.CheckStraightPathValidity( rightPoint, rightPoint + rightToTargetN, this.MovementAI.PathfindingTags );
            isStraightLineValid = res1.IsStraightLineValid;

            if( isStraightLineValid ) {
                var res2 = MovementUtils.CheckStraightPathValidity( leftPoint, leftPoint + leftToTargetN, this.MovementAI.PathfindingTags );
                isStraightLineValid = res2.IsStraightLineValid;
            }                          
        }  

        // Switching to straight mode stops any path movement and sets the movement target only
        // once.
        if( isStraightLineValid ) {
            if( this.followPathState != null ) {
                this.followPathState = null;
                this.MovementAI.StopMovement();                
            }

            if( !this.isStraightPathSet ) {
                this.isStraightPathSet = true;
                this.MovementAI.SetMovementTarget( this.Target, true );
            }           
        } else {            
            if( this.isStraightPathSet ) {
                this.isStraightPathSet = false;
                this.MovementAI.StopMovement();
            }

            // The first call in path mode only requests a path and returns true. Later calls
            // return the delegate's verdict on the last point or exact reachability; with a
            // delegate but no last point available, they fall through to true.
            if( this.followPathState == null ) {
                this.followPathState = this.MovementAI.Goto( this.Target );
            } else if( this.followPathState.PathCalculated ) {
                if( null != isLastPointOnPathValidDelegate ) {
                    if( this.followPathState.IsLastPointAvailable() ) {
                        return isLastPointOnPathValidDelegate( this.followPathState.LastPoint() ); 
                    }
                } else {
                    return this.followPathState.IsExactDestinationReachable;
                }               
            }
        }
        return true;
    }

    /// <summary>
    /// Straight mode gives the Euclidean distance from Character.Position, not the root transform,
    /// and path mode gives the total path length once it is computed. Otherwise it returns false
    /// with distance left at infinity.
    /// </summary>
    public bool CalculatePathDistanceToTarget( out float distance ) {
        distance = float.PositiveInfinity;

        if( this.isStraightPathSet ) {
            if( !this.Target.IsAvailable ) {
                return false;
            }
            distance = ( this.AgentAI.Character.Position - this.Target.Vector3 ).magnitude;
            return true;
        } else  if( this.followPathState != null ) {
            if( !this.followPathState.PathCalculated ) {
                return false;
            }
            distance = this.followPathState.TotalPathLength.Value;
            return true;
        }            
        return false;
    }
}
