/*
 * Names the share transfer report columns: category, transferor, assignee, number of shares, and
 * the canceled and issued certificates.
 */
namespace OBVATO.Core.DataObjects
{
	public enum ShareTransfertReportAttributes
	{
		Category,
		CategoryId,
		Number,
		Date,
		Transferor,
		Assignee,
		NumberOfShares,
		CanceledCertificate,
		IssuedCertificate,
		Time,
		CanceledQuantity,
		Series,
		CategoryDescription,
	}
}
