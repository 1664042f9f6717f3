/// <summary>
/// GUI model identifiers for seed types, with undefined as the zero default.
/// </summary>
public enum SeedsGUIModels
{
    undefined,
    BioTree,
    BioThrowing,
    BioPlant,
    VioletThrowing,
    VioletTree,
    BlackExplode,
    BlackThrowing,
    RedTree,
    RedExplode
}
