using System;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Each member's trailing comment names the grid column it maps to.
	/// </summary>
	public enum SubLedgerTransactionAttributes
	{
		// mandatory 2020-03-10 (= null)
		Number,             // grid: Number (toujours vide dans PariSoft)
		Reference,          // grid: Disbursement # (Chek # si Invoice Payment?) 2018-12 renommé Reference
		Description,        // grid: Decription

		// mandatory
		TransType,          // grid: Type == column Category
		TransDate,          // grid: Date

		/// <summary>
		/// TransMode is derived virtually from TypeId.
		/// </summary>
		TransMode,          // en virtuel de ESubLedgerTransactionAttribute.TypeId
		MatterId,          
		ActorId,            // grid: ClientName

		// optional 2020-03-10 (= 0.00)
		TotalTransAmount,   // grid: Amount
		TotalPayAmount,		// grid:
		/// <summary>
		/// Balance is the open amount: debits minus credits, which include payments.
		/// </summary>
		Balance,			// grid: Open Amount - somme des débit - somme des crédits (somme des paiements)

		// mandatory
		IsPaid,             // grid: Transaction closed
		IsCanceled,

		// optional
		MainAccountId,      // grid: Trust account (Trust account si Trust Adv/Trust Return)

		// mandatory
		HasCheck,			// grid: Printed (pas comme PariSoft)
		HasReceipt,			// grid: Received (pas comme PariSoft)
		Immutable,      
		
		// optional  
		DepositId,


		// optional
		SrcTransId,

		// optional
		PricingModeSystemId,	// toujours 0.00

		// optional NULL
		TypeId,             // non visible dans la grid (2018-10-08),

		// Other names callers give the same values.
		TransactionDate = TransDate,
		TransactionTypeId = TransType,
		SubLedgerKind = TransType,      // compared with (int)SubLedgerTransaction.SubLedgerKinds
		SubLedger = TransType,          // compared with the transaction type (invoices, payments, radiations)
		SubLedgerId = TransType,        // compared with the type number (2 = Credit for the credit note types)
		ClassificationItemId = TypeId,  // the cashing / credit note type item of the transaction
		Voided = IsCanceled,            // the APBatchPPA report's batch selection (voided = canceled)
	}
}
