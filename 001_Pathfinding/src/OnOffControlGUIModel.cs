/*
 * Control whose on/off state lives in an OnOffBinding, either passed in or created, and added to
 * Bindings. Each action flips the state while ToggleOnOffOnAction is true, which the constructor
 * sets.
 */
using UnityEngine;
using System;

public class OnOffControlGUIModel : BaseControlGUIModel
{
	public OnOffControlGUIModel() : this(new OnOffBinding())
	{
	}
	public OnOffControlGUIModel(OnOffBinding onOffBinding)
	{
		ToggleOnOffOnAction = true;

		if(onOffBinding == null)
		{
			throw new System.ArgumentNullException("onOffBinding");
		}
		OnOffBinding = onOffBinding;
		Bindings.Add(onOffBinding);
	}

	public bool IsOn
	{
		get
		{
			return OnOffBinding.IsOn;
		}
		set
		{
			OnOffBinding.IsOn = value;
		}
	}

	public OnOffBinding OnOffBinding
	{
		get;
		set;
	}
	public bool ToggleOnOffOnAction
	{
		get;
		set;
	}

	protected override void OnAction()
	{
		bool isOn = true;
		if(ToggleOnOffOnAction)
		{
			// XOR with true flips the value: false becomes true, and true becomes false.
			OnOffBinding.IsOn ^= isOn;
		}

		base.OnAction();
	}
}
