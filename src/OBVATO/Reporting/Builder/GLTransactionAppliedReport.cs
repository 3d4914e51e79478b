/*
 * Builds the applied general-ledger journal report. The constructors set the French title and an
 * optional id filter. FetchData turns either that id list or a reference-class and date filter
 * into a loaded GLTransactionCollection, then pairs each transaction with its source sub-ledger
 * transaction as an RpGLTransactionApplied row. The report and parent ids are fixed numbers, and
 * DataName "Trans" names the row list.
 */
using System.Linq;
using System.Threading;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Results;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DocGenerator.BusinessTools;
using System.Collections.Generic;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Journal of applied GL transactions with their sub-ledger details; ObjectIds
    /// can narrow them to given ids.
    /// </summary>
    public class GLTransactionAppliedReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// Without ids, ObjectIds stays null, so FetchData uses the class and date filter instead
        /// of an id list.
        /// </summary>
        public GLTransactionAppliedReport(Context context) : this(context, null)
        {
        }
        
        public GLTransactionAppliedReport(Context context, IEnumerable<int>? ids) : base(context)
        {
            ObjectIds = ids;
            Title = "Journal Général";
            // Left empty on purpose, so that FetchData fills it with the date range on its first
            // call.
            SubTitle = "";
        }

        public override int GetReportSystemId()
        {
            return 268;
        }

        public override int GetParentSystemId()
        {
            return 252;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams();
        }
         
        /// <summary>
        /// The ledger transactions of ObjectIds, or else those of the supplier sub-ledger in the period,
        /// by date then id, each with the sub-ledger transaction it comes from (null for a journal entry).
        /// </summary>
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Only an empty subtitle is replaced, so a subtitle set by the caller is kept; once
            // filled, the dates string stays on this instance for later calls.
            if (string.IsNullOrEmpty(SubTitle))
                SubTitle = GetDatesString();

            var result = new List<RpGLTransactionApplied>();
            var criteria = new Criteria();
            // Any non-null ObjectIds takes this branch, even an empty one, and the report's date
            // range is then not applied.
            if (ObjectIds != null)
            {
                criteria.Add(new Criterion(LedgerEntity.GLTransaction, StandardAttributes.Id, ObjectIds.ToArray(), Criterion.Operators.In));
            }
            else
            {
                // Keeps only transactions whose reference object class is one of these two
                // classes.
                var classIds = new[] { ClassIds.Get(typeof(SubLedgerTransaction)), ClassIds.Get(typeof(SupplierTransaction)) };
                criteria.Add(new Criterion(LedgerEntity.GLTransaction, GLTransactionAttributes.RefObjectClassId, classIds, Criterion.Operators.In));
                AddDateRangeCriteria(criteria, LedgerEntity.GLTransaction, GLTransactionAttributes.TransDate);
            }

            var transactions = new GLTransactionCollection(Context);
            transactions.Load(criteria);
            // Sorting is done in memory after the load; ThenBy on Id keeps the order of same-day
            // transactions repeatable.
            foreach (GLTransaction transaction in transactions.OrderBy(x => x.TransDate).ThenBy(x => x.Id))
            {
                // A RefObjectId of zero or below gives a null source; otherwise each row makes one
                // creator call.
                SubLedgerTransaction source = transaction.RefObjectId > 0
                    ? Singleton<SubLedgerTransactionCreator>.Instance.Create(transaction.RefObjectId, Context)
                    : null;
                result.Add(new RpGLTransactionApplied(transaction, source));
                // Cancellation is checked after the row is added, so the current row is kept and
                // the partial list is returned without an exception.
                if (cancellationToken != null && cancellationToken.Value.IsCancellationRequested)
                    break;
            }
            return result;
        }

        public override long GetCount()
        {
            // Returns a fixed 0; no query is made.
            return 0;
        }

        public override string DataName
        {
            get
            {
                return "Trans";
            }
        }

        IEnumerable<int>? m_ObjectIds;
        public IEnumerable<int>? ObjectIds { 
            get => m_ObjectIds; 
            set {
                // Stores the value only when the reference differs, so assigning the same instance
                // again does nothing.
                if(m_ObjectIds != value) {
                    m_ObjectIds = value;
                }
           }
        }
    }
}
