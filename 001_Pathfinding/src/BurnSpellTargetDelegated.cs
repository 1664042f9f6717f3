/*
 * Adapts a caller-supplied delegate to IBurnSpellTarget: Burn passes its spell data and position
 * straight to the delegate given at construction, and a null delegate is rejected with
 * ArgumentNullException.
 */
using System;

public class BurnSpellTargetDelegated : IBurnSpellTarget
{
	#region Constructors

		public BurnSpellTargetDelegated( Action<BurnSpellData, IVector3> burnDelegate )
		{
			if( burnDelegate == null )
			{
				throw new ArgumentNullException( "blastDelegate" );
			}

			BurnDelegate = burnDelegate;
		}

	#endregion

	#region Instance properties

	#region IBurnSpellTarget Members

		public Action< BurnSpellData, IVector3 > BurnDelegate
		{
			get;
			protected set;
		}

	#endregion
	#endregion

	#region IBurnSpellTarget Members

		public void Burn( BurnSpellData burnSpellData, IVector3 burnPosition )
		{
			BurnDelegate( burnSpellData, burnPosition );
		}

	#endregion
}
