using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataAccess;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// The request report: one RequestReportItem a request, with its matter and ordering party
    /// (BTRequestReport builds the criteria).
    /// </summary>
    public class RequestReport : BaseReport<RequestReportItem>
    {
        public RequestReport(Context context)
            : base(context)
        {
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DARequestReport(Context.Storage);
        }

        protected override RequestReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new RequestReportItem(attributes, Context);
        }
    }
}
