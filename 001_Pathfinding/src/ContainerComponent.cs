/*
 * Keeps a list of child controls taken from the ControlComponents directly below this object, and
 * places each child at this object's position plus the child's RelativePosition. Adding a child
 * sets its Parent to this container and subscribes to its destroy and relative-position events;
 * removing a child undoes both. Any child position change, or a change of this container's real
 * position, re-places every child. Nested containers follow because their own OnSetRealPosition
 * re-places their children in turn. OnAddChild, OnRemoveChild and OnUpdateChildrenPositions are
 * the points subclasses override.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Component that is a container for <class>ControlComponents<class>.
/// Only those components from one layer level below are taken into account. That means if component with a <class>ContainerComponent<class> is added to this container, its children will not be added into the container.
/// Each ControlComponent must have its Parent parametr set to null to be able to be assigned to new Parent.
/// </summary>
public class ContainerComponent : ControlComponent, IContainer
{
    #region Private attributes
    List<IControl> children = new List<IControl>();
    #endregion
    
    #region Methods of Unity
    protected override void OnAwake()
    {
        base.OnAwake();

        ControlComponent[] childrenControlComponents = this.gameObject.GetComponentsInChildrenShallow<ControlComponent>();
        if (childrenControlComponents != null)
        {
            AddChildren(childrenControlComponents);
        }
    }

    protected override void OnStart()
    {
        base.OnStart();

        // Children are first placed on start, from the container's position at that time.
        UpdateChildrenPositions();
    }
    #endregion

    #region Public methods 
    public bool ContainsChild(IControl child)
    {
        return children.Contains(child);
    }

    public void AddChild(IControl child)
    {
        // Adding a child that is already listed does nothing, so repeated calls cannot register
        // its handlers twice.
        if (ContainsChild(child))
        {
            return;
        }

        OnAddChild(child);
    }

    public void AddChildren(IEnumerable<IControl> children)
    {
        IEnumerator<IControl> enumerator = children.GetEnumerator();
        while (enumerator.MoveNext())
        {
            AddChild(enumerator.Current);
        }
    }

    public void AddChildren(IControl[] children)
    {
        for (int i = 0; i < children.Length; i++)
        {
            AddChild(children[i]);
        }
    }

    public void RemoveChild(IControl child)
    {
        OnRemoveChild(child);
    }

    public IControl[] GetChildren()
    {
        // Returns a copy, so callers may add or remove children while looping over it;
        // UpdateChildrenPositionInEditor relies on this when it removes every child.
        return children.ToArray();
    }
    #endregion

    #region Protected methods 
    protected override void OnSetRealPosition(Vector3 realPosition)
    {
        base.OnSetRealPosition(realPosition);
        // The base call moves this object first, so the children are placed from its new position.
        UpdateChildrenPositions();
    }
    #endregion

    #region Private methods 
    void RegisterChild(IControl child)
    {
        child.Parent = this;
        child.Destroyed += ChildDestroyed;
        child.OnRelativePositionChanged += ChildPositionChanged;
    }

    void UnregisterChild(IControl child)
    {
        child.Parent = null;
        child.Destroyed -= ChildDestroyed;
        child.OnRelativePositionChanged -= ChildPositionChanged;
    }

    /// <summary>
    /// A sender that is not an IControl becomes null, and removing null finds nothing, so nothing
    /// happens.
    /// </summary>
    void ChildDestroyed(object sender, System.EventArgs args)
    {
        RemoveChild(sender as IControl);
    }

    void ChildPositionChanged(object sender, OnRelativePositionChangedControlEventArgs args)
    {
        UpdateChildrenPositions();
    }

    protected virtual void OnAddChild(IControl child)
    {
        // The child is listed before RegisterChild sets its Parent, because the Parent setter
        // calls AddChild back and ContainsChild must then return early.
        children.Add(child);
        RegisterChild(child);
    }

    protected virtual void OnRemoveChild(IControl child)
    {
        // Unregistering only when the child was listed also ends the call back from the Parent
        // setter, which reaches here a second time and finds nothing to remove.
        if (children.Remove(child))
        {
            UnregisterChild(child);
        }
    }

    protected void UpdateChildrenPositions()
    {
        OnUpdateChildrenPositions();
    }

    protected virtual void OnUpdateChildrenPositions()
    {
        // Example: a container at (10,0,5) and a child with RelativePosition (2,1,0) give
        // (12,1,5), after which SetRealPosition replaces z with the child's own z.
        Vector3 containerRealPosition = this.transform.position;
        IControl[] children = GetChildren();
        for (int i = 0; i < children.Length; i++)
        {
            children[i].SetRealPosition(containerRealPosition + children[i].RelativePosition);
        }
    }

    /// <summary>
    /// Rebuilds the children from scratch: each child is removed, clearing its Parent and handlers,
    /// and OnAwake collects the direct children again. Each child ControlComponent then re-runs its
    /// own OnAwake to reload initialRelativePosition. After that, positions are applied and nested
    /// containers are rebuilt the same way, depth first.
    /// </summary>
    public void UpdateChildrenPositionInEditor()
    {
        #region Exceptions!
        if (!Application.isEditor)
        {
            throw new GameException("Can be called only in editor!");
        }
        #endregion

        IControl[] children = GetChildren();
        for (int i = 0; i < children.Length; i++)
        {
            RemoveChild(children[i]);
        }
        OnAwake();
        children = GetChildren();
        for (int i = 0; i < children.Length; i++)
        {
            ControlComponent childControlComponent = children[i] as ControlComponent;
            if (childControlComponent != null)
            {
                childControlComponent.InitializeForEditor();
            }
        }
        UpdateChildrenPositions();

        for (int i = 0; i < children.Length; i++)
        {
            ContainerComponent childControlComponent = children[i] as ContainerComponent;
            if (childControlComponent != null)
            {
                childControlComponent.UpdateChildrenPositionInEditor();
            }
        }
    }
    #endregion
}
