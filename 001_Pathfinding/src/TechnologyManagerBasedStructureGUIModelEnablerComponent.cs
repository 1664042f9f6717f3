/*
 * Keeps a structure GUI model's enabled state in step with a technology's prerequisites. Start
 * looks up the model by the enum name and takes the prerequisites' IsFulfilled value, or a
 * constant true value when the technology has none. It then subscribes to changes and applies the
 * value once immediately.
 */
using UnityEngine;

public class TechnologyManagerBasedStructureGUIModelEnablerComponent : MonoBehaviour
{
    public TechnologyName technologyName;
    public StructuresGUIModels structureGUIModelToControl;

    private BaseControlGUIModel StructureGUIModel { get; set; }

    private IValueObject<bool> IsEnabled { get; set; }

    void Start()
    {
        StructureGUIModel = GameRoot.Instance.GUIModelsManager.GetModel(structureGUIModelToControl.ToString()) as BaseControlGUIModel;
        // A missing model and one of another type both fail here, because the as cast yields null.
        if (StructureGUIModel == null)
        {
            throw new GameException("StructureGUIModel is not of BaseControlGUIModel type");
        }

        var prerequisites = GameRoot.Instance.TechnologyPrerequisitesManager.GetPrerequisites(technologyName);
        if (prerequisites != null)
        {
            IsEnabled = prerequisites.IsFulfilled;
        }
        else
        {
            var booleanValueObject = new ValueObject<bool>(this, true);
            booleanValueObject.SetByPassReadOnly(true);
            IsEnabled = booleanValueObject;
        }

        IsEnabled.ValueChanged += IsEnabled_ValueChanged;
        UpdateEnabled();
    }

    private void IsEnabled_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
    {
        UpdateEnabled();
    }

    private void UpdateEnabled()
    {
        StructureGUIModel.EnabledBinding.Enabled = IsEnabled.Value;
    }
}
