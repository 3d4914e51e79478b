/*
 * Wraps one dashboard-item report row, reading its name, matter flag and object class ids from the
 * base attribute collection by keys in DashboardItemReportAttributes.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class DashboardItemReportItem : BaseReportItem
    {
        public DashboardItemReportItem(JCAttributeCollection attributes, Context context)
        : base(attributes, context)
        {
        }

        public string Name => this.Attributes[DashboardItemReportAttributes.Name].CastTo<string>();
        public bool IsMatter => this.Attributes[DashboardItemReportAttributes.IsMatter].CastTo<bool>();
        /// <summary>
        /// The value is looked up and converted to an int array again on each read.
        /// </summary>
        public int[] ObjectClassIds => this.Attributes[DashboardItemReportAttributes.ObjectClassIds].CastTo<int[]>();
    }
}
