/*
 * Base for button-like GUI models. The constructor puts an action binding and enabled, hovered and
 * visible state bindings into the shared Bindings list. It routes the action binding's three
 * delegates through private wrappers to protected virtual hooks that subclasses override.
 */
using System;
using UnityEngine;

public class BaseControlGUIModel : GUIModel
{
	public BaseControlGUIModel()
	{
		// The private wrappers are passed here, so subclasses change behaviour only through the
		// On* overrides.
		ActionBinding = new DelegatedActionBinding(Action, ActionCondition, ActionTakenEnded);
		Bindings.Add(ActionBinding);
		
		EnabledBinding = new EnabledBinding {Enabled = true};
		Bindings.Add(EnabledBinding);

		HoveredBinding = new HoveredBinding {Hovered = false};
		Bindings.Add(HoveredBinding);

		VisibleBinding = new VisibleBinding {Visible = true};
		Bindings.Add(VisibleBinding);
	}

	public EnabledBinding EnabledBinding
	{
		get;
		protected set;
	}
	public VisibleBinding VisibleBinding
	{
		get;
		protected set;
	}
	public HoveredBinding HoveredBinding
	{
		get;
		protected set;
	}
	public IActionBinding ActionBinding
	{
		get;
		protected set;
	}

	private void Action()
	{
		OnAction();
	}
	protected virtual void OnAction()
	{
		// NO OP
	}

	private void ActionTakenEnded()
	{
		OnActionTakenEnded();
	}
	protected virtual void OnActionTakenEnded()
	{
		// NO OP
	}

	private bool ActionCondition()
	{
		return OnActionCondition();
	}
	protected virtual bool OnActionCondition()
	{
		return true;
	}
}
