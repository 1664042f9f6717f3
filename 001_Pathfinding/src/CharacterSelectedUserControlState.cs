/*
 * Keeps one character selected and turns the player's clicks into orders for it and its group. The
 * constructor checks the character. Enter subscribes to the action and cancel messages, sets the
 * cursor and broadcasts the selected object and its orders menu. When built with an attack order,
 * Enter also registers a per-tick task that raycasts under the mouse to pick an attack target and
 * a cursor. PerformAction reads that target: it orders an attack on the target, or otherwise a
 * move or attack-move to the current cell. Exit undoes what Enter did, so each Enter must be
 * paired with an Exit. A cancel, or the character losing selectability, replaces this state with a
 * DefaultUserControlState.
 */
using UnityEngine;
using System;

/// <summary>
/// Represents state of controling a character.
/// </summary>
public class CharacterSelectedUserControlState : IUserControlState
{
	#region Constructors
	/// <summary>
	/// Throws ArgumentNullException for a null character, and GameException if it is destroyed or
	/// IsSelectable.Value is false. canGetOrders gates both the cursor task and PerformAction.
	/// hasAttackOrder decides whether Enter registers the cursor task.
	/// </summary>
	public CharacterSelectedUserControlState(ICharacter character, bool canGetOrders, bool hasAttackOrder)
	{
		if (character == null)
		{
			throw new ArgumentNullException("character");
		}
		this.Character = character;
		if (character.IsDestroyed)
		{
			throw new GameException("character is destroyed");
		}
		if (!character.IsSelectable.Value)
		{
			throw new GameException("character is not selectable");
		}

		this.HasAttackOrder = hasAttackOrder;
		this.CanGetOrders = canGetOrders;
	}
	#endregion

	#region Properties
	/// <summary>
	/// Set from outside, this makes the next order an attack-move, as if the attack-move control
	/// were held. PerformAction clears it after an attack-target order or after the cell branch;
	/// its early returns leave it set.
	/// </summary>
	public bool IsNextMoveAttackMove { get; set; }
	
	public ICharacter Character { get; protected set; }

	private IOrdersMenuModelProvider OrdersMenuModelProvider { get; set; }

	/// <summary>
	/// Null if isn't playing.
	/// </summary>
	private ISoundData LastVoiceSoundData { get; set; }

	private bool HasAttackOrder { get; set; }

	private bool CanGetOrders { get; set; }

	/// <summary>
	/// Rewritten on each tick of UpdateChangeCursorTask and read by PerformAction. If the cursor
	/// task was never registered (HasAttackOrder false), it stays null, so every click takes the
	/// move-to-cell path.
	/// </summary>
	private IAttackTarget TargetedAttackTarget { get; set; }

	private int CharactersLayer { get; set; }

	private DelegatedTask ChangeCursorTask { get; set; }

	/// <summary>
	/// Holds the last cursor passed to the cursors manager, so SetCursor is called only when the
	/// chosen cursor changes.
	/// </summary>
	private GameCursor CurrentCursor { get; set; }
	#endregion

	#region IUserControlState implementation
	public void Enter()
	{
		Messenger.AddListener<PerformActionMessage>(
			MessangerMessage.PerformAction,
			PerformAction);
		Messenger.AddListener<PerformActionMessage>(
			MessangerMessage.PerformSecondaryAction,
			PerformSecondaryAction);
		Messenger.AddListener<CancelActionMessage>(
			MessangerMessage.CancelAction,
			CancelAction);

		// The cursor is set only once GameRoot is initialized; otherwise CurrentCursor keeps its
		// default until the cursor task changes it.
		if (GameRoot.Instance.IsInitialized)
		{
			GameRoot.Instance.CursorsManager.SetCursor(GameCursor.Walk);
			CurrentCursor = GameCursor.Walk;
		}

		Messenger.Broadcast(MessangerMessage.TargetedCellIndicatorState, new SetStateMessage<bool>(true));
		Messenger.Broadcast(MessangerMessage.SetHUDState, new SetStateMessage<HUDState>(HUDState.Normal));

		// Create menu
		this.OrdersMenuModelProvider = GetOrdersMenuModelProvider(Character);
		Messenger.Broadcast(
			MessangerMessage.SelectedObjectChanged,
			new ValueChangedMessage<GameObject>(Character.AgentRoot));
		Messenger.Broadcast(
			MessangerMessage.OrdersMenuModelProviderChanged,
			new ValueChangedMessage<IOrdersMenuModelProvider>(OrdersMenuModelProvider));

		// Subscribes so that losing selectability leaves this state; Exit removes the same
		// handler.
		Character.IsSelectable.ValueChanged += IsSelectable_ValueChanged;

		ISoundInfo voices = Character.CharacterModel.CharacterSelectedSoundInfo;
		if (voices != null)
		{
			// LastVoiceSoundData is shared with the order voice in PerformAction, so a new voice
			// starts only when no earlier one is still alive. This stops selection and order
			// voices from overlapping.
			if (LastVoiceSoundData == null || LastVoiceSoundData.IsDestroyed)
			{
				LastVoiceSoundData = GameRoot.Instance.SoundManager.PlaySound(voices);
			}
		}

		if (HasAttackOrder)
		{
			// Registered only with an attack order. Exit removes it from the task manager.
			ChangeCursorTask = new DelegatedTask(UpdateChangeCursorTask, null);
			GameRoot.Instance.TaskManager.Add(ChangeCursorTask);
		}
	}

	public void Exit()
	{
		// Reverses Enter: the handler is removed and null is broadcast for the orders menu and the
		// selected object. The message listeners are removed and the cell indicator is switched
		// off.
		Character.IsSelectable.ValueChanged -= IsSelectable_ValueChanged;

		// Hide menu
		Messenger.Broadcast(
			MessangerMessage.OrdersMenuModelProviderChanged,
			new ValueChangedMessage<IOrdersMenuModelProvider>(null));
		Messenger.Broadcast(
			MessangerMessage.SelectedObjectChanged,
			new ValueChangedMessage<GameObject>(null));

		Messenger.RemoveListener<PerformActionMessage>(
			MessangerMessage.PerformAction,
			PerformAction);
		Messenger.RemoveListener<PerformActionMessage>(
			MessangerMessage.PerformSecondaryAction,
			PerformSecondaryAction);
		Messenger.RemoveListener<CancelActionMessage>(
			MessangerMessage.CancelAction,
			CancelAction);

		Messenger.Broadcast(MessangerMessage.TargetedCellIndicatorState, new SetStateMessage<bool>(false));

		// ChangeCursorTask is null when the state was built without an attack order, so there is
		// nothing to remove.
		if (ChangeCursorTask != null)
		{
			GameRoot.Instance.TaskManager.Remove(ChangeCursorTask);
		}
	}
	#endregion

	#region Methods
	/// <summary>
	/// Runs each tick and always returns Continue, so only Exit stops it. When CanGetOrders is
	/// false or there is no main camera, it returns early and leaves TargetedAttackTarget and the
	/// cursor as they were.
	/// </summary>
	private TaskResult UpdateChangeCursorTask(float dTime)
	{
		if (!CanGetOrders)
		{
			return TaskResult.Continue;
		}

		Camera mainCamera = GameRoot.Instance.CameraManager.MainCamera.Value;
		if (mainCamera == null)
		{
			return TaskResult.Continue;
		}

		bool foundAttackTarget = false;
		// Cleared on every tick that reaches the raycast, so a target the mouse has left is not
		// kept.
		TargetedAttackTarget = null;
		bool forceAttackMove = IsNextMoveAttackMove || GameRoot.Instance.ControlsManager.IsAttackMovePressed();

		Vector3 mousePosition = Input.mousePosition;
		Ray ray = mainCamera.ScreenPointToRay(mousePosition);
		RaycastHit raycastHit;
		// Casts with unlimited distance, but only against the configured selecting layer mask.
		bool isHit = Physics.Raycast(ray, out raycastHit, Mathf.Infinity, GameRoot.Instance.Config.SelectingLayerMask);
		if (isHit)
		{
			// Find root game object
			IAttackTargetComponent attackTargetComponent =
				ObjectUtils.FindComponentUp<IAttackTargetComponent>(raycastHit.collider.transform);

			// Accepts the hit only if an IAttackTargetComponent is found above the collider and
			// its target is available. A character target must also be alive and not destroyed,
			// with a relation of Threat or Prey. Any other kind of target is accepted as is.
			if (attackTargetComponent != null && attackTargetComponent.AttackTarget != null &&
				attackTargetComponent.AttackTarget.IsAvailable)
			{
				IAttackTarget at = attackTargetComponent.AttackTarget;

				// Check relation if it's character
				ICharacter c = at.Object as ICharacter;
				if (c != null)
				{
					CharactersRelation relation = GameRoot.Instance.CharactersRelationsManager.GetRelation(Character, c);
					if (c != null && !c.IsDestroyed && !c.CharacterModel.IsDead)
					{
						if (relation == CharactersRelation.Threat || relation == CharactersRelation.Prey)
						{
							foundAttackTarget = true;
							TargetedAttackTarget = at;
						}
					}
				}
				else
				{
					foundAttackTarget = true;
					TargetedAttackTarget = at;
				}
			}
		}

		IAttackAI attackAI = Character.AgentAI as IAttackAI;
		bool isAttackAble = attackAI != null ? attackAI.CanAttackEnemies : false;
		// The character counts as able to attack if its AI can attack enemies or it is a group
		// member.
		isAttackAble |= Character.Group.IsGroupMember;

		GameCursor gameCursor = CurrentCursor;
		// Example: with attack-move not forced and a target found, the cursor is Attack; if the
		// character also cannot attack, the next check turns it into AttackImpossible. Forced with
		// a target but unable to attack gives AttackMoveImpossible. Forced with no target stays
		// AttackMove.
		if (forceAttackMove)
		{
			gameCursor = GameCursor.AttackMove;
		}
		else if (foundAttackTarget)
		{
			gameCursor = GameCursor.Attack;
		}
		else
		{
			gameCursor = GameCursor.Walk;
		}

		if (!forceAttackMove && !isAttackAble && foundAttackTarget)
		{
			gameCursor = GameCursor.AttackImpossible;
		}

		if (forceAttackMove && !isAttackAble && forceAttackMove && foundAttackTarget)
		{
			gameCursor = GameCursor.AttackMoveImpossible;
		}

		if (CurrentCursor != gameCursor)
		{
			CurrentCursor = gameCursor;
			GameRoot.Instance.CursorsManager.SetCursor(gameCursor);
		}

		// Broadcast every tick: the targeted-cell indicator is hidden while hovering an attack
		// target and shown otherwise.
		if (foundAttackTarget)
		{
			Messenger.Broadcast(MessangerMessage.TargetedCellIndicatorState, new SetStateMessage<bool>(false));
		}
		else
		{
			Messenger.Broadcast(MessangerMessage.TargetedCellIndicatorState, new SetStateMessage<bool>(true));
		}

		return TaskResult.Continue;
	}

	/// <summary>
	/// Ignored when CanGetOrders is false or when the current behavior is not interruptible by the
	/// player. Otherwise a valid hovered target takes precedence over the cell under the cursor.
	/// </summary>
	private void PerformAction(PerformActionMessage message)
	{
		if (!CanGetOrders)
		{
			return;
		}

		IAgentAI agentAI = Character.AgentAI;

		// Check if this agent can receive player's orders
		if (agentAI.Behavior != null && !agentAI.Behavior.InterruptableByPlayer)
		{
			return;
		}

		CharactersGroup group = Character.Group.CharactersGroup;
		bool forceAttackMove = IsNextMoveAttackMove || GameRoot.Instance.ControlsManager.IsAttackMovePressed();
		IAttackAI attackAI = Character.AgentAI as IAttackAI;
		bool isAttackAble = attackAI != null ? attackAI.CanAttackEnemies : false;
		isAttackAble |= Character.Group.IsGroupMember;

		// Check if targeted attack target
		if (TargetedAttackTarget != null && TargetedAttackTarget.IsAvailable)
		{
			if (isAttackAble)
			{
				// A forced attack-move uses AttackTargetMoveBehavior; otherwise
				// ChaseAttackBehavior is used. Group members get the same target, but only the
				// leader's behavior is marked PlayerOrder.
				if (forceAttackMove)
				{
					AttackTargetMoveBehavior behavior =
						new AttackTargetMoveBehavior(agentAI, TargetedAttackTarget, false, true, agentAI.IsAutonomous.Value);
					behavior.PlayerOrder = true;

					agentAI.Behavior = behavior;

					// Order group members
					if (group != null)
					{
						// The selected character is made the group leader before the members
						// receive their behaviors.
						group.SetLeader(agentAI.Character);

						group.ForeachMember(false, delegate(ICharacter obj)
						{
							AttackTargetMoveBehavior b =
								new AttackTargetMoveBehavior(obj.AgentAI, TargetedAttackTarget, false, true, agentAI.IsAutonomous.Value);

							obj.AgentAI.Behavior = b;
						});
					}
				}
				else
				{
					// Chase and attack behavior
					ChaseAttackBehavior behavior =
						new ChaseAttackBehavior(Character.AgentAI, TargetedAttackTarget, false, true, agentAI.IsAutonomous.Value);
					behavior.PlayerOrder = true;

					Character.AgentAI.Behavior = behavior;

					// Order group members
					if (group != null)
					{
						group.SetLeader(agentAI.Character);

						group.ForeachMember(false, delegate(ICharacter obj)
						{
							ChaseAttackBehavior b =
								new ChaseAttackBehavior(obj.AgentAI, TargetedAttackTarget, false, true, agentAI.IsAutonomous.Value);

							obj.AgentAI.Behavior = b;
						});
					}
				}
			}

			if (isAttackAble)
			{
				SoundInfo voices = new SoundInfo(SoundName.OrderAttack, true);
				voices.IgnoreTimeScale = true;
				GameRoot.Instance.SoundManager.PlaySound(voices);
			}

			IsNextMoveAttackMove = false;
			return;
		}

		// The cell path needs an available current cell. An unwalkable cell plays the error sound
		// and orders nothing.
		if (!GameRoot.Instance.IsCellAvailable)
		{
			return;
		}

		if (!GameRoot.Instance.MovementGrid.IsWalkable(GameRoot.Instance.CurrentCell))
		{
			SoundInfo voices = new SoundInfo(SoundName.OrderError, true);
			voices.IgnoreTimeScale = true;
			GameRoot.Instance.SoundManager.PlaySound(voices);
			return;
		}

		Vector3 cellCenter;
		// If the cell center cannot be found, nothing is ordered, but the attack-move flag is
		// still cleared.
		if (GameRoot.Instance.TerrainGrid.GetCellCenterPoint(GameRoot.Instance.CurrentCell, out cellCenter))
		{
			if (forceAttackMove)
			{
				AttackMoveBehavior behavior = new AttackMoveBehavior(agentAI, new Vector3Wrapper(cellCenter), false, false, true);
				behavior.PlayerOrder = true;
				behavior.SuccessfulDistanceFromTarget = 0.2f;

				agentAI.Behavior = behavior;

				// Order group members
				if (group != null)
				{
					group.SetLeader(agentAI.Character);

					group.ForeachMember(false, delegate(ICharacter obj)
					{
						Vector3 finishPosition;
						// Each member gets its own formation position, worked out from the clicked
						// cell center, rather than the leader's point.
						group.CalculatePositionInFormationWorld(cellCenter, obj, out finishPosition);

						AttackMoveBehavior b = new AttackMoveBehavior(obj.AgentAI, new Vector3Wrapper(finishPosition), false, false, true);
						b.SuccessfulDistanceFromTarget = 0.2f;

						obj.AgentAI.Behavior = b;
					});
				}
			}
			else
			{
				GoToBehavior behavior = new GoToBehavior(agentAI, new Vector3Wrapper(cellCenter), false, true);
				behavior.PlayerOrder = true;
				behavior.SuccessfulDistanceFromTarget = 0.2f;

				agentAI.Behavior = behavior;

				// Order group members
				if (group != null)
				{
					group.SetLeader(agentAI.Character);

					group.ForeachMember(false, delegate(ICharacter obj)
					{
						Vector3 finishPosition;
						group.CalculatePositionInFormationWorld(cellCenter, obj, out finishPosition);

						GoToBehavior b = new GoToBehavior(obj.AgentAI, new Vector3Wrapper(finishPosition), false, true);
						b.SuccessfulDistanceFromTarget = 0.2f;

						obj.AgentAI.Behavior = b;
					});
				}
			}

			// Play voice
			ISoundInfo voices = Character.CharacterModel.CharacterOrderedSoundInfo;
			// The order voice follows the same rule as the selection voice: it starts only when
			// the last voice is gone.
			if (voices != null)
			{
				if (LastVoiceSoundData == null || LastVoiceSoundData.IsDestroyed)
				{
					LastVoiceSoundData = GameRoot.Instance.SoundManager.PlaySound(voices);
				}
			}

			// Spawns the movement target marker at the cell center the character was ordered to.
			Messenger.Broadcast(
				MessangerMessage.SpawnMovementTargetIndicator,
				new SpawnMovementTargetIndicatorMessage(cellCenter));
		}

		IsNextMoveAttackMove = false;
	}

	private void IsSelectable_ValueChanged(object sender, ValueChangedEventArgs<bool> args)
	{
		// Only a change to false acts, and it replaces the control state with the default one.
		if(!args.Value)
		{
			GameRoot.Instance.UserControlState = new DefaultUserControlState();
		}
	}

	private void PerformSecondaryAction(PerformActionMessage message)
	{
		// Leaves through the input manager's cancel request instead of switching the state
		// directly.
		GameRoot.Instance.InputManager.InitiateCancelAction();
	}
	
	private void CancelAction(CancelActionMessage message)
	{
		GameRoot.Instance.UserControlState = new DefaultUserControlState();
	}

	/// <summary>
	/// Searches upward from the character's AgentRoot transform for an
	/// OrdersMenuModelProviderComponent. It returns null when none is found, and Enter broadcasts
	/// that null as is.
	/// </summary>
	private IOrdersMenuModelProvider GetOrdersMenuModelProvider(ICharacter character)
	{
		IOrdersMenuModelProvider modelProvider = null;
		var ordersModelProvider = ObjectUtils.FindComponentUp<OrdersMenuModelProviderComponent>(character.AgentRoot.transform);
		if (ordersModelProvider != null)
		{
			modelProvider = ordersModelProvider.OrdersMenuModelProvider;
		}

		return modelProvider;
	}
	#endregion
}
