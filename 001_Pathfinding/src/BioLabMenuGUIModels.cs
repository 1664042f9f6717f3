/// <summary>
/// Keys for the bio-lab menu's GUI models: an invent and a create entry per animal, invent entries
/// per fruit, and one for opening the fruits menu.
/// </summary>
public enum BioLabMenuGUIModels
{
    ChickenInvent,
    ChickenCreate,
    JelozaurInvent,
    JelozaurCreate,
    RabbitInvent,
    RabbitCreate,
    SheepInvent,
    SheepCreate,
    BioFruit1Invent,
    BioFruit2Invent,
    BioFruit3Invent,
    FruitBlack1Invent,
    FruitBlack2Invent,
    FruitRed1Invent,
    FruitRed2Invent,
    FruitViolet1Invent,
    FruitViolet2Invent,
    FruitsMenuOpen,
}
