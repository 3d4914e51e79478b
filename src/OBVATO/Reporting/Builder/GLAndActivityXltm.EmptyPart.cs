namespace OBVATO.Reporting.Builder
{
    public partial class GLAndActivityXltm : BaseXltmReport, IReportBuilder
    {
    }
}
