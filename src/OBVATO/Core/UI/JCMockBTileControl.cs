namespace OBVATO.Core.UI
{
	/// <summary>
	/// Placeholder tile of the home page (JCMockBModel).
	/// </summary>
	public class JCMockBTileControl : JCSimpleTileControl
	{
	}
}
