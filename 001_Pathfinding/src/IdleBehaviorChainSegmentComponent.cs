/*
 * Chain segment that idles the character and, when durationEnabled is set, ends itself after
 * duration seconds counted down in Update.
 */
using UnityEngine;

public class IdleBehaviorChainSegmentComponent : IBehaviorChainSegmentComponent 
{
    // INTERFACE -----------------------------------------------------------

    public float duration = 1;
    public bool durationEnabled = true;

    // OVERRIDE ------------------------------------------------------------

    protected override IBehavior OnInitialize(ICharacter character)
    {
        // Reset on each initialization, so a reused segment counts the full duration again.
        CurrentTime = duration;

        var behavior = new IdleBehavior(character.AgentAI, false, false);

        return behavior;
    }

    // INTERNAL ------------------------------------------------------------

    private float CurrentTime
    {
        get;
        set;
    }

    // MONO ----------------------------------------------------------------

    void Update()
    {
        // Character is null outside a run, so the countdown only ticks between Initialize and End.
        // Example: duration 1 at 60 frames per second ends after about 60 frames.
        if(durationEnabled == false || Character == null)
            return;

        CurrentTime -= Time.deltaTime;

        if(CurrentTime <= 0f)
        {
            End();
        }
    }
}
