/*
 * Collectible holding a fixed value that broadcasts a RockAppeared message when it is built.
 * Explode raises Exploded for any subscribers before destroying the rock.
 */
using UnityEngine;

public class Rock : CollectibleObject, IRock
{
    public Rock(CollectibleType collectibleType, Rigidbody body, int value)
        : base(collectibleType, body)
    {
        this.Value = value;
        Messenger.Broadcast<RockAppearedMessage>(MessangerMessage.RockAppeared, new RockAppearedMessage(this));
    }

    public int Value { get; protected set; }
    public event System.EventHandler<System.EventArgs> Exploded;

    public void Explode()
    {
        if (Exploded != null)
        {
            Exploded(this, System.EventArgs.Empty);
        }

        Destroy();
    }
}
