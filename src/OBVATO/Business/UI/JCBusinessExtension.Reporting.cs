/*
 * Shows a report in the shared reporting viewer. It can preselect a template by view system id,
 * and it routes drill-down clicks to a handler that reports them in a message box.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Reporting;
using OBVATO.Reporting.UI;
using System;
using System.Linq;
using OBVATO.Core.DocGenerator.DataObjects;

namespace OBVATO.Business.UI
{
    public static class JCBusinessReportingHelper
    {
        public static void ShowReport(IReportBuilder builder, int? reportViewSystemId = null)
        {
            // Null and 0 both keep the builder's current template, and so does an id that matches
            // no available template.
            if (reportViewSystemId != null && reportViewSystemId != 0)
            {
                ReportTemplate reportTemplate = builder.AvailableTemplates.FirstOrDefault(x => x.ViewSystemId == reportViewSystemId);
                if (reportTemplate != null)
                {
                    builder.TemplateRef = reportTemplate;
                }
            }

            JCReportingHelper.Show(builder, ReportClickProc);
        }

        private static void ReportClickProc(string DrillType, string DrillParam)
        {
            // The comparison is upper-cased, so "activity" and "Activity" both take this branch;
            // every other drill type gets the generic message.
            if (DrillType.ToUpper() == "ACTIVITY")
            {
                JCMsgBox.Show("PopUp ACTIVITY : " + DrillParam);
            }
            else
            {
                JCMsgBox.Show("PopUp ?? " + DrillType + " : " + DrillParam);

            }
        }
    }
}
