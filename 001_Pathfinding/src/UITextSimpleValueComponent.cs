/*
 * Adapts a UI Text as a simple value: reading returns its text, and writing stores
 * value.ToString(), or null for a null value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextSimpleValueComponent : ISimpleValueComponent
{
    public Text textObject;

    protected override object OnGetValue()
    {
        return this.textObject.text;
    }

    protected override void OnSetValue(object value)
    {
        this.textObject.text = value != null ? value.ToString() : null;
    }
}
