/*
 * Lists the report result fields used in query criteria, such as order number.
 */
namespace OBVATO.Core.Report.DataObjects
{
    public enum ReportResultAttributes
    {
        OrderNumber,

        ReportTemplateLinkId,

        ReportTemplateId,

        StartedOn,

        CompletedOn,

        Sections
    }
}
