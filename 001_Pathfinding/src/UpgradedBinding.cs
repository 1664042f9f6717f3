/*
 * Holds an upgraded flag that starts false and raises UpgradedChanged with the new value only when
 * the flag actually flips.
 */
using UnityEngine;

public class UpgradedBinding : IUpgradedBinding 
{
	bool upgraded;

	public UpgradedBinding()
	{
		// NO OP
	}

	#region IUpgradedBinding implementation

	public event System.EventHandler<ValueChangedEventArgs<bool>> UpgradedChanged;

	public bool Upgraded
	{
		get
		{
			return upgraded;
		}
		set
		{
			if(value == upgraded)
			{
				return;
			}
			
			upgraded = value;

			if(UpgradedChanged != null) 
			{
				UpgradedChanged(this, new ValueChangedEventArgs<bool>(upgraded));
			}
		}
	}

	#endregion
}
