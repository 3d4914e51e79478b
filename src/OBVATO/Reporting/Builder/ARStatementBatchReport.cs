/*
 * Builds a batch of account statements with one entry per matter. When matter ids are supplied,
 * only the first one is used to find its client, and the list is replaced by all of that client's
 * matters; otherwise every indexed matter id is used. For each matter, a wizard model supplies the
 * parameters and templates, and an AccountStatementReport with interest generated produces the
 * statement. The first matter's parameters set the batch-wide dates. The built result is not
 * stored in DataRef, so each call without preset data rebuilds it.
 */
using System.Linq;
using System.Threading;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Business.Model;

namespace OBVATO.Reporting.Builder
{
    public class ARStatementBatchReport : BaseReport, IReportBuilder
    {
        public ARStatementBatchReport(Context context) : base(context)
        {
        }

        /// <summary>
        /// Preset data is returned unchanged by FetchData, skipping all matter loading.
        /// </summary>
        public ARStatementBatchReport(RpStatementBatch data, Context context) : base(context)
        {
            DataRef = data;
        }

        public override int GetReportSystemId()
        {
            return 278;
        }

        private RpStatementBatch DataRef { get; set; }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            if (DataRef != null) return DataRef;
            RpStatementBatch result = new RpStatementBatch();
            // Only the first id's client counts. For example, with ids {7, 12}, if matter 7's
            // client owns matters 7, 9 and 15, the list becomes {7, 9, 15}, and 12 is dropped
            // unless it belongs to that client.
            if (MatterIds != null && MatterIds.Any())
            {
                IndexedMatter matterRef = new IndexedMatter(Context);
                matterRef.Load(new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id, MatterIds.First()));
                IndexedMatterCollection col = new IndexedMatterCollection(Context);
                col.Load(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, matterRef.ClientActorId));
                // This overwrites the MatterIds property, so the widened list stays on the
                // instance after the call.
                MatterIds = col.Select(x => x.Id).ToArray();
            }
            else
            {
                IndexedMatterCollection col = new IndexedMatterCollection(Context);
                // The ids come from GetIds on a newly built collection on which no Load call was
                // made.
                MatterIds = col.GetIds().ToArray();
            }            
            foreach (var matterId in MatterIds)
            {
                AccountStatementWizardModel dm = new AccountStatementWizardModel(Context, new[] { matterId });
                // Only the first matter's parameters fill the batch dates; differing values from
                // later matters are not used.
                if (!result.StatementDate.HasValue)
                {
                    result.StatementDate = dm.ParametersData.StatementDate;
                    result.TransDateLimit = dm.ParametersData.ShowTransAfter;
                    result.DaysToConsiderBefore = dm.ParametersData.DaysToConsiderBefore;
                }
                // The null-conditional means a model with no templates gives a null template here.
                ReportTemplate rpTemplate = dm.ReportTemplates?.FirstOrDefault();
                AccountStatementReport accountStatementReport = new AccountStatementReport(Context, dm) { InterestGenerated = true };
                accountStatementReport.TemplateRef = rpTemplate;
                // The statement is fetched without progress or cancellation. It is null if the
                // report returns a type other than RpAccountStatement.
                RpAccountStatement statement = accountStatementReport.FetchData(null) as RpAccountStatement;
                result.Statements.Add(new RpMatterStatementBatch(Singleton<MatterCreator>.Instance.Create(matterId, Context), statement, false, false, Context));
            }
            // The result is returned without being assigned to DataRef, so the next call queries
            // again.
            return result;
        }

        public override long GetCount()
        {
            // Returns 0 whatever FetchData builds.
            return 0;
        }

        public override string DataName
        {
            get
            {
                return "Data";
            }
        }
    }
}
