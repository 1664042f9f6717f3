/*
 * Base class for agent behaviors. Update forwards to the overridable OnUpdate, which by default
 * reports running and never finishes. End marks the behavior as ended, runs the OnEnd hook, and
 * then notifies BehaviorEnded subscribers.
 */
using System;

public enum BehaviorResult
{
    failed = 0,
    completed = 1,
    running = 2
}

public class Behavior : IBehavior
{
    protected Behavior(IAgentAI agent, bool interruptable, bool interruptableByPlayer)
    {
        if (agent == null) throw new ArgumentNullException("agent");

        Interruptable = interruptable;
        InterruptableByPlayer = interruptableByPlayer;

        AgentAI = agent;
    }

    #region IBehavior members
    public event EventHandler BehaviorEnded;

    public IAgentAI AgentAI { get; protected set; }
    
    public bool Interruptable { get; protected set; }
    public bool InterruptableByPlayer { get; protected set; }
    public bool PlayerOrder { get; set; }

    /// <summary>
    /// Updates the behavior.
    /// </summary>
    /// <param name="dTime">Time passed since last update, in seconds.</param>
    public BehaviorResult Update(float dTime)
    {
        return OnUpdate(dTime);
    }

    protected virtual BehaviorResult OnUpdate(float dTime)
    {
        return BehaviorResult.running;
    }

    public void End()
    {
        HasEnded = true;

        OnEnd();

        // Subscribers are notified once and then dropped, so a second End call still runs OnEnd
        // but raises no event.
        if (BehaviorEnded != null) BehaviorEnded(this, EventArgs.Empty);
        BehaviorEnded = null;
    }

    public bool HasEnded { get; private set; }

    #endregion

    protected virtual void OnEnd()
    {

    }
}
