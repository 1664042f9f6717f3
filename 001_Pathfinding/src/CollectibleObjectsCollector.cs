/*
 * Runs a structure that takes in collectible objects while switched on and raises
 * CollectibleCollected for those whose type is listed in CollectibleTypes. Fruits and rocks are
 * then exploded and other collectibles destroyed. An on/off GUI model, placed in the main orders
 * menu, backs IsWorking and relays changes through IsWorkingChanged. GetThrowingPoint gives
 * randomized target points around a fixed point.
 */
using System;

public class CollectibleObjectsCollector : Structure, ICollectibleObjectsCollector
{
	private IVector3 throwingPoint;
	private float radius;
	private OrdersMenuModelProvider ordersMenuModelProvider;

	public CollectibleObjectsCollector(UnityEngine.GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData,
			IVector3 throwingPoint, float radius)
		: base(gameObject, orientation, prebuildData)
	{
		// Empty by default, so no collectible raises CollectibleCollected until types are
		// assigned.
		CollectibleTypes = new CollectibleType[0];
		IsWorkingGUIModel = new OnOffControlGUIModel();
		// Set before subscribing, so this initial value does not raise IsWorkingChanged.
		IsWorkingGUIModel.IsOn = true;
		IsWorkingGUIModel.OnOffBinding.IsOnChanged += IsWorkingOnOffIsOn_Changed;

		this.throwingPoint = throwingPoint;
		this.radius = radius;

		ordersMenuModelProvider = new OrdersMenuModelProvider(this);
		OrdersMenuModelProvider = ordersMenuModelProvider;
		RecreateOrdersMenus();
		ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
		OrdersMenuModelProvider.Reseted += OrdersMenuModelProvider_Reseted;
	}

	public event System.EventHandler<ValueChangedEventArgs<bool>> IsWorkingChanged;
	public event System.EventHandler<CollectibleCollectedEventArgs> CollectibleCollected;

	private IOrdersMenuModel MainOrdersMenuModel { get; set; }

	public bool IsWorking
	{
		get
		{
			return IsWorkingGUIModel.IsOn;
		}
		set
		{
			IsWorkingGUIModel.IsOn = value;
		}
	}

	private OnOffControlGUIModel IsWorkingGUIModel { get; set; }

	public CollectibleType[] CollectibleTypes { get; set; }

	public bool CanReceiveCollectibles()
	{
		return IsWorking;
	}

	public CollectibleType[] GetCollectibleTypes()
	{
		return CollectibleTypes;
	}

	private void IsWorkingOnOffIsOn_Changed(object sender, ValueChangedEventArgs<bool> e)
	{
		if(IsWorkingChanged != null)
		{
			IsWorkingChanged(this, new ValueChangedEventArgs<bool>(e.Value));
		}
	}

	private void OrdersMenuModelProvider_Reseted(object sender, EventArgs args)
	{
		ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
	}

	private IOrdersMenuModel CreateMainOrdersMenuModel()
	{
		var model = new OrdersMenuModel();
		var ordersMenuStructuresCaptionFormat = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;

		model.Add(new StructuresCaptionOrdersMenuItem(this));
		model.Add(new OrdersMenuModelItem(OrdersMenuGUIModels.OrdersMenuOnOff, IsWorkingGUIModel));
		model.Add(new CancelButtonOrdersMenuItem());
		model.Add(new DemolishStructureOrdersMenuItem(this));

		return model;
	}

	private void RecreateOrdersMenus()
	{
		if(MainOrdersMenuModel != null)
			MainOrdersMenuModel.Destroy();
		MainOrdersMenuModel = CreateMainOrdersMenuModel();

		// Unlike BioLab, rebuilding always makes the new main menu the active model.
		ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
	}

	public IVector3 GetThrowingPoint()
	{
		// The x and z offsets are each uniform in [-radius, radius], a square area, and y is
		// unchanged. For example, with radius 2 and random values 0.75 and 0.25, the offsets are
		// +1 and -1.
		return new Vector3Wrapper(throwingPoint.Vector3 + new UnityEngine.Vector3((UnityEngine.Random.value * 2 - 1) * radius,
			0, (UnityEngine.Random.value * 2 - 1) * radius));
	}

	public void CollectCollectible(ICollectibleObject collectibleObject)
	{
		if(collectibleObject == null)
			throw new ArgumentNullException("collectibleObject");

		if(collectibleObject.IsDestroyed)
			return;

		// The event fires before the object is exploded or destroyed. Objects whose type is not
		// listed are still disposed of below, without any event.
		if(CollectibleTypes.Contains(collectibleObject.CollectibleType))
			if(CollectibleCollected != null)
				CollectibleCollected(this, new CollectibleCollectedEventArgs(collectibleObject));

		IFruit fruit = collectibleObject as IFruit;
		if(fruit != null)
		{
			fruit.Explode();
			return;
		}
		IRock rock = collectibleObject as IRock;
		if(rock != null)
		{
			rock.Explode();
			return;
		}

		collectibleObject.Destroy();
	}

	public override void OnUpdate(float dTime)
	{
		base.OnUpdate(dTime);
	}
}
