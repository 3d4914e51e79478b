/*
 * Defines single-bit transaction kinds plus three named groups built by OR-ing them.
 */
using System;

namespace OBVATO.Business.UI
{
    [Flags]
    public enum FinanceTransactionMainType
    {
        Facturation    = 1,
        Fidéicommis    = 2,
        Encaissement   = 4,
        Fournisseur    = 8,
        Depot          = 16,
        Comptabilite   = 32,

        /// <summary>
        /// Client is 1 | 2 | 4 = 7, so x &amp; Client is nonzero for any of those three kinds.
        /// </summary>
        Client         = Facturation | Fidéicommis | Encaissement,
        Accounting     = Depot | Comptabilite,
        /// <summary>
        /// Supplier equals Fournisseur, 8, so both names compare equal.
        /// </summary>
        Supplier       = Fournisseur
    }
}
