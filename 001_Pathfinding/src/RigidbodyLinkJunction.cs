/*
 * Links one collectible to an IRigidbodyLink. It attaches the collectible's Rigidbody on Attach,
 * detaches it on Break, and breaks by itself when the collectible raises Destroyed.
 */
using UnityEngine;

public class RigidBodyLinkJunction : ICollectibleJunction
{
    public IRigidbodyLink BodyLink { get; protected set; }
    public ICollectibleObject CollectibleObject { get; protected set; }

    public RigidBodyLinkJunction(IRigidbodyLink rigidBodyLink)
    {
        this.BodyLink = rigidBodyLink;
    }

    public void Break()
    {
        if (this.CollectibleObject == null)
        {
            return;
        }

        this.CollectibleObject.Destroyed -= CollectibleDestroyed;

        // The field is cleared before the collectible's junction is reset, so the nested Break
        // from that setter returns at the null check.
        ICollectibleObject fruit = this.CollectibleObject;
        this.CollectibleObject = null;
        fruit.CollectibleJunction = null;

        this.BodyLink.DetachChildBody();
    }

    public void Attach(ICollectibleObject collectible)
    {
        if (this.CollectibleObject == collectible)
        {
            return;
        }

        // Only one collectible is held at a time, so the current one is released first.
        if (this.CollectibleObject != null)
        {
            this.Break();
        }

        this.CollectibleObject = collectible;
        this.BodyLink.AttachChildBody(collectible.Rigidbody);

        this.CollectibleObject.CollectibleJunction = this;
        this.CollectibleObject.Destroyed += CollectibleDestroyed;
    }

    private void CollectibleDestroyed(object sender, System.EventArgs args)
    {
        this.Break();
    }
}
