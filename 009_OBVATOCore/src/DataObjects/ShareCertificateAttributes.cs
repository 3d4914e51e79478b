namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// A certificate records the transactions that issued and canceled it.
	/// </summary>
	public enum ShareCertificateAttributes
	{
		IssuedFromId,
		CanceledFromId,
		Number,
	}
}
