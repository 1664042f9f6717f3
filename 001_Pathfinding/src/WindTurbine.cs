/*
 * Turns the turbine's rotation speed into whole energy units and hands them to the global energy
 * requests manager each frame. Fractional energy accumulates and converts into a store capped at
 * one unit, with a boost when the electricity technology is upgraded. Consumption then gives out
 * as much stored energy as is currently requested. Wind velocity is mirrored through an event that
 * is subscribed at construction and removed on destroy.
 */
using UnityEngine;

public class WindTurbine : Structure
{
	private int currentEnergyStorage = 0;
	private float producedEnergy = 0f; //Will consume in progress...
	private int maxEnergyStorageSpace = 1; //Can have 1 always extra

	public float CurrentRotationSpeed { get; set; }
	public Vector3 WindVelocity { get; protected set; }
	private float EnergyGenerationPerFullRotation { get; set; }

	private UpgradeTimeBasedProgressState ElectricityUpgrade { get; set; }
	private TechnologyData ElectricityUpgradeData { get; set; }

	private IEnergyRequestsManager energyRequestsManager;

	public WindTurbine(
		GameObject gameObject,
		StructureOrientation orientation,
		IStructurePrebuildData prebuildData,
		float energyGenerationPerFullRotation)
		: base(gameObject, orientation, prebuildData)
	{
		EnergyGenerationPerFullRotation = energyGenerationPerFullRotation;
		energyRequestsManager = GameRoot.Instance.ResourcesManager.EnergyRequestsManager;

		GameRoot.Instance.EnvironmentManager.WindVelocity.ValueChanged += WindVelocity_ValueChanged;
		WindVelocity = GameRoot.Instance.EnvironmentManager.WindVelocity.Value; //init

		this.OrdersMenuModelProvider = new OrdersMenuModelProvider(this, new GenericStructureOrdersMenuModel(this, true));

		ElectricityUpgrade = GameRoot.Instance.UpgradesManager.TechnologyElectricity;
		ElectricityUpgradeData = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.TechnologyElectricity);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		GameRoot.Instance.EnvironmentManager.WindVelocity.ValueChanged -= WindVelocity_ValueChanged;
	}

	public override void OnUpdate( float dTime )
	{
		base.OnUpdate( dTime );

		// Production runs before consumption, so a unit completed this frame can be handed out in
		// the same frame.
		UpdateEnergyProduction( dTime );
		UpdateEnergyConsumption( dTime );
	}

	private void UpdateEnergyProduction( float dTime )
	{
		//We can have only one energy prepared in store
		if ( currentEnergyStorage == maxEnergyStorageSpace )
		{
			// While the store is full nothing accumulates, and producedEnergy keeps its remainder.
			return;
		}

		// For example, a speed of 180 with 2 per full rotation gives 1 per unit of dTime; with the
		// upgrade and values[0] of 0.5 this becomes 1.5.
		var addEnergy = CurrentRotationSpeed / 360f * EnergyGenerationPerFullRotation;

		producedEnergy += ElectricityUpgrade.IsUpgraded ? addEnergy * dTime * (1f + ElectricityUpgradeData.values[0]) : addEnergy * dTime;

		// Each whole unit moves into the store and the remainder carries over; any units above the
		// cap are discarded by the Min below.
		while ( producedEnergy >= 1f )
		{
			currentEnergyStorage++;
			producedEnergy -= 1f;
		}

		currentEnergyStorage = Mathf.Min( currentEnergyStorage, maxEnergyStorageSpace );
	}

	private void UpdateEnergyConsumption( float dTime )
	{
		//We do not have anything to share
		if ( currentEnergyStorage == 0 )
		{
			return;
		}

		//We do not need energy
		int energyNeeds = energyRequestsManager.GetCurrentEnergyNeeds();
		if ( energyNeeds == 0 )
		{
			return;
		}

		//We cannot take more then we have
		var neededEnery = Mathf.Min( energyNeeds, currentEnergyStorage );

		//Give requested
		//We can always give requested energy
		currentEnergyStorage -= neededEnery;
		energyRequestsManager.ConsumeEnergy( neededEnery );
	}

	private void WindVelocity_ValueChanged( object sender, ValueChangedEventArgs<Vector3> args )
	{
		WindVelocity = args.Value;
	}
}
