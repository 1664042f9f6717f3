/// <summary>
/// Holds an info window's pages; a single page is wrapped in a one-element array.
/// </summary>
public class InfoWindowData : IInfoWindowData
{
	public InfoWindowData(IInfoWindowPageData page)
	{
		Pages = new IInfoWindowPageData[]{page};
	}
	public InfoWindowData(IInfoWindowPageData[] pages)
	{
		Pages = pages;
	}
	
	public IInfoWindowPageData[] Pages
	{
		get;
		protected set;
	}
}
