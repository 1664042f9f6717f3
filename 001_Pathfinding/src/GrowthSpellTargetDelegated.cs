/*
 * Adapts an Action<GrowthSpellData> to IGrowthSpellTarget: Growth hands the spell data to the
 * delegate supplied at construction, and a null delegate throws ArgumentNullException.
 */
using System;

public class GrowthSpellTargetDelegated : IGrowthSpellTarget
{
	#region Constructors

		public GrowthSpellTargetDelegated( Action<GrowthSpellData> growthDelegate )
		{
			if( growthDelegate == null )
			{
				throw new ArgumentNullException( "growthDelegate" );
			}

			GrowthDelegate = growthDelegate;
		}

	#endregion

	#region Instance properties

	#region IGrowthSpellTarget Members

		public Action<GrowthSpellData> GrowthDelegate
		{
			get;
			protected set;
		}

	#endregion
	#endregion

	#region IGrowthSpellTarget Members

		public void Growth( GrowthSpellData growthSpellData )
		{
			GrowthDelegate( growthSpellData );
		}

	#endregion
}
