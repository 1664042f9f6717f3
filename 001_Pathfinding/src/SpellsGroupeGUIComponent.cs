/*
 * Locks every spell in the group while any one of them is in progress. A shared flag,
 * AllSpellsEnabled, is wrapped in a condition that Start adds to each spell's technology
 * prerequisites. Casting a spell clears the flag and shows the progress covers. Progress events
 * either advance the covers or, on reaching 1, set the flag again and hide them.
 */
using UnityEngine;

public class SpellsGroupeGUIComponent : MonoBehaviour
{
    public SpellGUIModelComponent[] spells;
    public ProgressCoverControlComponent[] progressCovers;

    private ValueObject<bool> AllSpellsEnabled { get; set; }
    private ICondition SpellsEnabledCondition { get; set; }

    private void Awake()
    {
        AllSpellsEnabled = new ValueObject<bool>(this, true);
        // Starts true so the group does not block any spell until one is cast.
        AllSpellsEnabled.SetByPassReadOnly(true);

        SpellsEnabledCondition = new Condition(AllSpellsEnabled);
    }

    private void Start()
    {
        for (int i = 0; i < spells.Length; i++)
        {
            var prerequisites = GameRoot.Instance.TechnologyPrerequisitesManager.GetPrerequisites(spells[i].technologyName);
            prerequisites.Conditions.Add(SpellsEnabledCondition);

            var spell = spells[i].GetGUIModel();
            spell.SafeGetBinding<IActionBinding>().ActionTaken += Spell_ActionTaken;
            spell.SafeGetBinding<IProgressBinding>().ProgressChanged += Spell_ProgressChanged;

        }

        HideProgressCovers();
    }

    private void Spell_ActionTaken(object sender, ActionBindingEventArgs args)
    {
        AllSpellsEnabled.SetByPassReadOnly(false);
        ShowProgressCovers();
    }

    private void Spell_ProgressChanged(object sender, ValueChangedEventArgs<float> e)
    {
        // Progress from any spell in the group drives all covers: 0.4 only moves the covers, while
        // 1.0 re-enables the whole group.
        if (e.Value >= 1)
        {
            AllSpellsEnabled.SetByPassReadOnly(true);
            HideProgressCovers();
        }
        else
        {
            SetProgressCoversProgress(e.Value);
        }
    }
    private void ShowProgressCovers()
    {
        foreach (var progressCover in progressCovers)
        {
            progressCover.Visible = true;
        }
    }

    private void HideProgressCovers()
    {
        foreach (var progressCover in progressCovers)
        {
            progressCover.Visible = false;
        }
    }

    private void SetProgressCoversProgress(float progress)
    {
        foreach (var progressCover in progressCovers)
        {
            progressCover.SetProgress(progress);
        }
    }
}
