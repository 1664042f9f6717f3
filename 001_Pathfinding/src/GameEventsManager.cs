/*
 * Holds game events in a ConsciousCollection that reports additions and removals. The manager
 * hooks each added event's Destroyed event, unhooks it on removal, and passes every collection
 * change on to its own CollectionChanged listeners. Update advances each event and removes those
 * that have activated, while the Destroyed handler removes events that destroy themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameEventsManager : IEnumerable<IGameEvent>, IGameEventsManager {

    #region Events

    public event EventHandler<CollectionChangedEventArgs<IGameEvent>> CollectionChanged;
    IEnumerator IEnumerable.GetEnumerator() {
        return GameEvents.GetEnumerator();
    }

    #endregion // Events

    #region Properties

    private ConsciousCollection<IGameEvent> GameEvents {
        get;
        set;
    }

    #endregion // Properties

    #region Constructors

    public GameEventsManager() {
        GameEvents = new ConsciousCollection<IGameEvent>();
        GameEvents.CollectionChanged += GameEvents_CollectionChanged;
    }

    #endregion // Constructors

    #region Methods

    /// <summary>
    /// Pairing subscribe on add with unsubscribe on remove keeps each contained event hooked once
    /// and stops handlers from staying on removed events.
    /// </summary>
    private void GameEvents_CollectionChanged(object sender, CollectionChangedEventArgs<IGameEvent> args) {
        switch (args.CollectionChangeType) {
            case CollectionChangeType.Added:
                args.Item.Destroyed += GameEvent_Destroyed;
                break;
            case CollectionChangeType.Removed:
                args.Item.Destroyed -= GameEvent_Destroyed;
                break;
            default:
                break;
        }

        if (CollectionChanged != null) {
            CollectionChanged(this, args);
        }
    }

    private void GameEvent_Destroyed(object sender, EventArgs args) {
        // A destroyed event takes itself out of the collection through this handler.
        GameEvents.Remove(sender as IGameEvent);
    }

    #endregion // Methods

    #region IGameEventsManager Members

    public void Update(float dTime) {
        // Iterating from the end keeps the indices still to be visited valid when the current
        // event is removed during or after its update.
        for (int i = GameEvents.Count - 1; i >= 0; i--) {
            IGameEvent g = GameEvents[i];
            g.Update(dTime);
            if (g.IsActivated) {
                // Unsubscribe activated.
                GameEvents.Remove(g);
            }
        }
    }

    public bool Contains(IGameEvent gameEvent) {
        return GameEvents.Contains(gameEvent);
    }

    public void Add(IGameEvent gameEvent) {
        // Duplicates are rejected with a GameException, so each event is updated at most once per
        // frame.
        if (GameEvents.Contains(gameEvent)) {
            throw new GameException("GameEvent already contained!");
        }
        GameEvents.Add(gameEvent);
    }

    public bool Remove(IGameEvent gameEvent) {
        return GameEvents.Remove(gameEvent);
    }

    public void Clear() {
        GameEvents.Clear();
    }

    public IEnumerator<IGameEvent> GetEnumerator() {
        return GameEvents.GetEnumerator();
    }

    #endregion
}
