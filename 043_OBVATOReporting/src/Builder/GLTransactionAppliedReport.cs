using OBVATO.Core.DataObjects;
using OBVATO.Core.Results;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DocGenerator.BusinessTools;
using System.Collections.Generic;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Journal of applied GL transactions; the rows are not fetched in this class, and ObjectIds
    /// can narrow them to given ids.
    /// </summary>
    public class GLTransactionAppliedReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// A null id set means no id filter.
        /// </summary>
        public GLTransactionAppliedReport(Context context) : this(context, null)
        {
        }
        
        public GLTransactionAppliedReport(Context context, IEnumerable<int>? ids) : base(context)
        {
            ObjectIds = ids;
            Title = "Journal Général";
            SubTitle = "";
        }

        public override int GetReportSystemId()
        {
            return 268;
        }

        /// <summary>
        /// 252 is the parent report's system id.
        /// </summary>
        public override int GetParentSystemId()
        {
            return 252;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams();
        }
         
        public override long GetCount()
        {
            return 0;
        }

        public override string DataName
        {
            get
            {
                // The report template refers to its data source under this name.
                return "Trans";
            }
        }

        IEnumerable<int>? m_ObjectIds;
        public IEnumerable<int>? ObjectIds { 
            get => m_ObjectIds; 
            set {
                if(m_ObjectIds != value) {
                    m_ObjectIds = value;
                }
           }
        }
    }
}
