/*
 * AI bound to one character: it holds the current behavior, an AI type, an observable autonomy
 * flag and a black-box memory. It is ticked through Update and FixedUpdate, and announces behavior
 * swaps through BehaviorChanged.
 */
using System;
public interface IAgentAI : IDestroyable, IDestroyed
{
    event System.EventHandler<ValueChangedEventArgs<IBehavior>> BehaviorChanged;

    ICharacter Character { get; }
    IBehavior Behavior { get; set; }
    IBehavior ReclaimBehavior();
    AIType AIType { get; set; }
    void Update(float dTime);
    void FixedUpdate(float dTime);
    IValueObject<bool> IsAutonomous { get; }
    BlackBoxMemory Memory { get; }
}
