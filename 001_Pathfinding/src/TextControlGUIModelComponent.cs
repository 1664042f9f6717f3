/*
 * Once the base control model exists, adds a TextBinding initialised to initialText.
 */
using UnityEngine;

public class TextControlGUIModelComponent : BaseControlGUIModelComponent 
{
	public string initialText;

    private TextBinding TextBinding { set; get; }

    protected override void OnAwake()
    {
		base.OnAwake();
        TextBinding = new TextBinding();
        TextBinding.Text = initialText;
	    GetGUIModel().Bindings.Add(TextBinding);
    }
}
