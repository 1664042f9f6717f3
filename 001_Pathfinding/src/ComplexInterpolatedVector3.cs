/*
 * Joins several interpolated curves into one, with k running over their total length. A k is
 * turned into a distance, the segment holding that distance is found, and k is rescaled into that
 * segment's own 0..1 range. Segments with zero or negative length are skipped, and a k above 1
 * extrapolates past the last usable segment.
 */
using UnityEngine;

public class ComplexInterpolatedVector3 : IInterpolatedVector3
{
	public ComplexInterpolatedVector3( InterpolatedVector3Data[] data )
	{
		// A null or empty array, or any null entry, throws before Data is set.
		if ( data == null || data.Length == 0 ) {
			throw new GameException( string.Empty );
		}
		foreach ( InterpolatedVector3Data interpolatedData in data ) {
			if ( interpolatedData == null ) { throw new System.NullReferenceException( "InterpolatedVector3Data in data" ); }
		}
		Data = data;
		// Length is the plain sum of every entry's length, including any that are zero or
		// negative.
		foreach ( InterpolatedVector3Data interpolatedVector3Data in Data ) {
			Length += interpolatedVector3Data.Length;
		}
	}

	public InterpolatedVector3Data[] Data { get; protected set; }
	public float Length { get; protected set; }

	public Vector3 GetVector3( float k )
	{
		float curLength = 0;
		for ( int i = 0; i < Data.Length; i++ ) {
			if ( Data[ i ].Length <= 0 ) { continue; }
			curLength += Data[ i ].Length;
			float curLengthRatio = curLength / Length;
			if ( curLengthRatio >= k ) {
				// Example: with lengths 2 and 6 (Length 8) and k 0.5, the first segment ends at
				// ratio 0.25 and the second at 1. So dataK = 1 - (8 - 4) / 6 = 1/3, which is 2
				// units into the 6-unit segment.
				float dataK = 1 - ( curLength - k * Length ) / Data[ i ].Length;
				return Data[ i ].InterpolatedVector3.GetVector3( dataK );
			}
		}
		// This is reached when no segment had positive length, and the start of the first entry is
		// used.
		if ( curLength == 0 ) {
			return Data[ 0 ].InterpolatedVector3.GetVector3( 0 );
		}
		if ( k > 1 ) {
			float delta = Length * ( k - 1 );
			for ( int i = Data.Length - 1; i >= 0; i-- ) {
				if ( Data[ i ].Length <= 0 ) { continue; }
				// Example: Length 8 and k 1.25 give delta 2, so a last usable segment of 6 is
				// evaluated at 1 + 2/6.
				return Data[ i ].InterpolatedVector3.GetVector3( 1 + delta / Data[ i ].Length );
			}
		} 
		return Vector3.zero;
	}

	/// <summary>
	/// Uses the same segment mapping as GetVector3, so tangents match positions for every k.
	/// </summary>
	public Vector3 GetTangent( float k )
	{
		float curLength = 0;
		for ( int i = 0; i < Data.Length; i++ ) {
			if ( Data[ i ].Length <= 0 ) { continue; }
			curLength += Data[ i ].Length;
			float curLengthRatio = curLength / Length;
			if ( curLengthRatio >= k ) {
				float dataK = 1 - ( curLength - k * Length ) / Data[ i ].Length;
				return Data[ i ].InterpolatedVector3.GetTangent( dataK );
			}
		}
		if ( curLength == 0 ) {
			return Data[ 0 ].InterpolatedVector3.GetTangent( 0 );
		}
		if ( k > 1 ) {
			float delta = Length * ( k - 1 );
			for ( int i = Data.Length - 1; i >= 0; i-- ) {
				if ( Data[ i ].Length <= 0 ) { continue; }
				return Data[ i ].InterpolatedVector3.GetTangent( 1 + delta / Data[ i ].Length );
			}
		}
		return Vector3.zero;
    }

	public class InterpolatedVector3Data
	{
		public InterpolatedVector3Data( IInterpolatedVector3 interpolatedVector3, float length )
		{
			if ( interpolatedVector3 == null ) { throw new System.ArgumentNullException( "interpolatedVector3" ); }
			InterpolatedVector3 = interpolatedVector3;
			Length = length;
		}

		public IInterpolatedVector3 InterpolatedVector3 { get; protected set; }
		public float Length { get; protected set; }
	}
}
