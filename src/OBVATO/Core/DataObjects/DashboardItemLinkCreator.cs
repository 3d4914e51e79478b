/*
 * Builds dashboard tile placements, either by reading one from storage by id, giving null unless
 * its load succeeds, or by wrapping attributes already in hand.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class DashboardItemLinkCreator : Singleton<DashboardItemLinkCreator>, IBusinessObjectCreator<DashboardItemLink>
    {
        /// <summary>
        /// The placement read by id; null when it cannot be read.
        /// </summary>
        public DashboardItemLink Create(int id, Context context)
        {
            DashboardItemLink item = new DashboardItemLink(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public DashboardItemLink Create(JCAttributeCollection attributes, Context context)
        {
            // No storage read happens here; the placement is built from the given attributes as
            // they stand.
            return new DashboardItemLink(attributes, context);
        }
    }
}
