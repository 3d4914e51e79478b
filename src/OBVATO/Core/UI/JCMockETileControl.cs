namespace OBVATO.Core.UI
{
	/// <summary>
	/// Placeholder tile of the home page (JCMockEModel).
	/// </summary>
	public class JCMockETileControl : JCSimpleTileControl
	{
	}
}
