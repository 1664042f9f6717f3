/// <summary>
/// Holds an integer difficulty level that any caller can set, starting at 1.
/// </summary>
public class DifficultyLevelManager {

    #region Properties

    public int DifficultyLevel { get; set; }

    #endregion // Properties

    #region Constructors

    public DifficultyLevelManager() {
        DifficultyLevel = 1;
    }

    #endregion // Constructors
}
