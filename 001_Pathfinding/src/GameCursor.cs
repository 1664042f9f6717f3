/// <summary>
/// Cursor kinds the game can show, including Impossible variants for the construct, plants, attack
/// and attack-move cursors.
/// </summary>
public enum GameCursor
{
    system,
    Normal,
    Plants,
    SpellAttack,
    SpellSupport,
    Construct,
    Walk,
    Attack,
    AttackMove,
    ConstructImpossible,
    PlantsImpossible,
    AttackImpossible,
    AttackMoveImpossible,
}
/// <summary>
/// Sets the active cursor and reads back the current one.
/// </summary>
public interface ICursorsManager
{
    void SetCursor(GameCursor cursorType);
    GameCursor GetCursor();
}
