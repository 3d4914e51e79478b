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

		// Other names callers give the same values.
		IssuedFrom = IssuedFromId,
		ShareTransactionId = IssuedFromId,
		Canceled = CanceledFromId,
		TransfertTransactionId = CanceledFromId,
	}
}
