using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The agents of the corporations with their actor, responsible, function and jurisdiction named
    /// in the context's language (DACorpoAgentReport rows as CorpoAgentReportItem).
    /// </summary>
    public class CorpoAgentReport : BaseReport<CorpoAgentReportItem>
    {
        public CorpoAgentReport(Context context) : base(context) { }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DACorpoAgentReport(Context.Storage, Context.Culture.TwoLetterISOLanguageName);
        }

        protected override CorpoAgentReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new CorpoAgentReportItem(attributes, Context);
        }
    }
}
