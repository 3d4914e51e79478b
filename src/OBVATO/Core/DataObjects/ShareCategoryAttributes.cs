/*
 * Names share category attributes: the corporation and category identity, value per share and
 * currency, certificate numbering, authorized quantity and votes, and the dividend terms. It also
 * covers the redemption, veto, preemption, transfer and subjection rights. Values count up from 0
 * in declaration order, so inserting a member shifts every later value.
 */
using System;

namespace OBVATO.Core.DataObjects
{
	public enum ShareCategoryAttributes
	{
		CorporationId,
		CategoryName,
		Series,
		Type,
		Description,
		ValuePerShare,
		Currency,
		CertificatePrefix,
		CertificateNextNumber,
		AuthorizedQuantity,
		VotePerShare,
		DividendRight,
		DividendRate,
		DividendVariableRateBasedOn,
		DividendComputedOn,
		DividendFrequency,
		DividendIsCumulative,
		DividendRank,
		ProfitRight,
		ConversionRight,
		ReimbursementRight,
		ReimbursementRank,
		ReimbursementReliquat,
		CompanyRedemptionRight,
		ShareholderRedemptionRight,
		PurchaseRight,
		VetoRight,
		PreemptionRight,
		TransfertRestriction,
		ShareholderAgreementSubjection,
		CompanyChargesSubjection,
		EndorsementSubjection,
		VetoRightPercentage,
		FixedRateType,
		UnanimousShareholderAgreementSubjection,
		ReimbursementRemaining,
		DividendDiscretionary,
		AllPowersRevoked,
		TransfertRestrictionMemo,

		// Other names callers give the same values.
		Corporation = CorporationId,
	}
}
