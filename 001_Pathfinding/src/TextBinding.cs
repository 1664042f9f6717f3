/// <summary>
/// Holds text that starts empty and raises TextChanged only when a new value differs from the
/// current one by string equality.
/// </summary>
public class TextBinding : ITextBinding
{
	private string text = string.Empty;

	public TextBinding()
	{
		// NO OP
	}

	#region ITextBinding
	public event System.EventHandler<ValueChangedEventArgs<string>> TextChanged;

	public string Text
	{
		get
		{
			return text;
		}
		set
		{
			if(value == text)
			{
				return;
			}

			text = value;
			if(TextChanged != null)
			{
				TextChanged(this, new ValueChangedEventArgs<string>(text));
			}
		}
	}
	#endregion
}
