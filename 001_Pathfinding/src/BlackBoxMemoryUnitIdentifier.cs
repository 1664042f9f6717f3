/// <summary>
/// Names the memory units, one per kind of target recorded as unreachable, from collectibles up to
/// collectible collectors.
/// </summary>
public enum BlackBoxMemoryUnitIdentifier
{
    UnreachableCollectibles,
    UnreachableConstructionYards,
    UnreachableHouses,
    UnreachableExtractors,
    UnreachableCharacters,
    UnreachableCommands,
    UnreachablePSITowers,
    UnreachableCollectibleObjectsCollectors,
}
