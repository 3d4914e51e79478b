namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Lists the fields of an asset held for a matter.
	/// </summary>
	public enum ClientAssetAttributes
	{
		MatterId,
		TypeId,
		Description
	}
}
