/// <summary>
/// Locomotion outcome for one step: current speeds and whether the target is reached or faced.
/// </summary>
public struct LocomotionResult
{
	public float currentSpeed;
	public float currentAngularSpeed;

	public bool targetReached;
    public bool isLookingAtTarget;
}
