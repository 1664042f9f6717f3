/// <summary>
/// Holds one info window page's text and image material, read-only to outside callers.
/// </summary>
public class InfoWindowPageData : IInfoWindowPageData
{
	public InfoWindowPageData(string text, UnityEngine.Material image)
	{
		Text = text;
		Image = image;
	}

	public string Text
	{
		get;
		protected set;
	}
	public UnityEngine.Material Image
	{
		get;
		protected set;
	}
}
