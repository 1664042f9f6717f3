/*
 * Holds a slow spell's strength and duration. Both come from a two-element array, given directly
 * or through a TechnologyData, and both constructors route through SetValues.
 */
using System;

public class SlowSpellData
{
	#region Constructors

		public SlowSpellData( TechnologyData technologyData )
		{
			if( technologyData == null )
			{
				throw new NullReferenceException( "technologyData" );
			}

			SetValues( technologyData.values );
		}

		public SlowSpellData( float[] values )
		{
			SetValues( values );
		}

	#endregion

	#region Instance properties

		public float SlowValue
		{
			get;
			set;
		}

		public float SlowDuration
		{
			get;
			set;
		}

	#endregion

	#region Methods

		public void SetValues( float[] values )
		{
			if( values == null )
			{
				throw new NullReferenceException( "values" );
			}

			// Any length other than 2 throws GameException before either property changes; index 0
			// is the value and index 1 the duration.
			if( values.Length != 2 )
			{
				throw new GameException( "Values array should be of length 2" );
			}

			SlowValue = values[ 0 ];
			SlowDuration = values[ 1 ];
		}

	#endregion
}
