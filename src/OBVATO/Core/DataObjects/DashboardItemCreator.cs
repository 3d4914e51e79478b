using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class DashboardItemCreator : Singleton<DashboardItemCreator>, IBusinessObjectCreator<DashboardItem>
    {
        /// <summary>
        /// The tile read by id; null when it cannot be read.
        /// </summary>
        public DashboardItem Create(int id, Context context)
        {
            DashboardItem item = new DashboardItem(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public DashboardItem Create(JCAttributeCollection attributes, Context context)
        {
            return new DashboardItem(attributes, context);
        }
    }
}
