/// <summary>
/// A timed progress state enabled only while a technology's prerequisites are fulfilled. Both
/// constructors bind EnabledCondition to that prerequisites' IsFulfilled from the game root. The
/// one-argument form takes its duration from values[1] of the technology's data.
/// </summary>
public class TechnologyConditionTimeBasedProgressState : ConditionalTimeBasedProgressState
{
    public TechnologyConditionTimeBasedProgressState(TechnologyName technologyName, float time)
        : base(time, GameRoot.Instance.TechnologyPrerequisitesManager.GetPrerequisites(technologyName).IsFulfilled)
    {
        this.TechnologyName = technologyName;
    }

    /// <summary>
    /// Reseach time is implicit value of technology.
    /// </summary>
    /// <param name="technologyName">Technology name.</param>
    public TechnologyConditionTimeBasedProgressState(TechnologyName technologyName)
        : base(GameRoot.Instance.TechnologyDataManager.GetTechnologyData(technologyName).values[1], GameRoot.Instance.TechnologyPrerequisitesManager.GetPrerequisites(technologyName).IsFulfilled)
    {
        this.TechnologyName = technologyName;
    }

    /// <summary>
    /// Name of technology.
    /// </summary>
    public TechnologyName TechnologyName { get; protected set; }
}
