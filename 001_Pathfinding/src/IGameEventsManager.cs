/*
 * Enumerable set of game events with add, remove, contains and clear, ticked by Update, with a
 * CollectionChanged event.
 */
using System.Collections;
using System.Collections.Generic;
using System;
public interface IGameEventsManager : IEnumerable<IGameEvent>
{
    event EventHandler<CollectionChangedEventArgs<IGameEvent>> CollectionChanged;
    void Update(float dTime);
    bool Contains(IGameEvent gameEvent);
    void Add(IGameEvent gameEvent);
    bool Remove(IGameEvent gameEvent);
    void Clear();
}
