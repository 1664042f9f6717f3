using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

/// <summary>
/// Handles target updating and passing path waypoints to the Locomotion so it goes where it needs to.
/// </summary>
[RequireComponent (typeof(Seeker))]
public class FollowPathComponent : MonoBehaviour {
    /** Draws detailed gizmos constantly in the scene view */
    public bool drawGizmos = false;
    protected Seeker seeker;
    protected Transform tr;
    /// <summary>
    /// Index into path of the waypoint currently being steered to.
    /// </summary>
    protected int pathIndex;
    protected List<Vector3> path;
    public float repathRate = 0.1f;
    public float pickNextWaypointDistance = 1;

    /** Waypoints are considered reached when the agent is within this distance to them */
    public float targetReached = 0.2f;

    public bool canSearch = true;
    public bool canMove = true;
    protected float lastPathSearch = -9999;
    
    public IVector3 Target {
        get; protected set;
    }
    public Locomotion Locomotion {
        get;
        set;
    }

    public void Start () {
        tr = transform;
        seeker = GetComponent<Seeker>();
        // Random.value is in [0,1], so first searches are spread over one repathRate and agents
        // don't all search on the same frame.
        StartCoroutine (FirstRepath(Random.value*repathRate));
    }

    public IEnumerator FirstRepath ( float time ) {
        yield return new WaitForSeconds (time);
        Repath ();
    }

    public void OnPathComplete( Path p ) {

        
        Debug.Log("Path completed");
        
        // The repath loop is rescheduled before the error check, so a failed search is retried.
        StartCoroutine (WaitToRepath());
        if (p.error) {
            return;
        }

        path = p.vectorPath;

        // Resumes at the end of the segment nearest the agent, so a fresh path does not send it
        // back to the start. With fewer than two points the loop is skipped and pathIndex keeps
        // its old value.
        float dist, nearestDist = float.PositiveInfinity;
        int previousIterCount = 0;

        for ( int i = 0; i < path.Count-1; i++ ) {
            dist = AstarMath.DistancePointSegmentStrict (path[i], path[i+1], tr.position);
            if (dist < nearestDist) {
                previousIterCount = 0;
                nearestDist = dist;
                pathIndex = i+1;
                
            }
            else if (previousIterCount > 6) {
                break;
            }
        }


        
    }

    /** Waits for repathRate seconds and then calls Repath */
    public IEnumerator WaitToRepath () {
        // With rate 0.1 and a search 0.03 s ago, this waits 0.07 s.
        float timeLeft = repathRate - (Time.time-lastPathSearch);
        yield return new WaitForSeconds (timeLeft);
        Repath ();
    }

    // we want to stop 
    public void Stop()
    {
        canMove = false;
        canSearch = false;
    }
    // resume functions
    public void Resume()
    {
        canMove = true;
        canSearch = true;
    }


    public virtual void Repath () {
        
        lastPathSearch = Time.time;
        // An unmet condition reschedules instead of ending the loop, so searching restarts by
        // itself after Resume or a new target.
        if (seeker == null || Target == null || !Target.IsAvailable || !canSearch || !seeker.IsDone()) {
            StartCoroutine (WaitToRepath());
            return;
        }
        seeker.StartPath (transform.position, Target.Vector3, OnPathComplete);
    }

    public void SetNewTarget(IVector3 target)
    {
        // A null target clears the steering target and pauses both moving and searching.
        if (target == null)
        {
            Target = null;
            Locomotion.SetTarget(null, null);
            Stop();
        }
        else 
        {
            Target = target;
            Resume();
        }
    }

    void PathToTarget(Vector3 targetPoint )
    {
        lastPathSearch = Time.time;
        if (seeker == null)
            return;

        seeker.StartPath(transform.position, targetPoint , OnPathComplete);
    }




    public virtual void ReachedEndOfPath () {
    }
    
    public void Update () {
        // Nothing moves while time is paused.
        if ( Time.deltaTime == 0 )
            return;

        if (Locomotion == null)
            return;
        if (Target == null || !Target.IsAvailable)
            return;
        if (path == null || pathIndex >= path.Count || pathIndex < 0 || !canMove) {
            return;
        }

        // Check if the current waypoint has been reached and advance to the next ones.
        // Waypoints are compared at the character's own height.
        Vector3 wp = path [pathIndex];
        // Comparing at the agent's own height ignores vertical distance to waypoints.
        wp.y = tr.position.y;

        // Several closely spaced waypoints can be passed in one frame.
        while ((wp - tr.position).sqrMagnitude < pickNextWaypointDistance*pickNextWaypointDistance) {
            // Increment to the next point in the path
            pathIndex++;
            
            //We also need to check when we reached the last point
            if (pathIndex >= path.Count) {
                // Reached the end of path
                if ((wp - tr.position).sqrMagnitude < pickNextWaypointDistance*targetReached*(pickNextWaypointDistance*targetReached)) {
                    ReachedEndOfPath ();
                    return;
                }
                
                // Not close enough yet: stay on the last waypoint and keep steering to it.
                pathIndex--;
                break;
            }
            else 
            {
                wp = path [pathIndex];
                wp.y = tr.position.y;
            }
        }

        // Override the steering target position with the new waypoint
        IVector3 v3wp = new Vector3Wrapper(path[pathIndex]);
        
        // The locomotion gets the waypoint at its real height, not the flattened one.
        Locomotion.SetTarget(v3wp, null);
    }

    /** Draws some gizmos */
    public void OnDrawGizmos () {

        if ( !drawGizmos || path == null || pathIndex >= path.Count || pathIndex < 0 ) {
            return;
        }

        //Draw a ray 
        Vector3 wp = path [pathIndex];
        wp.y = tr.position.y;
        Debug.DrawLine (transform.position, wp, Color.blue);

        float r = pickNextWaypointDistance;
        // The last waypoint is drawn with the smaller radius the end test uses.
        if (pathIndex == path.Count - 1) r *= targetReached;
        const float deltaAngle = 0.1f;
        Vector3 p1 = wp + r*new Vector3(1,0,0);

        for (float a = 0; a < System.Math.PI*2; a += deltaAngle) {
            Vector3 p2 = wp + new Vector3((float)System.Math.Cos(a)*r, 0, (float)System.Math.Sin(a)*r);
            Debug.DrawLine(p1,p2,Color.yellow);
            p1 = p2;
        }

        // Closes the circle back to its first point.
        Debug.DrawLine (p1, wp + r*new Vector3(1,0,0), Color.yellow);
    }
}
