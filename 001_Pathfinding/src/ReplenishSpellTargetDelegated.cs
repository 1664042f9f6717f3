/*
 * Adapts an Action<ReplenishSpellData> to IReplenishSpellTarget: Replenish forwards the spell data
 * to the delegate supplied at construction, and a null delegate throws ArgumentNullException.
 */
using System;

public class ReplenishSpellTargetDelegated : IReplenishSpellTarget
{
	#region Constructors

		public ReplenishSpellTargetDelegated( Action<ReplenishSpellData> replenishDelegate )
		{
			if( replenishDelegate == null )
			{
				throw new ArgumentNullException( "replenishDelegate" );
			}

			ReplenishDelegate = replenishDelegate;
		}

	#endregion

	#region Instance properties

	#region IReplenishSpellTarget Members

		public Action<ReplenishSpellData> ReplenishDelegate
		{
			get;
			protected set;
		}

	#endregion
	#endregion

	#region IReplenishSpellTarget Members

		public void Replenish( ReplenishSpellData replenishSpellData )
		{
			ReplenishDelegate( replenishSpellData );
		}

	#endregion
}
