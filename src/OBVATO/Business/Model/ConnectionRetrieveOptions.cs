namespace OBVATO.Business.Model
{
	/// <summary>
	/// Options of a collection load, passed where BusinessObjectCollection.Load takes its offset:
	/// None keeps the plain load (from the first row).
	/// </summary>
	public enum ConnectionRetrieveOptions : uint
	{
		None = 0
	}
}
