using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Fires events: <see cref="TriggerEnter"/>, <see cref="TriggerExit"/> and <see cref="TriggerStay"/>.
/// Used in design space, the component provides handling for various events in OnTrigger
/// callbacks. It provides three events: <see cref="TriggerEnter"/>, <see cref="TriggerExit"/>
/// and <see cref="TriggerStay"/>.
/// </summary>
/// <remarks>
/// NOTE: If object is destroyed while inside trigger (<see cref="TriggerEnter"/> has been fired,
/// <see cref="TriggerExit"/> has not) <see cref="TriggerExit"/> event is fired. Colliders list
/// is updated with every physics update.
/// </remarks>
public class TriggerEventsComponent : MonoBehaviour
{
    #region Events

    /// <summary>
    /// Triggered when a collider enters trigger.
    /// </summary>
    public event EventHandler<TriggerEnterEventArgs> TriggerEnter;

    /// <summary>
    /// Triggered when a collider exits trigger.
    /// </summary>
    public event EventHandler<TriggerExitEventArgs> TriggerExit;

    /// <summary>
    /// Triggered when a collider stays in trigger.
    /// </summary>
    public event EventHandler<TriggerStayEventArgs> TriggerStay;

    #endregion

    #region Instance fields

    /// <summary>
    /// The colliders that are currently inside trigger.
    /// </summary>
    private HashSet<Collider> collidersInside = new HashSet<Collider>();

    /// <summary>
    /// While iterating over colliders inside, the set cannot be modified. To exit
    /// objects that has been destroyed while inside trigger, the objects are remembered
    /// in this collection to be removed after the iteration.
    /// </summary>
    private List<Collider> collidersThatShouldExit = new List<Collider>();

    #endregion

    #region Unity callbacks

    private void OnTriggerEnter(Collider other)
    {
        // A HashSet, so a collider entering twice is kept once, though the event still fires each
        // time.
        collidersInside.Add(other);

        if (TriggerEnter != null)
        {
            TriggerEnter(this, new TriggerEnterEventArgs(other));
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // The exit event fires even if the collider was never in the set.
        collidersInside.Remove(other);

        if (TriggerExit != null)
        {
            TriggerExit(this, new TriggerExitEventArgs(other));
        }
    }

    private void OnTriggerStay(Collider other)
    {
        // Fills in an enter event for colliders that were already overlapping when Stay reports
        // them, for example at spawn.
        if (!collidersInside.Contains(other))
        {
            OnTriggerEnter(other);
        }

        if (TriggerStay != null)
        {
            TriggerStay(this, new TriggerStayEventArgs(other));
        }
    }

    private void FixedUpdate()
    {
        UpdateCollidersPresence();
    }

    #endregion

    /// <summary>
    /// Iterates over existing colliders inside and exit those that became null in the meantime (destroyed while inside).
    /// </summary>
    private void UpdateCollidersPresence()
    {
        // A Unity object compares equal to null once destroyed, while the set still holds the
        // reference. The set is not changed inside the loop.
        foreach (Collider col in collidersInside)
        {
            // if object no longer exists (to prevent exception when iterating over this loop
            // to check for objects existence)
            if (col == null)
            {
                collidersThatShouldExit.Add(col);
            }
        }

        if (collidersThatShouldExit.Count > 0)
        {
            // Removing before raising the exits means handlers see a set with no dead colliders.
            collidersInside.RemoveWhere(x => x == null);
        }

        if (collidersThatShouldExit.Count > 0)
        {
            foreach (Collider col in collidersThatShouldExit)
            {
                // The exit gets a destroyed collider. Handlers must not assume its transform can
                // still be used.
                OnTriggerExit(col);
            }

            collidersThatShouldExit.Clear();
        }
    }

    /// <summary>
    /// Gets the colliders that are currently inside trigger for this instance.
    /// </summary>
    /// <returns>The colliders inside.</returns>
    public Collider[] GetCollidersInside()
    {
        // Dead colliders are removed first so callers never get destroyed entries.
        UpdateCollidersPresence();

        return collidersInside.ToArray();
    }

    /// <summary>
    /// Gets the bounds of collider connected with this trigger instance. If there is no collider, returns bounds at transform position.
    /// </summary>
    /// <returns>The bounds.</returns>
    public Bounds GetBounds()
    {
        // no collider connected, no bounds. Bounds at transform position.
        if (collider == null)
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        return collider.bounds;
    }
}
