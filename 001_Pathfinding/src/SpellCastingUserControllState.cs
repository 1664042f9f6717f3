/*
 * Targets and casts a positioned spell at the terrain point under the pointer. The constructor
 * binds the spell, an optional cooldown progress and an optional cost flag, and forwards their
 * changes to the spell casting area. Enter subscribes to action, cancel and point messages, shows
 * the command border and casting area, publishes a spell orders menu and sets a cursor by spell
 * type. Each point change recomputes whether the point lies in some command's range, and each
 * primary action casts there when it does and the optional condition allows it. The state stays
 * active after casting; Exit drops the spell and its subscriptions.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Spell casting user controll state.
/// </summary>
public class SpellCastingUserControllState : IUserControlState {

    /// <summary>
    /// Convenience overload with no cooldown, cost flag or extra condition; the typed null selects
    /// the two-argument constructor.
    /// </summary>
    public SpellCastingUserControllState(IPositionedSpell spell) 
        : this(spell, (Func<ISpell, bool>)null) {
    }
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SpellCastingUserControllState"/> class.
    /// </summary>
    /// <param name="spell">Spell that is getting cast.</param>
    public SpellCastingUserControllState(IPositionedSpell spell, Func<ISpell, bool> castingSpellCondition)
        : this(spell, null, null, castingSpellCondition) {
    }
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SpellCastingUserControllState"/> class.
    /// </summary>
    /// <param name="spell">Spell that is getting cast.</param>
    /// <param name="cooldownState">Spell cooldown state indicator.</param>
    public SpellCastingUserControllState(IPositionedSpell spell, IProgress cooldownState, IValueObject<bool> costPossible, Func<ISpell, bool> castingSpellCondition) {
        // A spell is required; the cooldown, cost flag and condition may each be null.
        if(spell == null) {
            throw new ArgumentNullException("spell");
        }

        Spell = spell;

        CooldownState = cooldownState;
        if(CooldownState != null) {
            // Subscribed at construction, so changes are forwarded even before Enter; Exit
            // detaches them.
            CooldownState.ProgressValueChanged += CooldownState_ProgressValueChanged;
        }


        IsCostPossible = costPossible;
        if(IsCostPossible != null) {
            IsCostPossible.ValueChanged += IsCostPossible_ValueChanged;
        }

        CastingSpellCondition = castingSpellCondition;
    }

    private IPositionedSpell Spell { get; set; }

    private Func<ISpell, bool> CastingSpellCondition { get; set; }

    private IProgress CooldownState { get; set; }
    private IValueObject<bool> IsCostPossible { get; set; }

    /// <summary>
    /// Forwards the cost flag so the casting area can show whether mana is sufficient.
    /// </summary>
    private void IsCostPossible_ValueChanged(object sender, ValueChangedEventArgs<bool> e) {
        Messenger.Broadcast(MessangerMessage.SpellCastingAreaSetIsManaSufficient, new SetValueMessage<bool>(e.Value));
    }

    private void CooldownState_ProgressValueChanged(object sender, ValueChangedEventArgs<float> e) {
        RefreshSpellCooldownProgress(e.Value);
    }

    #region IUserControlState implementation

    public void Enter() {
        Messenger.AddListener<PerformActionMessage>(MessangerMessage.PerformAction, PerformAction);
        Messenger.AddListener<PerformActionMessage>(MessangerMessage.PerformSecondaryAction, PerformSecondaryAction);
        Messenger.AddListener<CancelActionMessage>(MessangerMessage.CancelAction, CancelAction);
        Messenger.AddListener<PointChangedMessage>(MessangerMessage.TerrainPointChanged, PointChanged);
        
        Messenger.Broadcast(MessangerMessage.CommandBorderSetState, new SetStateMessage<bool>(true));
        // Without a cost flag the spell is treated as affordable.
        var isCostPossible = IsCostPossible != null ? IsCostPossible.Value : true;
        Messenger.Broadcast(MessangerMessage.SpellCastingAreaSetIsManaSufficient, new SetValueMessage<bool>(isCostPossible));

        var spellOrdersMenuModel = new SpellOrdersMenuModel(Spell);
        IOrdersMenuModelProvider ordersMenuModelProvider = new OrdersMenuModelProvider(null, spellOrdersMenuModel);
        Messenger.Broadcast(MessangerMessage.OrdersMenuModelProviderChanged, new ValueChangedMessage<IOrdersMenuModelProvider>(ordersMenuModelProvider));

        var rangeSpell = Spell as IRangedSpell;
        // Spell is already an IPositionedSpell, so every non-ranged spell takes the second branch
        // and shows the area with range 0.
        var positionedSpell = Spell as IPositionedSpell;
        if(rangeSpell != null) {
            Messenger.Broadcast(MessangerMessage.SpellCastingAreaSetState, new SetStateMessage<bool>(true));
            RefreshRangeIndicator(rangeSpell.Range);
        } else if(positionedSpell != null) {
            Messenger.Broadcast(MessangerMessage.SpellCastingAreaSetState, new SetStateMessage<bool>(true));
            RefreshRangeIndicator(0.0f);
        }

        // Offensive spells get the attack cursor, Deffensive spells the support cursor, and any
        // other type the normal cursor.
        if(Spell.SpellType == SpellType.Offensive) {
            GameRoot.Instance.CursorsManager.SetCursor(GameCursor.SpellAttack);
        } else if(Spell.SpellType == SpellType.Deffensive) {
            GameRoot.Instance.CursorsManager.SetCursor(GameCursor.SpellSupport);
        } else {
            GameRoot.Instance.CursorsManager.SetCursor(GameCursor.Normal);
        }

        // Feeds a point message built from the current point, so the area's validity is correct
        // before the pointer moves.
        var currentPoint = GameRoot.Instance.CurrentPoint;
        var isPointAvailable = GameRoot.Instance.IsPointAvailable;
        var message = new PointChangedMessage(currentPoint, isPointAvailable);
        PointChanged(message);

        // Without a cooldown the progress is shown as 1.
        RefreshSpellCooldownProgress(CooldownState != null ? CooldownState.ProgressValue :  1);
    }

    /// <summary>
    /// Clears the spell and detaches the cooldown and cost handlers before removing listeners;
    /// afterwards Spell is null, so this instance cannot be entered again.
    /// </summary>
    public void Exit() {
        Spell = null;
        CastingSpellCondition = null;

        if(CooldownState != null) {
            CooldownState.ProgressValueChanged -= CooldownState_ProgressValueChanged;
            CooldownState = null;
        }

        if(IsCostPossible != null) {
            IsCostPossible.ValueChanged -= IsCostPossible_ValueChanged;
            IsCostPossible = null;
        }

        Messenger.Broadcast(MessangerMessage.OrdersMenuModelProviderChanged, new ValueChangedMessage<IOrdersMenuModelProvider>(null));
        Messenger.RemoveListener<PerformActionMessage>(MessangerMessage.PerformAction, PerformAction);
        Messenger.RemoveListener<PerformActionMessage>(MessangerMessage.PerformSecondaryAction, PerformSecondaryAction);
        Messenger.RemoveListener<CancelActionMessage>(MessangerMessage.CancelAction, CancelAction);
        Messenger.RemoveListener<PointChangedMessage>(MessangerMessage.TerrainPointChanged, PointChanged);
        Messenger.Broadcast(MessangerMessage.CommandBorderSetState, new SetStateMessage<bool>(false));
        Messenger.Broadcast(MessangerMessage.SpellCastingAreaSetState, new SetStateMessage<bool>(false));
    }

    /// <summary>
    /// Refreshes the state of the range indicator.
    /// </summary>
    /// <param name="range">Range of the spell.</param>
    private void RefreshRangeIndicator(float range) {
        Messenger.Broadcast(MessangerMessage.SpellCastingAreaSetRange, new SetValueMessage<float>(range));
    }

    /// <summary>
    /// Refreshes the spell cooldown progress.
    /// </summary>
    /// <param name="progress">Progress of the spell cooldown.</param>
    private void RefreshSpellCooldownProgress(float progress) {
        Messenger.Broadcast(MessangerMessage.SpellCastingAreaSetProgress, new SetValueMessage<float>(progress));
    }

    /// <summary>
    /// Casts only where IsPointValidForCasting holds and the optional condition accepts the spell.
    /// On success the cast position is the current terrain point, SpellCasted is broadcast, and the
    /// state stays active for further casts.
    /// </summary>
    private void PerformAction(PerformActionMessage message) {
        if(!IsPointValidForCasting()) {
            return;
        }

        if(CastingSpellCondition != null && !CastingSpellCondition(Spell)) {
            return;
        }

        Spell.CastPosition = GameRoot.Instance.CurrentPoint;
        Spell.Cast();
        Messenger.Broadcast(MessangerMessage.SpellCasted, new SpellCastedMessage(Spell));
    }

    private void PerformSecondaryAction(PerformActionMessage message) {
        // The secondary action goes through the input manager's cancel, which ends in
        // CancelAction.
        GameRoot.Instance.InputManager.InitiateCancelAction();
    }

    private void CancelAction(CancelActionMessage message){
        GameRoot.Instance.UserControlState = null;
    }

    /// <summary>
    /// The message contents are ignored; validity is recomputed from GameRoot's current point.
    /// </summary>
    private void PointChanged(PointChangedMessage message) {
        var inCommand = IsPointValidForCasting();
        Messenger.Broadcast(MessangerMessage.SpellCastingAreaSetValidity, new SetValueMessage<bool>(inCommand));
    }

    /// <summary>
    /// Determines whether this instance is point valid for casting.
    /// </summary>
    /// <returns><c>true</c> if this instance is point valid for casting; otherwise, <c>false</c>.</returns>
    private bool IsPointValidForCasting() {
        // True only when the current point is available and lies in the range of at least one
        // command; with no commands it stays false, so nothing can be cast.
        var result = false;
        if(GameRoot.Instance.IsPointAvailable) {
            var commands = GameRoot.Instance.StructuresCollection.GetCommands();
            if(commands.Length > 0) {
                foreach(var command in commands) {
                    if(command.IsPointInRange(GameRoot.Instance.CurrentPoint)) {
                        result = true;
                        break;
                    }
                }
            }
        }
        return result;
    }

    #endregion
}
