/*
 * Steers the agent away from the threats it remembers. Each update adds up the reversed vectors to
 * every threat in the senses memory, weighting nearer threats more, and drops the height from the
 * sum. It smooths the result against the previous heading and lets MovementUtils pick a nearby
 * angle from it. The final direction becomes a running movement target just ahead of the agent.
 * The behavior keeps running until the threat memory is empty, and an interval limits how often
 * the optional danger notification appears.
 */
using UnityEngine;

public class EscapeBehavior : Behavior
{ 
    public EscapeBehavior(IAgentAI agentAI, bool interruptable, bool interruptableByPlayer)
        : base(agentAI, interruptable, interruptableByPlayer)
    {
        this.DangerNotificationInterval = new Interval(this.AgentAI.Character.CharacterModel.dangerNotificationInterval);
        // Zeroing the time left makes the interval start already run down rather than at a full
        // period.
        this.DangerNotificationInterval.CurrentTimeLeft = 0;
        this.MovementAI = agentAI as IMovementAI;
        this.SensesAI = agentAI as ISensesAI;

        // Movement left over from whatever the agent was doing is stopped before escaping begins.
        this.MovementAI.StopMovement();

        // Seeds the smoothing with the character's current facing, so the first Slerp starts from
        // where the agent already looks.
        this.previousEscapeOrientation = Quaternion.LookRotation(agentAI.Character.Forward);
    }

    public IMovementAI MovementAI { get; protected set; }

    public ISensesAI SensesAI { get; protected set; }

    public Interval DangerNotificationInterval { get; set; }

    private Quaternion previousEscapeOrientation;

    /// <summary>
    /// Step in degrees handed to FindProperDirectionAngle when it searches for a direction.
    /// </summary>
    private float angleStep = 10;

    /// <summary>
    /// Probe distance handed to FindProperDirectionAngle together with the agent's thickness and
    /// pathfinding tags.
    /// </summary>
    private float walkabilityProbesDistance = 3f;

    protected override BehaviorResult OnUpdate(float dTime)
    {
        this.MovementAI.MovementType = MovementType.Running;


        var agentPosition = this.AgentAI.Character.Position;

        var threats = this.SensesAI.ThreatsMemory;
        float squareRange = this.SensesAI.SightDistance * this.SensesAI.SightDistance;

        Vector3 escapeDirection = Vector3.zero;

        // Accumulate objects by distance to this agent as vectors
        for (int i = 0; i < threats.Count; ++i)
        {
            var memoryUnit = threats[i];
            // Weight falls linearly with squared distance. With a sight distance of 10
            // (squareRange 100), a threat at squared distance 25 weighs 0.75, and one at 100 or
            // more weighs 0, so threats beyond sight add nothing.
            float weight = Mathf.Clamp01(1 - (memoryUnit.SqrDistance / squareRange));

            escapeDirection += (-memoryUnit.VectorToAgentInMemory) * weight;
        }

        // Can't have a vertical direction. Zero it.
        escapeDirection = new Vector3(escapeDirection.x, 0F, escapeDirection.z);

        // The sum is zero when opposing threats cancel or all weights are 0. The code then flees
        // from the first remembered threat, and with no threats at all the escape completes.
        if (escapeDirection == Vector3.zero)
        {            
            if (threats.Count > 0)
                escapeDirection = -threats[0].VectorToAgentInMemory;
            else
                return BehaviorResult.completed;
        }

        // Test each direction on a circle around this agent.
        // Start with desired direction.
        Quaternion escapeOrientation = (escapeDirection != Vector3.zero) ? Quaternion.LookRotation(escapeDirection) : this.previousEscapeOrientation;

        // Smooth the direction
        escapeOrientation = this.previousEscapeOrientation = Quaternion.Slerp(this.previousEscapeOrientation, escapeOrientation, dTime * 2);

        // Angle in degrees
        float escapeAngle = MathUtils.AngleSigned(Vector3.forward, escapeOrientation * Vector3.forward, Vector3.up);

        // Negative signed angles are mapped into 0..360, for example -30 becomes 330.
        if (escapeAngle < 0)
            escapeAngle = 360 + escapeAngle;

        float angleDirection = MovementUtils.FindProperDirectionAngle(agentPosition, escapeAngle, this.angleStep, 
                                                                              this.walkabilityProbesDistance, this.MovementAI.Thickness, 
                                                                              this.MovementAI.PathfindingTags);

        // Turn back to vector
        escapeDirection = MathUtils.RotateVector(Vector3.forward, angleDirection, Vector3.up);

        // Scale direction. It has to be a bigger than movement target error
        Vector3 movementTarget = agentPosition + (escapeDirection * this.MovementAI.LocomotionData.SlowdownDistance * 1.5f);

        // The target is recomputed every update from the current position. With a slowdown
        // distance of 2 it lies 3 units ahead, so the agent keeps chasing a point that moves along
        // with it.
        this.MovementAI.SetMovementTarget(new Vector3Wrapper(movementTarget), false);

        // Show Notification object
        if (this.AgentAI.Character.CharacterModel.usesDangerNotification && this.DangerNotificationInterval.Update(dTime) > 0)
        {
            // While the model uses danger notifications, a notification object is requested at the
            // model's notification position each time the interval fires and is wrapped in a
            // ShowHideNotificationController.
            var showHideObject = GameRoot.Instance.NotificationCenter.GetDangerNotification(new Vector3Transform(this.AgentAI.Character.CharacterModel.notificationPosition));
            ShowHideNotificationController showHideController = new ShowHideNotificationController(showHideObject);
        }

        // Only an empty threat memory ends this behavior, with completed. Every other path returns
        // running.
        return BehaviorResult.running;
    }
}
