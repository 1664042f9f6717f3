using System;
using System.Collections.Generic;

/// <summary>
/// Game-wide event hub: listeners subscribe to a MessangerMessage and receive what is broadcast
/// under it. All listeners of one message take the same argument type.
/// </summary>
public static class Messenger
{
    /// <summary>
    /// One multicast delegate per message. Delegates are immutable, so a broadcast calls the
    /// listeners registered when it began, even if a handler adds or removes listeners.
    /// </summary>
    private static readonly Dictionary<MessangerMessage, Delegate> listeners = new Dictionary<MessangerMessage, Delegate>();

    /// <summary>
    /// Throws when the message already has listeners of another argument type.
    /// </summary>
    public static void AddListener<T>(MessangerMessage message, Callback<T> listener)
    {
        if (listener == null)
        {
            throw new ArgumentNullException("listener");
        }

        Delegate current;
        listeners.TryGetValue(message, out current);
        if (current != null && !(current is Callback<T>))
        {
            throw new InvalidOperationException(string.Format(
                "Messenger: listeners of {0} take {1}, not {2}.", message, current.GetType(), typeof(Callback<T>)));
        }

        listeners[message] = Delegate.Combine(current, listener);
    }

    /// <summary>
    /// Removes the last registration of listener; a listener that is not registered is ignored.
    /// </summary>
    public static void RemoveListener<T>(MessangerMessage message, Callback<T> listener)
    {
        Delegate current;
        if (!listeners.TryGetValue(message, out current) || !(current is Callback<T>))
        {
            return;
        }

        Delegate rest = Delegate.Remove(current, listener);
        if (rest == null)
        {
            listeners.Remove(message);
        }
        else
        {
            listeners[message] = rest;
        }
    }

    /// <summary>
    /// Calls every listener of message with arg; does nothing when nobody listens. Throws when the
    /// listeners take another argument type.
    /// </summary>
    public static void Broadcast<T>(MessangerMessage message, T arg)
    {
        Delegate current;
        if (!listeners.TryGetValue(message, out current))
        {
            return;
        }

        Callback<T> callback = current as Callback<T>;
        if (callback == null)
        {
            throw new InvalidOperationException(string.Format(
                "Messenger: listeners of {0} take {1}, but {2} was broadcast.", message, current.GetType(), typeof(T)));
        }

        callback(arg);
    }

    /// <summary>
    /// Drops every listener of every message.
    /// </summary>
    public static void Cleanup()
    {
        listeners.Clear();
    }
}
