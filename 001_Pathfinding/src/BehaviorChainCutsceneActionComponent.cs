/*
 * Runs a cutscene character through behaviorChainSegments in array order. Each segment's Ended
 * event starts the next one, and the chain stops after the last segment or once the character is
 * destroyed.
 */
using UnityEngine;
using System;

public class BehaviorChainCutsceneActionComponent : ICharacterCutsceneActionComponent
{

    // INTERFACE -----------------------------------------------------------

    public IBehaviorChainSegmentComponent[] behaviorChainSegments;

    // OVERRIDE ------------------------------------------------------------

    protected override void OnDoAction(ICutsceneController controller)
    {
        base.OnDoAction(controller);

        RegisterBehaviorSegments();

        if(behaviorChainSegments.Length > 0)
            behaviorChainSegments[0].Initialize(Character);
    }

    protected override void OnCleanUp()
    {
        Reset();
    }

    // PRIVATE -------------------------------------------------------------

    #region Segments control

    private void RegisterBehaviorSegments()
    {
        foreach(var segment in behaviorChainSegments)
        {
            segment.Ended += BehaviorChainSegment_Ended;
        }
    }

    private void DeregisterBehaviorSegments()
    {
        foreach(var segment in behaviorChainSegments)
        {
            segment.Ended -= BehaviorChainSegment_Ended;
        }
    }

    private void BehaviorChainSegment_Ended(object sender, System.EventArgs args)
    {
        int index = behaviorChainSegments.GetIndex(sender);

        index++;

        // Example with three segments: the segment at index 2 ending gives index 3, which is past
        // the end, so the chain resets instead of starting anything.
        if(Character.IsDestroyed || index >= behaviorChainSegments.Length)
        {
            Reset();
            return;
        }

        behaviorChainSegments[index].Initialize(Character);
    }

    private void Reset()
    {
        // Handlers come off before End is called below, because End raises Ended and would
        // otherwise re-enter this advance logic.
        DeregisterBehaviorSegments();

        foreach(var segment in behaviorChainSegments)
        {
            segment.End();
        }
    }

    #endregion
}
