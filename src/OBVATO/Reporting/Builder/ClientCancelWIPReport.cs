/*
 * Produces the cancelled work-in-progress variant of the client invoice report. Every constructor
 * hands its arguments unchanged to ClientInvoiceReport and only replaces the title. Apart from
 * that, the class changes only the report system id and the data source name. FetchData reuses the
 * base invoice data as it is.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using Stimulsoft.Report;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class ClientCancelWIPReport : ClientInvoiceReport, IReportBuilder
    {
        public ClientCancelWIPReport(Context context) : base(context)
        {
            Title = OBVATO.Reporting.Resources.JCReportingStrings.RpARCancelWIP;
        }

        public ClientCancelWIPReport(Context context, ClientTransaction invoice, RpInvoiceExtra extra) : base(context, invoice, extra)
        {
            Title = OBVATO.Reporting.Resources.JCReportingStrings.RpARCancelWIP;
        }

        public ClientCancelWIPReport(Context context, ClientTransaction invoice, IEnumerable<Activity> activities, RpInvoiceExtra extra) : base(context, invoice, activities, extra)
        {
            Title = OBVATO.Reporting.Resources.JCReportingStrings.RpARCancelWIP;
        }

        public ClientCancelWIPReport(ClientInvoiceWizardModel wizard) : base(wizard)
        {
            Title = OBVATO.Reporting.Resources.JCReportingStrings.RpARCancelWIP;
        }

        public ClientCancelWIPReport(Context context, string data) : base(context, data)
        {
            Title = OBVATO.Reporting.Resources.JCReportingStrings.RpARCancelWIP;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Only the progress reporter is passed to the base FetchData, not the cancellation
            // token. The result is cast with as, so any object that is not an RpClientInvoice
            // comes back as null.
            var rp = base.FetchData(progress) as OBVATO.Reporting.RpClientInvoice;

            return rp;
        }

        public override int GetReportSystemId()
        {
            return 240;
        }

        public override string DataName
        {
            get { return "Data"; }
        }
    }
}
