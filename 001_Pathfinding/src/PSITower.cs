/*
 * Models a tower structure that refills the global PSI pool held by the resources manager. It
 * levels up through technology-gated timed upgrades, spawns worker characters and acts as an
 * energy accumulator. Each OnUpdate first hands stored accumulator energy to pending energy
 * requests. It then advances the upgrade and worker-creation states and adds PSI units from a
 * countdown that runs slower without energy. Level selects command range and max PSI from
 * per-level arrays, and the global max PSI is the highest value among all towers. Work seconds
 * from workers also produce PSI units.
 */
using System;
using UnityEngine;

public class PSITower : Structure, IWorkTarget, IAccumulator, ICommand
{
	/// <summary>
	/// Seconds left until OnUpdate produces the next PSI unit. It can go negative within a frame
	/// and is topped up by one unit period for each unit produced.
	/// </summary>
	private float PSIReplenishTimeLeft;

	private OrdersMenuModelProvider ordersMenuModelProvider = null;
	/// <summary>
	/// Cycles from 0 to MaxPSICharacters through the menu buttons. Changes are written with
	/// SetByPassReadOnly and mirrored into the count text.
	/// </summary>
	private ValueObject<int> currentMaxPSICharacters;

	public PSITower(GameObject gameObject, StructureOrientation orientation, 
		IStructurePrebuildData prebuildData, float psiReplenishRate, float psiRepplenishNoEnergyMultiplier, IVector3 notificationPosition, 
		IVector3 spawnPoint, float mimsCreationTime, TechnologyName[] levelUpgradesTechNames, float[] upgradeTimeToNextLevel, float[] rangePerLevel, int[] psiPerLevel, int accumulorCapacity, int maxPSICharacters, float psiUnitGenerationTime)
		: base(gameObject, orientation, prebuildData)
	{
		this.currentMaxPSICharacters = new ValueObject<int>(this, true);
		this.PSIUnitGenerationTime = psiUnitGenerationTime;
		this.MaxPSICharacters = maxPSICharacters;
		this.LevelUpgradesTechnologyNames = levelUpgradesTechNames;
		this.UpgradeTimeToNextLevel = upgradeTimeToNextLevel;
		// Level 1 needs the first technology name to reach level 2, and so on; two names give
		// MaxLevel 3.
		this.MaxLevel = this.LevelUpgradesTechnologyNames.Length + 1;

		if (rangePerLevel == null)
		{
			throw new ArgumentNullException("rangePerLevel");
		}
		this.RangePerLevel = rangePerLevel;

		if (psiPerLevel == null)
		{
			throw new ArgumentNullException("psiPerLevel");
		}
		this.PSIPerLevel = psiPerLevel;

		this.SpawnPoint = spawnPoint;

		this.MimsCreateController = new TechnologyConditionTimeBasedProgressState(TechnologyName.CreateMims, mimsCreationTime);
		// Completion of this state spawns a worker through OnCreateMims.
		this.MimsCreateController.Completed += this.OnCreateMims;

		this.DecreasePSIMimsButtonGUIModel = new SimpleActionButtonGUIModel(this.DecreasePSIMimsButton_Action);
		this.IncreasePSIMimsButtonGUIModel = new SimpleActionButtonGUIModel(this.IncreasePSIMimsButton_Action);
		this.PSIMimsCountTextGUIModel = new TextGUIModel();
		// Sets the initial text before the ValueChanged subscription, which keeps it in sync
		// afterwards.
		this.UpdatePSIMimsCountText();

		this.CurrentMaxPSICharacters.ValueChanged += (sender, e) =>
		{
			this.UpdatePSIMimsCountText();
		};


		this.PSIReplenishRate = psiReplenishRate;
		this.PSIReplenishNoEnergyMultiplier = psiRepplenishNoEnergyMultiplier;

		// Level and the upgrade state must be set before the menus are built, because
		// CreateMainOrdersMenuModel adds the upgrade button only when
		// NextLevelUpgradeProgressState exists.
		this.Level = 1;
		this.LevelChanged += this.Structure_LevelChanged;
		this.RecreateNextLevelUpgradeProgressState();

		this.ordersMenuModelProvider = new OrdersMenuModelProvider(this);
		this.OrdersMenuModelProvider = this.ordersMenuModelProvider;

		this.RecreateOrdersMenus();
		this.ordersMenuModelProvider.OrdersMenuModel = this.MainOrdersMenuModel;
		this.OrdersMenuModelProvider.Reseted += this.OrdersMenuModelProvider_Reseted;
		
		//Replension rate is limited by maks psi and max energy
		this.PSIReplenishTimeLeft = 1.0f / this.PSIReplenishRate;

		if (notificationPosition == null)
		{
			throw new ArgumentNullException("notificationPosition");
		}
		this.ElectricityNotification = GameRoot.Instance.NotificationCenter.GetElectricityNotification(notificationPosition);

		this.EnergyStorage = new EnergyStorage(this, 10.0f);
		this.EnergyStorage.ElectricityPresence.IsPresentChanged += this.EnergyIsPresent_ValueChanged;
		this.EnergyStorage.RefreshInfo();

		// A second storage sized by accumulorCapacity. OnUpdate drains this one into energy
		// requests, and the IAccumulator members expose it; its presence changes go to the same
		// handler.
		this.AccumulatorEnergyStorage = new EnergyStorage(this, accumulorCapacity);
		this.AccumulatorEnergyStorage.ElectricityPresence.IsPresentChanged += this.EnergyIsPresent_ValueChanged;
		this.EnergyStorage.RefreshInfo();

		this.ElectricityNotification.SetVisibility(!this.EnergyStorage.ElectricityPresence.IsPresent);

		// The PSI manager's missing-electricity flag starts from the main storage alone; the
		// handler later requires both storages.
		GameRoot.Instance.ResourcesManager.PSIManager.IsMissingElectricity = !(this.EnergyStorage.ElectricityPresence.IsPresent);
		this.UpdateMaxPSI();
	}

	private float PSIReplenishRate
	{
		get;
		set;
	}

	private float PSIReplenishNoEnergyMultiplier
	{
		get;
		set;
	}


	private IOrdersMenuModel MainOrdersMenuModel
	{
		get;
		set;
	}

	public TechnologyConditionTimeBasedProgressState MimsCreateController
	{
		get;
		protected set;
	}

	private IVector3 SpawnPoint
	{
		get;
		set;
	}

	private EnergyStorage EnergyStorage
	{
		get;
		set;
	}

	private EnergyStorage AccumulatorEnergyStorage
	{
		get;
		set;
	}

	private ShowHideNotificationObject ElectricityNotification
	{
		get;
		set;
	}

	private TechnologyName[] LevelUpgradesTechnologyNames
	{
		get;
		set;
	}

	private float[] UpgradeTimeToNextLevel
	{
		get;
		set;
	}

	private float[] RangePerLevel
	{
		get;
		set;
	}

	private int[] PSIPerLevel
	{
		get;
		set;
	}

	private int MaxLevel
	{
		get;
		set;
	}
	
	private TechnologyConditionTimeBasedProgressState NextLevelUpgradeProgressState
	{
		get;
		set;
	}

	private SimpleActionButtonGUIModel DecreasePSIMimsButtonGUIModel
	{
		get;
		set;
	}

	private SimpleActionButtonGUIModel IncreasePSIMimsButtonGUIModel
	{
		get;
		set;
	}

	private TextGUIModel PSIMimsCountTextGUIModel
	{
		get;
		set;
	}

	private int MaxPSICharacters
	{
		get;
		set;
	}

	private float PSIUnitGenerationTime
	{
		get;
		set;
	}

	public IValueObject<int> CurrentMaxPSICharacters
	{
		get
		{
			return this.currentMaxPSICharacters;
		}
	}





	private void DecreasePSIMimsButton_Action()
	{
		// Wraps around: from 0 it goes to MaxPSICharacters, so 0 becomes 3 when the maximum is 3.
		int newValue = this.CurrentMaxPSICharacters.Value - 1;
	
		if (newValue < 0)
		{
			newValue = this.MaxPSICharacters;
		}

		this.currentMaxPSICharacters.SetByPassReadOnly(newValue);
	}

	private void IncreasePSIMimsButton_Action()
	{
		// Wraps the other way: going above MaxPSICharacters returns to 0.
		int newValue = this.CurrentMaxPSICharacters.Value + 1;

		if (newValue > this.MaxPSICharacters)
		{
			newValue = 0;
		}

		this.currentMaxPSICharacters.SetByPassReadOnly(newValue);
	}

	private void UpdatePSIMimsCountText()
	{
		this.PSIMimsCountTextGUIModel.Text = this.CurrentMaxPSICharacters.Value.ToString();
	} 

	private void RecreateNextLevelUpgradeProgressState()
	{
		// Unhooks the old state first, so a replaced state cannot raise the level again. At
		// MaxLevel the state is null, which also removes the upgrade button from menus rebuilt
		// afterwards.
		if (this.NextLevelUpgradeProgressState != null)
		{
			this.NextLevelUpgradeProgressState.Completed -= this.NextLevelUpgrade_Completed;
		}

		if (this.Level >= this.MaxLevel)
		{
			this.NextLevelUpgradeProgressState = null;
			return;
		}

		// Both lookups use Level - 1 as the index; a missing time entry gives an upgrade time of
		// 0.
		TechnologyName nextTechName = this.GetStructureNextLevelUpgradeTechnologyname(this.Level);
		float deploymentTime = this.GetStructureNextLevelUpgradeTime(this.Level);
		
		this.NextLevelUpgradeProgressState = new TechnologyConditionTimeBasedProgressState(nextTechName, deploymentTime);
		this.NextLevelUpgradeProgressState.Completed += this.NextLevelUpgrade_Completed;
	}

	private void NextLevelUpgrade_Completed(object sender, EventArgs args)
	{
		// Only raises Level and plays a sound. Menus, upgrade state and max PSI are refreshed by
		// Structure_LevelChanged when LevelChanged fires.
		++this.Level;
		SoundInfo sInfo = new SoundInfo(SoundName.UpgradeCompleted, true);
		sInfo.IgnoreTimeScale = true;
		GameRoot.Instance.SoundManager.PlaySound(sInfo);
	}

	private void Structure_LevelChanged(object sender, EventArgs args)
	{
		this.RecreateNextLevelUpgradeProgressState();
		this.RecreateOrdersMenus();
		this.UpdateMaxPSI();
	}

	private void EnergyIsPresent_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
	{
		// Ignores the event value and reads both storages. The notification shows and the PSI
		// manager flag is set if either storage lacks electricity.
		bool energyIsPresent = this.EnergyStorage.ElectricityPresence.IsPresent & this.AccumulatorEnergyStorage.ElectricityPresence.IsPresent;
		if (energyIsPresent == false)
		{
			this.ElectricityNotification.Show();
			GameRoot.Instance.ResourcesManager.PSIManager.IsMissingElectricity = true;
		}
		else
		{
			this.ElectricityNotification.Hide();
			GameRoot.Instance.ResourcesManager.PSIManager.IsMissingElectricity = false;
		}
	}

	public bool EnergyAccumulationEnabled //IAccumulator
	{
		get
		{
			return this.AccumulatorEnergyStorage.Enabled;
		}
		set
		{
			this.AccumulatorEnergyStorage.Enabled = value;
		}
	}

	public float CurrentEnergy //IAccumulator
	{
		get
		{
			return this.AccumulatorEnergyStorage.CurrentValue;
		}
	}

	public float MaxEnergy //IAccumulator
	{
		get
		{
			return this.AccumulatorEnergyStorage.MaxStorage;
		}
	}

	public float GetCommandRange()
	{
		// Clamps the level to the last configured entry: three ranges at level 5 use index 2, and
		// an empty array gives range 0.
		int rangeIndex = Math.Min(this.RangePerLevel.Length - 1, this.Level - 1);

		if (rangeIndex < 0)
		{
			return 0;
		}

		float range = this.RangePerLevel[rangeIndex];
		return range;
	}

	public bool IsPointInRange(Vector3 point)
	{
		float range = this.GetCommandRange();
		// Compares horizontal distance only, with the Y difference zeroed, against the squared
		// range. With range 10, an offset of (6, 50, 8) gives 36 + 64 = 100 and counts as in
		// range.
		return (Vector3.Scale(this.Position - point, new Vector3(1.0f, 0.0f, 1.0f)).sqrMagnitude <= (range * range));
	}

	public int GetMaxPSI() //ICommand
	{
		// Returns 0 while the tower is destroyed or being destroyed, so it drops out of
		// UpdateMaxPSI; otherwise uses the same clamped per-level lookup as the range.
		if (this.IsDestroyed || this.IsDestroying)
		{
			return 0;
		}

		int maxPSIIndex = Math.Min(this.PSIPerLevel.Length - 1, this.Level - 1);

		int maxPSI = maxPSIIndex >= 0 ? this.PSIPerLevel[maxPSIIndex] : 0;
		return maxPSI;
	}

	private void OrdersMenuModelProvider_Reseted(object sender, EventArgs args)
	{
		this.ordersMenuModelProvider.OrdersMenuModel = this.MainOrdersMenuModel;
	}

	private IOrdersMenuModel CreateMainOrdersMenuModel()
	{
		OrdersMenuModel resultModel = new OrdersMenuModel();
		string captionFormat = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;
		resultModel.Add(new StructuresCaptionOrdersMenuItem(this));
		resultModel.Add(new CancelButtonOrdersMenuItem());
		// The upgrade button appears only below MaxLevel. The worker-count buttons and text share
		// the GUI models created in the constructor.
		if (this.NextLevelUpgradeProgressState != null)
		{
			StructureTimeBasedUpgradeButtonOrdersMenuItem upgradeButtonItem = new StructureTimeBasedUpgradeButtonOrdersMenuItem(this.NextLevelUpgradeProgressState);
			resultModel.Add(upgradeButtonItem);
		}
		resultModel.Add(new OrdersMenuModelItem(TowerMenuGUIModels.ManaMimsDecrease, this.DecreasePSIMimsButtonGUIModel));
		resultModel.Add(new OrdersMenuModelItem(TowerMenuGUIModels.ManaMimsIncrease, this.IncreasePSIMimsButtonGUIModel));
		resultModel.Add(new OrdersMenuModelItem(TowerMenuGUIModels.ManaMimsCount, this.PSIMimsCountTextGUIModel));
		resultModel.Add(new AutoPayButtonOrdersMenuItem(TowerMenuGUIModels.MimsCreate, TechnologyName.CreateMims, this.MimsCreateController.GetGUIModel()));
		
		return resultModel;
	}

	private void RecreateOrdersMenus()
	{
		if (this.MainOrdersMenuModel != null)
		{
			this.MainOrdersMenuModel.Destroy();
		}
		this.MainOrdersMenuModel = this.CreateMainOrdersMenuModel();
		this.ordersMenuModelProvider.OrdersMenuModel = this.MainOrdersMenuModel;
	}

	private void UpdateMaxPSI()
	{
		// The global maximum is the largest GetMaxPSI over this tower and every tower in the
		// structures collection, not a sum; towers at 20 and 35 give 35.
		int maxPSI = this.GetMaxPSI();
		PSITower[] towerArray = GameRoot.Instance.StructuresCollection.GetPSITowers();
		foreach (PSITower psiTower in towerArray)
		{
			int pPsiTowerPSI = psiTower.GetMaxPSI();
			if (pPsiTowerPSI > maxPSI)
			{
				maxPSI = pPsiTowerPSI;
			}
		}
		GameRoot.Instance.ResourcesManager.PSIManager.MaxAmmount.Value = maxPSI;
	}

	private void OnCreateMims(object sender, EventArgs args)
	{
		CharacterCreationData creationData = new CharacterCreationData()
		{
			CharacterType = CharacterType.MimsWorker,
		};

		IQuaternion characterRotation = new QuaternionWrapper();

		// Requests a worker character at SpawnPoint by broadcasting a creation message.
		CreateCharecterMessage message = new CreateCharecterMessage(creationData, this.SpawnPoint, characterRotation, null);
		Messenger.Broadcast(MessangerMessage.CreateCharacter, message);
	}

	private TechnologyName GetStructureNextLevelUpgradeTechnologyname(int currentLevel)
	{
		// currentLevel must lie between 1 and the number of technology names;
		// RecreateNextLevelUpgradeProgressState calls this only below MaxLevel.
		return this.LevelUpgradesTechnologyNames[currentLevel - 1];
	}

	private float GetStructureNextLevelUpgradeTime(int currentLevel)
	{
		if (this.UpgradeTimeToNextLevel == null || this.UpgradeTimeToNextLevel.Length <= (currentLevel - 1))
		{
			return 0;
		}
		
		return this.UpgradeTimeToNextLevel[currentLevel - 1];
	}

	public override void OnUpdate(float dTime)
	{
		base.OnUpdate(dTime);

		// Order per frame: accumulator hand-off, upgrade progress, worker progress, then PSI
		// replenishment.
		this.UpdateAccumulation();

		if (this.NextLevelUpgradeProgressState != null)
		{
			this.NextLevelUpgradeProgressState.Update(dTime);
		}

		this.MimsCreateController.Update(dTime);
		
		IPSIManager psiManager = GameRoot.Instance.ResourcesManager.PSIManager;
		int psiMissing = psiManager.MaxAmmount.Value - psiManager.CurrentAmmount.Value;
		// Seconds per PSI unit; a rate of 2 gives 0.5.
		float unitReplenishTimer = 1.0f / this.PSIReplenishRate;
		if (psiMissing > 0)
		{
			float multiplier = dTime;
			// When the main storage cannot supply exactly dTime worth of energy, the countdown
			// advances by dTime times PSIReplenishNoEnergyMultiplier instead. The notification is
			// switched only from a fully hidden or fully shown state.
			bool wasExactPsiFound = this.EnergyStorage.TryGetExactEnergy(dTime);
			if (wasExactPsiFound == false)
			{
				multiplier *= this.PSIReplenishNoEnergyMultiplier;
				if (this.ElectricityNotification.IsFullyHidden)
				{
					this.ElectricityNotification.Show();
					GameRoot.Instance.ResourcesManager.PSIManager.IsMissingElectricity = true;
				}
			}
			else
			{
				if (this.ElectricityNotification.IsFullyShown)
				{
					this.ElectricityNotification.Hide();
					GameRoot.Instance.ResourcesManager.PSIManager.IsMissingElectricity = false;
				}
			}
			// Each time the countdown drops below 0, one unit is produced and a period is added
			// back. With a 0.5 s period, 0.2 s left and a 0.3 s step, it reaches -0.1, yields one
			// unit and resets to 0.4. Units beyond the missing amount are discarded.
			this.PSIReplenishTimeLeft -= multiplier;
			int units = 0;
			while (this.PSIReplenishTimeLeft < 0)
			{
				units++;
				this.PSIReplenishTimeLeft += unitReplenishTimer;
			}
			
			psiManager.Add(Mathf.Min(psiMissing, units));
		}
		else
		{
			if (this.ElectricityNotification.IsFullyShown)
			{
				this.ElectricityNotification.Hide();
				GameRoot.Instance.ResourcesManager.PSIManager.IsMissingElectricity = false;
			}
			// With the pool full, the countdown restarts at a full period and carries no time
			// over.
			this.PSIReplenishTimeLeft = unitReplenishTimer;
		}
	}

	private void UpdateAccumulation()
	{
		// Every accumulator, this one included, has accumulation turned off while this tower's
		// stored energy goes to current energy requests; all are then turned back on. Stored
		// energy is truncated to whole units, so 7.9 stored against 10 requested consumes 7.
		IAccumulator[] accumulatorsArray = GameRoot.Instance.StructuresCollection.GetAccumulators();

		foreach (IAccumulator accumulator in accumulatorsArray)
		{
			accumulator.EnergyAccumulationEnabled = false;
		}

		IEnergyRequestsManager energyRequestManager = GameRoot.Instance.ResourcesManager.EnergyRequestsManager;
		int energyRequested = energyRequestManager.GetCurrentEnergyNeeds();
		int energyToConsume = Mathf.Min((int)this.AccumulatorEnergyStorage.CurrentValue, energyRequested);
		if (energyToConsume > 0)
		{
			this.AccumulatorEnergyStorage.CurrentValue -= energyToConsume;
			energyRequestManager.ConsumeEnergy(energyToConsume);
		}

		foreach (IAccumulator accumulator in accumulatorsArray)
		{
			accumulator.EnergyAccumulationEnabled = true;
		}
	}

	public float AccumulatedPSIWorkTime //IWorkTarget
	{
		get;
		set;
	}

	//returns true if can add more work hours
	public bool AddWorkSeconds(float seconds)
	{
		// Seconds accumulate, and each full PSIUnitGenerationTime adds one PSI unit with the
		// remainder carried. With a period of 4, stored 3 plus 6 makes 9, which adds two units and
		// keeps 1. A destroyed tower takes no time and returns false.
		if (this.IsDestroyed)
		{
			return false;
		}

		this.AccumulatedPSIWorkTime += seconds;
		while (this.AccumulatedPSIWorkTime >= this.PSIUnitGenerationTime)
		{
			this.AccumulatedPSIWorkTime -= this.PSIUnitGenerationTime;
			GameRoot.Instance.ResourcesManager.PSIManager.Add(1);
		}

		// Also returns false once the PSI pool is full.
		return !GameRoot.Instance.ResourcesManager.PSIManager.IsFull;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		this.ElectricityNotification.Release();
		// Runs after base.OnDestroy; if IsDestroyed or IsDestroying is set by then, this tower
		// contributes 0 to the new maximum.
		this.UpdateMaxPSI();
	}

}
