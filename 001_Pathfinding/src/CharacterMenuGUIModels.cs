/// <summary>
/// Keys for character menu GUI models: status bars, autonomy and attack-move toggles, and group
/// actions.
/// </summary>
public enum CharacterMenuGUIModels
{
    CharacterHealth,
    CharacterEnergy,
    CharacterBackground,
    CharacterGrowth,
    IsAutonomous,
    AttackMove,
    GroupCreateDisband,
    GroupLeave,
    GroupAddMember,
}
