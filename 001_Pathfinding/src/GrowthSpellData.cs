/*
 * Holds a growth spell's single strength value. It is read either from a TechnologyData's values
 * array or from a raw array, and both constructors go through SetValues.
 */
using System;

public class GrowthSpellData
{
	#region Constructors

		public GrowthSpellData( TechnologyData technologyData )
		{
			if( technologyData == null )
			{
				throw new NullReferenceException( "technologyData" );
			}

			SetValues( technologyData.values );
		}

		public GrowthSpellData( float[] values )
		{
			SetValues( values );
		}

	#endregion

	#region Instance properties

		public float GrowthStrength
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

			// Any length other than exactly 1, including an empty array, throws GameException
			// before GrowthStrength is touched.
			if( values.Length != 1 )
			{
				throw new GameException( "Values array should be of length 1" );
			}

			GrowthStrength = values[0];
		}

	#endregion
}
