/*
 * Names share transaction attributes: the corporation, the debit and credit accounts, the
 * operation and date, the certificate, the quantities, consideration and ratio, and the linked
 * transaction.
 */
namespace OBVATO.Core.DataObjects
{
	public enum ShareTransactionAttributes
	{
		CorporationId,
		DebitAccountId,
		CreditAccountId,
		Operation,
		Date,
		CertificateIssuedId,
		CreditedQuantity,
		DebitedQuantity,
		ConsiderationPerShare,
		TransfertNumber,
		Ratio,
		Note,
		LinkedTransactionId,
		TotalPaid,
		TotalConsideration,
		Detail,

		// Other names callers give the same values.
		Credit = CreditAccountId,
	}
}
