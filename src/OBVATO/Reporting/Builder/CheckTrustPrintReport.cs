/*
 * Prepares a check printout for a single trust transaction. When the constructor gets a positive
 * transaction id, it loads that transaction to take the language from its matter. It also follows
 * the transaction's main GL account to that account's check print template definition.
 * AssignReportData fills the report through the base class and then applies that definition's
 * margins to the first page. FetchData reloads the transaction by TransactionId and wraps it in an
 * RpCheckTrust.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Types;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class CheckTrustPrintReport : BaseReport, IReportBuilder
    {
        private int m_TransactionId;
        private CheckPrintModelDef m_CheckPrintModelDef;

        /// <summary>
        /// Chains with id 0, so no lookup runs. CheckPrintModelDef stays null and SetMargins leaves
        /// the report unchanged.
        /// </summary>
        public CheckTrustPrintReport(OBVATO.Core.DataObjects.Context context)
            : this(context, 0)
        {
        }

        public CheckTrustPrintReport(OBVATO.Core.DataObjects.Context context, int transId)
            : base(context)
        {
            if (transId>0)
            {
                var trans = Singleton<SubLedgerTransactionCreator>.Instance.Create(transId, Context);
                // If any link in the chain is null, LanguageCode keeps whatever value the base
                // class gave it.
                if (trans?.MatterRef?.Language!=null) LanguageCode = trans.MatterRef.Language.Code;
                if (trans?.MainAccountId>0)
                {
                    var glAccount = Singleton<GLAccountCreator>.Instance.Create(trans.MainAccountId, context);
                    if (glAccount?.CheckPrintTemplate?.Definition != null)
                    {
                        // The as cast gives null for any other definition type, and in that case
                        // no margins are applied.
                        CheckPrintModelDef = glAccount.CheckPrintTemplate.Definition as CheckPrintModelDef;
                    }
                }
            }
            TransactionId = transId;
            Title = "Chèque";
            SubTitle = "";
        }

        public override int GetReportSystemId()
        {
            return 242;
        }

        public override void AssignReportData(StiReport report, IJCProgress progress = null, CancellationToken? cancellationToken = null, bool forced = false)
        {
            base.AssignReportData(report, progress, cancellationToken, forced);
            // Margins are set after the base assignment, so they override what the base call
            // leaves on the page.
            SetMargins(report);
        }

        public override void SetMargins(StiReport report)
        {
            if (CheckPrintModelDef != null)
            {
                // A missing or zero margin is replaced by 0.001. For example, a null TopMargin
                // becomes 0.001, while 0.5 stays 0.5.
                var dim1 = CheckPrintModelDef.TopMargin.GetValueOrDefault() != 0 ? CheckPrintModelDef.TopMargin.GetValueOrDefault() : .001M;
                var dim2 = CheckPrintModelDef.BottomMargin.GetValueOrDefault() != 0 ? CheckPrintModelDef.BottomMargin.GetValueOrDefault() : .001M;
                var dim3 = CheckPrintModelDef.LeftMargin.GetValueOrDefault() != 0 ? CheckPrintModelDef.LeftMargin.GetValueOrDefault() : .001M;
                var dim4 = CheckPrintModelDef.RightMargin.GetValueOrDefault() != 0 ? CheckPrintModelDef.RightMargin.GetValueOrDefault() : .001M;

                // Only the first page gets the margins. The decimal values are converted to double
                // for the page margin properties.
                report.Pages[0].Margins.Top = (double)dim1;
                report.Pages[0].Margins.Bottom = (double)dim2;
                report.Pages[0].Margins.Left = (double)dim3;
                report.Pages[0].Margins.Right = (double)dim4;
            }
        }

        public override Object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The transaction is loaded again here instead of being kept from the constructor. The
            // as cast gives null when the id is not a trust transaction.
            var trans = Singleton<SubLedgerTransactionCreator>.Instance.Create(TransactionId, Context) as TrustTransaction;

            var rp = new RpCheckTrust(trans);
            return rp;
        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName
        {
            get { return "Check"; }
        }

        public int TransactionId
        {
            get
            {
                return m_TransactionId;
            }

            set
            {
                if (m_TransactionId != value)
                {
                    m_TransactionId = value;
                }
            }
        }

        public CheckPrintModelDef CheckPrintModelDef
        {
            get
            {
                return m_CheckPrintModelDef;
            }

            set
            {
                if (!ReferenceEquals(m_CheckPrintModelDef, value))
                {
                    m_CheckPrintModelDef = value;
                }
            }
        }
    }
}
