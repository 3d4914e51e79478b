/*
 * List filter for an account aging report: which matters, which report type, a supplier-only
 * toggle and an optional aging date.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class AccountAgingListForm : ListForm
    {
        public int[] MatterIds { get; set; }
        public AccountAgingReportType Type { get; set; }
        public bool SupplierOnly { get; set; }
        public DateTime? AgingDate { get; set; }
    }
}
