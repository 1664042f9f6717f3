/*
 * Holds a replenish spell's health and energy ratios. Both come from a two-element array, given
 * directly or through a TechnologyData, and both constructors delegate to SetValues.
 */
using System;

public class ReplenishSpellData
{
	#region Constructors

		public ReplenishSpellData( TechnologyData technologyData )
		{
			if( technologyData == null )
			{
				throw new NullReferenceException( "technologyData" );
			}

			SetValues( technologyData.values );
		}

		public ReplenishSpellData( float[] values )
		{
			SetValues( values );
		}

	#endregion

	#region Instance properties

		public float HealthRatioValue
		{
			get;
			set;
		}

		public float EnergyRatioValue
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

			// A null array, or one whose length is not exactly 2, throws before either ratio is
			// assigned; index 0 is health and index 1 is energy.
			if( values.Length != 2 )
			{
				throw new GameException( "Values array should be of length 2" );
			}

			HealthRatioValue = values[ 0 ];
			EnergyRatioValue = values[ 1 ];
		}

	#endregion
}
