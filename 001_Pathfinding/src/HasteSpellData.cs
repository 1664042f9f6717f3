/*
 * Holds a haste spell's value and duration. Both come from a two-element array, given directly or
 * taken from a TechnologyData, and both constructors route through SetValues.
 */
using System;

public class HasteSpellData
{
	#region Constructors

		public HasteSpellData( TechnologyData technologyData )
		{
			if( technologyData == null )
			{
				throw new NullReferenceException( "technologyData" );
			}

			SetValues( technologyData.values );
		}

		public HasteSpellData( float[] values )
		{
			SetValues( values );
		}

	#endregion

	#region Instance properties

		public float HasteValue
		{
			get;
			set;
		}

		public float HasteDuration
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

			HasteValue = values[ 0 ];
			HasteDuration = values[ 1 ];
		}

	#endregion
}
