/*
 * Adapts an Action<HasteSpellData> to IHasteSpellTarget: Haste forwards the spell data to the
 * delegate supplied at construction, and a null delegate throws ArgumentNullException.
 */
using System;

public class HasteSpellTargetDelegated : IHasteSpellTarget
{
	#region Constructors

		public HasteSpellTargetDelegated( Action<HasteSpellData> hasteDelegate )
		{
			if( hasteDelegate == null )
			{
				throw new ArgumentNullException( "hasteDelegate" );
			}

			HasteDelegate = hasteDelegate;
		}

	#endregion

	#region Instance properties

	#region IHasteSpellTarget Members

		public Action<HasteSpellData> HasteDelegate
		{
			get;
			protected set;
		}

		public Func<IVector3> EffectPositionDelegate
		{
			get;
			protected set;
		}

	#endregion
	#endregion

	#region IHasteSpellTarget Members

		public void Haste( HasteSpellData hasteSpellData )
		{
			HasteDelegate( hasteSpellData );
		}

	#endregion
}
