/*
 * Produces the radiation document for a client transaction on top of the client-invoice report.
 * The model-based constructor replaces the invoice activities with one synthetic outlay line worth
 * the invoice's fee plus outlay, and computes the matter's incomes total. FetchData writes that
 * total into PrevBalanceMnt and drops applied details whose amount is zero.
 */
using System.Linq;
using OBVATO.Core.Types;
using OBVATO.Core.DataObjects;
using Stimulsoft.Report.Wpf;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.DocGenerator.BusinessTools.Services;
using OBVATO.Core.ClientTransactions;
using OBVATO.Business.Model;
using System.Collections.Generic;
using OBVATO.Business;
using System.Data;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting.Builder
{
    public class ClientRadiationReport : ClientInvoiceReport, IReportBuilder
	{

        /// <summary>
        /// With this constructor, MatterSummaryIncomesTotal stays at its default of zero, so
        /// FetchData reports a previous balance of zero.
        /// </summary>
        public ClientRadiationReport(Context context) : base(context)
        {
                
        }
        public ClientRadiationReport(ClientRadiationModel radiation) : base(radiation.Context, radiation.GetData() as ClientTransaction, null)
        {
            Title = "Radiation";
            SubTitle = "";

            var activities = new List<Activity>();

            var fakeActivity = new Activity(this.Context);
            fakeActivity.Description = radiation.Description;
            // Fee and outlay are merged into one line; for example, a fee of 300 plus an outlay of
            // 50 gives a single line of 350.
            fakeActivity.InvoicableAmount = this.Invoice.MntFee + this.Invoice.MntOutlay;
            fakeActivity.Matter = this.Invoice.MatterRef;
            fakeActivity.Definition = new ActivityDefinition(this.Context);
            // The line is flagged as outlay only, not as legal fees.
            fakeActivity.Definition.IsLegalFees = false;
            fakeActivity.Definition.IsOutlay = true;

            activities.Add(fakeActivity);

            Activities = activities;

            var matterFinancialComputer = new MatterFinancialSummaryModel(radiation.Context,radiation.MatterId);

            // Matters whose type system id is 14 refresh supplier amounts, and all other matters
            // refresh the regular amounts, before IncomesTotal is read.
            if (radiation.MatterRef.MatterTypeSystemId == 14)
            {
                matterFinancialComputer.UpdateSupplierAmount();
            }
            else
            {
                matterFinancialComputer.UpdateAmount();
            }
            this.MatterSummaryIncomesTotal = matterFinancialComputer.IncomesTotal;

        }
        public ClientRadiationReport(Context context, string data) : base(context, data)
        {
            Title = "Radiation " + m_Data.Number;
        }

        public override object FetchData(IJCProgress progress = null, System.Threading.CancellationToken? cancellationToken = null)
        {
            var data = base.FetchData(progress,null) as RpClientInvoice;

            data.PrevBalanceMnt = this.MatterSummaryIncomesTotal;

            // Only applied details with a non-zero amount reach the report.
            data.AppliedDetails = data.AppliedDetails.Where(x => x.Amount.AmountIsNotZero()).ToList();

            return data;
        }

        public override int GetReportSystemId()
		{
			return 249;
		}

        private decimal MatterSummaryIncomesTotal { get; set; }
        public override string DataName { get => "Data"; }
    }
}
