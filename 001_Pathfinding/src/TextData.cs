/// <summary>
/// Key and text pair, read from XML by the text loader.
/// </summary>
public class TextData
{
	public TextData ()
	{
	}

	public TextData (string key, string text)
	{
		this.Key = key;
		this.Text = text;
	}

	public string Key {
		get;
		set;
	}

	public string Text {
		get;
		set;
	}
}
