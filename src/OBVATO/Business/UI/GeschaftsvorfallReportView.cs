using OBVATO.Core.DataObjects;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The report of one business transaction (Geschäftsvorfall) that has no editor to open it:
    /// a supplier sub-ledger transaction without general ledger transaction (LedgerHelper) is
    /// shown as the supplier transaction list (APTransListReport) restricted to it.
    /// </summary>
    public class GeschaftsvorfallReportView
    {
        /// <summary>
        /// What the id of the view names.
        /// </summary>
        public enum GeschaftsvorfallModus
        {
            SubLedgerTransaction
        }

        public GeschaftsvorfallReportView(GeschaftsvorfallModus modus, int id, Context context = null)
        {
            Modus = modus;
            Id = id;
            Context = context ?? Singleton<Contexts>.Instance.CurrentContext;
        }

        public GeschaftsvorfallModus Modus { get; private set; }

        public int Id { get; private set; }

        public Context Context { get; private set; }

        /// <summary>
        /// Opens the report of the transaction; null when there is nothing to show.
        /// </summary>
        public JCReportingView Show()
        {
            switch (Modus)
            {
                case GeschaftsvorfallModus.SubLedgerTransaction:
                    return JCReportingHelper.Show(new APTransListReport(Context, new[] { Id }));
            }
            return null;
        }
    }
}
