/*
 * One agent behavior: stepped by Update for a BehaviorResult, stopped by End, with interrupt
 * flags, a player-order flag and an end event.
 */
using System;
public interface IBehavior
{
    event System.EventHandler BehaviorEnded;

    IAgentAI AgentAI { get; }
    bool Interruptable { get; }
    bool InterruptableByPlayer { get; }
    bool PlayerOrder { get; set; }

    BehaviorResult Update(float dTime);
    void End();
    bool HasEnded { get; }
}
