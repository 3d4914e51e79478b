/*
 * Builds the data for a single deposit report. FetchData loads the general-ledger transaction for
 * DepositId and retitles the report from it. It then loads every sub-ledger transaction tagged
 * with that deposit id and wraps both in one RpGLDeposit. DepositId must be set, by the
 * constructor or the property, before FetchData runs.
 */
using System.Collections.Generic;
using System.Linq;

using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Types;
using OBVATO.SYRANOR;
using OBVATO.MesuroMaitre.DataContracts;
using System.Threading;

using CORE = OBVATO.Core.DataObjects;

namespace OBVATO.Reporting.Builder
{
    public class GLDepositReport : BaseReport, IReportBuilder
    {
        #region VARIABLES
        private int m_DepositId;
        #endregion VARIABLES

        #region CONSTRUCTORS
        public GLDepositReport(Context context)
            : this(context, 0)
        { }

        public GLDepositReport(Context context, int depositId)
            : base(context)
        {
            this.DepositId = depositId;

            this.Title = "Dépôt";
            this.SubTitle = "";
        }
        #endregion CONSTRUCTORS

        #region METHODS
        public override int GetReportSystemId()
        {
            return 211;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // When the transaction can't be built or has no postings, FetchData returns null, so
            // there is no report object, and the title stays as the constructor set it.
            var glDeposit = Utilities.Singleton<CORE.GLTransactionCreator>.Instance.Create(this.DepositId, this.Context);
            if (glDeposit == null || glDeposit.Postings.Count == 0)
                return null;
            if (glDeposit != null)
            {
                // The account shown is that of the posting with the lowest Id: postings 7 and 3
                // give posting 3's account. A missing date yields DateTime.MinValue, formatted
                // with the current culture's short date pattern.
                this.Title = "Dépôt au compte " + glDeposit.Postings.OrderBy(x=>x.Id).FirstOrDefault().AccountRef.Number + " (" + glDeposit.TransDate.GetValueOrDefault().ToShortDateString() + ")";
            }

            var deps = new SubLedgerTransactionCollection(this.Context);
            // Gathers the sub-ledger rows that carry this deposit id so they are reported
            // alongside the ledger postings.
            deps.Load(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.DepositId, this.DepositId), 0, 0);

            var n = new OBVATO.Reporting.RpGLDeposit(glDeposit, deps);

            return n;
        } // FetchData

        public override long GetCount()
        {
            return 0;
        } // GetCount
        #endregion METHODS

        #region PROPERTIES

        public override string DataName
        {
            get { return "Deposit"; }
        }

        public int DepositId
        {
            get
            {
                return m_DepositId;
            }
            set
            {
                if (this.m_DepositId != value)
                {
                    this.m_DepositId = value;
                }
            }
        }
        #endregion PROPERTIES

    } // CLASS
} //NAMESPACE
