/*
 * Describes a conflict report in one of two ways, by search names or by actor id, along with an
 * entity and optional matter and client exclusions. GetDAInstance picks the DAConflictReport
 * overload depending on whether SearchNames is null. CreateInstance wraps each attribute
 * collection in a ConflictReportItem.
 */
using System.Collections.Generic;
using OBVATO.Core;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class ConflictReport : BaseReport<ConflictReportItem>
    {
        /// <summary>
        /// ActorId stays 0 here. A null searchNames argument still leads to the actor path, with
        /// actor 0.
        /// </summary>
        public ConflictReport(Context context, IEnumerable<string> searchNames, int entityId, int[] excludeMatterIds = null, int[] excludeClientIds = null)
            : base(context)
        {
            SearchNames = searchNames;
            EntityId = entityId;
            ExcludeMatterIds = excludeMatterIds;
            ExcludeClientIds = excludeClientIds;
        }

        /// <summary>
        /// SearchNames stays null, and that is what makes GetDAInstance choose the actor-based
        /// query.
        /// </summary>
        public ConflictReport(Context context, int actorId, int entityId, int[] excludeMatterIds = null, int[] excludeClientIds = null)
            : base(context)
        {
            ActorId = actorId;
            EntityId = entityId;
            ExcludeMatterIds = excludeMatterIds;
            ExcludeClientIds = excludeClientIds;
        }

        public IEnumerable<string> SearchNames { get; set; }
        public int ActorId { get; set; }
        public int EntityId { get; set; }
        public int[] ExcludeMatterIds { get; set; }
        public int[] ExcludeClientIds { get; set; }

        internal override DataAccessCollector GetDAInstance()
        {
            // Example: a report built with actorId 42 queries by actor 42. If SearchNames is set
            // later, the next call uses the name-based overload and ignores ActorId.
            if (SearchNames == null)
            {
                var v1 = new DAConflictReport(Context.Storage, ActorId, EntityId, ExcludeMatterIds, ExcludeClientIds);
                return v1;
            }
            var v = new DAConflictReport(Context.Storage, SearchNames, EntityId, ExcludeMatterIds, ExcludeClientIds);
            return v;
        }

        protected override ConflictReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ConflictReportItem(attributes, Context);
        }

        /// <summary>
        /// Created on first access and cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ConflictReport");
                }

                return m_logger;
            }
        }

        private Logger m_logger;
    }
}
