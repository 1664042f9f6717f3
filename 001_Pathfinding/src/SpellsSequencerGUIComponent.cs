/*
 * Shows one spell button at a time and moves to the next each time a spell's progress completes.
 * Start converts the buttons to GUI models and their visible bindings, subscribes to every model's
 * progress, then applies visibility. CurrentSpellIndex, starting at 0, selects the one shown.
 */
using System;
using UnityEngine;

public class SpellsSequencerGUIComponent : MonoBehaviour
{
    public SpellButtonControlComponent[] spells;

    private GUIModel[] SpellsGUIModels { get; set; }
    private VisibleBinding[] SpellsVisibleBindings { get; set; }

    private int CurrentSpellIndex { get; set; }

    void Start()
    {
        SpellsGUIModels = spells.Convert(x => x.GetGUIModel());
        SpellsVisibleBindings = SpellsGUIModels.Convert(x => x.SafeGetBinding<VisibleBinding>());

        foreach (var guiModel in SpellsGUIModels)
        {
            guiModel.SafeGetBinding<IProgressBinding>().ProgressChanged += Spell_ProgressChanged;
        }

        SetSpellsVisibility();
    }

    private void Spell_ProgressChanged(object sender, ValueChangedEventArgs<float> e)
    {
        if (e.Value < 1)
        {
            return;
        }

        // With three spells the index goes 0, 1, 2, then wraps back to 0.
        CurrentSpellIndex++;
        if (CurrentSpellIndex >= SpellsGUIModels.Length)
        {
            CurrentSpellIndex = 0;
        }

        SetSpellsVisibility();
    }

    private void SetSpellsVisibility()
    {
        if (SpellsGUIModels.Length == 0)
        {
            return;
        }

        for (int i = 0; i < SpellsVisibleBindings.Length; i++)
        {
            var binding = SpellsVisibleBindings[i];
            binding.Visible = i == CurrentSpellIndex;
        }
    }
}
