/*
 * The base for timed events. Update counts TimeToActivation down by the frame delta. The first
 * time the value reaches zero or below, Update marks the event activated and calls OnActivation,
 * which subclasses override. By default an event is visible in the close, middle and far future
 * ranges.
 */
using UnityEngine;

public class GameEvent : Destroyable, IGameEvent {

    #region Constructors

    /// <summary>
    /// Without a time argument, TimeToActivation stays 0, so the first Update with a positive delta
    /// activates the event.
    /// </summary>
    public GameEvent(GameEventType eventType) {
        GameEventVisibility = GameEventVisibility.CloseFuture | GameEventVisibility.MiddleFuture | GameEventVisibility.FarFuture;
        EventType = eventType;
    }

    public GameEvent(GameEventType eventType, float timeToActivate)
        : this(eventType) {
        TimeToActivation = timeToActivate;
    }

    #endregion // Constructors

    #region Properties

    public GameEventType EventType { get; protected set; }

    public GameEventVisibility GameEventVisibility { get; set; }

    public bool IsActivated { get; set; }

    public float TimeToActivation { get; set; }

    public bool AlwaysVisible { get; set; }

    #endregion // Properties

    #region Methods

    public void Update(float dTime) {
        if (IsActivated == false) {
            // For example, 0.5 remaining with deltas of 0.2 gives 0.3, then 0.1, then -0.1, and
            // the event fires on the third Update. Once IsActivated is true, countdown and
            // activation stop.
            TimeToActivation -= dTime;
            if (TimeToActivation <= 0) {
                IsActivated = true;
                OnActivation();
            }
        }
    }

    protected virtual void OnActivation() {
    }

    #endregion // Methods
}
