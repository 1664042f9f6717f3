/*
 * Drives one spell button. A cooldown progress state supplies the GUI model. When that state fires
 * its action, the component builds a spell of the configured range type. A spell that implements
 * IPositionedSpell hands control to a spell-casting user control state, which asks this component
 * whether the cast is allowed. Any other spell is cast at once. When the spell reports that it was
 * cast, the cooldown starts and each cost is paid.
 */
using UnityEngine;
using System;
using System.Linq;

public class SpellGUIModelComponent : GUIModelComponent
{
    public enum SpellRangeType
    {
        Positioned,
        Ranged,
        Global,
    }

    /// <summary>
    /// Cooldown length, advanced by Time.deltaTime in Update.
    /// </summary>
    public float spellCooldown = 2.0f;
    public TechnologyName technologyName;
    public SpellsGUIModels registerSpellGUIModel = SpellsGUIModels.undefined;
    public SpellRangeType spellRangeType;
    public SpellType spellType;
    public GameObject spellePrefab;

    public TechnologyConditionTimeBasedProgressState CooldownState { get; set; }
    private ISpell CurrentSpell { get; set; }
    private ICost[] SpellCosts { get; set; }
    private IValueObject<bool> IsCostPossible { get; set; }

    protected override void OnAwake()
    {
        if (spellePrefab == null)
            throw new ArgumentNullException("spellePrefab");

        // The cooldown is started explicitly in Spell_Casted, only after a cast.
        CooldownState = new TechnologyConditionTimeBasedProgressState(technologyName, spellCooldown);
        CooldownState.IsStartManual = true;
        CooldownState.Action += SpellState_Action;
        // Must be assigned before base.OnAwake, which registers it.
        GUIModel = CooldownState.GetGUIModel();

        // With no registerName set, the spell enum's name is used unless the enum is undefined.
        if (string.IsNullOrEmpty(registerName) && registerSpellGUIModel != SpellsGUIModels.undefined)
            registerName = registerSpellGUIModel.ToString();

        base.OnAwake();
    }

    protected override void OnStart()
    {
        base.OnStart();

        // Costs are read from the technology's prerequisites. With no prerequisites, or with
        // FindCosts returning null, the spell has no costs and IsCostPossible is a value fixed to
        // true.
        TechnologyPrerequisites tp = GameRoot.Instance.TechnologyPrerequisitesManager.GetPrerequisites(technologyName);
        if (tp != null)
        {
            SpellCosts = tp.FindCosts();
        }
        if (SpellCosts == null)
        {
            SpellCosts = new ICost[0];

            ValueObject<bool> valueObject = new ValueObject<bool>(null, true);
            valueObject.SetByPassReadOnly(true);
            IsCostPossible = valueObject;
        }
        else
        {
            // Builds a postfix-style description of the cost indices followed by one fewer "*"
            // token. For example, 3 costs give "0 1 2 * * ".
            string operationDesctiption = string.Empty;
            for (int i = 0; i < SpellCosts.Length; i++)
                operationDesctiption += i + " ";

            for (int i = 0; i < SpellCosts.Length - 1; i++)
                operationDesctiption += "* ";

            // Each cost is read as a condition, and its IsFulfilled value feeds the combined
            // check.
            IValueObject<bool>[] conditions = SpellCosts.Convert<ICondition, IValueObject<bool>>(x => x.IsFulfilled);
            IsCostPossible = new BoleanLogicValueObject(null, conditions, operationDesctiption);
        }
    }

    private void Update()
    {
        // The cooldown only advances while this component updates.
        CooldownState.Update(Time.deltaTime);
    }

    private void SpellState_Action(object sender, EventArgs args)
    {
        // The previous spell is detached so that a later cast of it no longer starts the cooldown
        // or pays the costs.
        if (CurrentSpell != null)
        {
            CurrentSpell.Casted -= Spell_Casted;
            CurrentSpell = null;
        }

        switch (spellRangeType)
        {
            case SpellRangeType.Positioned:
                CurrentSpell = new PositionedSpell(spellePrefab, technologyName, spellType);
                break;
            case SpellRangeType.Ranged:
                CurrentSpell = new RangedSpell(spellePrefab, technologyName, spellType);
                break;
            case SpellRangeType.Global:
                CurrentSpell = new Spell(spellePrefab, technologyName, spellType);
                break;
            default:
                throw new NotImplementedException();
        }

        CurrentSpell.Casted += Spell_Casted;

        if (CurrentSpell is IPositionedSpell)
        {
            // The callback allows a cast only for the spell created here, only when every cost is
            // fulfilled, and only while the cooldown is not running.
            GameRoot.Instance.UserControlState = new SpellCastingUserControllState(CurrentSpell as IPositionedSpell, CooldownState, IsCostPossible,
                arg =>
                {
                    if (arg != CurrentSpell)
                        throw new GameException("Should not be here, spell changed but asking if it can be casted!");

                    foreach (ICost cost in SpellCosts)
                    {
                        if (!cost.IsFulfilled.Value)
                            return false;
                    }

                    return !CooldownState.IsRunning.Value;
                });
        }
        else
        {
            // Non-positioned spells are cast immediately. Costs are paid through the Casted event,
            // not here.
            CurrentSpell.Cast();
        }
    }

    /// <summary>
    /// Runs on the Casted event: it starts the cooldown first and then pays every cost in array
    /// order.
    /// </summary>
    private void Spell_Casted(object sender, EventArgs args)
    {
        CooldownState.Start();
        foreach (ICost cost in SpellCosts)
        {
            cost.Pay();
        }
    }
}
