/*
 * Names the share report columns: the holder, category and series, certificates, share counts
 * split into negative and positive, consideration, balance, and paid and due totals.
 */
using System;

namespace OBVATO.Core.DataObjects
{
	public enum ShareReportAttributes
	{
		PER_Id,
		Name,
		OrderedName,
		Address,
		Category,
		Series,
		Date,
		Details,
		TransfertNumber,
		CertificateNumber,
		CanceledCertificate,
		ConsiderationPerShare,
		NumberOfShare,
		NumberOfShareNeg,
		NumberOfSharePos,
		ConsiderationTotal,
		Balance,
		Note,
		Type,
		Time,
		PaidTotal,
		DueTotal,
		CategoryId,
		CustomDetails,
		CorporationId,
		LinkedTransactionId,
	}
}
