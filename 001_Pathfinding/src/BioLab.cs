/*
 * Runs a structure that turns stored electricity into animal spawns and shows two orders menus.
 * Four time-based progress states, one per animal, are advanced in OnUpdate with energy drawn from
 * EnergyStorage. When one completes, its handler broadcasts a character-creation message at
 * SpawnTransform. The main menu shows a create or an invent button per animal depending on upgrade
 * state. Upgrade changes, subscribed only while the structure is placed, rebuild both menus and
 * keep whichever one was on display. Electricity presence toggles a notification and is added to
 * each progress state's GUI bindings.
 */
using System;

public class BioLab : Structure, IBioLab
{
	public BioLab(UnityEngine.GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData, UnityEngine.Transform spawnTransform,
			float electricityUsagePerCreationSecond, IVector3 notificationPosition)
			: base(gameObject, orientation, prebuildData)
	{
		ElectricityUsagePerCreationSecond = electricityUsagePerCreationSecond;
		var technologyPrerequisitesManager = GameRoot.Instance.TechnologyPrerequisitesManager;
		SpawnTransform = spawnTransform;
		// Each controller is created and its Completed handler wired before the menus are built,
		// because CreateMainOrdersMenuModel reads their GUI models.
		ChickenCreationController = new TechnologyConditionTimeBasedProgressState(TechnologyName.ChickenCreate);
		ChickenCreationController.Completed += CreateChicken;
		JelozaurCreationController = new TechnologyConditionTimeBasedProgressState(TechnologyName.JelozaurCreate);
		JelozaurCreationController.Completed += CreateJelozaur;
		RabbitCreationController = new TechnologyConditionTimeBasedProgressState(TechnologyName.RabbitCreate);
		RabbitCreationController.Completed += CreateRabbit;
		SheepCreationController = new TechnologyConditionTimeBasedProgressState(TechnologyName.SheepCreate);
		SheepCreationController.Completed += CreateSheep;

		ordersMenuModelProvider = new OrdersMenuModelProvider(this);
		OrdersMenuModelProvider = ordersMenuModelProvider;
		// Both stored menus are still null here, so if the provider starts with no model both
		// comparisons in RecreateOrdersMenus match and the fruits menu is picked; the next line
		// sets the main menu explicitly.
		RecreateOrdersMenus();
		ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
		OrdersMenuModelProvider.Reseted += OrdersMenuModelProvider_Reseted;

		// Initial visibility is set from the current presence value two lines below; after that,
		// EnergyIsPresent_ValueChanged keeps it in step.
		ElectricityNotification = GameRoot.Instance.NotificationCenter.GetElectricityNotification(notificationPosition);
		EnergyStorage = new EnergyStorage(this, 5);
		EnergyStorage.ElectricityPresence.IsPresentChanged += EnergyIsPresent_ValueChanged;
		ElectricityNotification.SetVisibility(!EnergyStorage.ElectricityPresence.IsPresent);
		// The same ElectricityPresence object is added to all four creation states' GUI bindings.
		AddElectricityBindingsForAnimalsCreationController();
	}

	/// <summary>
	/// Holds the concrete provider type so its OrdersMenuModel can be assigned; the inherited
	/// OrdersMenuModelProvider property refers to the same instance.
	/// </summary>
	private OrdersMenuModelProvider ordersMenuModelProvider { get; set; }

	/// <summary>
	/// One controller per animal; they run independently, so several can be running in the same
	/// frame, and each draws its own energy in OnUpdate.
	/// </summary>
	private TechnologyConditionTimeBasedProgressState ChickenCreationController { get; set; }
	private TechnologyConditionTimeBasedProgressState JelozaurCreationController { get; set; }
	private TechnologyConditionTimeBasedProgressState RabbitCreationController { get; set; }
	private TechnologyConditionTimeBasedProgressState SheepCreationController { get; set; }

	private UnityEngine.Transform SpawnTransform { get; set; }

	/// <summary>
	/// Replaced by RecreateOrdersMenus, which destroys the previous instance first.
	/// </summary>
	private IOrdersMenuModel MainOrdersMenuModel { get; set; }
	private IOrdersMenuModel FruitsOrdersMenuModel { get; set; }

	private EnergyStorage EnergyStorage { get; set; }
	private ShowHideNotificationObject ElectricityNotification { get; set; }
	/// <summary>
	/// Multiplied by the frame time for each running controller to get the energy requested per
	/// frame.
	/// </summary>
	private float ElectricityUsagePerCreationSecond { get; set; }

	private void AddElectricityBindingToProgressState(ProgressState progressState, IElectricityPresenceBinding binding)
	{
		progressState.GetGUIModel().Bindings.Add(binding);
	}

	private void AddElectricityBindingsForAnimalsCreationController()
	{
		AddElectricityBindingToProgressState(ChickenCreationController, EnergyStorage.ElectricityPresence);
		AddElectricityBindingToProgressState(JelozaurCreationController, EnergyStorage.ElectricityPresence);
		AddElectricityBindingToProgressState(RabbitCreationController, EnergyStorage.ElectricityPresence);
		AddElectricityBindingToProgressState(SheepCreationController, EnergyStorage.ElectricityPresence);
	}

	/// <summary>
	/// A false value means power was lost, so the notification is shown; true hides it.
	/// </summary>
	private void EnergyIsPresent_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
	{
		if(!args.Value)
		{
			ElectricityNotification.Show();
		}
		else
		{
			ElectricityNotification.Hide();
		}
	}

	/// <summary>
	/// Items come in this order: caption, cancel, demolish, fruits-menu button, then one item per
	/// animal (chicken, jelozaur, rabbit, sheep). Each animal gets an auto-pay create button bound
	/// to its controller's GUI model once its invent upgrade is done; until then it gets an upgrade
	/// button for the invent technology.
	/// </summary>
	private IOrdersMenuModel CreateMainOrdersMenuModel()
	{
		var upgradesManager = GameRoot.Instance.UpgradesManager;
		var model = new OrdersMenuModel();
		var ordersMenuStructuresCaptionFormat = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;

		model.Add(new StructuresCaptionOrdersMenuItem(this));
		model.Add(new CancelButtonOrdersMenuItem());
		model.Add(new DemolishStructureOrdersMenuItem(this));
		model.Add(new SimpleButtonOrdersMenuItem(BioLabMenuGUIModels.FruitsMenuOpen, OpenFruitsMenu));

		var technologyPrerequisitesManager = GameRoot.Instance.TechnologyPrerequisitesManager;

		if(upgradesManager.ChickenInvent.IsUpgraded)
			model.Add(new AutoPayButtonOrdersMenuItem(BioLabMenuGUIModels.ChickenCreate, TechnologyName.ChickenCreate, ChickenCreationController.GetGUIModel()));
		else
			model.Add(new UpgradeButtonOrdersMenuItem(BioLabMenuGUIModels.ChickenInvent, TechnologyName.ChickenInvent));

		if(upgradesManager.JelozaurInvent.IsUpgraded)
			model.Add(new AutoPayButtonOrdersMenuItem(BioLabMenuGUIModels.JelozaurCreate, TechnologyName.JelozaurCreate, JelozaurCreationController.GetGUIModel()));
		else
			model.Add(new UpgradeButtonOrdersMenuItem(BioLabMenuGUIModels.JelozaurInvent, TechnologyName.JelozaurInvent));

		if(upgradesManager.RabbitInvent.IsUpgraded)
			model.Add(new AutoPayButtonOrdersMenuItem(BioLabMenuGUIModels.RabbitCreate, TechnologyName.RabbitCreate, RabbitCreationController.GetGUIModel()));
		else
			model.Add(new UpgradeButtonOrdersMenuItem(BioLabMenuGUIModels.RabbitInvent, TechnologyName.RabbitInvent));

		if(upgradesManager.SheepInvent.IsUpgraded)
			model.Add(new AutoPayButtonOrdersMenuItem(BioLabMenuGUIModels.SheepCreate, TechnologyName.SheepCreate, SheepCreationController.GetGUIModel()));
		else
			model.Add(new UpgradeButtonOrdersMenuItem(BioLabMenuGUIModels.SheepInvent, TechnologyName.SheepInvent));

		return model;
	}

	/// <summary>
	/// Unlike the main menu, this one does not depend on upgrade state. It lists caption, demolish,
	/// a back button returning to the main menu, and nine fixed invent upgrade buttons.
	/// </summary>
	private IOrdersMenuModel CreateFruitsOrdersMenuModel()
	{
		var upgradesManager = GameRoot.Instance.UpgradesManager;
		var model = new OrdersMenuModel();
		var ordersMenuStructuresCaptionFormat = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;

		// The configured format string receives the structure's Name as its only argument.
		model.Add(new CaptionOrdersMenuItem(String.Format(ordersMenuStructuresCaptionFormat, Name)));
		model.Add(new DemolishStructureOrdersMenuItem(this));
		model.Add(new SimpleButtonOrdersMenuItem(OrdersMenuGUIModels.OrdersMenuBack, ExitFruitsMenu));

		model.Add(new UpgradeButtonOrdersMenuItem(BioLabMenuGUIModels.BioFruit1Invent, TechnologyName.BioFruit1Invent));
		model.Add(new UpgradeButtonOrdersMenuItem(BioLabMenuGUIModels.BioFruit2Invent, TechnologyName.BioFruit2Invent));
		model.Add(new UpgradeButtonOrdersMenuItem(BioLabMenuGUIModels.BioFruit3Invent, TechnologyName.BioFruit3Invent));

		model.Add(new UpgradeButtonOrdersMenuItem(BioLabMenuGUIModels.FruitBlack1Invent, TechnologyName.FruitBlack1Invent));
		model.Add(new UpgradeButtonOrdersMenuItem(BioLabMenuGUIModels.FruitBlack2Invent, TechnologyName.FruitBlack2Invent));

		model.Add(new UpgradeButtonOrdersMenuItem(BioLabMenuGUIModels.FruitRed1Invent, TechnologyName.FruitRed1Invent));
		model.Add(new UpgradeButtonOrdersMenuItem(BioLabMenuGUIModels.FruitRed2Invent, TechnologyName.FruitRed2Invent));

		model.Add(new UpgradeButtonOrdersMenuItem(BioLabMenuGUIModels.FruitViolet1Invent, TechnologyName.FruitViolet1Invent));
		model.Add(new UpgradeButtonOrdersMenuItem(BioLabMenuGUIModels.FruitViolet2Invent, TechnologyName.FruitViolet2Invent));

		return model;
	}

	/// <summary>
	/// Builds both replacements, notes by reference which old menu the provider shows, destroys the
	/// old ones, then points the provider at the replacement of the same kind. If the provider
	/// shows some other model, it is left as is.
	/// </summary>
	private void RecreateOrdersMenus()
	{
		var currorderModel = ordersMenuModelProvider.OrdersMenuModel;
		var newmainMenu = CreateMainOrdersMenuModel();
		var newFruitMenu = CreateFruitsOrdersMenuModel();

		// These comparisons must run before the fields are overwritten; otherwise they would
		// compare against the new models.
		var isMain = currorderModel == MainOrdersMenuModel;
		var isFruit = currorderModel == FruitsOrdersMenuModel;

		if(MainOrdersMenuModel != null)
			MainOrdersMenuModel.Destroy();
		MainOrdersMenuModel = newmainMenu;

		if(FruitsOrdersMenuModel != null)
			FruitsOrdersMenuModel.Destroy();
		FruitsOrdersMenuModel = newFruitMenu;

		if(isMain)
			ordersMenuModelProvider.OrdersMenuModel = newmainMenu;
		if(isFruit)
			ordersMenuModelProvider.OrdersMenuModel = newFruitMenu;
	}

	/// <summary>
	/// Called from OnSetPlacementData and undone in DeregisterEvents, so menus rebuild on upgrades
	/// only while the structure is placed. Each subscribe must be paired with an unsubscribe, or
	/// the handler would run once per extra subscription.
	/// </summary>
	private void RegisterEvents()
	{
		UpgradesManager manager = GameRoot.Instance.UpgradesManager;

		manager.ChickenInvent.IsUpgradedChanged += Upgrade_IsUpgradedChanged;
		manager.JelozaurInvent.IsUpgradedChanged += Upgrade_IsUpgradedChanged;
		manager.RabbitInvent.IsUpgradedChanged += Upgrade_IsUpgradedChanged;
		manager.SheepInvent.IsUpgradedChanged += Upgrade_IsUpgradedChanged;
	}

	private void DeregisterEvents()
	{
		UpgradesManager manager = GameRoot.Instance.UpgradesManager;

		manager.ChickenInvent.IsUpgradedChanged -= Upgrade_IsUpgradedChanged;
		manager.JelozaurInvent.IsUpgradedChanged -= Upgrade_IsUpgradedChanged;
		manager.RabbitInvent.IsUpgradedChanged -= Upgrade_IsUpgradedChanged;
		manager.SheepInvent.IsUpgradedChanged -= Upgrade_IsUpgradedChanged;
	}

	/// <summary>
	/// A change to any of the four invent upgrades rebuilds both menus, whatever the new value.
	/// </summary>
	private void Upgrade_IsUpgradedChanged(object sender, ValueChangedEventArgs<bool> args)
	{
		RecreateOrdersMenus();
	}

	protected override void OnSetPlacementData(Cell cell)
	{
		base.OnSetPlacementData(cell);

		RegisterEvents();
	}

	protected override void OnClearPlacementData()
	{
		// Unsubscribes before the base clears placement, mirroring OnSetPlacementData, which
		// subscribes after the base call.
		DeregisterEvents();

		base.OnClearPlacementData();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// The notification obtained in the constructor is released only after the base destroy
		// logic has run.
		ElectricityNotification.Release();
	}

	/// <summary>
	/// Each running controller separately requests dTime * ElectricityUsagePerCreationSecond,
	/// checked in the order chicken, jelozaur, rabbit, sheep. For example, with a rate of 2 and
	/// dTime 0.5, each running controller asks for 1, so two running controllers ask for 2 in
	/// total.
	/// </summary>
	public override void OnUpdate(float dTime)
	{
		base.OnUpdate(dTime);

		if(ChickenCreationController.IsRunning.Value)
		{
			var energy = EnergyStorage.GetEnergy(dTime * ElectricityUsagePerCreationSecond);
			ChickenCreationController.Update(energy);
		}
		if(JelozaurCreationController.IsRunning.Value)
		{
			var energy = EnergyStorage.GetEnergy(dTime * ElectricityUsagePerCreationSecond);
			JelozaurCreationController.Update(energy);
		}
		if(RabbitCreationController.IsRunning.Value)
		{
			var energy = EnergyStorage.GetEnergy(dTime * ElectricityUsagePerCreationSecond);
			RabbitCreationController.Update(energy);
		}
		if(SheepCreationController.IsRunning.Value)
		{
			var energy = EnergyStorage.GetEnergy(dTime * ElectricityUsagePerCreationSecond);
			SheepCreationController.Update(energy);
		}
	}

	/// <summary>
	/// A provider reset always returns to the main menu, even if the fruits menu was open.
	/// </summary>
	private void OrdersMenuModelProvider_Reseted(object sender, EventArgs args)
	{
		ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
	}

	private void ExitFruitsMenu()
	{
		ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
	}

	/// <summary>
	/// The provider is cleared before the fruits model is assigned, so the switch always passes
	/// through a null model.
	/// </summary>
	private void OpenFruitsMenu()
	{
		ordersMenuModelProvider.OrdersMenuModel = null;
		ordersMenuModelProvider.OrdersMenuModel = FruitsOrdersMenuModel;
	}

	/// <summary>
	/// The four Create handlers differ only in CharacterType: each wraps SpawnTransform for
	/// position and orientation and passes OnCharacterCreatedDelegate as the callback.
	/// </summary>
	private void CreateChicken(object sender, EventArgs args)
	{
		IVector3 position = new Vector3Transform(SpawnTransform);
		IQuaternion orientation = new QuaternionTransform(SpawnTransform);
		CharacterCreationData chcreationdata = new CharacterCreationData()
		{
			CharacterType = CharacterType.Chicken
		};

		Messenger.Broadcast(MessangerMessage.CreateCharacter, new CreateCharecterMessage(chcreationdata, position, orientation, OnCharacterCreatedDelegate));
	}

	private void CreateJelozaur(object sender, EventArgs args)
	{
		IVector3 position = new Vector3Transform(SpawnTransform);
		IQuaternion orientation = new QuaternionTransform(SpawnTransform);
		CharacterCreationData chcreationdata = new CharacterCreationData()
		{
			CharacterType = CharacterType.Jelozaur
		};

		Messenger.Broadcast(MessangerMessage.CreateCharacter, new CreateCharecterMessage(chcreationdata, position, orientation, OnCharacterCreatedDelegate));
	}

	private void CreateRabbit(object sender, EventArgs args)
	{
		IVector3 position = new Vector3Transform(SpawnTransform);
		IQuaternion orientation = new QuaternionTransform(SpawnTransform);
		CharacterCreationData chcreationdata = new CharacterCreationData()
		{
			CharacterType = CharacterType.Rabbit
		};

		Messenger.Broadcast(MessangerMessage.CreateCharacter, new CreateCharecterMessage(chcreationdata, position, orientation, OnCharacterCreatedDelegate));
	}

	private void CreateSheep(object sender, EventArgs args)
	{
		IVector3 position = new Vector3Transform(SpawnTransform);
		IQuaternion orientation = new QuaternionTransform(SpawnTransform);
		CharacterCreationData chcreationdata = new CharacterCreationData()
		{
			CharacterType = CharacterType.Sheep
		};

		Messenger.Broadcast(MessangerMessage.CreateCharacter, new CreateCharecterMessage(chcreationdata, position, orientation, OnCharacterCreatedDelegate));
	}

	/// <summary>
	/// Called back for each character spawned here, so every animal from the lab starts with an
	/// initial growth ratio of zero.
	/// </summary>
	private void OnCharacterCreatedDelegate(ICharacter character)
	{		
			character.CharacterModel.initialGrowthRatio = 0;
	}
}
