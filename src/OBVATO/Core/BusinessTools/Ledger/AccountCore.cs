namespace OBVATO.Core.BusinessTools.Ledger
{
    /// <summary>
    /// System accounts of the chart of accounts under the names of the core chart (code and French
    /// name), as the ledger schema steps give them; the values are those of SystemAccounts.
    /// </summary>
    public enum AccountCore
    {
        /// <summary>The fees of a credit note (the regular credit note type's rank 1 link).</summary>
        CO00403Clients = SystemAccounts.FeesCredit,

        /// <summary>The disbursements of a credit note (the regular credit note type's rank 2 link).</summary>
        CO00406ProduitsNonTaxables = SystemAccounts.DisbursementCredit,
    }
}
