/*
 * Two flag-marked views, Clients and Suppliers, with implicit values 0 and 1.
 */
using OBVATO.Utilities;
using System;

namespace OBVATO.Business.UI
{
    [Flags]
    public enum SubLedgerTransactionViewType
    {
        [LocalizableDescription("ClientObject", typeof(OBVATO.Core.CoreStrings))] Clients,
        [LocalizableDescription("SupplierObject", typeof(OBVATO.Core.CoreStrings))] Suppliers
    }
}
