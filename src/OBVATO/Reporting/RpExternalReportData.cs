/*
 * Parses the stored JSON report text of an external data row into a JObject exposed as RowData.
 */
using OBVATO.Core.DocGenerator.DataObjects;
using Newtonsoft.Json.Linq;

namespace OBVATO.Reporting
{
    public class RpExternalReportData
    {
        public RpExternalReportData(ExternalReportData externalDataRow)
        {
            this.RowData = JObject.Parse(externalDataRow.ReportData);
        }

        public JObject RowData { get; set; }
    }
}
