using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class DashboardItemLinkCollection : BusinessObjectCollection<DashboardItemLink>
    {
        public DashboardItemLinkCollection(Context context = null) : base(context)
        {
        }

        protected override IBusinessObjectCreator<DashboardItemLink> InstanceCreator
        {
            get { return Singleton<DashboardItemLinkCreator>.Instance; }
        }

        protected override void InitializeInstance(DashboardItemLink instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DADashboardItemLink(Context.Storage);
        }

        /// <summary>
        /// Gives each placement its tile from the tiles already loaded, so that none is read again.
        /// A placement whose tile is not among them keeps reading its own.
        /// </summary>
        public void AssignDashboardItems(IEnumerable<DashboardItem> items)
        {
            Dictionary<int, DashboardItem> byId = items.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (DashboardItemLink link in this)
            {
                DashboardItem item;
                if (byId.TryGetValue(link.ItemId, out item))
                    link.Item = item;
            }
        }
    }
}
