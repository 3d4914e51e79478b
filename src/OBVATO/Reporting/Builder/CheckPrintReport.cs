/*
 * Prints a check for one sub-ledger transaction. When it is built with a positive transaction id,
 * the constructor loads that transaction once to take the matter's language code and the check
 * template definition from the transaction's main G/L account. FetchData later loads the
 * transaction again from TransactionId and wraps it in RpCheck as the report data.
 * AssignReportData runs the base assignment first and then SetMargins, so the template's margins
 * replace those of the first page.
 */
using System.Collections.Generic;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Core.Types;
using System.Threading;
using OBVATO.Core.MetaData;

namespace OBVATO.Reporting.Builder
{
    public class CheckPrintReport : BaseReport,IReportBuilder
    {

        private int m_TransactionId;

        private CheckPrintModelDef m_CheckPrintModelDef;

        public CheckPrintReport(Context context) : this(context,0)
        {
        }

        public CheckPrintReport(Context context,int transId) : base(context)
        {

            // With an id of zero, nothing is loaded: the language stays as the base sets it,
            // CheckPrintModelDef stays null, and SetMargins leaves the page margins alone.
            if (transId>0)
            {
                // This load only supplies the language and the account; FetchData loads the
                // transaction again for the actual report data.
                SubLedgerTransaction transaction = Singleton<SubLedgerTransactionCreator>.Instance.Create(transId, Context);
                if (transaction!=null && transaction.MatterRef!=null && transaction.MatterRef.Language!=null)
                {
                    LanguageCode = transaction.MatterRef.Language.Code;
                }

                if (transaction != null && transaction.MainAccountId>0)
                {
                    GLAccount account = Singleton<GLAccountCreator>.Instance.Create(transaction.MainAccountId, context);
                    if (account != null && account.CheckPrintTemplate!=null && account.CheckPrintTemplate.Definition!=null)
                    {
                        // The as cast gives null when the template definition is of another type,
                        // which has the same effect as having no template.
                        CheckPrintModelDef = account.CheckPrintTemplate.Definition as CheckPrintModelDef;
                    }
                }



            }

            TransactionId = transId;
            Title = "Chèque";
            SubTitle = "";
        }

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.CheckCard;
        }

        public override void AssignReportData(Stimulsoft.Report.StiReport report, IJCProgress progress = null, CancellationToken? cancellationToken = null, bool forced=false)
        {
            base.AssignReportData(report, progress, cancellationToken, forced);
            // Runs after the base assignment so that the template margins are the last ones
            // applied to the page.
            SetMargins(report);
        }

        public override void SetMargins(Stimulsoft.Report.StiReport report)
        {
            //override to get margins form the check defition (Check print template override global settings)
            if (CheckPrintModelDef != null)
            {
                // A margin that is zero or null becomes 0.001. For zero the conditional picks
                // 0.001; for null, null != 0 is true, so null passes through and GetValueOrDefault
                // turns it into 0.001. A value of 0.5 stays 0.5. The same rule applies to all four
                // sides, and only Pages[0] is changed.
                decimal topMargin = (CheckPrintModelDef.TopMargin != 0 ? CheckPrintModelDef.TopMargin : 0.001M).GetValueOrDefault(0.001M);
                report.Pages[0].Margins.Top = (double)topMargin;
                decimal bottomMargin = (CheckPrintModelDef.BottomMargin != 0 ? CheckPrintModelDef.BottomMargin : 0.001M).GetValueOrDefault(0.001M);
                report.Pages[0].Margins.Bottom = (double)bottomMargin;
                decimal leftMargin = (CheckPrintModelDef.LeftMargin != 0 ? CheckPrintModelDef.LeftMargin : 0.001M).GetValueOrDefault(0.001M);
                report.Pages[0].Margins.Left = (double)leftMargin;
                decimal rightMargin = (CheckPrintModelDef.RightMargin != 0 ? CheckPrintModelDef.RightMargin : 0.001M).GetValueOrDefault(0.001M);
                report.Pages[0].Margins.Right = (double)rightMargin;
            }
        }
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            SubLedgerTransaction transaction = Singleton<SubLedgerTransactionCreator>.Instance.Create(TransactionId, Context);
            RpCheck report = new RpCheck(transaction);

            return report;
        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName { get { return "Check"; } }

        public int TransactionId { get { return m_TransactionId; } set { if (m_TransactionId != value) { m_TransactionId = value; } } }

        public CheckPrintModelDef CheckPrintModelDef { get { return m_CheckPrintModelDef; } set { if (m_CheckPrintModelDef != value) { m_CheckPrintModelDef = value; } } }
    }
}
