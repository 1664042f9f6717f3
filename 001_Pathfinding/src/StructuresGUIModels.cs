/// <summary>
/// Structure GUI models, with undefined as the zero default value.
/// </summary>
public enum StructuresGUIModels
{
    undefined,
    House,
    BioLab,
    Extractor,
    Silos,
    Spaceport,
    Garrison,
    WindTurbine,
    Generator,
    TechLab,
    Tower,
    Accumulator,
    DefenceTower
}
