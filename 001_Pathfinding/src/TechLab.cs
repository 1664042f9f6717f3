/*
 * Runs a tech lab's orders menu and its power warning. Three menu models exist side by side: a
 * main menu whose buttons open a technologies menu and a skills menu, each with a back button.
 * RecreateOrdersMenus rebuilds all three and keeps whichever one the provider was showing. It runs
 * at construction and again whenever a subscribed upgrade changes. Those subscriptions are added
 * when the lab is placed and removed when placement is cleared. An energy storage drives the
 * electricity notification, which is shown while power is absent and released when the lab is
 * destroyed.
 */
using UnityEngine;

public class TechLab : Structure, ITechLab
{
	/// <summary>
	/// Kept with its concrete type so the current model can be assigned; the base
	/// OrdersMenuModelProvider property holds the same object.
	/// </summary>
	private OrdersMenuModelProvider ordersMenuModelProvider { get; set; }
	private IOrdersMenuModel MainOrdersMenuModel { get; set; }
	private IOrdersMenuModel TechnologyOrdersMenuModel { get; set; }
	private IOrdersMenuModel SkillsOrdersMenuModel { get; set; }

	private EnergyStorage EnergyStorage { get; set; }
	private ShowHideNotificationObject ElectricityNotification { get; set; }

	public TechLab( 
		GameObject gameObject, 
		StructureOrientation orientation, 
		IStructurePrebuildData prebuildData,
		IVector3 notificationPosition)
		: base(gameObject, orientation, prebuildData)
	{
		var technologyPrerequisitesManager = GameRoot.Instance.TechnologyPrerequisitesManager;

		//Menus
		ordersMenuModelProvider = new OrdersMenuModelProvider(this);
		this.OrdersMenuModelProvider = ordersMenuModelProvider;

		// Builds the three models before one of them is selected below.
		RecreateOrdersMenus();
		
		// On this first rebuild all three stored models are still null, so if the provider also
		// starts with no model, every selection flag is true and the skills model, assigned last,
		// would win; this line makes the main menu the starting one.
		ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
		
		// When the provider is reset, the view goes back to the main menu.
		OrdersMenuModelProvider.Reseted += OrdersMenuModelProvider_Reseted;

		//Notification
		ElectricityNotification = GameRoot.Instance.NotificationCenter.GetElectricityNotification(notificationPosition);

		//Other
		EnergyStorage = new EnergyStorage( this, 5f );
		// Subscribed before the initial visibility is set, so every later presence change reaches
		// the notification through the handler below.
		EnergyStorage.ElectricityPresence.IsPresentChanged += EnergyIsPresent_ValueChanged;
		// Initial visibility is the inverse of the presence flag, matching later changes that call
		// Show when power is absent and Hide when it is present.
		ElectricityNotification.SetVisibility( !EnergyStorage.ElectricityPresence.IsPresent );
	}


	#region notifications

	private void EnergyIsPresent_ValueChanged( object sender, ValueChangedEventArgs<bool> args )
	{
		if ( !args.Value )
		{
			ElectricityNotification.Show();
		}
		else
		{
			ElectricityNotification.Hide();
		}
	}

	#endregion


	#region ordersMenu

	private IOrdersMenuModel CreateMainOrdersMenuModel()
	{
		var upgradesManager = GameRoot.Instance.UpgradesManager;

		var ordersMenuModel = new OrdersMenuModel();

		string structuresCaptionFormat = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;
		// The main caption item takes the structure itself, while the submenus build their caption
		// from the configured format with Name as its argument.
		ordersMenuModel.Add(new StructuresCaptionOrdersMenuItem(this));

		ordersMenuModel.Add(new CancelButtonOrdersMenuItem());
		ordersMenuModel.Add(new DemolishStructureOrdersMenuItem(this));

		// These two buttons are the only way into the submenus; each submenu returns here through
		// its back button.
		ordersMenuModel.Add(new SimpleButtonOrdersMenuItem(TechLabMenuGUIModels.Technologies, OpenTechnologiesMenu));
		ordersMenuModel.Add(new SimpleButtonOrdersMenuItem(TechLabMenuGUIModels.MimsSkills, OpenSkillsMenu));

		return ordersMenuModel;
	}

	private IOrdersMenuModel CreateTechnologyOrdersMenuModel()
	{
		var upgradesManager = GameRoot.Instance.UpgradesManager;

		var ordersMenuModel = new OrdersMenuModel();

		string structuresCaptionFormat = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;
		ordersMenuModel.Add(new CaptionOrdersMenuItem(string.Format(structuresCaptionFormat, Name)));
		ordersMenuModel.Add(new DemolishStructureOrdersMenuItem(this));

		//Exit to main menu
		ordersMenuModel.Add(new SimpleButtonOrdersMenuItem(OrdersMenuGUIModels.OrdersMenuBack, ExitToMainMenu));

		//upgrades
		//normal
		ordersMenuModel.Add(new UpgradeButtonOrdersMenuItem(TechLabMenuGUIModels.TechnologyEconomic, TechnologyName.TechnologyEconomic));
		ordersMenuModel.Add(new UpgradeButtonOrdersMenuItem(TechLabMenuGUIModels.TechnologyElectricity, TechnologyName.TechnologyElectricity));
		ordersMenuModel.Add(new UpgradeButtonOrdersMenuItem(TechLabMenuGUIModels.TechnologyFarm, TechnologyName.TechnologyFarm));
		ordersMenuModel.Add(new UpgradeButtonOrdersMenuItem(TechLabMenuGUIModels.TechnologyVitality, TechnologyName.TechnologyVitality));

		// Prediction levels unlock in sequence: a level's button appears once the previous level
		// is upgraded and disappears once that level is upgraded itself. For example, with L1
		// upgraded and L2 not, only the L2 button is added, and with L3 upgraded none is. Because
		// the menus are rebuilt on each change of these upgrades while the lab is placed, the list
		// keeps up with upgrades made meanwhile.
		if(!upgradesManager.TechnologyFuturePredictionL1.IsUpgraded)
			ordersMenuModel.Add(new UpgradeButtonOrdersMenuItem(TechLabMenuGUIModels.TechnologyFuturePredictL1, TechnologyName.TechnologyFuturePredictL1));

		if(upgradesManager.TechnologyFuturePredictionL1.IsUpgraded && !upgradesManager.TechnologyFuturePredictionL2.IsUpgraded)
			ordersMenuModel.Add(new UpgradeButtonOrdersMenuItem(TechLabMenuGUIModels.TechnologyFuturePredictL2, TechnologyName.TechnologyFuturePredictL2));

		if(upgradesManager.TechnologyFuturePredictionL2.IsUpgraded && !upgradesManager.TechnologyFuturePredictionL3.IsUpgraded)
			ordersMenuModel.Add(new UpgradeButtonOrdersMenuItem(TechLabMenuGUIModels.TechnologyFuturePredictL3, TechnologyName.TechnologyFuturePredictL3));

		return ordersMenuModel;
	}

	private IOrdersMenuModel CreateSkillsOrdersMenuModel()
	{
		var upgradesManager = GameRoot.Instance.UpgradesManager;

		var ordersMenuModel = new OrdersMenuModel();

		string structuresCaptionFormat = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;
		ordersMenuModel.Add(new CaptionOrdersMenuItem(string.Format(structuresCaptionFormat, Name)));
		ordersMenuModel.Add(new DemolishStructureOrdersMenuItem(this));

		//Exit to main menu
		ordersMenuModel.Add(new SimpleButtonOrdersMenuItem(OrdersMenuGUIModels.OrdersMenuBack, ExitToMainMenu));

		//upgrades
		//normal
		ordersMenuModel.Add(new UpgradeButtonOrdersMenuItem(TechLabMenuGUIModels.SkillFruitFreeze, TechnologyName.SkillFruitFreeze));
		ordersMenuModel.Add(new UpgradeButtonOrdersMenuItem(TechLabMenuGUIModels.SkillPositiveHumor, TechnologyName.SkillPositiveHumor));
		ordersMenuModel.Add(new UpgradeButtonOrdersMenuItem(TechLabMenuGUIModels.SkillSixthSense, TechnologyName.SkillSixthSense));
		ordersMenuModel.Add(new UpgradeButtonOrdersMenuItem(TechLabMenuGUIModels.SkillSuperThrow, TechnologyName.SkillSuperThrow));
		ordersMenuModel.Add(new UpgradeButtonOrdersMenuItem(TechLabMenuGUIModels.SkillTelephaty, TechnologyName.SkillTelephaty));

		return ordersMenuModel;
	}

	private void RecreateOrdersMenus()
	{
		// Read before any model is replaced, so the comparisons below still see the old
		// references.
		var oldModel = ordersMenuModelProvider.OrdersMenuModel;

		var newMainModel = CreateMainOrdersMenuModel();
		var newTechModel = CreateTechnologyOrdersMenuModel();
		var newSkillsModel = CreateSkillsOrdersMenuModel();

		// Selection is judged by reference; if the provider shows a model that is none of these
		// three, all flags are false and the selection is left untouched.
		bool isMainModelSelected = oldModel == MainOrdersMenuModel;
		bool isTechModelSelected = oldModel == TechnologyOrdersMenuModel;
		bool isSkillsModelSelected = oldModel == SkillsOrdersMenuModel;

		//Destroy old models
		if(MainOrdersMenuModel != null) MainOrdersMenuModel.Destroy();
		// Each old model is destroyed just before its replacement is stored; a provider still
		// pointing at a destroyed model is repointed only by the selection step below.
		MainOrdersMenuModel = newMainModel;

		if(TechnologyOrdersMenuModel != null) TechnologyOrdersMenuModel.Destroy();
		TechnologyOrdersMenuModel = newTechModel;

		if(SkillsOrdersMenuModel != null) SkillsOrdersMenuModel.Destroy();
		SkillsOrdersMenuModel = newSkillsModel;

		//Select new menu if needed
		if(isMainModelSelected) { ordersMenuModelProvider.OrdersMenuModel = newMainModel; }
		if(isTechModelSelected) { ordersMenuModelProvider.OrdersMenuModel = newTechModel; }
		if(isSkillsModelSelected) { ordersMenuModelProvider.OrdersMenuModel = newSkillsModel; }
	}

	#endregion


	#region events

	private void RegisterEvents()
	{
		var upgradesManager = GameRoot.Instance.UpgradesManager;

		// Every listed upgrade shares one handler that rebuilds all three menus, whichever upgrade
		// changed.
		upgradesManager.SkillFruitFreeze.IsUpgradedChanged += Upgrade_IsUpgradedChanged;
		upgradesManager.SkillPositiveHumor.IsUpgradedChanged += Upgrade_IsUpgradedChanged;
		upgradesManager.SkillSixthSense.IsUpgradedChanged += Upgrade_IsUpgradedChanged;
		upgradesManager.SkillTelephaty.IsUpgradedChanged += Upgrade_IsUpgradedChanged;

		upgradesManager.TechnologyEconomic.IsUpgradedChanged += Upgrade_IsUpgradedChanged;
		upgradesManager.TechnologyElectricity.IsUpgradedChanged += Upgrade_IsUpgradedChanged;
		upgradesManager.TechnologyFuturePredictionL1.IsUpgradedChanged += Upgrade_IsUpgradedChanged;
		upgradesManager.TechnologyFuturePredictionL2.IsUpgradedChanged += Upgrade_IsUpgradedChanged;
		upgradesManager.TechnologyFuturePredictionL3.IsUpgradedChanged += Upgrade_IsUpgradedChanged;
		upgradesManager.TechnologyVitality.IsUpgradedChanged += Upgrade_IsUpgradedChanged;
	}

	private void DeregisterEvents()
	{
		var upgradesManager = GameRoot.Instance.UpgradesManager;

		// Removes the same handler from the same upgrades that RegisterEvents subscribes, so menu
		// rebuilds stop once placement is cleared.
		upgradesManager.SkillFruitFreeze.IsUpgradedChanged -= Upgrade_IsUpgradedChanged;
		upgradesManager.SkillPositiveHumor.IsUpgradedChanged -= Upgrade_IsUpgradedChanged;
		upgradesManager.SkillSixthSense.IsUpgradedChanged -= Upgrade_IsUpgradedChanged;
		upgradesManager.SkillTelephaty.IsUpgradedChanged -= Upgrade_IsUpgradedChanged;

		upgradesManager.TechnologyEconomic.IsUpgradedChanged -= Upgrade_IsUpgradedChanged;
		upgradesManager.TechnologyElectricity.IsUpgradedChanged -= Upgrade_IsUpgradedChanged;
		upgradesManager.TechnologyFuturePredictionL1.IsUpgradedChanged -= Upgrade_IsUpgradedChanged;
		upgradesManager.TechnologyFuturePredictionL2.IsUpgradedChanged -= Upgrade_IsUpgradedChanged;
		upgradesManager.TechnologyFuturePredictionL3.IsUpgradedChanged -= Upgrade_IsUpgradedChanged;
		upgradesManager.TechnologyVitality.IsUpgradedChanged -= Upgrade_IsUpgradedChanged;
	}


	private void Upgrade_IsUpgradedChanged( object sender, ValueChangedEventArgs<bool> args )
	{
		RecreateOrdersMenus();
	}

	#endregion


	protected override void OnSetPlacementData( Cell cell )
	{
		// Placement data is set before subscribing; clearing reverses the order and unsubscribes
		// first.
		base.OnSetPlacementData(cell);
		RegisterEvents();
	}

	protected override void OnClearPlacementData()
	{
		DeregisterEvents();
		base.OnClearPlacementData();
	}

	protected override void OnDestroy()
	{
		// The base override destroys the GameObject first, and the notification is released
		// afterwards.
		base.OnDestroy();
		ElectricityNotification.Release();
	}

	public override void OnUpdate( float dTime )
	{
		base.OnUpdate( dTime );
	}


	private void OrdersMenuModelProvider_Reseted( object sender, System.EventArgs args )
	{
		ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
	}

	private void ExitToMainMenu()
	{
		ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
	}

	private void OpenTechnologiesMenu()
	{
		ordersMenuModelProvider.OrdersMenuModel = null;
		ordersMenuModelProvider.OrdersMenuModel = TechnologyOrdersMenuModel;
	}

	private void OpenSkillsMenu()
	{
		ordersMenuModelProvider.OrdersMenuModel = null;
		ordersMenuModelProvider.OrdersMenuModel = SkillsOrdersMenuModel;
	}
}
