/*
 * An agent's attack ability: distance and angle limits, readiness, whether enemies can be
 * attacked, a ranged flag, Attack itself, and checks of whether a point or target is within
 * distance, within angle or occluded.
 */
using UnityEngine;
public interface IAttackAI
{
    float AttackDistance { get; }
    float AttackAngle { get; }
    bool CanAttackEnemies { get; }
    bool ReadyToAttack { get; }
    void Attack(IAttackTarget target);
    bool IsAttackRanged { get; }
    bool IsAttackPointInDistance(Vector3 point);
    bool IsAttackPointInDistance(Vector3 point, float pointSize);
    bool IsAttackPointInAngle(Vector3 point);
    bool IsAttackPointOccluded(Vector3 point);
    bool IsAttackAttackTargetInDistance(IAttackTarget attackTarget);
    bool IsAttackAttackTargetOccluded(IAttackTarget attackTarget);
}
