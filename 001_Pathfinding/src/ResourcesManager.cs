	/// <summary>
	/// Builds and exposes the game's four resource managers. The biomass, gems and PSI managers
	/// register GUI models while being constructed, so GameRoot.Instance must already hold its
	/// GUIModelsManager and Config.
	/// </summary>
	public class ResourcesManager
	{
		public IBioMassStorageManager BioMassStorageManager
		{
			get;
			protected set;
		}
		

		public IEnergyRequestsManager EnergyRequestsManager
		{
			get;
			protected set;
		}
		

		public IGemsStorageManager GemsStorageManager
		{
			get;
			protected set;
		}
		

		public IPSIManager PSIManager
		{
			get;
			protected set;
		}
		
		public ResourcesManager()
		{
			BioMassStorageManager = new BioMassStorageManager();
			EnergyRequestsManager = new EnergyRequestsManager();
			GemsStorageManager = new GemsStorageManager();
			PSIManager = new PSIManager();
		}
	}
