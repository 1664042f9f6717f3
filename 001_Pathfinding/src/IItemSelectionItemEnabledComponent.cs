/*
 * Enabled check whose ItemEnabled defers to an override, true by default.
 */
using UnityEngine;

public class IItemSelectionItemEnabledComponent: MonoBehaviour
{
	public bool ItemEnabled
	{
		get
		{
			return this.OnGetItemEnebled( );
		}
	}
	
	protected virtual bool OnGetItemEnebled( )
	{
		return true;
	}
}
