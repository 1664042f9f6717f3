using UnityEngine;

/// <summary>
/// Marks a selectable object: selecting it shows the orders menu of OrdersMenuModelProvider.
/// Subclasses set the provider in Initialize or in OnStart.
/// </summary>
public abstract class OrdersMenuModelProviderComponent : MonoBehaviour
{
    /// <summary>
    /// Null until the subclass sets it; an object without a provider cannot be selected.
    /// </summary>
    public IOrdersMenuModelProvider OrdersMenuModelProvider { get; protected set; }

    private void Start()
    {
        this.OnStart();
    }

    protected virtual void OnStart()
    {
    }
}
