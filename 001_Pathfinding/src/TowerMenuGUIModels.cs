/// <summary>
/// Tower menu GUI elements with explicit values 0 to 3, including mana controls.
/// </summary>
public enum TowerMenuGUIModels
{
    MimsCreate = 0,
    ManaMimsCount = 1,
    ManaMimsIncrease = 2,
    ManaMimsDecrease = 3
}
