using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// The list of report templates and of the current user's report links, in the context's
    /// language (DAReportTemplateReport): only those of the given type, and templates with a file
    /// only when showReportWithFileName is set.
    /// </summary>
    public class ReportTemplateReport : BaseReport<ReportTemplateReportItem>
    {
        private readonly bool m_ShowReportWithFileName;
        private readonly int m_Type;

        public ReportTemplateReport(Context context, bool showReportWithFileName = false, int type = 0)
            : base(context)
        {
            m_ShowReportWithFileName = showReportWithFileName;
            m_Type = type;
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAReportTemplateReport(Context.Storage)
            {
                Language = Context.Culture.TwoLetterISOLanguageName,
                UserId = Context.CurrentLoginId,
                showReportWithFileName = m_ShowReportWithFileName,
                Type = m_Type
            };
        }

        protected override ReportTemplateReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new ReportTemplateReportItem(attributes, Context);
        }
    }
}
