/*
 * Runs the agent to a praying position, then works on a praying target through an inner
 * WorkBehavior that faces the look-at point. At most one inner behavior is live at a time:
 * GoToBehavior while travelling, and WorkBehavior once travel ends. If the agent drifts more than
 * 0.1 horizontal units from the position, a fresh GoToBehavior replaces the work. The behavior
 * completes when the WorkBehavior stops running.
 */
using System;
using UnityEngine;

public class GoodBadStatueWorkerBehavior : Behavior
{
    public GoodBadStatueWorkerBehavior(IAgentAI agentAI, IWorkTarget prayingTarget, IVector3 prayingPosition, IVector3 prayingLookAt, 
                                          bool interruptable, bool interruptableByPlayer)
        : base(agentAI, interruptable, interruptableByPlayer)
    {
        if (prayingTarget == null)
            throw new ArgumentNullException("prayingTarget");

        this.PrayingTarget = prayingTarget;

        if (prayingPosition == null)
            throw new ArgumentNullException("prayingPosition");

        this.PrayingPosition = prayingPosition;

        if (prayingLookAt == null)
            throw new ArgumentNullException("prayingLookAt");

        this.PrayingLookAt = prayingLookAt;

        // The character model is marked fearless at construction, before any update runs.
        agentAI.Character.CharacterModel.fearless = true;

        this.ResetGoToBehavior();
    }

    private IWorkTarget PrayingTarget { get; set; }

    private IVector3 PrayingPosition { get; set; }

    private IVector3 PrayingLookAt { get; set; }

    private GoToBehavior GoToBehavior { get; set; }

    private WorkBehavior WorkBehavior { get; set; }

    protected override void OnEnd()
    {
        if (this.GoToBehavior != null)
        {
            this.GoToBehavior.End();
            this.GoToBehavior = null;
        }

        if (this.WorkBehavior != null)
        {
            this.WorkBehavior.End();
            this.WorkBehavior = null;
        }

        base.OnEnd();
    }

    /// <summary>
    /// Ends any inner behavior first so only the new GoToBehavior is active. It runs and must stop
    /// within 0.1 horizontal units of the position.
    /// </summary>
    private void ResetGoToBehavior()
    {
        if (this.GoToBehavior != null)
        {
            this.GoToBehavior.End();
            this.GoToBehavior = null;
        }

        if (this.WorkBehavior != null)
        {
            this.WorkBehavior.End();
            this.WorkBehavior = null;
        }

        this.GoToBehavior = new GoToBehavior(this.AgentAI, this.PrayingPosition, this.Interruptable, this.InterruptableByPlayer);
        this.GoToBehavior.MovementType = MovementType.Running;
        this.GoToBehavior.SuccessfulDistanceFromTarget = 0.1f;
    }

    protected override BehaviorResult OnUpdate(float dTime)
    {
        if (this.GoToBehavior == null)
        {
            // Only checked when not travelling. The same 0.1 radius as arrival decides when work
            // is dropped and travel restarts.
            if (Vector3.Scale(new Vector3(1, 0, 1), this.AgentAI.Character.Position - this.PrayingPosition.Vector3).magnitude > 0.1f)
            {
                this.ResetGoToBehavior();
            }
        }

        // Any result other than running, failure included, ends travel and lets work start
        // wherever the agent stands.
        if (this.GoToBehavior != null && this.GoToBehavior.Update(dTime) != BehaviorResult.running)
        {
            this.GoToBehavior.End();
            this.GoToBehavior = null;
        }

        if (this.GoToBehavior == null)
        {
            if (this.WorkBehavior == null)
                this.WorkBehavior = new WorkBehavior(this.AgentAI, this.PrayingTarget, this.PrayingLookAt, this.Interruptable, this.InterruptableByPlayer);

            // WorkBehavior is created lazily and kept across updates. Its first result other than
            // running, whatever it is, completes this behavior.
            if (this.WorkBehavior.Update(dTime) != BehaviorResult.running)
                return BehaviorResult.completed;
        }

        return BehaviorResult.running;
    }
}
