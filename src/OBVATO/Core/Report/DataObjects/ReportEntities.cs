/*
 * Names the report entities that criteria and sort entries refer to.
 */
namespace OBVATO.Core.Report.DataObjects
{
    public enum ReportEntities
    {
        ReportResult,

        ReportResultItem
    }
}
