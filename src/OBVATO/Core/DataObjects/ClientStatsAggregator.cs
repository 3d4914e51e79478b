/*
 * Wraps a client-statistics aggregate whose report type and date range are kept on the object. Any
 * real change to either value discards the current data-access object. GetDAInstance then builds a
 * new DAClientStatsAggregator that carries the current Dates, and FeeTotal reads the fee total
 * from the aggregate's attributes.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Exceptions;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Core.DataObjects
{
    public class ClientStatsAggregator : AggregateObject
    {
        public ClientStatsAggregator(Context context) : base(context)
        {
        }

        ClientStatsReportType m_Type;
        DateRange m_Dates;
        public ClientStatsReportType ReportType
        {
            get
            {
                return m_Type;
            }
            set
            {
                if(m_Type != value)
                {
                    m_Type = value;
                    // Only a changed value clears DataAccessInstance; assigning the same type
                    // again keeps the existing data-access object.
                    DataAccessInstance = null;
                }                
            }
        }

        public DateRange Dates
        {
            get
            {
                return m_Dates;
            }
            set
            {
                if (m_Dates != value)
                {
                    m_Dates = value;
                    DataAccessInstance = null;
                }
            }
        }

        public decimal FeeTotal => Attributes[ClientStatsAggregatorAttributes.FeeTotal].CastTo<decimal>();

        protected override DataAccessAggregation GetDAInstance()
        {
            // Only Dates is copied onto the new data-access object.
            return new DAClientStatsAggregator(Context.Storage)
            {
                Dates = Dates
            };
        }
    }
}
