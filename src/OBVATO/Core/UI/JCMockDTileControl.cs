namespace OBVATO.Core.UI
{
	/// <summary>
	/// Placeholder tile of the home page (JCMockDModel).
	/// </summary>
	public class JCMockDTileControl : JCSimpleTileControl
	{
	}
}
