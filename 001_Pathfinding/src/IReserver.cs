/*
 * Party that makes a reservation, identified by its AI type.
 */
using UnityEngine;

public interface IReserver
{
    AIType AIType { get; }
}
