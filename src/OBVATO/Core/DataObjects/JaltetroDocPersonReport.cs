/*
 * Person-oriented document report: like the base report, its collector receives the culture's
 * two-letter language code, but GetDAInstance forwards only the login id, the restricted chat
 * actor ids and the activity, chat and matter flags, leaving the sub-ledger and matter conflict
 * flags out. Rows become JaltetroDocReportItem through CreateInstance.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Order;
using OBVATO.Core.Range;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroDocPersonReport : JaltetroDocBaseReport
    {
        private Logger m_logger;

        public JaltetroDocPersonReport(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// The permission flags are read here, when the collector is created, and copied as plain
        /// values, so later permission changes need a new collector.
        /// </summary>
        internal override DataAccessCollector GetDAInstance()
        {
            return new DAJaltetroDocPersonReport(this.Context.Storage, this.Context.Culture.TwoLetterISOLanguageName)
            {
                CurrentUserLoginId = this.Context.CurrentLoginId, 
                ChatRestrictedActorIds =  this.ChatRestrictedActorIds, 
                HasActivityAccess = this.HasActivityAccess, 
                HasClavardageAccess = this.HasClavardageAccess,
                HasMatterAccess = this.HasMatterAccess
            };
        }

        protected override JaltetroDocReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new JaltetroDocReportItem(attributes, this.Context);
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroDocPersonReport");
                }
                return m_logger;
            }
        }
    }
}
