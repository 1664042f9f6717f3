/// <summary>
/// Gives how one character relates to another, or to the player.
/// </summary>
public interface ICharactersRelationsManager
{
    CharactersRelation GetRelation(ICharacter current, ICharacter other);
    CharactersRelation GetPlayerRelation(ICharacter other);
}
