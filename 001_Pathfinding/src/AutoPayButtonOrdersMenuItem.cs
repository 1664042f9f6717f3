/*
 * Turns a technology's prerequisites into a menu button that pays the technology's costs when
 * pressed. Each constructor hands the base button a null action. Initialize then stores the
 * prerequisites, points Action at PayCost and attaches a tool tip for the technology to the GUI
 * model. When the GUI raises the action, PayCost calls the virtual OnPayCost, which subclasses
 * override to apply an effect after payment.
 */
using System;

/// <summary>
/// Build button orders menu item
/// </summary>
public class AutoPayButtonOrdersMenuItem : SimpleButtonOrdersMenuItem
{
    #region Constructors and destructors

    /// <summary>
    /// Looks up the prerequisites twice: once for the base's enabled value, which keeps the button
    /// enabled state in step with IsFulfilled, and once for Initialize.
    /// </summary>
    public AutoPayButtonOrdersMenuItem(System.Enum guiModelName, TechnologyName technologyName, GUIModel guiModel)
        : base(guiModelName, null, guiModel, 
        GameRoot.Instance.TechnologyPrerequisitesManager.GetPrerequisites(technologyName).IsFulfilled)
    {
        Initialize(GameRoot.Instance.TechnologyPrerequisitesManager.GetPrerequisites(technologyName));
    }

    /// <summary>
    /// No enabled value is passed, so this overload leaves the button's enabled state alone.
    /// </summary>
    public AutoPayButtonOrdersMenuItem(System.Enum guiModelName, TechnologyPrerequisites technologyPrerequisites, GUIModel guiModel)
        : base(guiModelName, null, guiModel)
    {
        Initialize(technologyPrerequisites);
    }

    public AutoPayButtonOrdersMenuItem(System.Enum guiModelName, TechnologyPrerequisites technologyPrerequisites)
        : base(guiModelName, null, technologyPrerequisites.IsFulfilled)
    {
        Initialize(technologyPrerequisites);
    }


    #endregion

    #region Private properties

    protected ToolTipDataBinding ToolTipDataBinding { get; set; }

    protected TechnologyPrerequisites TechnologyPrerequisites { get; set; }



    #endregion

    #region Private methods

    protected void Initialize(TechnologyPrerequisites technologyPrerequisites)
    {
        if (technologyPrerequisites == null)
        {
            throw new ArgumentNullException("technologyPrerequisites");
        }

        TechnologyPrerequisites = technologyPrerequisites;
        // Set here rather than in the base call, because a constructor-initializer argument cannot
        // refer to an instance method.
        Action = PayCost;

        // === tool tip ===
        ToolTipData _toolTipData = new ToolTipData(string.Empty, string.Empty, true, string.Empty, string.Empty, true, technologyPrerequisites.TechnologyName, null);

        // Reuses a ToolTipDataBinding already on the model, so a shared model does not get a
        // second one.
        ToolTipDataBinding = GUIModel.GetBinding<ToolTipDataBinding>();
        if (ToolTipDataBinding == null)
        {
            ToolTipDataBinding = new ToolTipDataBinding();
            GUIModel.Bindings.Add(ToolTipDataBinding);
        }
        ToolTipDataBinding.ToolTipData = _toolTipData;
    }

    /// <summary>
    /// Pays each cost in the order FindCosts returns them. An override that calls base first acts
    /// only after every Pay call returns.
    /// </summary>
    protected virtual void OnPayCost()
    {
        // Cost
        ICost[] _costs = TechnologyPrerequisites.FindCosts();
        foreach (ICost _cost in _costs)
        {
            _cost.Pay();
        }
    }
    #endregion
    
    #region Event handlers

    private void PayCost()
    {
        OnPayCost();
    }

    #endregion
    
    #region Overriden methods

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // With the delegate cleared, a late ActionTaken skips the call.
        Action = null;
    }
    #endregion
}
