/*
 * A conditional timed progress that completes only once. Its Completed handler sets IsUpgraded,
 * after which Start and Update do nothing. IsUpgraded is mirrored into an UpgradedBinding on the
 * GUI model and reported through IsUpgradedChanged.
 */
using System;

public class UpgradeTimeBasedProgressState : ConditionalTimeBasedProgressState
{
    private bool isUpgraded;

    public EventHandler<ValueChangedEventArgs<bool>> IsUpgradedChanged;

    public UpgradeTimeBasedProgressState(float creationTime)
        : base(creationTime)
    {
        this.Completed += new EventHandler(OnUpgradeCompleted);
        // The binding already exists here: the base constructor's UpdateEnabled sets Enabled,
        // which builds the GUI model through this class's OnCreateGUIModel.
        this.UpgradedBinding.Upgraded = isUpgraded;
    }

    public bool IsUpgraded
    {
        get { return isUpgraded; }
        set
        {
            if (isUpgraded == value)
                return;
            isUpgraded = value;
            this.UpgradedBinding.Upgraded = this.isUpgraded;
            if (this.IsUpgradedChanged != null)
                this.IsUpgradedChanged(this, new ValueChangedEventArgs<bool>(value));
        }
    }

    private UpgradedBinding UpgradedBinding { get; set; }

    protected override void OnStart()
    {
        // Once upgraded, Start returns silently rather than throwing "Already running!".
        if (this.IsUpgraded)
            return;
        base.OnStart();
    }

    protected override void OnUpdate(float dTime)
    {
        if (this.IsUpgraded)
            return;
        base.OnUpdate(dTime);
    }

    #region Event Handlers

    private void OnUpgradeCompleted(object sender, EventArgs args)
    {
        this.IsUpgraded = true;
    }
    #endregion

    protected override BaseControlGUIModel OnCreateGUIModel()
    {
        BaseControlGUIModel model = base.OnCreateGUIModel();
        this.UpgradedBinding = new UpgradedBinding();
        model.Bindings.Add(this.UpgradedBinding);
        return model;
    }
}
