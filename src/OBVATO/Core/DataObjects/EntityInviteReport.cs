/*
 * Represents a report of entity invitations, loaded through DAEntityInviteReport over the context
 * storage. DoLoad first lets the base load the rows. It then collects actor ids and names from the
 * loaded items into one dictionary and gives that same dictionary instance to every item.
 */
using System.Collections.Generic;
using OBVATO.Core.AttributesCommon;
using OBVATO.Core.AttributesCommon.Workflow;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Security;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class EntityInviteReport : BaseReport<EntityInviteReportItem>
    {
        public EntityInviteReport(Context context = null)
            : base(context)
        {
        }

        #region overrides

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAEntityInviteReport(Context.Storage);
        }

        protected override EntityInviteReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new EntityInviteReportItem(attributes, Context);
        }

        internal override Status DoLoad(QueryBuilder query)
        {
            // The base load runs first, so the loop below only sees rows the base added. The base
            // status is returned unchanged.
            Status result = base.DoLoad(query);

            // A single dictionary is shared by every item. Because each item holds a reference,
            // items assigned early in the loop also see entries added later.
            Dictionary<int, string> actorNames = new Dictionary<int, string>();
            foreach (EntityInviteReportItem entityInvite in this)
            {
                // The first name seen for an actor id wins. Later rows with the same id do not
                // overwrite it, so the dictionary holds one entry per distinct ActorId.
                if (!actorNames.ContainsKey(entityInvite.ActorId))
                    actorNames[entityInvite.ActorId] = entityInvite.ActorName;
                entityInvite.ActorNames = actorNames;
            }
            return result;
        }

        #endregion

        #region private

        private Logger Log
        {
            get
            {
                // The logger is created lazily and cached in m_logger.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.EntityInviteReport");
                }
                return m_logger;
            }
        }

        private Logger m_logger;
        #endregion        
    }
}
