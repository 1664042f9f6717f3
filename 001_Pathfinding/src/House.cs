/*
 * Models a house structure whose rooms let characters rest. A character first reserves a free
 * room. When its collider stays inside the house's trigger area, the reservation turns into an
 * occupation, which disables the character. Each frame OnUpdate draws energy from the house's
 * EnergyStorage and passes it to ReplenishAgent to raise the occupant's health and stamina. The
 * room is released once the character is both healthy and rested. Replenished amounts build up per
 * room and appear as whole-number notifications at timed intervals. Switching the house off or
 * clearing its placement frees rooms.
 */
using System;
using UnityEngine;

public class House : Structure, IHouse
{
	/// <summary>
	/// Concrete provider kept alongside the base OrdersMenuModelProvider property, so its
	/// OrdersMenuModel can be set when the menus are rebuilt or the provider resets.
	/// </summary>
	private OrdersMenuModelProvider ordersMenuModelProvider = null;

	/// <summary>
	/// Raised only by OccupyRoom, after the room is occupied, with the room's index in Rooms and
	/// the occupying character.
	/// </summary>
	public event EventHandler<RoomEventArgs> RoomOccupied = null;
	/// <summary>
	/// Raised only by ReleaseRoom; rooms freed by OnClearPlacementData or by a character's
	/// Destroyed event do not raise it.
	/// </summary>
	public event EventHandler<RoomEventArgs> RoomReleased = null;

	public House(GameObject gameObject, StructureOrientation orientation, IStructurePrebuildData prebuildData, Transform insideArea, float staminaReplenishRate, float healthReplenishRate, 
		IVector3 notificationPosition, int roomsCount, IVector3[] roomNotificationPositions, float replenishNotificationInterval)
		: base(gameObject, orientation, prebuildData)
	{
		// The house starts switched on; turning it off later runs IsWorking_Changed.
		this.IsWorkingGUIModel = new OnOffControlGUIModel();
		this.IsWorkingGUIModel.IsOn = true;
		this.IsWorkingGUIModel.OnOffBinding.IsOnChanged += this.IsWorking_Changed;

		this.ShowReplenishStaminaInterval = new Interval(replenishNotificationInterval);
		this.ShowReplenishHealthInterval = new Interval(replenishNotificationInterval);
		// The health interval starts with 1.5 times the configured time left, which offsets its
		// notifications from the stamina interval, which keeps what its constructor gives.
		this.ShowReplenishHealthInterval.CurrentTimeLeft = replenishNotificationInterval * 1.5f;
		// One running total per room of replenished health and stamina not yet shown; indexes
		// match Rooms.
		this.HealthReplenishedPerRoom = new float[roomsCount];
		this.StaminaReplenishedPerRoom = new float[roomsCount];
		this.RoomNotificationPositions = roomNotificationPositions;

		if (staminaReplenishRate <= 0)
	    {
		    throw new ArgumentOutOfRangeException("staminaReplenishRate must be greater than 0!");
	    }
		this.StaminaReplenishRate = staminaReplenishRate;

		if (healthReplenishRate <= 0)
		{
			throw new ArgumentOutOfRangeException("healthReplenishRate must be greater than 0!");
		}
		this.HealthReplenishRate = healthReplenishRate;

		if (insideArea == null)
		{
			throw new ArgumentNullException("insideArea");
		}
		this.InsideArea = insideArea;
		// Reuses or adds the trigger component on the inside area; while any collider stays
		// inside, InsideArea_TriggerStay may turn a reservation into an occupation.
		TriggerEventsComponent triggerComponent = ObjectUtils.AddOrRetriveComponent<TriggerEventsComponent>(this.InsideArea.gameObject);
		triggerComponent.TriggerStay += this.InsideArea_TriggerStay;

		if (notificationPosition == null)
		{
			throw new ArgumentNullException("notificationPosition");
		}
		this.ElectricityNotification = GameRoot.Instance.NotificationCenter.GetElectricityNotification(notificationPosition);

		this.ordersMenuModelProvider = new OrdersMenuModelProvider(this);
		this.OrdersMenuModelProvider = this.ordersMenuModelProvider;

		// RecreateOrdersMenus writes to ordersMenuModelProvider, so the provider has to exist
		// first.
		this.RecreateOrdersMenus();
		this.ordersMenuModelProvider.OrdersMenuModel = this.MainOrdersMenuModel;
		this.OrdersMenuModelProvider.Reseted += this.OrdersMenuModelProvider_Reseted;

		// A roomsCount of 0 gives a house with no rooms, so HasFreeRoom is false and ReserveRoom
		// always throws.
		this.RecalculateRooms(roomsCount);

		this.EnergyStorage = new EnergyStorage(this, 5.0f);
		this.EnergyStorage.ElectricityPresence.IsPresentChanged += this.EnergyIsPresent_ValueChanged;
		// The notification starts visible when the new storage reports no electricity; later
		// changes arrive through EnergyIsPresent_ValueChanged.
		this.ElectricityNotification.SetVisibility(!this.EnergyStorage.ElectricityPresence.IsPresent);

		this.Level = 1;
		// The vitality upgrade state and its data feed the time multiplier in ReplenishAgent.
		this.VitalityUpgrade = GameRoot.Instance.UpgradesManager.TechnologyVitality;
		this.VitalityUpgradeData = GameRoot.Instance.TechnologyDataManager.GetTechnologyData(TechnologyName.TechnologyVitality);
	}

	private Transform InsideArea
	{
		get;
		set;
	}


	private House.Room[] Rooms
	{
		get;
		set;
	}

	private IVector3[] RoomNotificationPositions
	{
		get;
		set;
	}

	private float[] HealthReplenishedPerRoom
	{
		get;
		set;
	}

	private float[] StaminaReplenishedPerRoom
	{
		get;
		set;
	}

	private float StaminaReplenishRate
	{
		get;
		set;
	}

	private float HealthReplenishRate
	{
		get;
		set;
	}


	private IOrdersMenuModel MainOrdersMenuModel
	{
		get;
		set;
	}

	private EnergyStorage EnergyStorage
	{
		get;
		set;
	}

	private ShowHideNotificationObject ElectricityNotification
	{
		get;
		set;
	}

	private UpgradeTimeBasedProgressState VitalityUpgrade
	{
		get;
		set;
	}

	private TechnologyData VitalityUpgradeData
	{
		get;
		set;
	}

	private Interval ShowReplenishStaminaInterval
	{
		get;
		set;
	}

	private Interval ShowReplenishHealthInterval
	{
		get;
		set;
	}

	private OnOffControlGUIModel IsWorkingGUIModel
	{
		get;
		set;
	}

	private void IsWorking_Changed(object sender, ValueChangedEventArgs<bool> e)
	{
		//we have to release all rooms if house is off!
		if (e.Value == false)
		{
			this.ReleaseAllRooms();
		}
	}

	private void OrdersMenuModelProvider_Reseted(object sender, EventArgs args)
	{
		// When the provider resets, its menu is pointed back at the house's main menu.
		this.ordersMenuModelProvider.OrdersMenuModel = this.MainOrdersMenuModel;
	}

	private IOrdersMenuModel CreateMainOrdersMenuModel()
	{
		// Builds a fresh menu on each call. The on/off item shares IsWorkingGUIModel, so toggling
		// it raises IsWorking_Changed, and the release-all button calls OnReleaseAll.
		OrdersMenuModel resultModel = new OrdersMenuModel();
		string captionFormat = GameRoot.Instance.Config.OrdersMenuStructuresCaptionFormat;
		resultModel.Add(new StructuresCaptionOrdersMenuItem(this));
		resultModel.Add(new CancelButtonOrdersMenuItem());
		resultModel.Add(new DemolishStructureOrdersMenuItem(this));
		resultModel.Add(new OrdersMenuModelItem(OrdersMenuGUIModels.OrdersMenuOnOff, this.IsWorkingGUIModel));
		resultModel.Add(new SimpleButtonOrdersMenuItem(HouseMenuGUIModels.ReleaseAll, this.OnReleaseAll));
		
		return resultModel;
	}

	private void RecreateOrdersMenus()
	{
		// The previous main menu is destroyed before it is replaced, and the provider is pointed
		// at the new one.
		if (this.MainOrdersMenuModel != null)
		{
			this.MainOrdersMenuModel.Destroy();
		}
		this.MainOrdersMenuModel = this.CreateMainOrdersMenuModel();
		this.ordersMenuModelProvider.OrdersMenuModel = this.MainOrdersMenuModel;
	}

	private void OnUpgrade()
	{
		this.Level++;
		this.RecreateOrdersMenus();
	}

	private void OnReleaseAll()
	{
		this.ReleaseAllRooms();
	}

	private void EnergyIsPresent_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
	{
		if (args.Value == false)
		{
			this.ElectricityNotification.Show();
		}
		else
		{
			this.ElectricityNotification.Hide();
		}
	}

	private void RecalculateRooms(int roomsCount)
	{
		// Rooms is allocated only while it is null. On later calls the existing length is kept and
		// roomsCount is ignored. Every slot gets a new empty Room, which drops any reservation or
		// occupation the old objects held.
		if (this.Rooms == null)
		{
			this.Rooms = new House.Room[roomsCount];
		}
		
		for (int i = 0; i < this.Rooms.Length; i++)
		{
			this.Rooms[i] = new Room();
		}
	}

	private void InsideArea_TriggerStay(object sender, TriggerStayEventArgs args)
	{
		// Runs for every collider staying in the inside area; the character is found by searching
		// up from the collider's transform. Only a character holding a reservation here is let in.
		// Occupying clears that reservation, so later stay events for the same character do
		// nothing.
		Transform otherTransform = args.Other.transform;
		ICharacterComponent characterCompoenent = ObjectUtils.FindComponentUp<ICharacterComponent>(otherTransform);
		if (characterCompoenent == null)
		{
			return;
		}
		ICharacter character = characterCompoenent.Character;
		if (this.HasReservedRoom(character))
		{
			this.OccupyRoom(character);
		}
	}

	public bool IsWorking
	{
		get
		{
			return this.IsWorkingGUIModel.IsOn;
		}
	}

	public bool IsOpperational()
	{
		// Operational needs both the on/off switch on and electricity present in the house's
		// storage.
		return this.IsWorking && this.EnergyStorage.ElectricityPresence.IsPresent;
	}

	public Vector3 GetInsidePoint()
	{
		return this.InsideArea.position;
	}

	public bool HasFreeRoom()
	{
		for (int i = 0; i < this.Rooms.Length; i++)
		{
			if (this.Rooms[i].IsFree)
			{
				return true;
			}
		}

		return false;
	}

	public bool HasReservedRoom(ICharacter character)
	{
		return this.GetReservedRoom(character) != null;
	}

	public bool OccupyRoom(ICharacter character)
	{
		// Prefers the room this character reserved and otherwise takes the first free room, so a
		// character without a reservation can still get in. Returns false when neither exists.
		House.Room freeRoom = this.GetReservedRoom(character);
		if (freeRoom == null)
		{
			freeRoom = this.GetFreeRoom();
		}

		//No free room, and no reserved room - sorry I cannot do anything for you
		if (freeRoom == null)
		{
			return false;
		}

		freeRoom.Occupy(character);
		if (this.RoomOccupied != null)
		{
			int index = this.Rooms.GetIndex(freeRoom);
			this.RoomOccupied(this, new RoomEventArgs(index, character));
		}
		return true;
	}

	public void ReserveRoom(ICharacter character)
	{
		// Takes the first free room. Callers should check HasFreeRoom first, because having no
		// free room throws a GameException.
		House.Room freeRoom = this.GetFreeRoom();

		if (freeRoom == null)
		{
			throw new GameException("No free room available to reserve");
		}

		freeRoom.Reserve(character);
	}

	public void ReleaseRoom(ICharacter character)
	{
		if (character == null)
		{
			throw new ArgumentNullException("character");
		}

		// Does nothing when the character occupies no room. Otherwise the room re-enables the
		// character and RoomReleased fires with that room's index.
		House.Room occupiedRoom = this.GetOccupyRoom(character);
		if (occupiedRoom != null)
		{
			occupiedRoom.Release();
			if (this.RoomReleased != null)
			{
				int index = this.Rooms.GetIndex(occupiedRoom);
				this.RoomReleased(this, new RoomEventArgs(index, character));
			}
		}
	}

	public void ReleaseRoomReservation(ICharacter character)
	{
		if (character == null)
		{
			throw new ArgumentNullException("character");
		}

		// Only drops a reservation and leaves an occupied room as is; does nothing when the
		// character holds no reservation here.
		House.Room reservedRoom = this.GetReservedRoom(character);
		if (reservedRoom != null)
		{
			reservedRoom.ReleaseReservation();
		}
	}

	private House.Room GetFreeRoom()
	{
		// Linear scan that returns the lowest-index room that is neither reserved nor occupied, or
		// null.
		for (int i = 0; i < this.Rooms.Length; i++)
		{
			if (this.Rooms[i].IsFree)
			{
				return this.Rooms[i];
			}
		}

		return null;
	}
	
	private House.Room GetReservedRoom(ICharacter character)
	{
		// Matches by reference on ReservingCharacter; a null character would otherwise match every
		// unreserved room.
		if (character == null)
		{
			throw new ArgumentNullException("character");
		}
		
		for (int i = 0; i < this.Rooms.Length; i++)
		{
			if (this.Rooms[i].ReservingCharacter == character)
			{
				return this.Rooms[i];
			}
		}
		
		return null;
	}
	
	private House.Room GetOccupyRoom(ICharacter character)
	{
		if (character == null)
		{
			throw new ArgumentNullException("character");
		}
		
		// Same scan as GetReservedRoom, but against OccupyCharacter.
		for (int i = 0; i < this.Rooms.Length; i++)
		{
			if (this.Rooms[i].OccupyCharacter == character)
			{
				return this.Rooms[i];
			}
		}
		
		return null;
	}

	private void ReleaseAllRooms()
	{
		// Goes through ReleaseRoom, so RoomReleased fires for each occupant; reserved rooms are
		// left untouched.
		foreach (Room room in this.Rooms)
		{
			if (room.IsOccupied)
			{
				this.ReleaseRoom(room.OccupyCharacter);
			}
		}
	}

	public override void OnUpdate(float dTime)
	{
		// Both intervals advance once per frame, before the room loop, so a positive result allows
		// notifications for every room in this frame.
		bool showHealth = this.ShowReplenishHealthInterval.Update(dTime) > 0;
		bool showStamina = this.ShowReplenishStaminaInterval.Update(dTime) > 0;
		for (int roomIndex = 0; roomIndex < this.Rooms.Length; roomIndex++)
		{
			House.Room room = this.Rooms[roomIndex];
			if (room.IsOccupied)
			{
				IStatusAI occupyCharacterAI = room.OccupyCharacter.AgentAI as IStatusAI;
				// An occupant whose AI lacks IStatusAI cannot be replenished and is released
				// straight away.
				if (occupyCharacterAI == null)
				{
					this.ReleaseRoom(room.OccupyCharacter);
					continue;
				}
				
				// The energy drawn for this frame is passed in ReplenishAgent's dTime parameter,
				// so health and stamina grow with the energy delivered rather than with elapsed
				// time. Each occupied room draws separately.
				float energyAvailable = this.EnergyStorage.GetEnergy(dTime);
				
				float staminaBefore = occupyCharacterAI.StaminaStatus.Stamina;
				float healthBefore = occupyCharacterAI.HealthStatus.Health;
				
				
				// When ReplenishAgent reports the character healthy and rested, the room is
				// released. The gains from this frame are still counted below through the kept AI
				// reference.
				bool releasedByHouse = this.ReplenishAgent(occupyCharacterAI, energyAvailable);
				if (releasedByHouse)
				{
					this.ReleaseRoom(room.OccupyCharacter);
				}
				
				
				float staminaDiff = occupyCharacterAI.StaminaStatus.Stamina - staminaBefore;
				float healthDiff = occupyCharacterAI.HealthStatus.Health - healthBefore;
				
				this.StaminaReplenishedPerRoom[roomIndex] += staminaDiff;
				this.HealthReplenishedPerRoom[roomIndex] += healthDiff;

				// Only whole units are shown, and the fraction stays in the total: 2.3 accumulated
				// shows 2 and keeps 0.3. The test is strictly greater than 1, so exactly 1.0 waits
				// for more. Without a position for this room index, the amount is still deducted
				// but nothing is shown.
				if (showStamina && (this.StaminaReplenishedPerRoom[roomIndex] > 1))
				{
					float showValue = Mathf.Floor(this.StaminaReplenishedPerRoom[roomIndex]);
					this.StaminaReplenishedPerRoom[roomIndex] -= showValue;
					if (this.RoomNotificationPositions.Length > roomIndex)
					{
						IVector3 notificationPosition = this.RoomNotificationPositions[roomIndex];
						TextNotification staminaNotification = GameRoot.Instance.NotificationCenter.GetStaminaNotification(notificationPosition, ((int)showValue).ToString());
						ShowHideNotificationController staminaController = new ShowHideNotificationController(staminaNotification);
					}

				}
				// Same whole-unit handling for health, gated by the health interval.
				if (showHealth && (this.HealthReplenishedPerRoom[roomIndex] > 1))
				{
					float showValue = Mathf.Floor(this.HealthReplenishedPerRoom[roomIndex]);
					this.HealthReplenishedPerRoom[roomIndex] -= showValue;
					if (this.RoomNotificationPositions.Length > roomIndex)
					{
						IVector3 notificationPosition = this.RoomNotificationPositions[roomIndex];
						TextNotification healthNotification = GameRoot.Instance.NotificationCenter.GetHealthNotification(notificationPosition, ((int)showValue).ToString());
						ShowHideNotificationController healthController = new ShowHideNotificationController(healthNotification);
					}
				}
			}
		}
		base.OnUpdate(dTime);
	}

	public bool ReplenishAgent(IStatusAI statusAI, float dTime)
	{
		// With the vitality upgrade, time is scaled by one plus the first value of its data; dTime
		// 0.2 with value 0.5 gives 0.3. Health and stamina each grow by their rate times that
		// value. Returns true once both IsHealthy and IsRested hold.
		if (this.VitalityUpgrade.IsUpgraded)
		{
			dTime += dTime * this.VitalityUpgradeData.values[0];
		}
		statusAI.HealthStatus.Health += this.HealthReplenishRate * dTime;
		statusAI.StaminaStatus.Stamina += this.StaminaReplenishRate * dTime;
		if (statusAI.HealthStatus.IsHealthy && statusAI.StaminaStatus.IsRested)
		{
			return true;
		}
		return false;
	}

	protected override void OnClearPlacementData()
	{
		base.OnClearPlacementData();

		// Reserved and occupied are exclusive, because Occupy clears the reservation and Reserve
		// needs a free room, so at most one branch applies. Rooms are freed directly, so
		// RoomReleased is not raised.
		foreach (House.Room room in this.Rooms)
		{
			if (room.IsReserved)
			{
				room.ReleaseReservation();
			}
			else if (room.IsOccupied)
			{
				room.Release();
			}
			else
			{
				//do nothing
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Releases the electricity notification obtained in the constructor.
		this.ElectricityNotification.Release();
	}
	
	/// <summary>
	/// Holds one slot's state: a reserving character or an occupying character, never both when set
	/// through Reserve and Occupy. It subscribes to the held character's Destroyed event, so a
	/// destroyed character frees the slot by itself.
	/// </summary>
	protected class Room
	{
		public bool IsFree
		{
			get
			{
				return this.IsReserved == false && this.IsOccupied == false;
			}
		}
		
		public ICharacter ReservingCharacter
		{
			get;
			protected set;
		}
		
		public bool IsReserved
		{
			get
			{
				return this.ReservingCharacter != null;
			}
		}
		
		public ICharacter OccupyCharacter
		{
			get;
			protected set;
		}
		
		public bool IsOccupied
		{
			get
			{
				return this.OccupyCharacter != null;
			}
		}
		
		public void Reserve(ICharacter character)
		{
			if (this.IsFree == false)
			{
				throw new GameException("Room is not free!");
			}
			if (character == null)
			{
				throw new ArgumentNullException("character");
			}
			
			this.ReservingCharacter = character;
			// Removing the handler before adding it keeps at most one subscription from this room,
			// even if the character was subscribed before.
			character.Destroyed -= this.Character_Destroyed;
			character.Destroyed += this.Character_Destroyed;
		}
		
		public void Occupy(ICharacter character)
		{
			// Accepts an unreserved room or one reserved by this same character. It then clears
			// the reservation, clears the AI behavior and disables the character until Release.
			if (this.IsReserved && this.ReservingCharacter != character)
			{
				throw new GameException("Room is reseved by different character than character trying to occupy it!");
			}
			
			this.ReservingCharacter = null;
			this.OccupyCharacter = character;
			this.OccupyCharacter.AgentAI.Behavior = null;
			this.OccupyCharacter.Enabled = false;
			character.Destroyed -= this.Character_Destroyed;
			character.Destroyed += this.Character_Destroyed;
		}
		
		public void ReleaseReservation()
		{
			if (this.IsReserved == false)
			{
				throw new GameException("Attepting releasing reservation from Free room");
			}
			
			this.ReservingCharacter.Destroyed -= this.Character_Destroyed;
			this.ReservingCharacter = null;
		}
		
		public void Release()
		{
			if (this.IsOccupied == false)
			{
				throw new GameException("Attepting releasing not occupied room");
			}
			// A destroyed character is not re-enabled; the Destroyed handler is removed in either
			// case.
			if (this.OccupyCharacter.IsDestroyed == false)
			{
				this.OccupyCharacter.Enabled = true;
			}
			this.OccupyCharacter.Destroyed -= this.Character_Destroyed;
			this.OccupyCharacter = null;
		}
		
		private void Character_Destroyed(object sender, EventArgs args)
		{
			// Frees whichever state the room holds; nothing here notifies the House, so its events
			// are not raised.
			if (this.IsReserved)
			{
				this.ReleaseReservation();
			}
			if (this.IsOccupied)
			{
				this.Release();
			}
		}
	}
}
