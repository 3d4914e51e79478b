namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Lists the fields of an asset held for a matter.
	/// </summary>
	public enum ClientAssetAttributes
	{
		MatterId,
		TypeId,
		Description,
		// Left out of the copy when clients' assets are imported; no column stores it.
		TrustBalance
	}
}
