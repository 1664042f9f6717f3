/// <summary>
/// Model exposing a single text binding; its Text property reads and writes that binding, so
/// changes raise TextChanged.
/// </summary>
public class TextGUIModel : GUIModel
{
	public TextGUIModel()
	{
		TextBinding = new TextBinding();
		Bindings.Add(TextBinding);
	}
	public TextGUIModel(string text)
		: this()
	{
		TextBinding.Text = text;
	}

	public string Text
	{
		get
		{
			return TextBinding.Text;
		}
		set
		{
			TextBinding.Text = value;
		}
	}

	private TextBinding TextBinding
	{
		get; 
		set;
	}
}
