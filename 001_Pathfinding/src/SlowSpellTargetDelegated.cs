/*
 * Adapts an Action<SlowSpellData> to ISlowSpellTarget: Slow forwards the spell data to the
 * delegate given at construction, and a null delegate throws ArgumentNullException.
 */
using System;

public class SlowSpellTargetDelegated : ISlowSpellTarget
{
	#region Constructors

		public SlowSpellTargetDelegated( Action<SlowSpellData> slowDelegate )
		{
			if( slowDelegate == null )
			{
				throw new ArgumentNullException( "slowDelegate" );
			}

			SlowDelegate = slowDelegate;
		}

	#endregion

	#region Instance properties

	#region ISlowSpellTarget Members

		public Action<SlowSpellData> SlowDelegate
		{
			get;
			protected set;
		}

	#endregion
	#endregion

	#region ISlowSpellTarget Members

		public void Slow( SlowSpellData slowSpellData )
		{
			SlowDelegate( slowSpellData );
		}

	#endregion
}
