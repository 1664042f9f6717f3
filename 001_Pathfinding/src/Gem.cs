/*
 * Collectible holding a fixed value that broadcasts a GemAppeared message when it is built.
 * Explode raises Exploded for any subscribers before destroying the gem.
 */
using UnityEngine;

public class Gem : CollectibleObject, IGem
{
    public Gem(CollectibleType collectibleType, Rigidbody body, int value)
        : base(collectibleType, body)
    {
        this.Value = value;
        Messenger.Broadcast<GemAppearedMessage>(MessangerMessage.GemAppeared, new GemAppearedMessage(this));
    }

    public int Value { get; protected set; }
    public event System.EventHandler<System.EventArgs> Exploded;

    public void Explode()
    {
        if (this.Exploded != null)
        {
            this.Exploded(this, System.EventArgs.Empty);
        }

        this.Destroy();
    }
}
