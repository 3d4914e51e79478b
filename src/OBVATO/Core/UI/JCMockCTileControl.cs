namespace OBVATO.Core.UI
{
	/// <summary>
	/// Placeholder tile of the home page (JCMockCModel).
	/// </summary>
	public class JCMockCTileControl : JCSimpleTileControl
	{
	}
}
