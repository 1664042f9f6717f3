using System;

public class ProgressState : IProgress
{
    private GUIModel guiModel;

    public ProgressState()
    {
        // The progress event is passed on with this state as sender, not the inner progress.
        SimpleProgress = new SimpleProgress();
        SimpleProgress.ProgressValueChanged += new EventHandler<ValueChangedEventArgs<float>>(delegate(object sender, ValueChangedEventArgs<float> e)
        {
            if (ProgressValueChanged != null)
                ProgressValueChanged(this, e);
        });
    }

    #region IProgress members

    /// <summary>
    /// Event for value change notification.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs<float>> ProgressValueChanged;

    /// <summary>
    /// Determines, wheter game object is enabled or not.
    /// </summary>
    public bool Enabled
    {
        // Reading or setting Enabled creates the GUI model if it does not exist yet.
        get { return (GetGUIModel() as BaseControlGUIModel).EnabledBinding.Enabled; }
        set { (GetGUIModel() as BaseControlGUIModel).EnabledBinding.Enabled = value;; }
    }

    /// <summary>
    /// Determines, wheter game object is visible or not
    /// </summary>
    public bool Visible
    {
        get { return (GetGUIModel() as BaseControlGUIModel).VisibleBinding.Visible; }
        set { (GetGUIModel() as BaseControlGUIModel).VisibleBinding.Visible = value; }
    }

    public float Progress
    {
        get { return SimpleProgress.ProgressValue; }
        set { SimpleProgress.ProgressValue = value; }
    }

    public float ProgressValue
    {
        get { return SimpleProgress.ProgressValue; }
    }

    private SimpleProgress SimpleProgress { get; set; }
    #endregion

    public GUIModel GetGUIModel()
    {
        // Builds the model lazily once; OnCreateGUIModel must assign guiModel or this returns
        // null.
        if (guiModel == null)
            OnCreateGUIModel();
        return guiModel;
    }

    /// <summary>
    /// Overrides call the base first so that guiModel and the action and progress bindings exist
    /// before they add their own.
    /// </summary>
    protected virtual BaseControlGUIModel OnCreateGUIModel()
    {
        BaseControlGUIModel model = new BaseControlGUIModel();
        model.ActionBinding.ActionTaken += new EventHandler<ActionBindingEventArgs>(ActionTaken);

        // progress bindings
        IProgressBinding progressBinding = new ProgressBasedProgressBinding(this);
        model.Bindings.Add(progressBinding);

        // Assigned before returning so overrides that call Enabled or Visible find the model
        // already present.
        this.guiModel = model;
        return model;
    }

    private void ActionTaken(object sender, ActionBindingEventArgs args)
    {
        // GUI actions go through the overridable OnAction.
        OnAction();
    }

    /// <summary>
    /// Event that is reactful to action.
    /// </summary>
    public event EventHandler Action;

    /// <summary>
    /// Use this method to perform operation that shoul be reacted to Action event.
    /// </summary>
    protected virtual void OnAction()
    {
        // The Action event is raised after subclass work in overrides that call the base last.
        if (Action != null)
            Action(this, EventArgs.Empty);
    }
}
