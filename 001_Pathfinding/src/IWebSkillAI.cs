/*
 * Web attack skill: enabled and ready flags, distance and angle limits, occlusion checks for
 * points or attack targets, and the attack itself.
 */
using UnityEngine;

public interface IWebSkillAI
{
    bool WebSkillEnabled { get; }
    float WebSkillDistance { get; }
    float WebSkillAngle { get; }
    bool CanWebSkill { get; }

    void DoWebSkill(IAttackTarget target);

    bool IsWebSkillPointInDistance(Vector3 point);
    bool IsWebSkillPointInDistance(Vector3 point, float pointSize);
    bool IsWebSkillAttackTargetInDistance(IAttackTarget attackTarget);
    bool IsWebSkillPointInAngle(Vector3 point);
    bool IsWebSkillPointOccluded(Vector3 point);
    bool IsWebSkillAttackTargetOccluded(IAttackTarget attackTarget);
}
