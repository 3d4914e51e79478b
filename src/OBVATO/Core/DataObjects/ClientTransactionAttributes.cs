/*
 * Attribute keys of a client transaction's amounts and taxes, valued 0 to 7 in order.
 */
namespace OBVATO.Core.DataObjects;

public enum ClientTransactionAttributes
{
	MntFee,
	MntFeeJudicial,
	MntOutlay,
	MntOutlayJudicial,
	MntBeforeTax,
	MntTotalTax,
	Taxes,
	ByPayor
}
