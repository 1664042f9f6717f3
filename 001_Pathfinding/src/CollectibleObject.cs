/*
 * Base for collectible objects backed by a required Rigidbody. The constructor registers the
 * object on the body's GameObject and marks it collectible, and destruction removes that
 * GameObject. Carrying is modelled by a junction, and Update just forwards to the OnUpdate hook
 * that subclasses override.
 */
using UnityEngine;

public abstract class CollectibleObject : Destroyable, ICollectibleObject
{
    public CollectibleType CollectibleType { get; protected set; }
    public Rigidbody Rigidbody { get; protected set; }

    public bool IsCollectible { get; set; }
    public bool IsCarried { get { return (this.CollectibleJunction != null); } }

    private ICollectibleJunction collectibleJunction;

    public ICollectibleJunction CollectibleJunction
    {
        get
        {
            return this.collectibleJunction;
        }
        // The junction can set this property back during Attach or Break, as RigidBodyLinkJunction
        // does. The equality check ends that recursion, and the old junction is broken before the
        // new one attaches.
        set
        {
            if (this.collectibleJunction == value)
            {
                return;
            }

            if (this.collectibleJunction != null)
            {
                this.collectibleJunction.Break();
            }

            this.collectibleJunction = value;

            if (this.collectibleJunction != null)
            {
                this.collectibleJunction.Attach(this);
            }
        }
    }

    public CollectibleObject(CollectibleType collectibleType, Rigidbody rigidbody)
    {
        if (rigidbody == null)
        {
            throw new System.ArgumentNullException("rigidbody");
        }
        Rigidbody = rigidbody;
        CollectibleType = collectibleType;

        this.IsCollectible = true;
        DestroyableObjectComponent.AddToTarget(rigidbody.gameObject, this);
    }

    public void Update(float dTime)
    {
        OnUpdate(dTime);
    }

    public virtual void OnUpdate(float dTime)
    {
    }

    protected override void OnDestroy()
    {
        Object.Destroy(this.Rigidbody.gameObject);
    }
}
