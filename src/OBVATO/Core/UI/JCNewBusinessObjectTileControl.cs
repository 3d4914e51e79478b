namespace OBVATO.Core.UI
{
	/// <summary>
	/// The tile of a create menu: runs its DoCommand to create the object.
	/// </summary>
	public class JCNewBusinessObjectTileControl : JCSimpleTileControl
	{
	}
}
