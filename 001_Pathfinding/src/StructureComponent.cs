/*
 * Connects an IStructure to the Unity object that carries it. The structure can be assigned once,
 * gets ticked from Update and FixedUpdate, and has its destruction broadcast as a
 * StructureDestroyedMessage.
 */
using System;
using UnityEngine;

public class StructureComponent : MonoBehaviour
{
    public IStructure Structure
    {
        get;
        protected set;
    }

    public void SetStructureOnce(IStructure structure)
    {
        // A second assignment throws even when it passes the same structure.
        if (this.Structure != null)
        {
            throw new GameException("Structure can be set only once");
        }
        if (structure == null)
        {
            throw new ArgumentNullException("structure");
        }

        this.Structure = structure;
        this.Structure.Destroyed += StructureDestroyed;
    }

    private void StructureDestroyed(object sender, System.EventArgs args)
    {
        StructureDestroyedMessage message = new StructureDestroyedMessage(this.Structure);
        Messenger.Broadcast<StructureDestroyedMessage>(MessangerMessage.StructureDestroyed, message);

        // Unsubscribes after broadcasting, so the message goes out at most once for this
        // structure.
        this.Structure.Destroyed -= StructureDestroyed;
    }

    private void Update()
    {
        // Skips structure updates while time is stopped, since the delta time would be zero
        // anyway.
        if (Time.timeScale == 0f)
        {
            return;
        }
        this.Structure.Update(Time.deltaTime);
    }

    private void FixedUpdate()
    {
        this.Structure.FixedUpdate(Time.fixedDeltaTime);
    }
}
