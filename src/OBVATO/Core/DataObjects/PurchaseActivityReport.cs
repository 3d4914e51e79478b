/*
 * Purchase activity report that plugs into BaseReport by supplying its data access object and a
 * factory that wraps each attribute set as a PurchaseActivityReportItem. It also keeps a logger
 * that is created on first use.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class PurchaseActivityReport : BaseReport<PurchaseActivityReportItem>
    {
        #region Fields
        /// <summary>
        /// Invoice Transaction custom sql table alias
        /// </summary>
        public const string c_InvoiceTransaction = "invoicetrns";
        /// <summary>
        /// Tax group classification column alias for custom sql
        /// </summary>
        public const string c_TaxGroupClassificationAlias = "tgc";

        /// <summary>
        /// Stays null until Log is first read.
        /// </summary>
        Logger m_logger;
        #endregion

        #region Constructor(s)

        public PurchaseActivityReport(Context context)
            :
            base(context)
        {
        }
        #endregion

        internal override DataAccessCollector GetDAInstance()
        {
            // The data access object is built on the context's storage.
            return new DAPurchaseActivityReport(Context.Storage);
        }

        protected override PurchaseActivityReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new PurchaseActivityReportItem(attributes, this.Context);
        }

        private Logger Log
        {
            get
            {
                // The logger is created once, on first access, and then reused.
                if (this.m_logger == null)
                {
                    this.m_logger = Logger.GetLogger(typeof(PurchaseActivityReport).FullName);
                }
                return this.m_logger;
            }
        }
    }
}
