/*
 * Stores the AIType given at construction; only subclasses can change it.
 */
using UnityEngine;

public class Reserver : IReserver
{
    public Reserver(AIType aIType)
    {
        this.AIType = aIType;
    }

    public AIType AIType { get; protected set; }
}
