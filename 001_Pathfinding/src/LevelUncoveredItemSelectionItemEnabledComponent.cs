/// <summary>
/// Enables an item only when the named level's status exists and is completed. An empty level name
/// always gives false.
/// </summary>
public class LevelUncoveredItemSelectionItemEnabledComponent : IItemSelectionItemEnabledComponent
{
	public string levelNameToObserve;

	protected override bool OnGetItemEnebled( )
	{
		if ( string.IsNullOrEmpty( this.levelNameToObserve ) )
			return false;

		LevelStatusData levelStatus = GameRoot.Instance.LevelsStatusesManager.GetLevelStatusData( levelNameToObserve );

		bool isCovered = levelStatus != null && levelStatus.IsCompleted;
		
		return isCovered;
	}	
}
