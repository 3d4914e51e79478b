/*
 * Holds the search settings for a conflict person report and passes them to the data-access layer.
 * GetDAInstance copies the current property values into a DAConflictPersonReport each time it is
 * called. CreateInstance wraps an attribute collection in a ConflictPersonReportItem that shares
 * this report's Context.
 */
using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class ConflictPersonReport : BaseReport<ConflictPersonReportItem>
    {
        /// <summary>
        /// The exclusion and conflict-actor arrays default to null and are stored as given.
        /// </summary>
        public ConflictPersonReport(Context context, int actorId, IEnumerable<string> searchNames, int entityId, int[] excludeMatterIds = null, int[] excludeClientIds = null, int[] conflictActorIds = null)
            : base(context)
        {
            SearchNames = searchNames;
            EntityId = entityId;
            ExcludeMatterIds = excludeMatterIds;
            ExcludeClientIds = excludeClientIds;
            ConflictActorIds = conflictActorIds;
            ActorId = actorId;
        }

        public IEnumerable<string> SearchNames { get; set; }
        public int ActorId { get; set; }
        public int EntityId { get; set; }
        public int[] ExcludeMatterIds { get; set; }
        public int[] ExcludeClientIds { get; set; }
        public int[] ConflictActorIds { get; set; }

        internal override DataAccessCollector GetDAInstance()
        {
            // Reads the properties when called, so values set after construction reach the query.
            var v = new DAConflictPersonReport(Context.Storage, ActorId, SearchNames, EntityId, ExcludeMatterIds, ExcludeClientIds, ConflictActorIds);
            return v;
        }

        protected override ConflictPersonReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ConflictPersonReportItem(attributes, Context);
        }

        /// <summary>
        /// Created on first access and cached in m_logger for later calls.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ConflictPersonReport");
                }

                return m_logger;
            }
        }

        private Logger m_logger;
    }
}
