/*
 * Adapts an Action<int> to IDezintegrateSpellTarget: Dezintegrate forwards the damage value
 * unchanged to the delegate given at construction, and a null delegate throws
 * ArgumentNullException.
 */
using System;

public class DezintegrateSpellTargetDelegated : IDezintegrateSpellTarget
{
	#region Constructors

		public DezintegrateSpellTargetDelegated( Action<int> dezintegrateDelegate )
		{
			if( dezintegrateDelegate == null )
			{
				throw new ArgumentNullException( "dezintegrateDelegate" );
			}

			DezintegrateDelegate = dezintegrateDelegate;
		}

	#endregion

	#region Instance properties

	#region IDezintegrateSpellTarget Members

		public Action<int> DezintegrateDelegate
		{
			get;
			protected set;
		}

	#endregion
	#endregion

	#region IDezintegrateSpellTarget Members

		public void Dezintegrate( int damage )
		{
			DezintegrateDelegate( damage );
		}

	#endregion
}
