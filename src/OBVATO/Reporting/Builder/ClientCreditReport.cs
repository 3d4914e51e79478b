/*
 * Builds credit-note report data as a subclass of the client invoice report. The wizard
 * constructor passes the credit note model's data, as a ClientTransaction, and its extra invoice
 * info to the base. It then sets Activities to a single synthetic outlay line whose invoicable
 * amount is the invoice's amount before tax, and keeps the wizard in CreditNote. FetchData returns
 * the base invoice data cast to RpClientInvoice.
 */
using System.Collections.Generic;
using System.Threading;
using OBVATO.Business.Model;
using OBVATO.Core.BaseObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.FormObjects;
using OBVATO.Core.Types;

namespace OBVATO.Reporting.Builder
{
    public class ClientCreditReport : ClientInvoiceReport, IReportBuilder
    {
        public ClientCreditReport(Context context) : base(context)
        {
        }

        public ClientCreditReport(ClientCreditNoteModel wizard) : base(wizard.Context, wizard.GetData() as ClientTransaction, wizard.GetInvoiceExtraInfo())
        {
            Title = "Note de crédit";
            SubTitle = "";
            DefaultFileName = wizard.GetDefaultCreditFileName();

            // The single line uses a fresh ActivityDefinition with IsOutlay true and IsLegalFees
            // false, and belongs to the invoice's matter.
            List<Activity> lstActivity = new List<Activity>();
            Activity activity = new Activity(Context);
            activity.Description = "Note de crédit";
            activity.InvoicableAmount = Invoice.MntBeforeTax;
            activity.Matter = Invoice.MatterRef;
            activity.Definition = new ActivityDefinition(Context);
            activity.Definition.IsLegalFees = false;
            activity.Definition.IsOutlay = true;
            lstActivity.Add(activity);
            Activities = lstActivity;

            CreditNote = wizard;
        }

        public ClientCreditReport(Context context, string data) : base(context, data)
        {
            Title = "Note de crédit " + m_Data.Number;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The as cast yields null if the base data is not an RpClientInvoice.
            RpClientInvoice cobj = base.FetchData(progress) as RpClientInvoice;
            return cobj;
        }

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ARClientCredit;
        }

        public ClientCreditNoteModel CreditNote { get; set; }

        public override string DataName
        {
            get { return "Data"; }
        }
    }
}
