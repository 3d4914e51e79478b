/*
 * Loads and holds DashboardItem tiles and offers only a parentless constructor.
 * DashboardItemCreator builds each tile, DADashboardItem reads them through Context.Storage, and
 * InitializeInstance leaves new items unchanged.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class DashboardItemCollection : BusinessObjectCollection<DashboardItem>
    {
        public DashboardItemCollection(Context context = null) : base(context)
        {
        }

        protected override IBusinessObjectCreator<DashboardItem> InstanceCreator
        {
            get { return Singleton<DashboardItemCreator>.Instance; }
        }

        protected override void InitializeInstance(DashboardItem instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DADashboardItem(Context.Storage);
        }
    }
}
