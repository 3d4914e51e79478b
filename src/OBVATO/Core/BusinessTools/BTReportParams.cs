/*
 * Fetches the single metadata record that holds the tax rebate report parameters. It is selected
 * by a fixed object class id combined with a fixed object id, and null is returned when the load
 * fails or nothing matches.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using System.Linq;

namespace OBVATO.Core.BusinessTools
{
    public static class BTReportParams
    {
        public static DataObjects.MetaData GetTaxRebateReportParams(Context context)
        {
            MetaDataCollection reportParams = new MetaDataCollection(context);
            Criteria crit = new Criteria();
            crit.Add(new Criterion(BusinessEntity.MetaData, MetaDataAttributes.ObjectClassId, -249, Criterion.Operators.Equal));
            crit.Add(new Criterion(BusinessEntity.MetaData, MetaDataAttributes.ObjectId, 217, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            if (reportParams.Load(crit) != Status.Ok)
                return null;
            // If several records match, only the first one in load order is returned.
            DataObjects.MetaData res = reportParams.FirstOrDefault<DataObjects.MetaData>();
            if (res == null)
                return null;
            return res;
        }
    }
}
