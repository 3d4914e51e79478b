namespace OBVATO.Core.UI
{
	/// <summary>
	/// Placeholder tile of the home page (JCStatistiquesMockModel).
	/// </summary>
	public class JCImageTileControl : JCSimpleTileControl
	{
	}
}
