/*
 * Creates a BaseControlGUIModel so the base registration step has a model to register.
 */
using UnityEngine;

public class BaseControlGUIModelComponent : GUIModelComponent
{
    protected override void OnAwake()
    {
        // Must be set before base.OnAwake, which throws GameException while GUIModel is still
        // null.
        GUIModel = new BaseControlGUIModel();
        base.OnAwake();
    }
}
