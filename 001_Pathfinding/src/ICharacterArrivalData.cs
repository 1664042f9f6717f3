/// <summary>
/// Arrival data for one character type: pest and predator flags and a smell range.
/// </summary>
public interface ICharacterArrivalData
{
    CharacterType CharacterType { get; }
    bool IsPest { get; }
    bool IsPredator { get; }
    float MinArrivalSmell { get; }
    float MaxArrivalSmell { get; }
}
