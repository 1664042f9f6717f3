/*
 * A float energy buffer that refills through the energy requests system. It registers a
 * DestroyableEnergyRequest whose Amount is its free space, or 0 while disabled, and the manager's
 * deliveries arrive through ConsumeEnergy. Every deposit or withdrawal recomputes that Amount and
 * sets ElectricityPresence.IsPresent to whether any energy is left.
 */
using UnityEngine;

public class EnergyStorage : IEnergyStorage
{
	public bool Enabled
	{
		get
		{
			return enabled.Value;
		}
		
		set
		{
			enabled.Value = value;
		}
	}
	
	public float MaxStorage
	{
		get;
		set;
	}
	
	public float CurrentValue
	{
		get;
		set;
	}
	
	public IElectricityPresenceBinding ElectricityPresence
	{
		get 
		{
			return electricityPresence;
		}
	}
	
	public bool IsFull
	{
		get
		{
			return CurrentValue >= MaxStorage;
		}
	}
	
	public bool IsEmpty
	{
		get 
		{
			return CurrentValue <= 0;
		}
	}
	
	public EnergyStorage(IDestroyed lifetimeController, float maxStorage)
	{
		enabled = new ValueObject<bool>(this, false);
		MaxStorage = maxStorage;
		// Enabled is set before the handler is attached; otherwise UpdateRequestAmmount would run
		// while energyRequest is still null.
		enabled.Value = true;
		enabled.ValueChanged += Enabled_ValueChanged;

		EnergyConsumer consumer = new EnergyConsumer(ConsumeEnergy);
		energyRequest = new DestroyableEnergyRequest(lifetimeController, consumer);
		// CurrentValue starts at 0, so the first request asks for the whole capacity, truncated:
		// 150.7 asks for 150.
		energyRequest.Amount = (int)MaxStorage;

		GameRoot.Instance.ResourcesManager.EnergyRequestsManager.AddRequest(energyRequest);

		UpdateEnergyState();
	}
	
	private void Enabled_ValueChanged (object sender, ValueChangedEventArgs<bool> args) 
	{
		if (!Enabled)
		{
			UpdateRequestAmmount();
		}
		else 
		{
			UpdateRequestAmmount();
		}
	}
	
	private void ConsumeEnergy(int ammount)
	{
		CurrentValue += ammount;
		UpdateRequestAmmount();
		UpdateEnergyState();
	}
	
	public float GetEnergy(float neededAmmount)
	{
		// Gives what is available: with 40 stored and 60 needed it returns 40 and empties the
		// store.
		float result = Mathf.Min(neededAmmount, CurrentValue);
		CurrentValue -= result;
		UpdateRequestAmmount();
		UpdateEnergyState();
		return result;
	}

	public bool TryGetExactEnergy(float neededAmmount)
	{
		if (CurrentValue < neededAmmount)
		{
			return false;
		}
		else 
		{
			CurrentValue -= neededAmmount;
			UpdateRequestAmmount();
			UpdateEnergyState();
			return true;
		}
	}
	
	public float GetAllEnergy()
	{
		return GetEnergy(CurrentValue);
	}
	
	private void UpdateRequestAmmount()
	{
		if (!Enabled)
		{
			energyRequest.Amount = 0;
		}
		else
		{
			float ammount = MaxStorage - CurrentValue;
			if (ammount < 0)
			{
				ammount = 0;
			}

			// Truncation keeps deliveries within MaxStorage: with max 100 and current 30.5 the
			// request is 69.
			energyRequest.Amount = (int)ammount;
		}
	}
	
	private void UpdateEnergyState()
	{
		electricityPresence.IsPresent = CurrentValue > 0;
	}
	
	public void RefreshInfo()
	{
		UpdateEnergyState();
	}

	private IValueObject<bool> enabled;
	
	private DestroyableEnergyRequest energyRequest;

	private ElectricityPresenceBinding electricityPresence = new ElectricityPresenceBinding();
}
