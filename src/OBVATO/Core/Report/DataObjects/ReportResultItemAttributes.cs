/*
 * Lists the result item fields used to filter items and to sort them by ItemId.
 */
namespace OBVATO.Core.Report.DataObjects
{
    public enum ReportResultItemAttributes
    {
        ResultId,

        SectionName,

        ItemId,

        ItemValue
    }
}
