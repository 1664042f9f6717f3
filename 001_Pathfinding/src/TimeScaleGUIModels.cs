/*
 * Drives Unity's global Time.timeScale from three mutually exclusive GUI buttons. For each slot,
 * the constructor builds a selected flag, a control model bound to that flag and a press handler.
 * It also registers the model with the GUI models manager under its fixed name. A press records
 * the slot number and calls UpdateSelected. That method sets exactly one flag and copies that
 * slot's value into Time.timeScale. Slot 1 is selected at construction.
 */
using UnityEngine;

public class TimeScaleGUIModels
{
    #region Constructors and descructors

    public TimeScaleGUIModels(float timeScale1Val, float timeScale2Val, float timeScale3Val)
    {
        // Flags start false. UpdateSelected at the end of the constructor turns on slot 1.
        TimeScale1Selected = new ValueObject<bool>(this, false);
        TimeScale1Value = timeScale1Val;

        TimeScale1GUIModel = new BaseControlGUIModel();
        TimeScale1GUIModel.Bindings.Add(new OnOffBinding(TimeScale1Selected));
        TimeScale1GUIModel.ActionBinding.ActionTaken += TimeScale1ActionBinding_ActionTaken;
        // Registration under a fixed name is how the GUI finds this model.
        GameRoot.Instance.GUIModelsManager.RegisterModel(GameGUIModels.TimeScale1, TimeScale1GUIModel);

        // ===

        TimeScale2Selected = new ValueObject<bool>(this, false);
        TimeScale2Value = timeScale2Val;

        TimeScale2GUIModel = new BaseControlGUIModel();
        TimeScale2GUIModel.Bindings.Add(new OnOffBinding(TimeScale2Selected));
        TimeScale2GUIModel.ActionBinding.ActionTaken += TimeScale2ActionBinding_ActionTaken;
        GameRoot.Instance.GUIModelsManager.RegisterModel(GameGUIModels.TimeScale2, TimeScale2GUIModel);

        // ===

        TimeScale3Selected = new ValueObject<bool>(this, false);
        TimeScale3Value = timeScale3Val;

        TimeScale3GUIModel = new BaseControlGUIModel();
        TimeScale3GUIModel.Bindings.Add(new OnOffBinding(TimeScale3Selected));
        TimeScale3GUIModel.ActionBinding.ActionTaken += TimeScale3ActionBinding_ActionTaken;
        GameRoot.Instance.GUIModelsManager.RegisterModel(GameGUIModels.TimeScale3, TimeScale3GUIModel);

        // ===

        CurrentTimeScaleNum = 1;
        // Applies slot 1 at once. With values 1, 2 and 4, the game starts at a time scale of 1.
        UpdateSelected();
    }
    #endregion

    #region Public properties

    /// <summary>
    /// Changing a value does not touch Time.timeScale until the next UpdateSelected.
    /// </summary>
    public float TimeScale1Value { get; set; }

    #endregion

    #region Private properties

    private BaseControlGUIModel TimeScale1GUIModel { get; set; }

    private IValueObject<bool> TimeScale1Selected { get; set; }

    public float TimeScale2Value { get; set; }

    private BaseControlGUIModel TimeScale2GUIModel { get; set; }

    private IValueObject<bool> TimeScale2Selected { get; set; }

    public float TimeScale3Value { get; set; }

    private BaseControlGUIModel TimeScale3GUIModel { get; set; }

    private IValueObject<bool> TimeScale3Selected { get; set; }

    /// <summary>
    /// Only 1, 2 or 3 are ever assigned, by the constructor and the three handlers.
    /// </summary>
    private int CurrentTimeScaleNum { get; set; }


    #endregion

    #region Event handlers

    void TimeScale1ActionBinding_ActionTaken(object sender, ActionBindingEventArgs args)
    {
        CurrentTimeScaleNum = 1;
        UpdateSelected();
    }

    void TimeScale2ActionBinding_ActionTaken(object sender, ActionBindingEventArgs args)
    {
        CurrentTimeScaleNum = 2;
        UpdateSelected();
    }

    void TimeScale3ActionBinding_ActionTaken(object sender, ActionBindingEventArgs args)
    {
        CurrentTimeScaleNum = 3;
        UpdateSelected();
    }
    #endregion

    #region Private methods

    /// <summary>
    /// With values 1, 2 and 4, pressing slot 2 gives flags false, true and false and a time scale
    /// of 2. Because the flags exclude each other, only one branch below runs.
    /// </summary>
    void UpdateSelected()
    {
        TimeScale1Selected.Value = CurrentTimeScaleNum == 1;
        TimeScale2Selected.Value = CurrentTimeScaleNum == 2;
        TimeScale3Selected.Value = CurrentTimeScaleNum == 3;

        if (TimeScale1Selected.Value)
        {
            // Time.timeScale is global, so every scaled-time system in the game follows it.
            Time.timeScale = TimeScale1Value;
        }

        if (TimeScale2Selected.Value)
        {
            Time.timeScale = TimeScale2Value;
        }

        if (TimeScale3Selected.Value)
        {
            Time.timeScale = TimeScale3Value;
        }
    }
    #endregion
}
