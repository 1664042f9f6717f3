/*
 * Runs a caller-supplied delegate on each action; the constructor rejects a null delegate with
 * ArgumentNullException.
 */
using System;
using UnityEngine;

public class SimpleActionButtonGUIModel : BaseControlGUIModel
{
	public SimpleActionButtonGUIModel(System.Action onAction)
	{
		if(onAction == null)
		{
			throw new System.ArgumentNullException("onAction");
		}
		OnActionDelegate = onAction;
	}

	private System.Action OnActionDelegate
	{
		get;
		set;
	}

	protected override void OnAction()
	{
		if(OnActionDelegate != null)
		{
			OnActionDelegate();
		}
	}
}
