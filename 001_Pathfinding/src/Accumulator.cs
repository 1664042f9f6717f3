/*
 * Builds a structure that keeps energy in an EnergyStorage and, on each update, pays stored energy
 * toward the demand reported by the energy requests manager. The constructor sets things up in a
 * required order: first an orders menu provider showing the main menu, then the storage, then an
 * electricity notification that is visible while the storage reports no electricity. Range is
 * measured horizontally only.
 */
using System;
using UnityEngine;

public class Accumulator : Structure, IAccumulator
{
	#region Members

		/// <summary>
		/// Concrete-typed reference to the same provider stored in the inherited
		/// OrdersMenuModelProvider property; it is the one used to assign OrdersMenuModel.
		/// </summary>
		OrdersMenuModelProvider ordersMenuModelProvider;

	#endregion

	#region Constructors

		public Accumulator( GameObject gameObject, StructureOrientation orientation,
			IStructurePrebuildData prebuildData, IVector3 notificationPosition,
			float range, float energyCapacity )
			:
			base( gameObject, orientation, prebuildData )
		{
			Range = range;
			EnergyCapacity = energyCapacity;

			// Must exist before RecreateOrdersMenus runs, because that method writes the new model
			// into this field.
			ordersMenuModelProvider = new OrdersMenuModelProvider( this );
			OrdersMenuModelProvider = ordersMenuModelProvider;

			RecreateOrdersMenus();

			ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
			// Whenever the provider reports a reset, the handler puts the main menu model back.
			OrdersMenuModelProvider.Reseted += OrdersMenuModelProvider_Reseted;

			if( notificationPosition == null )
			{
				throw new ArgumentNullException( "notificationPosition" );
			}
			ElectricityNotification = GameRoot.Instance.NotificationCenter.GetElectricityNotification( notificationPosition );

			// Capacity is passed by value, so later changes to EnergyCapacity do not resize this
			// storage.
			AccumulatorEnergyStorage = new EnergyStorage( this, EnergyCapacity );
			AccumulatorEnergyStorage.ElectricityPresence.IsPresentChanged += EnergyIsPresent_ValueChanged;
			AccumulatorEnergyStorage.RefreshInfo();
			// The change handler only reacts to later changes, so the initial visibility is set
			// here from the current presence.
			ElectricityNotification.SetVisibility( !AccumulatorEnergyStorage.ElectricityPresence.IsPresent );
		}

	#endregion

	#region Instance properties

		private IOrdersMenuModel MainOrdersMenuModel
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

		private float Range
		{
			get;
			set;
		}

		private float EnergyCapacity
		{
			get;
			set;
		}

	#endregion

	#region Event Handling

		/// <summary>
		/// Shows the notification when electricity becomes absent (args.Value false) and hides it
		/// when electricity returns.
		/// </summary>
		private void EnergyIsPresent_ValueChanged( object sender, ValueChangedEventArgs<bool> args )
		{
			if( !args.Value )
			{
				ElectricityNotification.Show();
			}
			else
			{
				ElectricityNotification.Hide();
			}
		}

	#endregion

	#region IAccumulator implmentation

		public bool EnergyAccumulationEnabled
		{
			get
			{
				return AccumulatorEnergyStorage.Enabled;
			}

			set
			{
				AccumulatorEnergyStorage.Enabled = value;
			}
		}

		public float CurrentEnergy
		{
			get
			{
				return AccumulatorEnergyStorage.CurrentValue;
			}
		}

		public float MaxEnergy
		{
			get
			{
				return AccumulatorEnergyStorage.MaxStorage;
			}
		}

	#endregion

	#region ICommand implementation

		/// <summary>
		/// Returns range of machine, distance on which other machines can use its energy.
		/// </summary>
		/// <returns>Range in length units of the game.</returns>
		public float GetCommandRange()
		{
			return Range;
		}

		/// <summary>
		/// Determines if some point is in the command range, electricity range of machine.
		/// </summary>
		/// <param name="point">Point in virtual 3d world space.</param>
		public bool IsPointInRange( Vector3 point )
		{
			float range = GetCommandRange();
			// Scaling by (1, 0, 1) drops the height difference, and comparing squared lengths
			// avoids a square root; e.g. Position (0, 5, 0), point (3, 0, 4) and range 5 give 9 +
			// 16 = 25 <= 25, which counts as in range.
			return Vector3.Scale( Position - point, new Vector3( 1f, 0f, 1f ) ).sqrMagnitude <= range * range;
		}

	#endregion

	#region Event handling

		void OrdersMenuModelProvider_Reseted( object sender, EventArgs args )
		{
			ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
		}

	#endregion

	#region Methods

		/// <summary>
		/// The menu holds, in this order, the structures caption, a cancel button and a demolish
		/// button.
		/// </summary>
		IOrdersMenuModel CreateMainOrdersMenuModel()
		{
			OrdersMenuModel ordersMenuModel = new OrdersMenuModel();

			string STRUCTURES_CAPTION_FORMAT = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;

			ordersMenuModel.Add( new StructuresCaptionOrdersMenuItem( this ) );
			ordersMenuModel.Add( new CancelButtonOrdersMenuItem() );
			ordersMenuModel.Add( new DemolishStructureOrdersMenuItem( this ) );

			return ordersMenuModel;
		}

		/// <summary>
		/// Destroys the previous main model, if there is one, before installing a new one; on the
		/// constructor's call there is none yet.
		/// </summary>
		private void RecreateOrdersMenus()
		{
			if( MainOrdersMenuModel != null )
			{
				MainOrdersMenuModel.Destroy();
			}
			MainOrdersMenuModel = CreateMainOrdersMenuModel();

			ordersMenuModelProvider.OrdersMenuModel = MainOrdersMenuModel;
		}

	#endregion

	#region Overriden methods

		public override void OnUpdate( float dTime )
		{
			base.OnUpdate( dTime );

			// Use part of our energy store if energy is demanded.

			IAccumulator[] accumulators = GameRoot.Instance.StructuresCollection.GetAccumulators();
			// Accumulation is switched off on every accumulator in the structures collection while
			// this one serves demand.
			foreach( IAccumulator accumulator in accumulators )
			{
				accumulator.EnergyAccumulationEnabled = false;
			}

			IEnergyRequestsManager energyRequestManager = GameRoot.Instance.ResourcesManager.EnergyRequestsManager;
			int energyNeeded = energyRequestManager.GetCurrentEnergyNeeds();
			// The stored value is truncated to an int before taking the minimum: 7.9 stored and 10
			// needed supplies 7, while 3 needed supplies 3; zero or negative demand supplies
			// nothing.
			int energyToSupply = Mathf.Min( ( int )AccumulatorEnergyStorage.CurrentValue, energyNeeded );
			if( energyToSupply > 0 )
			{
				AccumulatorEnergyStorage.CurrentValue -= energyToSupply;
				energyRequestManager.ConsumeEnergy( energyToSupply );
			}

			// Re-enables accumulation on every listed accumulator, whatever state it had before
			// this update.
			foreach( IAccumulator accumulator in accumulators )
			{
				accumulator.EnergyAccumulationEnabled = true;
			}
		}

		protected override void OnDestroy()
		{
			// Base teardown runs first, then the notification obtained in the constructor is
			// released.
			base.OnDestroy();

			ElectricityNotification.Release();
		}

	#endregion
}
