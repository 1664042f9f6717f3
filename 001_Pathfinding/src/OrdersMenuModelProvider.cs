/*
 * Holds the current orders menu model. It raises OrdersMenuModelChanged when a different model is
 * set and Reseted when Reset is called. With an owner, it watches the owner through a socket and
 * destroys itself once the socket's object becomes null.
 */
using System;

/// <summary>
/// Orders menu provider
/// </summary>
public class OrdersMenuModelProvider : Destroyable, IOrdersMenuModelProvider
{
    private IOrdersMenuModel ordersMenuModel;

    #region Constructors and destructors

    public OrdersMenuModelProvider(IDestroyed owner)
    {
        if (owner != null)
        {
            // The handler is attached before Object is assigned, so a change raised by the
            // assignment already reaches it. A null owner leaves Owner null, and the provider
            // never self-destroys.
            Owner = Sockets.GetSocket<IDestroyed>();
            Owner.ObjectChanged += Owner_ObjectChanged;
            Owner.Object = owner;
        }
    }

    public OrdersMenuModelProvider(IDestroyed owner, IOrdersMenuModel ordersMenuModel) : this(owner)
    {
        OrdersMenuModel = ordersMenuModel;
    }

    #endregion


    #region Public properties

    private ISocket<IDestroyed> Owner { get; set; }

    #endregion

    #region Event handlers

    void Owner_ObjectChanged(object sender, SocketObjectChangedEventArgs<IDestroyed> args)
    {
        if (args.NewObject == null)
        {
            Destroy();
        }
    }
    #endregion
    
	#region IOrdersMenuModelProvider implementation

    public event EventHandler<ValueChangedEventArgs<IOrdersMenuModel>> OrdersMenuModelChanged;
	
	public event EventHandler Reseted;
	
	public IOrdersMenuModel OrdersMenuModel
	{
        get { return ordersMenuModel; }
		set
		{
			// Assigning the same reference again raises nothing.
			if (this.ordersMenuModel == value)
			{
				return;
			}
			
			ordersMenuModel = value;
			
			if (null != OrdersMenuModelChanged)
			{
				OrdersMenuModelChanged(this, new ValueChangedEventArgs<IOrdersMenuModel>(ordersMenuModel));
			}
		}
	}
	
	public void Reset()
	{
		OnReset();
	}

	protected virtual void OnReset()
	{
		if (null != Reseted)
		{
			Reseted(this, EventArgs.Empty);
		}
	}

    #endregion

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Owner is null when the provider was built without an owner.
        if (Owner != null)
        {
            Owner.ObjectChanged -= Owner_ObjectChanged;
        }
    }
}
