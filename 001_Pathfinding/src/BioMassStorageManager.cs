/*
 * Keeps the biomass amount and its capacity as two ValueObjects written only through
 * SetByPassReadOnly, and mirrors both into a text GUI model. A change to either value reaches
 * UpdateGUIModel through the ValueChanged handlers, which format them with the configured format
 * string and a ShortNumbersFormatProvider. The constructor registers the model and fills in its
 * first text, so GameRoot.Instance with its Config and GUIModelsManager must exist before this
 * manager is built.
 */
using UnityEngine;

public class BioMassStorageManager : IBioMassStorageManager
{
	#region IBioMassStorageManager implementation
	public IValueObject<int> CurrentAmmount
	{
		get 
		{
			return currentAmmount;
		}
	}
	
	public IValueObject<int> MaxAmmount
	{
		get 
		{
			return maxAmmount;
		}
	}
	
	public bool IsFull
	{
		get
		{
			return CurrentAmmount.Value >= MaxAmmount.Value;
		}
	}
	
	public void Add (int ammount)
	{
		if (ammount < 0)
		{
			throw new GameException("Ammount to add must be greater or equal to 0");
		}
		// Anything past capacity is dropped: current 90, max 100, add 25 gives 100.
		currentAmmount.SetByPassReadOnly(Mathf.Clamp(currentAmmount.Value + ammount, 0, maxAmmount.Value));
	}
	
	public int GetSubtracted(int requestedAmmount)
	{
		if (requestedAmmount < 0)
		{
			throw new GameException("RequestedAmmount to subtract must be greater or equal to 0");
		}

		// Returns what was actually taken, capped by the stock: current 30 and a request of 50
		// returns 30 and leaves 0.
		if (currentAmmount.Value < requestedAmmount)
		{
			requestedAmmount = currentAmmount.Value;
		}

		currentAmmount.SetByPassReadOnly(currentAmmount.Value - requestedAmmount);
		return requestedAmmount;
	}
	
	public void AddStorageSpace (int storageSpace)
	{
		if (storageSpace < 0)
		{
			throw new GameException("Storage space to add must be greater or equal 0");
		}
		
		maxAmmount.SetByPassReadOnly(maxAmmount.Value + storageSpace);
	}
	
	public void RemoveStorageSpace (int storageSpace)
	{
		if (storageSpace < 0)
		{
			throw new GameException("Storage space to remove must be greater or equal 0");
		}
		
		maxAmmount.SetByPassReadOnly(maxAmmount.Value - storageSpace);
		
		if (maxAmmount.Value < 0)
		{
			// this could happen only if there was storageSpace to remove provided wrongly
			// that is a game logic error
			throw new GameException("Removed more storage than was previously added!");
		}
		
		// Stock above the reduced capacity is cut: current 80, max 100, remove 30 gives max 70 and
		// current 70.
		currentAmmount.SetByPassReadOnly(Mathf.Clamp(currentAmmount.Value, 0, maxAmmount.Value));
	}
	#endregion

	private void CurrentAmmount_ValueChanged (object sender, ValueChangedEventArgs<int> args) 
	{
		UpdateGUIModel();
	}
	
	private void MaxAmmount_ValueChanged (object sender, ValueChangedEventArgs<int> args) 
	{
		UpdateGUIModel();
	}
	
	private void UpdateGUIModel()
	{
		string format = GameRoot.Instance.Config.BioMassDisplayFormat;
		// The format receives the current amount as {0} and the maximum as {1}.
		string text = string.Format(formatProvider, format, currentAmmount.Value, maxAmmount.Value);
		bioMassStorrageGUIModel.Text = text;
	}
	
	
	private ValueObject<int> currentAmmount = null;
	
	private ValueObject<int> maxAmmount = null;
	
	private ShortNumbersFormatProvider formatProvider = new ShortNumbersFormatProvider();
	
	private TextGUIModel bioMassStorrageGUIModel = new TextGUIModel();
	
	public BioMassStorageManager()
	{
		currentAmmount = new ValueObject<int>(this, true);
		currentAmmount.ValueChanged += CurrentAmmount_ValueChanged;
		
		maxAmmount = new ValueObject<int>(this, true);
		maxAmmount.ValueChanged += MaxAmmount_ValueChanged;

		GameRoot.Instance.GUIModelsManager.RegisterModel(GameGUIModels.BioMassStorage, bioMassStorrageGUIModel);
		UpdateGUIModel();
	}
}
