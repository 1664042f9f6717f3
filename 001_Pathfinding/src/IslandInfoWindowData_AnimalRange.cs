/// <summary>
/// One animal type's entry for the island info window: a position and a range, stored exactly as
/// passed with no range check.
/// </summary>
public class IslandInfoWindowData_AnimalRange
{
	public IslandInfoWindowData_AnimalRange(CharacterType characterType, float normalizedPosition, float normalizedRange)
	{
		CharacterType = characterType;
		NormalizedPosition = normalizedPosition;
		NormalizedRange = normalizedRange;
	}

	public CharacterType CharacterType
	{
		get;
		protected set;
	}
	public float NormalizedPosition
	{
		get;
		protected set;
	}
	public float NormalizedRange
	{
		get;
		protected set;
	}
}
