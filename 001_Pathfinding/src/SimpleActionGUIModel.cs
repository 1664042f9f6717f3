/*
 * Minimal model with only an action binding and an enabled binding, created enabled; unlike
 * BaseControlGUIModel, it has no hover or visibility bindings.
 */
using UnityEngine;

public class SimpleActionGUIModel : GUIModel
{
	public SimpleActionGUIModel()
	{
		ActionBinding = new ActionBinding();
		Bindings.Add(ActionBinding);

		var enabledBinding = new EnabledBinding();
		enabledBinding.Enabled = true;
		EnabledBinding = enabledBinding;
		Bindings.Add(EnabledBinding);
	}

	public ActionBinding ActionBinding
	{
		get;
		protected set;
	}
	public EnabledBinding EnabledBinding
	{
		get;
		protected set;
	}
}
