/*
 * Builds the data for an account statement report. FetchData picks its source in a fixed order:
 * the RpAccountStatement given to the constructor; then the last saved statement of the first
 * matter in MatterIds, read back from JSON; then a wizard model. That wizard is either passed in
 * or built from every indexed matter of that matter's client. With a wizard, FetchClientsData,
 * FetchMattersData and FetchTransactionData fill one row per client, per matter and per
 * transaction, and add each matter's aged balances to the footer totals. ApplyFieldValue runs
 * FetchData again and copies the statement date and the first matter's balances into the RST
 * fields.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Reporting;
using OBVATO.Core.SystemParameter;
using OBVATO.Core.Types;
using OBVATO.ValriRio.Fields;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public partial class AccountStatementReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// Backing field for WizardModel. FetchData fills it when it builds a wizard itself, so
        /// later calls reuse that wizard.
        /// </summary>
        private AccountStatementWizardModel m_WizardModel;

        #region Constructor

        public AccountStatementReport(Context context) : base(context)
        {
            Title = ModelStrings.AccStatementReportDefaultTitle;
            SubTitle = "";
        }

        public AccountStatementReport(Context context, RpAccountStatement data) : this(context)
        {
            // The statement is taken as final. The flag is set so that FetchMattersData adds no
            // synthetic interest row, which it does only while InterestGenerated is false.
            ReportData = data;
            InterestGenerated = true;
        }

        public AccountStatementReport(Context context, AccountStatementWizardModel wizardModel) : this(context)
        {
            // The language is chosen only when there is at least one available matter. It comes
            // from the first matter and falls back to "fr" when that matter has none. With several
            // matters, or a lead matter with no language, the client actor's language wins if it
            // has one. For example, two matters with the lead matter in English and a French
            // client give French.
            if (wizardModel != null && wizardModel.AvailablesMatters != null && !(wizardModel.AvailablesMatters.Count() < 1))
            {
                var tempLeadMatter = Singleton<MatterCreator>.Instance.Create(wizardModel.AvailablesMatters.First().MatterId, Context);
                if (tempLeadMatter != null)
                {
                    LanguageCode = tempLeadMatter.Language != null ? tempLeadMatter.Language.Code : "fr";
                    if (wizardModel.AvailablesMatters.Count() > 1 || tempLeadMatter.Language == null)
                    {
                        var client = tempLeadMatter.GetClient();
                        if (client != null && client.Actor != null && client.Actor.Language != null)
                            LanguageCode = client.Actor.Language.Code;
                    }
                }
            }
            WizardModel = wizardModel;
        }

        #endregion

        #region ReportBuilder Members

        /// <summary>
        /// Fixed identifier that this builder reports.
        /// </summary>
        public override int GetReportSystemId() => 214;

        public override ReportBuilderParams GetAvailableParams()
        {
            // Matter choice is offered only when there is neither a wizard nor prebuilt data,
            // because only then does FetchData read MatterIds.
            if (WizardModel == null && ReportData == null)
                return base.GetAvailableParams() | ReportBuilderParams.MatterChoice;
            else
                return base.GetAvailableParams();
        }
        public void ApplyFieldValue(FieldLoader90 loader)
        {
            loader.SetLoaded(JDFieldGroup.RST);
            // Runs the whole fetch, so a wizard-based report queries the transactions again here.
            var data = FetchData() as RpAccountStatement;
            if (data != null)
            {
                loader.ForceObjectValue("RST_StatementDate", new DateFormatter(data.StatementDate, "", loader.Context));
                // Only the first client's first matter feeds the amount fields; any other matters
                // are ignored here.
                var firstClient = data.Clients.FirstOrDefault();
                if (firstClient != null)
                {
                    var firstLead = firstClient.Matters.FirstOrDefault();
                    if (firstLead != null)
                    {
                        loader.ForceObjectValue("RST_PrevBalanceMnt", new AmountFormatter(firstLead.TotalBalance, "", loader.Context));
                        loader.ForceObjectValue("RST_InterestMnt", new AmountFormatter(firstLead.CalculatedInterest, "", loader.Context));
                        // The new balance adds the interest to the total balance, for example
                        // 500.00 + 12.50 = 512.50.
                        loader.ForceObjectValue("RST_NewBalanceMnt", new AmountFormatter(firstLead.TotalBalance + firstLead.CalculatedInterest, "", loader.Context));
                    }

                }
            }
        }

        public override DataSet ObjectsAsDataset(object data)
        {
            return (SetLogoAsDataset(data as RpAccountStatement));
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Prebuilt data is returned unchanged; only the logo is set from its info bureau.
            if (ReportData != null)
            {
                int infoBureauId = ReportData.InfoBureauId;
                SetLogo("AccountStatement.jpg", infoBureauId, ReportData);
                return ReportData;
            }

            if (WizardModel == null)
            {
                // Only the first matter id is used, even when several are selected.
                if (MatterIds != null && MatterIds.Any())
                {
                    var matter = Singleton<MatterCreator>.Instance.Create(MatterIds.First(), Context);
                    // A saved statement with non-empty JSON is reused as a snapshot instead of
                    // being recomputed from the ledger.
                    if (matter.LastAccountStatement != null &&
                        !string.IsNullOrEmpty(matter.LastAccountStatement.ReportData))
                    {
                        var accountStatement = JsonConvert.DeserializeObject<RpAccountStatement>(matter.LastAccountStatement.ReportData);
                        int infoBureauId = accountStatement.InfoBureauId;
                        SetLogo("AccountStatement.jpg", infoBureauId, accountStatement);
                        return accountStatement;
                    }

                    // If the matter has no client or supplier, the collection stays empty and the
                    // wizard is built over no matters.
                    IndexedMatterCollection matters = new IndexedMatterCollection(Context);
                    var client = matter.GetClientOrSupplier();
                    if (client != null)
                    {
                        matters.Load(
                            new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, client.ActorId));
                    }
                    WizardModel = new AccountStatementWizardModel(Context, matters.Select(x => x.Id).ToArray());
                    WizardModel.ExecuteNext();
                }
                else
                {
                    // With neither a wizard nor a matter id, the result is an empty statement
                    // built from a null wizard.
                    return new RpAccountStatement(null);
                }
            }

            var data = new RpAccountStatement(WizardModel);
            FetchClientsData(data);
            SetLogo("AccountStatement.jpg", data.InfoBureauId, data);
            return data;
        }

        private void FetchClientsData(RpAccountStatement data)
        {
            // Adds one client row per client the wizard returns, each filled with its matters
            // before it is added.
            List<Actor> clients = WizardModel.GetClients();
            foreach (Actor client in clients)
            {
                var clientRowData = new RpAccountStatementClientRow(client);
                FetchMattersData(clientRowData, client);
                data.Clients.Add(clientRowData);
            }
        }

        private void FetchMattersData(RpAccountStatementClientRow data, Actor client)
        {
            List<Matter> matters = WizardModel.GetMattersByClient(client);
            foreach (Matter matter in matters)
            {
                var matterRow = new RpAccountStatementMatterRow(matter, client);
                FetchTransactionData(matterRow);
                // A matter's interest comes from its matching entry in AvailablesMatters. A matter
                // without an entry keeps the default interest and gets no interest row.
                var accStatementMatter = WizardModel.AvailablesMatters.FirstOrDefault(x => x.MatterId == matter.Id);

                if (accStatementMatter != null)
                {
                    matterRow.CalculatedInterest = accStatementMatter.CalculatedInterest;
                    // Adds a synthetic interest row, with Id int.MaxValue and dated at the
                    // statement date, when interest was not generated and the template charges
                    // interest. Its running sum continues from the last visible transaction: a
                    // running sum of 300 plus 12 of interest gives 312.
                    if (!InterestGenerated && WizardModel.ParametersData.TemplateModelRef.ChargeInterest)
                    {
                        RpAccountStatementTransactionRow dummyRow = new RpAccountStatementTransactionRow();
                        dummyRow.Id = int.MaxValue;
                        dummyRow.Amount = accStatementMatter.CalculatedInterest;
                        dummyRow.Balance = accStatementMatter.CalculatedInterest;
                        dummyRow.Date = WizardModel.ParametersData.StatementDate;
                        dummyRow.Description = ModelStrings.AccStatementInterestsGenerated;
                        dummyRow.Number = "";
                        dummyRow.PaidAmount = 0;
                        dummyRow.TransType = SubLedgerTransactionType.Interest.GetEnumDescription();
                        dummyRow.Normalized_SumRunning = dummyRow.Normalized;
                        if (matterRow.Transactions.Any())
                            dummyRow.Normalized_SumRunning += matterRow.Transactions.Last().Normalized_SumRunning;
                        matterRow.Transactions.Add(dummyRow);
                        matterRow.AllTransactions.Add(dummyRow);
                    }
                }

                data.Matters.Add(matterRow);

                // Ages the balances against the statement date, or today when none is set, into
                // bands of 0–30, 31–60, 61–90 and 91–120 days. A last band, with no start, takes
                // everything 121 days old or more. A row dated 45 days before the reference date
                // counts in the thirty-days total.
                DateTime refDate = WizardModel.ParametersData.StatementDate ?? DateTime.Today;
                data.FooterCurrentAmount += ComputeReceivableBalanceFromDate(matterRow.AllTransactions, new DateRange(refDate.AddDays(-30), refDate));
                data.FooterThirtyDaysAmount += ComputeReceivableBalanceFromDate(matterRow.AllTransactions, new DateRange(refDate.AddDays(-60), refDate.AddDays(-31)));
                data.FooterSixtyDaysAmount += ComputeReceivableBalanceFromDate(matterRow.AllTransactions, new DateRange(refDate.AddDays(-90), refDate.AddDays(-61)));
                data.FooterNinetyDaysAmount += ComputeReceivableBalanceFromDate(matterRow.AllTransactions, new DateRange(refDate.AddDays(-120), refDate.AddDays(-91)));
                data.FooterOneHundredTwentyDaysAmount += ComputeReceivableBalanceFromDate(matterRow.AllTransactions, new DateRange(null, refDate.AddDays(-121)));
            }
        }

        /// <summary>
        /// The matter's client transactions up to the statement date that make its receivable
        /// (BTFinancial.IsImpactingReceivable), by date: AllTransactions holds them all, each with
        /// the running sum of its normalized amount. Those dated before ShowTransAfter make the
        /// opening balances; the others are listed in Transactions, less the paid invoices when the
        /// template excludes them. InvoicesAndPayers holds the invoices still open.
        /// </summary>
        private void FetchTransactionData(RpAccountStatementMatterRow matterRow)
        {
            DateTime statementDate = WizardModel.ParametersData.StatementDate ?? DateTime.Today;
            DateTime? showAfter = WizardModel.ParametersData.ShowTransAfter;
            bool excludePaidInvoice = WizardModel.ParametersData.TemplateModelRef.ExcludePaidInvoice;

            // Selects this matter's client-type transactions dated before the day after the
            // statement date, so the whole statement day is included.
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, matterRow.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, OBVATO.Core.BusinessTools.Ledger.BTSubLedgerTransaction.ClientTransactionTypes, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, statementDate.Date.AddDays(1), Criterion.Operators.LessThan), Criteria.LogicalOperartors.And);

            SubLedgerTransactionCollection trades = new SubLedgerTransactionCollection(Context);
            // Sorts by date, then by id, so the running sum follows a stable order when dates tie.
            trades.SortDescriptor.Add(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, SortOrder.Ascending);
            trades.SortDescriptor.Add(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, SortOrder.Ascending);
            trades.Load(criteria);

            decimal runningSum = 0;
            // Rows without a date, or that BTFinancial says do not affect the receivable at the
            // statement date, are skipped entirely, including from totals and the running sum.
            foreach (SubLedgerTransaction trade in trades.Where(x => x.TransDate.HasValue && OBVATO.Core.BusinessTools.Ledger.BTFinancial.IsImpactingReceivable(x, statementDate)))
            {
                var row = new RpAccountStatementTransactionRow(trade);
                runningSum += row.Normalized;
                row.Normalized_SumRunning = runningSum;
                matterRow.AllTransactions.Add(row);
                // The totals take in every kept row, including those that only go into the opening
                // balance.
                matterRow.TotalAmount += row.Amount;
                matterRow.TotalPaidAmount += row.PaidAmount;
                matterRow.TotalBalance += row.Balance;

                bool isInvoice = OBVATO.Core.BusinessTools.Ledger.BTSubLedgerTransaction.TransactionTypeIsFacturation(trade.TransType);
                // Rows dated before ShowTransAfter go only into the opening balance, and
                // non-invoices also into the opening summary balance. When ShowTransAfter is
                // unset, every row goes to the list.
                if (showAfter.HasValue && trade.TransDate.Value.Date < showAfter.Value.Date)
                {
                    matterRow.OpeningBalance += row.Normalized;
                    if (!isInvoice)
                        matterRow.OpeningSummaryBalance += row.Normalized;
                }
                else if (!(excludePaidInvoice && isInvoice && trade.Balance == 0))
                {
                    matterRow.Transactions.Add(row);
                }

                // Open invoices are collected whatever their date relative to ShowTransAfter.
                if (isInvoice && trade.Balance != 0)
                    matterRow.InvoicesAndPayers.Add(new RpAccountStatementInvoiceRow(trade));
            }
        }

        private decimal ComputeReceivableBalanceFromDate(IEnumerable<RpAccountStatementTransactionRow> transactions, DateRange range)
        {
            // Compares date parts only and sums Balance; an empty match gives 0.
            var dateRangedTransactions = transactions.Where(x => x.Date.HasValue && range.Include(x.Date.Value.Date));
            return dateRangedTransactions.Sum(x => x.Balance);
        }

        /// <summary>
        /// Reports no count for this builder.
        /// </summary>
        public override long GetCount() => 0;

        public override string DataName => "Data";

        #endregion

        #region Outil pour Bilan comptable
        public AccountStatementWizardModel WizardModel
        {
            get { return m_WizardModel; }
            // Assigns only when the reference differs.
            set { if (m_WizardModel != value) { m_WizardModel = value; } }
        }

        /// <summary>
        /// When false, FetchMattersData may append a synthetic interest row per matter.
        /// </summary>
        public bool InterestGenerated { get; set; }

        /// <summary>
        /// When set, FetchData returns this object as is and skips every query.
        /// </summary>
        public RpAccountStatement ReportData { get; set; }
		#endregion

    }
}
