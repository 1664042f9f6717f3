/// <summary>
/// Base progress sate where binary state bool IsOn is present.
/// </summary>
public class OnOffProgressState : ProgressState
{
    /// <summary>
    /// Default construcotr.
    /// </summary>
    public OnOffProgressState()
    {
        // Created in the constructor, before the model is made, so IsOn works without a GUI model.
        OnOffBinding = new OnOffBinding();
    }

    /// <summary>
    /// Is gameobject toggled ON or OFF.
    /// </summary>
    public bool IsOn
    {
        get { return OnOffBinding.IsOn; }
        set { OnOffBinding.IsOn = value; }
    }

    /// <summary>
    /// Toggle binding that is crated by defeult.
    /// </summary>
    private OnOffBinding OnOffBinding { get; set; }

    protected override BaseControlGUIModel OnCreateGUIModel()
    {
        BaseControlGUIModel model = base.OnCreateGUIModel();
        // Adds the toggle to the model built by the base class.
        model.Bindings.Add(OnOffBinding);
        return model;
    }

    protected override void OnAction()
    {
        bool newValueIsOnAction = true;
        // XOR with true flips the state before the base raises Action.
        IsOn ^= newValueIsOnAction;
        base.OnAction();
    }
}
