/*
 * Builds the orders menu for one character: optional autonomy and attack-move buttons, health,
 * energy and growth bars, a caption, cancel and background items and, when an effect prefab is
 * given, group create/disband, leave and add-member buttons. The constructor first creates the
 * progress bindings and group GUI models and subscribes to the character's model and group events.
 * It then adds the items and runs each Update method once, so the bars and group buttons start in
 * step with the character. Each event handler re-runs the matching Update method, which copies
 * current values into the bindings.
 */
using System;
using UnityEngine;

/// <summary>
/// Generic character menu
/// </summary>
public class GenericCharacterOrdersMenuModel : OrdersMenuModel
{
    /// <summary>
    /// Holds the growth ratio. The growth bar's binding wraps this object, and UpdateGrowth writes
    /// into it.
    /// </summary>
    private SimpleProgress GrowthProgress = new SimpleProgress();

    #region Constuctors and destructors

    /// <summary>
    /// The show flags only decide which items are added. Bindings and event subscriptions are
    /// created either way.
    /// </summary>
    public GenericCharacterOrdersMenuModel(ICharacter character, bool showHealth, bool showEnergy, bool showGrowth,
        bool hasIsAutonomousButton, bool hasAttackMove, CharactersGroupCreator groupCreator, GameObject groupCreationEffectPrefab)
    {
        if (character == null)
        {
            throw new ArgumentNullException("character");
        }

        Character = character;
		GroupCreationEffectPrefab = groupCreationEffectPrefab;
		GroupCreator = groupCreator;

		// IsOn of this model is driven by UpdateGroupButtons from group membership rather than by
		// presses.
		GroupStateGUIModel = new OnOffControlGUIModel();
		GroupStateGUIModel.ToggleOnOffOnAction = false;
		GroupLeaveGUIModel = new BaseControlGUIModel();
		GroupAddMemberGUIModel = new BaseControlGUIModel();

		// Every membership change refreshes the three group buttons. OnDestroy removes this
		// handler.
		character.Group.CharactersGroupChanged += Character_CharactersGroupChanged;

		OnOffControlGUIModel _isAutonomousGUIModel = new OnOffControlGUIModel(new OnOffBinding(Character.AgentAI.IsAutonomous));
        if (hasIsAutonomousButton)
        {
            Add(new OrdersMenuModelItem(CharacterMenuGUIModels.IsAutonomous, _isAutonomousGUIModel));
        }

		if (hasAttackMove)
		{
			// Pressing marks the next move of the current selection as an attack move.
			Add(new SimpleButtonOrdersMenuItem(CharacterMenuGUIModels.AttackMove, AttackMove_Action));
		}

		AnimalModelComponent _aimalModel = Character.CharacterModel;
		// Seeded from current values. UpdateHealth and UpdateEnergy refresh them later.
		HealthProgress = new DetailedProgressBinding(_aimalModel.Health, _aimalModel.MaxHealth);
		EnergyProgress = new DetailedProgressBinding(_aimalModel.Stamina, _aimalModel.MaxStamina);
		// A change to either current or maximum health goes through the same UpdateHealth.
		Character.CharacterModel.HealthChanged += Character_HealthChanged;
		Character.CharacterModel.MaxHealthChanged += Character_MaxHealthChanged;

		GUIModel _healthProgressGUIModel = new GUIModel();
		_healthProgressGUIModel.Bindings.Add (HealthProgress);
		if(showHealth)
		{
        	Add(new OrdersMenuModelItem(CharacterMenuGUIModels.CharacterHealth, _healthProgressGUIModel));
		}

		Character.CharacterModel.StaminaChanged += Character_StaminaChanged;
		Character.CharacterModel.MaxStaminaChanged += Character_MaxStaminaChanged;
		
		GUIModel _energyProgressGUIModel = new GUIModel();
		_energyProgressGUIModel.Bindings.Add (EnergyProgress);
		if(showEnergy)
		{
        	Add(new OrdersMenuModelItem(CharacterMenuGUIModels.CharacterEnergy, _energyProgressGUIModel));
		}

		Character.CharacterModel.GrowthChanged += Character_GrowthChanged;
		ProgressBasedProgressBinding _growthProgressBinding = new ProgressBasedProgressBinding(GrowthProgress);
		GUIModel _growthProgressGUIModel = new GUIModel();
		_growthProgressGUIModel.Bindings.Add( _growthProgressBinding );
		if(showGrowth)
		{
			Add(new OrdersMenuModelItem(CharacterMenuGUIModels.CharacterGrowth, _growthProgressGUIModel));
		}

		string _captionFormat = GameRoot.Instance.Config.OrdersMenuCharactersCaptionFormat;
		Add(new CaptionOrdersMenuItem(character.CharacterModel.characterDisplayName));

		Add(new CancelButtonOrdersMenuItem());

		Add(new OrdersMenuModelItem(CharacterMenuGUIModels.CharacterBackground, new GUIModel()));

		// Group code
		if (GroupCreationEffectPrefab != null)
		{
			// Group buttons are added only with a prefab, though their GUI models are kept updated
			// either way.
			Add(new SimpleButtonOrdersMenuItem(CharacterMenuGUIModels.GroupCreateDisband, GroupCreateDisband_Action, GroupStateGUIModel));
			Add(new SimpleButtonOrdersMenuItem(CharacterMenuGUIModels.GroupLeave, GroupLeave_Action, GroupLeaveGUIModel));
			Add(new SimpleButtonOrdersMenuItem(CharacterMenuGUIModels.GroupAddMember, GroupAddMember_Action, GroupAddMemberGUIModel));
		}

		// Initial sync, since no change event has fired yet.
		UpdateHealth();
		UpdateEnergy();
		UpdateGrowth();
		UpdateGroupButtons();
    }

    #endregion
    
	#region Public properties

	private ICharacter Character { get; set; }
	
	private DetailedProgressBinding HealthProgress { get; set; }

	private DetailedProgressBinding EnergyProgress { get; set; }

	private OnOffControlGUIModel GroupStateGUIModel { get; set; }

	private BaseControlGUIModel GroupLeaveGUIModel { get; set; }

	private BaseControlGUIModel GroupAddMemberGUIModel { get; set; }

	private GameObject GroupCreationEffectPrefab { get; set; }

	private CharactersGroupCreator GroupCreator { get; set; }

	


	#endregion

	#region Event handlers
	
	private void Character_CharactersGroupChanged(object sender, ValueChangingEventArgs<CharactersGroup> e)
	{
		UpdateGroupButtons();
	}

	/// <summary>
	/// Outside a group, spawns the effect and creates a group at the character's position. Inside
	/// one, disbands it. Either way the membership change then arrives through
	/// Character_CharactersGroupChanged.
	/// </summary>
	private void GroupCreateDisband_Action()
	{
		CharactersGroup _group = Character.Group.CharactersGroup;

		if (_group == null)
		{
			// Create the group
			GameObject.Instantiate(GroupCreationEffectPrefab, Character.Position, Quaternion.identity);
			GroupCreator.CreateGroup(Character.Position);
		}
		else
		{
			_group.Disband();
		}
	}

	/// <summary>
	/// Does nothing while the character is in no group.
	/// </summary>
	private void GroupLeave_Action()
	{
		CharactersGroup _group = Character.Group.CharactersGroup;

		if (_group != null)
		{
			_group.RemoveMember(Character);
		}
	}
	
	/// <summary>
	/// Passes the character's current group. UpdateGroupButtons enables this button only while that
	/// group exists.
	/// </summary>
	private void GroupAddMember_Action()
	{
		GroupCreator.AddClosestPossibleMember(Character.Group.CharactersGroup);
	}

    private void AttackMove_Action()
    {
        // The flag is set only when the active control state is a character-selection state.
        // Otherwise the press has no effect.
        CharacterSelectedUserControlState _selectedCharactersControlState = GameRoot.Instance.UserControlState as CharacterSelectedUserControlState;
        if (null != _selectedCharactersControlState)
        {
            _selectedCharactersControlState.IsNextMoveAttackMove = true;
        }
    }

	private void Character_HealthChanged(object sender, ValueChangedEventArgs<float> args)
	{
		UpdateHealth();
	}
	
	private void Character_MaxHealthChanged(object sender, ValueChangedEventArgs<float> args)
	{
		UpdateHealth();
	}
	
	private void Character_StaminaChanged(object sender, ValueChangedEventArgs<float> args)
	{
		UpdateEnergy();
	}
	
	private void Character_MaxStaminaChanged(object sender, ValueChangedEventArgs<float> args)
	{
		UpdateEnergy();
	}

	private void Character_GrowthChanged(object sender, ValueChangedEventArgs<float> args)
	{
		UpdateGrowth();
	}

	#endregion

	#region Private methods

	/// <summary>
	/// One membership flag drives all three buttons. For example, in a group gives create/disband
	/// on plus leave and add-member enabled. With no group, all three turn off.
	/// </summary>
	private void UpdateGroupButtons()
	{
		bool _state = Character.Group.CharactersGroup != null;
		GroupStateGUIModel.IsOn = _state;
		GroupLeaveGUIModel.EnabledBinding.Enabled = _state;
		GroupAddMemberGUIModel.EnabledBinding.Enabled = _state;
	}

	private void UpdateHealth()
	{
		HealthProgress.MaxValue = Character.CharacterModel.MaxHealth;
		HealthProgress.CurrentValue = Character.CharacterModel.Health;
	}

	private void UpdateEnergy()
	{
		EnergyProgress.MaxValue = Character.CharacterModel.MaxStamina;
		EnergyProgress.CurrentValue = Character.CharacterModel.Stamina;
	}

	/// <summary>
	/// The bar shows a ratio from GetGrowthRatio, not a raw value, via the SimpleProgress wrapped
	/// by the growth binding.
	/// </summary>
	private void UpdateGrowth()
	{
		float _growthRatio = Character.CharacterModel.GetGrowthRatio();
		GrowthProgress.ProgressValue = _growthRatio;
	}

	#endregion

	#region Overrided methods
	
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected override void OnDestroy()
	{
		// The base teardown runs before the group handler is removed.
		base.OnDestroy();
		Character.Group.CharactersGroupChanged -= Character_CharactersGroupChanged;

	}

	#endregion


}
