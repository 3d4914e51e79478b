/*
 * Binds the generic report base to actor data: GetDAInstance hands back a DAActorReport over the
 * context's storage, and CreateInstance wraps each attribute collection in an ActorReportItem that
 * shares the same context.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class ActorReport : BaseReport<ActorReportItem>
    {
        /// <summary>
        /// Creates the logger on first access and reuses the cached instance afterwards.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ActorReport");
                }
                return m_logger;
            }
        }
        private Logger m_logger;

        public ActorReport(Context context = null) : base(context)
        {
        }


        internal override DataAccessCollector GetDAInstance()
        {
            return new DAActorReport(Context.Storage);
        }

        protected override ActorReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ActorReportItem(attributes, Context);
        }
    }
}
