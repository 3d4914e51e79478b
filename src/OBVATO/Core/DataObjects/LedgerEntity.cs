namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Backed by int; each member's value is its position, so new members go at the end and none may
  /// be reordered or removed.
  /// </summary>
  public enum LedgerEntity : int
  {
    /// <summary>
    /// Account number of a GL Account (posting)
    /// </summary>
    GLAccount,
    /// <summary>
    /// Posting Number and Posting Type (Invoice, Payment, Transfert, etc)
    /// </summary>
    GLTransaction,
    /// <summary>
    /// Debit/Credit information of a GL Posting, including corpo and AccountX properties
    /// </summary>
    GLPosting,
    /// <summary>
    /// List of Reserved Accounts
    /// </summary>
    SystemAccount,
    /// <summary>
    /// List of Taxes
    /// </summary>
    Tax,
    /// <summary>
    /// Holds the applicable rate of taxes at different periods (Historized, Change Date is end date)
    /// </summary>
    TaxRate,
    /// <summary>
    /// List of tax groups. Each group comporise a number of taxes
    /// </summary>
    TaxGroup,
    /// <summary>
    /// Tax group element
    /// </summary>
    TaxGroupItem,
    /// <summary>
    /// Information on an invoice, a refund or a provision
    /// </summary>
    SubLedgerTransaction,
    /// <summary>
    /// Information on a receipt (payment or fee provision usage)
    /// </summary>
    ClientTransaction,
    /// <summary>
    /// Information on money deposit or withdrawal
    /// </summary>
    TrustTransaction,
    /// <summary>
    /// Information on a supplier invoice (payment for supplier!) or retrieve a sum (refund for supplier!)
    /// </summary>
    SupplierTransaction,
    /// <summary>
    /// Detail of applicable transaction (Client Trans and SubLedger) and the money applied on it.
    /// </summary>
    AppliedDetail,
    /// <summary>
    /// Detail of applicable transaction (Trust Trans and SubLedger) and the money applied on it. 
    /// </summary>
    TrustAppliedDetail,
    /// <summary>
    /// An actor's financial template
    /// </summary>
    FinancialTemplate,
    /// <summary>
    /// Conciliation Header
    /// </summary>
    GLConciliation,
    /// <summary>
    /// Conciliation Detail
    /// </summary>
    GLConciliationPostings,
    /// <summary>
    /// Detailed distribution line of a provision or an invoice done by the user
    /// </summary>
    SubLedgerDistribution,
    /// <summary>
    /// Information relative to an asset
    /// </summary>
    ClientAsset,
    /// <summary>
    /// Financial transaction relative to an asset
    /// </summary>
    ClientAssetTransaction,
    /// <summary>
    /// PPAInfo, InvoiceDraft and InvoiceTrustWithdrawal have field sets in PPAInfoAttributes,
    /// InvoiceDraftAttributes and InvoiceTrustWithdrawalAttributes.
    /// </summary>
    PPAInfo,
    InvoiceDraft,
    InvoiceTrustWithdrawal,
    /// <summary>
    /// Payor copy of a subledger transaction
    /// </summary>
    SubLedgerTransactionPayor,
    /// <summary>
    /// Payor copy of a subledger transaction applied
    /// </summary>
    AppliedDetailPayor,
    /// <summary>
    /// Another name of GLConciliationPostings (same value), as the reconciliation screens and reports name it
    /// </summary>
    GLConciliationPosting = GLConciliationPostings,
    GL_POSTING = GLPosting,
    GL_CONCILIATION = GLConciliation,
  }
}
