/// <summary>
/// Gives island info window data and holds enemy arrival entries that can be added and removed.
/// </summary>
public interface IIslandInfoManager
{
    IIslandInfoWindowData GetIslandInfoWindowData();
    void AddEnemyCharacterArrivalData(ICharacterArrivalData characterArrivalData);
    bool RemoveEnemyCharacterArrivalData(ICharacterArrivalData characterArrivalData);
}
