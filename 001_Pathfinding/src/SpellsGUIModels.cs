/// <summary>
/// Spell GUI models; undefined is 0, the enum's default value, and the spells follow in order.
/// </summary>
public enum SpellsGUIModels
{
    undefined,
    Degenerate,
    Blast,
    Burn,
    Haste,
    Slow,
    Teleport,
    Dezintegrate,
    Fantom,
    Replenish,
    Growth,
    GlobalHaste,
    GemsSummon,
    GlobalBlind,
    GlobalRain,
    GlobalReplenish,
    GlobalIncinerate,
    GlobalPlanting,
    FruitSpawn,
    Cage,
    Tornado
}
