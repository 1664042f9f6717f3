/*
 * Base for one step of a behavior chain. Initialize binds a character, asks the subclass for an
 * IBehavior, installs it as the character's AI behavior and listens for its end. End, whether it
 * comes from that behavior ending or from a direct call, unbinds through OnEnd and then raises
 * Ended, which lets a chain start its next segment.
 */
using UnityEngine;
using System;

public abstract class IBehaviorChainSegmentComponent : MonoBehaviour
{
    // EVENTS --------------------------------------------------------------

    public EventHandler Ended;

    // PROPERTIES ----------------------------------------------------------

    public ICharacter Character
    {
        get;
        protected set;
    }
    
    public IBehavior Behavior
    {
        get;
        protected set;
    }

    // PUBLIC --------------------------------------------------------------

    public void Initialize(ICharacter character)
    {
        // A segment serves one character at a time; End clears Character, which makes the segment
        // reusable.
        if(this.Character != null)
            throw new GameException("Trying to initialize already initialized BehaviorChainSegmentComponent");

        this.Character = character;
        this.Behavior = OnInitialize(this.Character);

        this.Character.AgentAI.Behavior = this.Behavior;
        this.Behavior.BehaviorEnded += Behavior_BehaviorEnded;
    }

    private void Behavior_BehaviorEnded(object sender, System.EventArgs args)
    {
        End();
    }

    public void End()
    {
        OnEnd();

        // OnEnd runs first, so Ended handlers see Character and Behavior already null.
        if(Ended != null)
            Ended(this, EventArgs.Empty);
    }
    
    // OVERRIDE ------------------------------------------------------------
    
    protected abstract IBehavior OnInitialize(ICharacter character);
    
    protected virtual void OnEnd()
    {
        if(this.Behavior != null)
            this.Behavior.BehaviorEnded -= Behavior_BehaviorEnded;

        this.Behavior = null;
        this.Character = null;
    }

}
