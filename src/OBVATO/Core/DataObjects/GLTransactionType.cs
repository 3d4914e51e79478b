using OBVATO.Utilities;
namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Values are grouped by number: 0 to 4 and 25 are general-ledger types, 10 to 19, 26 to 29, 31
    /// and 32 are receivables, 20 to 24, 30, 33 and 34 are payables, 601 to 603 are trust, and 701
    /// is an additional type. Keep the values fixed because they are stored.
    /// </summary>
    public enum GLTransactionType
    {
    
        // SHARED
        [LocalizableDescription("TransactionTypeUndefined", typeof(CoreStrings))]
        /// <summary>Indéfini</summary>        
        Undefined = 0,

        [LocalizableDescription("TransactionTypeOpeningBalance", typeof(CoreStrings))]
        /// <summary>Solde d'ouverture</summary>    
        GL_OpeningBalance = 1,

        [LocalizableDescription("TransactionTypeJournal", typeof(CoreStrings))]
        /// <summary>Journal</summary>        
        GL_Journal = 2,

        /// <summary>Cheque</summary>
        [LocalizableDescription("TransactionTypeCheck", typeof(CoreStrings))]
        GL_Check = 3,

        /// <summary>Deposit</summary>
        [LocalizableDescription("TransactionTypeDeposit", typeof(CoreStrings))]
        GL_Deposit = 4,

        // A/R variations
        /// <summary>Facture a client</summary>
        [LocalizableDescription("TransactionTypeARInvoice", typeof(CoreStrings))]
        AR_Invoice = 10,

        /// <summary>Credit a client</summary>
        [LocalizableDescription("TransactionTypeARCredit", typeof(CoreStrings))]
        AR_Credit = 11,

        /// <summary>Avance P/C sur la facture a client</summary>
        [LocalizableDescription("TransactionTypeTrustAdvance", typeof(CoreStrings))]
        AR_Advance = 12,

        /// <summary>Avance P/F sur la facture a client</summary>
        [LocalizableDescription("TransactionTypeTrustAdvance", typeof(CoreStrings))]
        AR_AdvanceTrust = 13,

        /// <summary>Int comp sur facture a client</summary>
        [LocalizableDescription("TransactionTypeARInterest", typeof(CoreStrings))]
        AR_Interest = 14,

        /// <summary>Radiation sur la facture a client</summary>
        [LocalizableDescription("TransactionTypeARRadiation", typeof(CoreStrings))]
        AR_Radiation = 15,

        /// <summary>Recu client</summary>
        [LocalizableDescription("TransactionTypeARPayment", typeof(CoreStrings))]
        AR_Payment = 16,

        /// <summary>Remboursement client</summary>
        [LocalizableDescription("TransactionTypeARRefund", typeof(CoreStrings))]
        AR_Refund = 17,

        /// <summary>Facture provisoire a client</summary>
        [LocalizableDescription("TransactionTypeProvisionalInvoice", typeof(CoreStrings))]
        AR_ProvisionalInvoice = 18,

        /// <summary>Facture provisoire provision</summary>
        [LocalizableDescription("TransactionTypeARProvision", typeof(CoreStrings))]
        AR_Provision = 19,


        // A/P variations
        /// <summary>Facture fournisseur</summary>
        [LocalizableDescription("TransactionTypeAPInvoice", typeof(CoreStrings))]
        AP_Invoice = 20,

        /// <summary>Crédit fournisseur</summary>
        [LocalizableDescription("TransactionTypeAPCredit", typeof(CoreStrings))]
        AP_Credit = 21,

        /// <summary>Int comp sur facture fournisseur</summary>
        [LocalizableDescription("TransactionTypeAPInterest", typeof(CoreStrings))]
        AP_Interest = 22,

        /// <summary>Paiement à un fournisseur</summary>
        [LocalizableDescription("TransactionTypeAPPayment", typeof(CoreStrings))]
        AP_Payment = 23,

        /// <summary>Remboursement d'un fournisseur</summary>
        [LocalizableDescription("TransactionTypeAPRefund", typeof(CoreStrings))]
        AP_Refund = 24,

        [LocalizableDescription("TransactionTypeTaxRebate", typeof(CoreStrings))]
        GL_TaxRebate = 25,

        /// <summary>Ajustement créé suite à un NSF</summary>
        [LocalizableDescription("TransactionTypeNSF", typeof(CoreStrings))]
        AR_NSF = 26,

        /// <summary>Transaction créée suite à une annulation de WIP</summary>
        [LocalizableDescription("TransactionTypeCancelWIP", typeof(CoreStrings))]
        AR_CancelWIP = 27,

        /// <summary>Transaction childe d'une transaction de facture, aussi utilisé done une radiation</summary>
        [LocalizableDescription("TransactionTypeARInvoiceAccounting", typeof(CoreStrings))]
        AR_InvoiceAccounting = 28,

        /// <summary>Déboursé à la Position AR plus montant à déduire du compte de trust</summary>
        [LocalizableDescription("TransactionTypeARPPA", typeof(CoreStrings))]
        AR_PPA = 29,

        /// <summary>Transaction réalisée pour retirer un montant déboursé du compte de Trust en remboursement du montant déboursé à la position AR, venant d'une transaction AR_PPA</summary>
        [LocalizableDescription("TransactionTypeAPPPA", typeof(CoreStrings))]
        AP_PPA = 30,

        /// <summary>Paiement reçu ou crédit appliqué en provenance d'un système tiers</summary>
        [LocalizableDescription("TransactionTypeARExternalPayment", typeof(CoreStrings))]
        AR_ExternalPayment = 31,

        /// <summary>Ajustement de facture client autre que la facture original.</summary>
        [LocalizableDescription("TransactionTypeARAdjustment ", typeof(CoreStrings))]
        AR_Adjustment = 32,

        /// <summary>
        /// These two types and OpeningInTransit have no LocalizableDescription, so they have no
        /// localized label.
        /// </summary>
        AP_ExpenseAccount = 33,
        AP_ExpenseAccountPayment = 34,

        // TRUST
        /// <summary>Trust</summary>
        /// <remarks>TransactionType RANGE: 600-699</remarks>
        [LocalizableDescription("TransactionTypeTrustAdvance", typeof(CoreStrings))]
        Trust_Advance = 601,

        [LocalizableDescription("TransactionTypeTrustWithdrawal", typeof(CoreStrings))]
        Trust_Withdraw = 602,

        [LocalizableDescription("TransactionTypeTrustDeposit", typeof(CoreStrings))]
        Trust_Deposit = 603,

        // Types additionnels pour besoin spécifiques
        OpeningInTransit = 701,

        // Other names callers give the same values (with the same label, whichever name ToString gives).
        [LocalizableDescription("TransactionTypeARInvoice", typeof(CoreStrings))]
        ClientInvoice = AR_Invoice,
        [LocalizableDescription("TransactionTypeARPayment", typeof(CoreStrings))]
        Rider = AR_Payment,
        [LocalizableDescription("TransactionTypeARRefund", typeof(CoreStrings))]
        ClientPayment = AR_Refund,
        [LocalizableDescription("TransactionTypeOpeningBalance", typeof(CoreStrings))]
        OpeningBalance = GL_OpeningBalance,
        [LocalizableDescription("TransactionTypeOpeningBalance", typeof(CoreStrings))]
        Initial = GL_OpeningBalance,
        [LocalizableDescription("TransactionTypeJournal", typeof(CoreStrings))]
        Transfer = GL_Journal,
        [LocalizableDescription("TransactionTypeTaxRebate", typeof(CoreStrings))]
        TaxRebate = GL_TaxRebate,
        [LocalizableDescription("TransactionTypeTaxRebate", typeof(CoreStrings))]
        TaxRebateAmount = GL_TaxRebate,
        [LocalizableDescription("TransactionTypeTaxRebate", typeof(CoreStrings))]
        CreditCard = GL_TaxRebate,
        [LocalizableDescription("TransactionTypeTaxRebate", typeof(CoreStrings))]
        FiscalAdjustment = GL_TaxRebate,
        [LocalizableDescription("TransactionTypeTrustDeposit", typeof(CoreStrings))]
        TrustSponding = Trust_Deposit,
        [LocalizableDescription("TransactionTypeTrustWithdrawal", typeof(CoreStrings))]
        Disbursement = Trust_Withdraw,
    }
}
