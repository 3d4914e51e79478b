namespace OBVATO.Core.BusinessTools.Ledger
{
    /// <summary>
    /// System accounts of the chart of accounts under the names of the core chart (code and French
    /// name), as the ledger schema steps give them; the values are those of SystemAccounts.
    /// </summary>
    public enum AccountCore
    {
        /// <summary>Clients: the accounts receivable.</summary>
        CO00403Clients = SystemAccounts.Ar,

        /// <summary>Produits non taxables: the interest billed to the clients.</summary>
        CO00406ProduitsNonTaxables = SystemAccounts.InvoiceInterests,
    }
}
