/*
 * Ramps a speed up to MaxSpeed or down to MinSpeed through a chain of acceleration levels. Level 0
 * is pinned at its limit, each higher level grows by the one below times dTime and is clamped, and
 * the last level is integrated into CurrentSpeed. Levels persist across calls and mode changes
 * until a bound is hit or ResetAccelerations runs.
 */
using UnityEngine;
using System;

public class SmoothSpeed
{
	public SmoothSpeed( float[] maxAccelerations, float maxSpeed, float[] maxDeaccelerations, float minSpeed )
	{
		if ( maxAccelerations == null ) { throw new ArgumentNullException(); }
		if ( maxAccelerations.Length < 1 ) { throw new ArgumentOutOfRangeException( "maxAcceleration", maxAccelerations.Length, "must be greater than 0" ); }
		MaxAccelerations = maxAccelerations;
		MaxSpeed = maxSpeed;
		
		if ( maxDeaccelerations == null ) { throw new ArgumentNullException(); }
		if ( maxDeaccelerations.Length < 1 ) { throw new ArgumentOutOfRangeException( "maxDeaccelerations", maxDeaccelerations.Length, "must be greater than 0" ); }
		MaxDeaccelerations = maxDeaccelerations;
		MinSpeed = minSpeed;

		// The two arrays pair up level by level, and CurrentAccelerations is sized to match them.
		if ( maxAccelerations.Length != maxDeaccelerations.Length ) { throw new ArgumentException( "maxDeacceleration must have the same length as maxAccelerations" ); }

		CurrentAccelerations = new float[ maxAccelerations.Length ];
		Reset();
	}


	public float[] MaxDeaccelerations { get; protected set; }
	public float MaxSpeed { get; protected set; }
	public float[] MaxAccelerations { get; protected set; }
	public float MinSpeed { get; protected set; }
	float[] CurrentAccelerations {  get; set; }
	public float CurrentSpeed { get; set; }


	public enum UpdateMode
	{
		Acceleration = 0,
		Deacceleration = 1
	}


	/// <summary>
	/// Clears only the speed, so acceleration levels stay until ResetAccelerations is called.
	/// </summary>
	public void Reset()
	{
		CurrentSpeed = 0;
	}


	public void ResetAccelerations()
	{
		for ( int i = 0; i < CurrentAccelerations.Length; i++ ) {
			CurrentAccelerations[ i ] = 0;
		}
	}


	public void Update( float dTime, UpdateMode updateMode )
	{
		if ( updateMode == UpdateMode.Acceleration ) {
			UpdateAcceleration( dTime );	
		}
		if ( updateMode == UpdateMode.Deacceleration ) {
			UpdateDeacceleration( dTime );	
		}
	}


	void UpdateAcceleration( float dTime )
	{
		// Example: with limits {2, 4} and dTime 0.5 from rest, level 1 becomes 1 and speed 0.5.
		// The next call gives level 1 = 2 and speed 1.5. With a single level, speed grows by that
		// limit times dTime.
		CurrentAccelerations[ 0 ] = MaxAccelerations[ 0 ];
		for ( int i = 1; i < MaxAccelerations.Length; i++ ) {
			CurrentAccelerations[ i ] += CurrentAccelerations[ i - 1 ] * dTime;
			if ( CurrentAccelerations[ i ] > MaxAccelerations[ i ] ) {
				CurrentAccelerations[ i ] = MaxAccelerations[ i ];
			}
		}
		CurrentSpeed += CurrentAccelerations[ CurrentAccelerations.Length - 1 ] * dTime;
		// Reaching the cap zeroes every level, so the next acceleration ramps up from zero.
		if ( CurrentSpeed > MaxSpeed ) {
			for ( int i = 0; i < CurrentAccelerations.Length; i++ ) {
				CurrentAccelerations[ i ] = 0;
			}
			CurrentSpeed = MaxSpeed;
		}	
	}


	void UpdateDeacceleration( float dTime )
	{
		CurrentAccelerations[ 0 ] = -MaxDeaccelerations[ 0 ];
		for ( int i = 1; i < MaxDeaccelerations.Length; i++ ) {
			CurrentAccelerations[ i ] += CurrentAccelerations[ i - 1 ] * dTime;
			// Only the lower bound is clamped here, so positive levels left over from accelerating
			// are integrated downward rather than reset.
			if ( CurrentAccelerations[ i ] < -MaxDeaccelerations[ i ] ) {
				CurrentAccelerations[ i ] = -MaxDeaccelerations[ i ];
			}
		}
		CurrentSpeed += CurrentAccelerations[ CurrentAccelerations.Length - 1 ] * dTime;
		if ( CurrentSpeed < MinSpeed ) {
			for ( int i = 0; i < CurrentAccelerations.Length; i++ ) {
				CurrentAccelerations[ i ] = 0;
			}
			CurrentSpeed = MinSpeed;
		}	
	}
}
