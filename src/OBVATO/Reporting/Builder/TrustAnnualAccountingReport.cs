/*
 * Builds an annual accounting report for one trust account. It creates a GLConciliation for that
 * account over the chosen date range and hands it to RpTrustAnnualAccounting. The account is the
 * one given by id when it exists, and otherwise the first account loaded with the trust category.
 * The conciliation is built on the first FetchData call and reused on later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Core.Types;
using System.Threading;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Filter;

namespace OBVATO.Reporting.Builder
{
    public class TrustAnnualAccountingReport : BaseReport, IReportBuilder
    {

        private GLConciliation m_Conciliation;

        private int m_TrustAccountId;

        public TrustAnnualAccountingReport(Context context) : this(context, 0)
        {
        }

        public TrustAnnualAccountingReport(Context context, int trustAccountId) : base(context)
        {
            m_TrustAccountId = trustAccountId;
        }

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.TrustAnnualAccounting;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // Adds the date range parameter, so the Dates read in FetchData come from the user's
            // choice.
            return base.GetAvailableParams() | ReportBuilderParams.DateRange;
        }


        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            RpTrustAnnualAccounting report;

            // Once built, the conciliation is kept, so a later change to Dates updates the
            // subtitle but not the conciliation's period.
            if (m_Conciliation == null)
            {
                GLAccount account = null;
                if (m_TrustAccountId > 0)
                    account = Singleton<GLAccountCreator>.Instance.Create(m_TrustAccountId, Context);

                if (account == null)
                {
                    GLAccountCollection colGLAccounts = new GLAccountCollection(Context);
                    colGLAccounts.Load(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category, GLAccountCategory.Trust, Criterion.Operators.Equal));

                    // FirstOrDefault takes the first trust account in load order; when none
                    // exists, account stays null.
                    account = colGLAccounts.FirstOrDefault();
                }


                // Without an account, no conciliation is built and the report receives a null
                // conciliation.
                if (account != null)
                {
                    m_Conciliation = new GLConciliation(Context);


                    m_Conciliation.Account = account;
                    m_Conciliation.EndDate = Dates.End;

                    if (!Dates.Start.HasValue)
                    {
                        // A missing start date becomes one year before the end, plus one day. For
                        // an end of 31 December, that is 1 January of the same year. With no end
                        // date, today is used as the end for this calculation, while EndDate stays
                        // null.
                        Dates.Start = (Dates.End.GetValueOrDefault(DateTime.Today).AddYears(-1)).AddDays(1);
                    }

                    m_Conciliation.StartDate = Dates.Start;
                }

            }


            SubTitle = GetDatesString();
            report = new RpTrustAnnualAccounting(Conciliation);

            return report;
        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName { get { return "Conciliation"; } }

        private GLConciliation Conciliation { get { return m_Conciliation; } }
    }
}
