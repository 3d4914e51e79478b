/*
 * Corporate entity kinds numbered from 0; the obsolete Director and ShareHolder still hold 0 and
 * 6, which keeps every other member's value fixed.
 */
namespace OBVATO.Core.DataObjects
{
	public enum CorporateEntities
	{
		[System.Obsolete("Use CorpoActor instead.")]
		Director,
		CorporationInfo,
		OtherName,
		Merge,
		ShareCategory,
		ShareTransaction,
		[System.Obsolete("Use CorpoActor instead.")]
		ShareHolder,
		ShareAccount,
		ShareCertificate,
		CertificateOperation,
		BankInfo,
		Accountant,
		Incorporator,
		CorpoLegalSystem,
		CorpoActor,
		LegalForm,
		CorpoAgent,
		MinuteBookVolume
	}
}
