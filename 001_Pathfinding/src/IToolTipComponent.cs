/*
 * Abstract tooltip component contract: accept tooltip data and report its bounds.
 */
using UnityEngine;

public abstract class IToolTipComponent : BaseDestroyableMonoBehaviour
{
    public abstract void SetToolTipData(ToolTipData toolTipData);

    public abstract Bounds GetToolTipBounds();
}
