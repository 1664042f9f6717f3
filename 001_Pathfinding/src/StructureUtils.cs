/*
 * Static helpers that read prebuild data from a structure prefab, instantiate its ghost, and
 * convert between StructureOrientation and a rotation in quarter turns about the vertical axis.
 */
using System;
using UnityEngine;

public static class StructureUtils
{
	#region Methods

		/// <summary>
		/// Looks up IStructurePrebuildData of the prefab through its StructurePrebuildDataProviderComponent.
		/// Returns null if the prefab has no such component.
		/// </summary>
		public static IStructurePrebuildData ExtractStructurePrebuildData( GameObject prefab )
		{
			if( prefab.GetComponent<StructurePrebuildDataProviderComponent>() == null )
			{
				return null;
			}

			IStructurePrebuildData prebuildData = null;

			StructurePrebuildDataProviderComponent providerComponent = prefab.GetComponent<StructurePrebuildDataProviderComponent>();
			if( providerComponent != null )
			{
				prebuildData = providerComponent.PrebuildData;
			}

			return prebuildData;
		}

		/// <summary>
		/// Returns null when the prefab has no prebuild data, or when that data has no ghost
		/// prefab; in the second case prebuildData is still set.
		/// </summary>
		public static GameObject ExtractAndGenerateStructureGhost( GameObject structurePrefab,
			out IStructurePrebuildData prebuildData )
		{
			prebuildData = ExtractStructurePrebuildData( structurePrefab );
			if( prebuildData == null )
			{
				return null;
			}

			GameObject ghostPrefab = prebuildData.GhostPrefab;
			if( ghostPrefab == null )
			{
				return null;
			}

			return UnityEngine.Object.Instantiate( ghostPrefab ) as GameObject;
		}

		public static Quaternion StructureOrientationToRoatation( StructureOrientation orientation )
		{
			// Orientation value n maps to n * 90 degrees about Vector3.up; e.g. value 2 gives 180
			// degrees.
			return Quaternion.AngleAxis( 90 * ( int )orientation, Vector3.up );
		}

		public static StructureOrientation RoatationToStructureOrientationAprox( Quaternion rotation )
		{
			int angle = ( int )rotation.eulerAngles.y;
			angle = ( int )MathUtils.AngleNormalized( angle );
			// Adding 45 before integer division rounds to the nearest quarter turn: 46 becomes 91,
			// giving 1; 44 becomes 89, giving 0; 315 becomes 360, and % 4 wraps 4 to 0.
			angle += 45;
			return ( StructureOrientation )( ( angle / 90 ) % 4 );
		}

	#endregion
}
