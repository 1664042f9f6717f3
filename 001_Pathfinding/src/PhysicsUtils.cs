using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Phsysics and collision helper methods.
/// </summary>
public class PhysicsUtils
{
    public const float GRAVITY = 9.81f;

    /// <summary>
    /// Check separation stuff and return a corresponding Vector3
    /// </summary>
    /// <param name="position">Position around which check collidables</param>
    /// <param name="sensingRadius">Radius around position</param>
    /// <param name="targetLayers">LayerMask of collidables</param>
    /// <returns>Calculated group move direction</returns>
    public static Vector3 CalculateSeparationSum(Vector3 position, float sensingRadius, LayerMask targetLayers)
    {
        return CalculateSeparationSum(position, sensingRadius, targetLayers, null);
    }

    /// <summary>
    /// Check separation stuff and return a corresponding Vector3
    /// </summary>
    /// <param name="position">Position around which check collidables</param>
    /// <param name="sensingRadius">Radius around position</param>
    /// <param name="targetLayers">LayerMask of collidables</param>
    /// <param name="validatingCollider">Additional check on collider if any</param>
    /// <returns>Calculated group move direction</returns>
    public static Vector3 CalculateSeparationSum(Vector3 position, float sensingRadius, LayerMask targetLayers, System.Predicate<Collider> validatingCollider)
    {
        // Sums away-pointing unit vectors, each weighted by closeness: at 0 distance weight 1, at
        // half the radius 0.5, at the radius 0.
        var colliders = PhysicsUtils.OverlapSphereFix(position, sensingRadius, (int)targetLayers);
        Vector3 group = Vector3.zero;

        foreach (var collider in colliders)
        {
            // Each collider must have a rigidbody, since its position is read here.
            Vector3 otherAIPosition = collider.rigidbody.position;
            Vector3 offSetVector = (position - otherAIPosition);

            if (validatingCollider != null)
            {
                if (!validatingCollider(collider))
                {
                    continue;
                }
            }

            float offsetLengthFactor = 1f - Mathf.Clamp01(offSetVector.magnitude / sensingRadius);
            // A collider at exactly the position gives a zero vector after normalisation and adds
            // nothing.
            group += offSetVector.normalized * (offsetLengthFactor);
        }

        return group;
    }

    /// <summary>
    /// Calculate the vector the projectile should set in order to hit moving target
    /// </summary>
    /// <param name="shotOrigin">Projectile origin</param>
    /// <param name="shotSpeed">Shot speed</param>
    /// <param name="targetOrigin">Moving target origin</param>
    /// <param name="targetVel">Moving target velocity</param>
    /// <param name="interceptionPossible">Hit or miss</param>
    /// <returns></returns>
    public static Vector3 FindInterceptVector(Vector3 shotOrigin, float shotSpeed, Vector3 targetOrigin, Vector3 targetVel, out bool interceptionPossible)
    {
        // The method looks only at directions, so the distance to the target never changes the
        // result.
        Vector3 dirToTarget = Vector3.Normalize(targetOrigin - shotOrigin);

        // Decompose the target's velocity into the part parallel to the
        // direction to the cannon and the part tangential to it.
        // The part towards the cannon is found by projecting the target's
        // velocity on dirToTarget using a dot product.
        Vector3 targetVelOrthogonal = Vector3.Dot(targetVel, dirToTarget) * dirToTarget;

        // The tangential part is then found by subtracting the
        // result from the target velocity.
        Vector3 targetVelTangent = targetVel - targetVelOrthogonal;

        // The tangent part of the velocity is the sideways movement
        // that we will have to cancel out by aiming slightly towards that side.
        Vector3 aimSideways = targetVelTangent;

        // Now we find the component of the projectile's velocity that
        // goes towards the target, again using a dot product. But this time
        // we are looking to cancel the target's sideways velocity using
        // the projectile's forward velocity, so we want the forward velocity.
        float shotVelSpeed = aimSideways.magnitude;

        // If the sideways velocity is greater then the shoot velocity we have
        // nothing to worry about because we won't be able to match it anyway.
        if (shotVelSpeed > shotSpeed)
        {
            // If the target's sideways speed is above the shot speed, the shot just goes along the
            // target's velocity at shot speed.
            interceptionPossible = false;
            return (targetVel.normalized * shotSpeed);
        }

        interceptionPossible = true;

        // We now know the magnitude of the sideways component of the shot
        // velocity, so the forward component can be found using a little Pythagoras.
        float shotSpeedOrthogonal = Mathf.Sqrt(shotSpeed * shotSpeed - shotVelSpeed * shotVelSpeed);

        // Finally, the ortogonal shoot velocity is the direction to the target scaled by the forward speed...
        Vector3 shotVelOrthogonal = dirToTarget * shotSpeedOrthogonal;

        // ... and the sideways velocity is just the sideways aim scaled similarly.
        return shotVelOrthogonal + aimSideways;
    }

    public static Vector3 FindInterceptVector(Vector3 shotOrigin, float shotSpeed, Vector3 targetOrigin, Vector3 targetVel)
    {
        bool interceptionIsPossible;
        return PhysicsUtils.FindInterceptVector(shotOrigin, shotSpeed, targetOrigin, targetVel, out interceptionIsPossible);
    }

    public static Vector3 GetColliderCenter(Collider collider)
    {
        var objCenter = collider.transform.position;
        var sphereCollider = collider as SphereCollider;

        if (sphereCollider != null)
        {
            // The local collider centre is added without rotation or scale, so this is exact only
            // for unrotated, unscaled objects.
            return sphereCollider.center + objCenter;
        }

        var capsuleCollider = collider as CapsuleCollider;

        if (capsuleCollider != null)
        {
            return capsuleCollider.center + objCenter;
        }

        var boxCollider = collider as BoxCollider;

        if (boxCollider != null)
        {
            return boxCollider.center + objCenter;
        }

        return objCenter;
    }

    /// <summary>
    /// Returns a list of colliders in sight.
    /// </summary>
    /// <param name="origin">Origin</param>
    /// <param name="sightDistVector">Vector in sight</param>
    /// <param name="sightAngle">Angle of sight</param>
    /// <param name="targetsMask">LayerMask of enemies</param>
    /// <param name="isSightAnArc">Is this a sight arc, if so, Y axis is ignored</param>
    public static List<Collider> GetCollidersInSight(Vector3 origin, Vector3 sightDistVector, float sightAngle, int targetsMask, bool isSightAnArc)
    {
        float distance = sightDistVector.magnitude;

        var inRadiusEnemies = PhysicsUtils.OverlapSphereFix(origin, distance, targetsMask);
        var enemiesInSight = new List<Collider>(inRadiusEnemies.Length);

        // sightAngle is the full cone width; the test compares against half of it, e.g. 90 degrees
        // passes anything within 45 degrees of the view direction.
        float cosOfAngle = Mathf.Cos(sightAngle * Mathf.Deg2Rad / 2f);

        if (isSightAnArc)
        {
            // In arc mode heights are dropped so only horizontal bearing counts.
            sightDistVector.y = 0;
        }

        Vector3 sightDistNormalized = sightDistVector.normalized;

        for (int i = 0; i < inRadiusEnemies.Length; i++)
        {
            // Uses each collider's transform position, so a large collider whose pivot is off to
            // the side can be wrongly included or left out.
            Vector3 enemyDirFromOrigin = inRadiusEnemies[i].transform.position - origin;
            if (isSightAnArc)
            {
                enemyDirFromOrigin.y = 0;
            }

            enemyDirFromOrigin.Normalize();

            float cos = Vector3.Dot(sightDistNormalized, enemyDirFromOrigin);

            if (cosOfAngle <= cos)
            {
                enemiesInSight.Add(inRadiusEnemies[i]);
            }
        }

        return enemiesInSight;
    }

    /// <summary>
    /// Trace a ray from start to end position in search of occluders.
    /// to take into account the occluder's surface (for example for rays between Characters)
    /// vectors should be reduced to their colliders edges
    /// </summary>
    /// <param name="start">Start position</param>
    /// <param name="end">End position</param>
    /// <param name="occluders">Occluder LayerMask(s)</param>
    /// <returns>True if the ray between start and end is occluded, false otherwise</returns>
    public static bool IsRayOccluded(Vector3 start, Vector3 end, LayerMask occluders)
    {
        Vector3 direction = end - start;
        float distance = direction.magnitude;

        direction.Normalize();

        return Physics.Raycast(start, direction, distance, occluders);
    }

    /// <summary>
    /// Trace a ray from start to end position in search of occluders.
    /// to take into account the occluder's surface (for example for rays between Characters)
    /// vectors should be reduced to their colliders edges
    /// </summary>
    /// <param name="start">Start position</param>
    /// <param name="end">End position</param>
    /// <param name="occluders">Occluder LayerMask(s)</param>
    /// <returns>True if the ray between start and end is occluded, false otherwise</returns>
    public static bool IsRayOccluded(Vector3 start, Vector3 end, LayerMask occluders, out float firstOccluderDistance)
    {
        Vector3 direction = end - start;
        float distance = direction.magnitude;

        direction.Normalize();

        RaycastHit hit;

        if (Physics.Raycast(start, direction, out hit, distance, occluders))
        {
            // Distance from start to the first hit; without a hit it is the full start-to-end
            // length.
            firstOccluderDistance = (hit.point - start).magnitude;
            return true;
        }
        else
        {
            firstOccluderDistance = distance;
            return false;
        }
    }


    /// <summary>
    /// Trace a ray from start to end position in search of occluders.
    /// to take into account the occluder's surface (for example for rays between Characters)
    /// vectors should be reduced to their colliders edges
    /// </summary>
    /// <param name="start">Start position</param>
    /// <param name="end">End position</param>
    /// <param name="occluders">Occluder LayerMask(s)</param>
    /// <returns>True if the ray between start and end is occluded, false otherwise</returns>
    public static bool IsRayOccluded(Vector3 start, Vector3 end, LayerMask occluders, out RaycastHit hitInfo)
    {
        Vector3 direction = end - start;
        float distance = direction.magnitude;

        direction.Normalize();

        return Physics.Raycast(start, direction, out hitInfo, distance, occluders);
    }

    /// <summary>
    /// Check if the point is in origin' range.
    /// </summary>
    public static bool IsPointInDistance(Vector3 origin, Vector3 point, float distance)
    {
        // Squared lengths avoid a square root; the boundary counts as inside.
        return (point - origin).sqrMagnitude <= distance * distance;
    }

    /// <summary>
    /// Check if point is in direction's angle from origin.
    /// </summary>
    /// <param name="origin">Own position</param>
    /// <param name="direction">Own direction</param>
    /// <param name="point">Position to check</param>
    /// <param name="angle">Angle</param>
    /// <param name="checkAsArc">
    /// Perfroms angle check as if it is an arc. Arc check ignores Y-axis only.
    /// </param>
    public static bool IsPointInAngle(Vector3 origin, Vector3 direction, Vector3 point, float angle, bool checkAsArc)
    {
        Vector3 originToPointVector = point - origin;

        if (checkAsArc)
        {
            // The caller's direction should already be normalised unless checkAsArc is set.
            direction.y = 0f;
            direction.Normalize();
            originToPointVector.y = 0;
        }

        originToPointVector.Normalize();

        float cosAngle = Mathf.Cos(angle * Mathf.Deg2Rad / 2f);

        float cos = Vector3.Dot(direction, originToPointVector);

        return cosAngle <= cos;
    }

    /// <summary>
    /// Check if point is in sight of the origin.
    /// </summary>
    /// <param name="origin">Current position</param>
    /// <param name="testPoint">Position to test</param>
    /// <param name="sightDistVector">Direction and Length of the sight</param>
    /// <param name="sightAngle">Sight's angle</param>
    /// <param name="isSightAnArc">Is the sight an arc, if so Y-axis is ignored</param>
    /// <returns>True if the testPoint is within sight</returns>
    public static bool IsPointInSight(Vector3 origin, Vector3 testPoint, Vector3 sightDistVector, float sightAngle, bool isSightAnArc)
    {
        float distance = sightDistVector.magnitude;

        Vector3 enemyDirFromOrigin = testPoint - origin;

        // Range is checked first; a point exactly at range is still in sight.
        if (enemyDirFromOrigin.sqrMagnitude > distance * distance)
        {
            return false;
        }

        if (isSightAnArc)
        {
            enemyDirFromOrigin.y = 0;
            sightDistVector.y = 0;
        }

        var sightDistNormalized = sightDistVector.normalized;

        float cosOfAngle = Mathf.Cos(sightAngle * Mathf.Deg2Rad / 2f);

        float cos = Vector3.Dot(sightDistNormalized, enemyDirFromOrigin.normalized);
        return cosOfAngle <= cos;
    }

    /// <summary>
    /// Check if point is in sight of the origin. Performs rays checking.
    /// </summary>
    /// <param name="origin">Current position</param>
    /// <param name="point">Position to test</param>
    /// <param name="sightDistVector">Direction and Length of the sight</param>
    /// <param name="sightAngle">Sight's angle</param>
    /// <param name="isSightAnArc">Is the sight an arc, if so Y-axis is ignored</param>
    /// <param name="checkOcclusion">Check the sight for occlusion</param>
    /// <param name="sightOcclusionLayer">Layers that can block the sight</param>
    /// <param name="occluded">
    /// Position is NOT visible because of occlusion. If false and point is NOT visible then position is just out of angle or distance checks.
    /// </param>
    /// <param name="hitInfo">Occluder hit information</param>
    /// <returns>True if the point is visible</returns>
    public static bool IsPointInSight(Vector3 origin, Vector3 point, Vector3 sightDistVector,
        float sightAngle, bool isSightAnArc, bool checkOcclusion, LayerMask sightOcclusionLayer, out bool occluded, out RaycastHit hitInfo)
    {
        Vector3 originToPointVector = point - origin;

        // This holds the squared sight length, not a distance.
        float distance = sightDistVector.sqrMagnitude;

        if (originToPointVector.sqrMagnitude > distance)
        {
            hitInfo = new RaycastHit();
            occluded = false;
            return false;
        }

        // Divides by the length to normalise; a zero sight vector gives NaN here.
        Vector3 sightDirectionNormalized = sightDistVector / Mathf.Sqrt(distance);

        if (isSightAnArc)
        {
            originToPointVector.y = 0;

            // Renormalised only when a y part was removed, keeping a horizontal direction at unit
            // length.
            if (sightDirectionNormalized.y != 0)
            {
                sightDirectionNormalized.y = 0;
                sightDirectionNormalized.Normalize();
            }
        }

        // Normalize originToPointVector now so its easier to debug
        originToPointVector.Normalize();

        float cos = Vector3.Dot(sightDirectionNormalized, originToPointVector);
        
        float cosAngle = Mathf.Cos(sightAngle * Mathf.Deg2Rad / 2f);
        
        bool isPointInSightOccluder = cosAngle <= cos;

        if (isPointInSightOccluder && checkOcclusion)
        {
            // Assigns occluded and tests it; the ray runs to the point itself, so the point's own
            // collider on the occluding layers would count as occluding it.
            if (occluded = PhysicsUtils.IsRayOccluded(origin, point, sightOcclusionLayer, out hitInfo))
            {
                isPointInSightOccluder = false;
            }
            else
            {
                hitInfo = new RaycastHit();
            }
        }
        else
        {
            hitInfo = new RaycastHit();
            occluded = false;
        }

        return isPointInSightOccluder;
    }

    /// <summary>
    /// Checks to see if any collider overlaps with a sphere. This is a workaround for the official patch broken API function
    /// </summary>
    /// <param name="position">The center of the sphere</param>
    /// <param name="radius">The radius of the sphere</param>
    /// <param name="layerMask">A layer mask that is used to selectively ignore Colliders when casting a ray</param>
    /// <returns>A vector of coliders intersecting with the overlap sphere</returns>
    public static Collider[] OverlapSphereFix(Vector3 position, float radius, int layerMask)
    {
        // Returns an empty array when nothing overlaps, never null.
        Collider[] result = Physics.OverlapSphere(position, radius, layerMask);
        return result;
    }

    public static Collider[] OverlapSphereFix(Vector3 position, float radius)
    {
        return PhysicsUtils.OverlapSphereFix(position, radius, Physics.AllLayers);
    }

    /// <summary>
    /// Checks to see if any collider overlaps with a sphere. This is a workaround for the official patch broken API function
    /// </summary>
    /// <param name="position">center of the sphere</param>
    /// <param name="radius">radius of the sphere</param>
    /// <param name="layerMask">layerMask that is used to selectively ignore Colliders when casting a ray</param>
    /// <returns>True if any colliders overlap false otherwise</returns>
    public static bool CheckSphereFix(Vector3 position, float radius, int layerMask)
    {
        return PhysicsUtils.OverlapSphereFix(position, radius, layerMask).Length > 0;
    }

    /// <summary>
    /// Calculate the Vector to apply to object in order to reach the target position in the specified time.
    /// </summary>
    /// <param name="origin">Origin position</param>
    /// <param name="target">Target position</param>
    /// <param name="time">Time</param>
    public static Vector3 ThrowVelocity(Vector3 origin, Vector3 target, float time)
    {
        Vector3 distance = target - origin;

        // From y = v*t - g*t^2/2: rising 0 over t = 1 needs 4.905 upward.
        Vector3 ydistance = new Vector3(0f, (distance.y + 0.5f * GRAVITY * time * time) / time, 0f);

        distance.y = 0;
        // Horizontal speed is constant, so distance over time; time must be above zero.
        var xVelocity = distance / time;

        return xVelocity + ydistance;
    }

    /// <summary>
    /// Calculate the in-air time for an object to reach the given height.
    /// </summary>
    /// <param name="height">Height</param>
    /// <returns>In-air time</returns>
    public static float ThrowApogeumTime(float height)
    {
        // Negative heights are treated like their absolute value.
        if (height < 0)
        {
            height = -height;
        }

        // For example, height 4.905 gives sqrt(1) = 1 second.
        return Mathf.Sqrt(2 * height / GRAVITY);
    }

    /// <summary>
    /// Calculate the velocity an object should be set in order to reach the given height.
    /// </summary>
    /// <param name="height">Height</param>
    /// <returns>A Y-Axis velocity</returns>
    public static float VerticalThrowVelocity(float height, out float time)
    {
        time = ThrowApogeumTime(height);
        // For example, height 4.905 gives time 1 and 4.905+4.905 = 9.81, i.e. sqrt(2*g*h).
        return (0.5f * GRAVITY * time) + (height / time);
    }

    /// <summary>
    /// Helper method to calculate the required velocity change force needed for target to reach the required velocity.
    /// </summary>
    /// <param name="mass">Mass</param>
    /// <param name="currentVelocity">Current velocity</param>
    /// <param name="targetVelocity">Target velocity</param>
    /// <param name="dTime">Delta time</param>
    /// <returns>Velocity change force</returns>
    public static Vector3 CalculateForce(float mass, Vector3 currentVelocity, Vector3 targetVelocity, float dTime)
    {
        var deltaVelocity = targetVelocity - currentVelocity;
        return PhysicsUtils.CalculateForce(mass, deltaVelocity, dTime);
    }

    /// <summary>
    /// Helper method to calculate the required velocity change force needed for target to reach the required velocity.
    /// </summary>
    /// <param name="mass">Mass</param>
    /// <param name="deltaVelocity">The change in velocity needed</param>
    /// <param name="dTime">Delta time</param>
    /// <returns>Velocity change force</returns>
    public static Vector3 CalculateForce(float mass, Vector3 deltaVelocity, float dTime)
    {
        // Force as mass times velocity change per step; dTime must be above zero.
        return mass * (deltaVelocity / dTime);
    }

    /// <summary>
    /// Helper method to calculate the required velocity change force needed for target to reach the required velocity.
    /// </summary>
    /// <param name="mass">Mass</param>
    /// <param name="currentVelocity">Current velocity</param>
    /// <param name="currentPos">Current position</param>
    /// <param name="targetPos">Target position</param>
    /// <param name="dTime">Delta time</param>
    /// <returns>Velocity change force</returns>
    public static Vector3 CalculateForce(float mass, Vector3 currentVelocity, Vector3 targetPos, Vector3 currentPos, float dTime)
    {
        var deltaPosition = targetPos - currentPos;

        // The velocity that covers the whole position gap in one step.
        var targetVelocity = deltaPosition / dTime;
        var deltaVelocity = targetVelocity - currentVelocity;

        return PhysicsUtils.CalculateForce(mass, deltaVelocity, dTime);
    }
}
