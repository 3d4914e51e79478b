/*
 * Represents a report of fee rows. GetDAInstance builds a DAFeeReport over the context storage and
 * sets its Language to the context culture's two-letter code. CreateInstance wraps each loaded
 * attribute collection in a FeeReportItem bound to the same context.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class FeeReport : BaseReport<FeeReportItem>
    {
        #region data members

        #endregion

        #region public members

        #endregion

        #region construction/finalization

        public FeeReport(Context context)  : base( context)
        {
        }

        private Logger Log
        {
            get
            {
                // The logger is created on first access and reused afterwards.
                if (this.m_logger == null)
                {
                    this.m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.FeeReport");
                }
                return this.m_logger;
            }
        }

        #endregion

        #region public method

        internal override DataAccessCollector GetDAInstance()
        {
            // Language is set through an object initializer, so it is assigned after the
            // DAFeeReport constructor runs, and any use of Language inside that constructor sees
            // the unset value.
            return new DAFeeReport(Context.Storage)
            {
                Language = this.Context.Culture.TwoLetterISOLanguageName
            };
        }

        protected override FeeReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new FeeReportItem(attributes, Context);
        }

        #endregion

        #region private

        private Logger m_logger;

        #endregion
    }
}
