/*
 * Input queries returning one bool per action: rotating, strafing, pitching, moving forward or
 * back freely or on a plane, changing level, attack-move and cancel.
 */
using UnityEngine;
public interface IControlsManager
{
    bool IsRotateLeftPressed();
    bool IsRotateRightPressed();
    bool IsStrafeLeftPressed();
    bool IsStrafeRightPressed();
    bool IsPitchUpPressed();
    bool IsPitchDownPressed();

    bool IsForwardPressed();
    bool IsBackwardPressed();
    bool IsForwardOnPlanePressed();
    bool IsBackwardOnPlanePressed();

    bool IsLevelUpPressed();
    bool IsLevelDownPressed();

    bool IsAttackMovePressed();
    bool IsCancelPressed();
}
