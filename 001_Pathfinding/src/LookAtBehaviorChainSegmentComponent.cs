using UnityEngine;

/// <summary>
/// Segment that turns the character toward a target and ends once it faces it within
/// successfullAngle degrees.
/// </summary>
public class LookAtBehaviorChainSegmentComponent : IBehaviorChainSegmentComponent 
{
    // INTERFACE -----------------------------------------------------------

    public Transform target;
    public float successfullAngle = 5.0f;

    // OVERRIDE ------------------------------------------------------------

    protected override IBehavior OnInitialize(ICharacter character)
    {
        // Without a target the segment's own transform is the point to look at.
        if(target == null)
            target = transform;

        IVector3 targetPosition = new Vector3Transform(target);

        var behavior = new LookAtBehavior(Character.AgentAI, targetPosition, false, false);

        return behavior;
    }

    // MONO ----------------------------------------------------------------

    void Update()
    {
        if(Behavior == null)
            return;

        LookAtBehavior currentBehavior = Behavior as LookAtBehavior;

        if(currentBehavior.LookAtDirectionPoint.IsAvailable == false)
        {
            End();
            return;
        }

        // The Y component is dropped so only horizontal facing is compared.
        Vector3 forward = Vector3.Scale(target.position - Character.Position, new Vector3(1,0,1)).normalized;
        
        // Example: i hardly stop with character movement, so he dont need to rotate in-place
        // so forward direction is zero. Should we rotate to 'nothing'...? Or not at all...
        if(forward == Vector3.zero)
        {
            End();
            return;
        }

        // Vector3.Angle gives 0 to 180 degrees; with the default of 5 the segment ends once the
        // character is within 5 degrees of the target direction.
        float angle = Vector3.Angle(Character.Forward, forward);
        if(angle < successfullAngle)
        {
            End();
            return;
        }
    }
}
