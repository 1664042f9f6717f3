/*
 * Tracks a PSI count with a maximum and feeds two GUI models: the raw count as a ValueGUIModel,
 * and an on/off indicator driven by IsMissingElectricity. Add does not cap at the maximum and
 * IsFull only compares, while lowering MaxAmmount trims the count down to it.
 */
using UnityEngine;

public class PSIManager : IPSIManager
{
	private ValueObject<int> currentAmmount = null;
	
	private ValueObject<int> maxAmmount = null;
	
	private OnOffBinding OnOffMissingElectricity 
	{
		get;
		set;
	}
	
	#region IPSIManager implementation
	public IValueObject<int> CurrentAmmount {
		get {
			return currentAmmount;
		}
	}

	public IValueObject<int> MaxAmmount {
		get {
			return maxAmmount;
		}
	}

	public bool IsFull {
		get 
		{
			return currentAmmount.Value >= maxAmmount.Value;
		}
	}
	
	public bool IsMissingElectricity 
	{
		get
		{
			return OnOffMissingElectricity.IsOn;
		}
		set
		{
			OnOffMissingElectricity.IsOn = value;
		}
	}

	public void Add (int ammount)
	{
		if (ammount < 0)
		{
			throw new GameException("ammount to add must be non negative");
		}
		currentAmmount.SetByPassReadOnly(currentAmmount.Value + ammount);
	}

	public void Sub(int ammount)
	{
		if (ammount < 0)
		{
			throw new GameException("ammount to sub must be non negative");
		}

		if (currentAmmount.Value < ammount)
		{
			ammount = currentAmmount.Value;
		}

		currentAmmount.SetByPassReadOnly(currentAmmount.Value - ammount);
	}
	#endregion
	
	private void MaxAmmount_ValueChanged (object sender, ValueChangedEventArgs<int> args) 
	{
		if (CurrentAmmount.Value > MaxAmmount.Value)
		{
			// E.g. a count of 12 with the maximum lowered to 8 subtracts 4, which also refreshes
			// the GUI through CurrentAmmount's handler.
			Sub(CurrentAmmount.Value - MaxAmmount.Value);
		}
	}
	
	private void CurrentAmmount_ValueChanged (object sender, ValueChangedEventArgs<int> args) 
	{
		UpdateGUIModel();
	}
	
	private void UpdateGUIModel()
	{
		// The GUI gets the plain integer, not a formatted string as the biomass and gem managers
		// produce.
		psiGUIModel.Value = CurrentAmmount.Value;
	}
	
	private ValueGUIModel<int> psiGUIModel = new ValueGUIModel<int>();
	
	public PSIManager()
	{
		currentAmmount = new ValueObject<int>(this, true);
		currentAmmount.ValueChanged += CurrentAmmount_ValueChanged;
		
		maxAmmount = new ValueObject<int>(this, false);
		MaxAmmount.ValueChanged += MaxAmmount_ValueChanged;
		
		GameRoot.Instance.GUIModelsManager.RegisterModel(GameGUIModels.PSICount, psiGUIModel);

		BaseControlGUIModel psiElectricityIndicatorModel = new BaseControlGUIModel();
		// The binding is created and stored in OnOffMissingElectricity in the same expression, so
		// the property and the registered model share one object.
		psiElectricityIndicatorModel.Bindings.Add(OnOffMissingElectricity = new OnOffBinding());
		GameRoot.Instance.GUIModelsManager.RegisterModel(GameGUIModels.PSIElectricityIndicator, psiElectricityIndicatorModel);

		UpdateGUIModel();
	}
}
