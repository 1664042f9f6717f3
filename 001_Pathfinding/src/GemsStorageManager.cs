/*
 * Keeps an unbounded gem count in a ValueObject changed only through SetByPassReadOnly. The count
 * is shown as formatted text in the GUI model registered under GemsCount, which the ValueChanged
 * handler refreshes, and the constructor fills once.
 */
using UnityEngine;

public class GemsStorageManager : IGemsStorageManager
{
	#region IGemsStorageManager implementation
	public IValueObject<int> CurrentAmmount {
		get {
			return currentAmmount;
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

		// Subtraction floors at zero: 3 gems minus 5 leaves 0, with no error.
		if (currentAmmount.Value < ammount)
		{
			ammount = currentAmmount.Value;
		}

		currentAmmount.SetByPassReadOnly(currentAmmount.Value - ammount);
	}
	#endregion
	
	private void CurrentAmmount_ValueChanged (object sender, ValueChangedEventArgs<int> args) 
	{
		UpdateGUIModel();
	}
	
	private void UpdateGUIModel()
	{
		string format = GameRoot.Instance.Config.GemsDisplayFormat;
		// The format string receives the count as {0}, rendered through
		// ShortNumbersFormatProvider.
		string text = string.Format(formatProvider, format, CurrentAmmount.Value);
		gemsGUIModel.Text = text;
	}
	
	private ValueObject<int> currentAmmount = null;
	
	private TextGUIModel gemsGUIModel = new TextGUIModel();
	
	private ShortNumbersFormatProvider formatProvider = new ShortNumbersFormatProvider();
	
	public GemsStorageManager()
	{
		currentAmmount = new ValueObject<int>(this, true);
		currentAmmount.ValueChanged += CurrentAmmount_ValueChanged;
		
		GameRoot.Instance.GUIModelsManager.RegisterModel(GameGUIModels.GemsCount, gemsGUIModel);
		UpdateGUIModel();
	}
}
