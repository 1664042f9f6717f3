/// <summary>
/// Three spell categories, with implicit values 0 to 2.
/// </summary>
public enum SpellType
{
    Offensive,
    Deffensive,
    Support
}
