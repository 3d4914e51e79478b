/*
 * Builds the fee-outlay and summary report variants by reshaping the rows that their base builders
 * fetch. Each FetchData calls the base FetchData and casts the result. It sorts the rows by a
 * display key and groups them by the matching id. Each group becomes a record whose header fields
 * are copied from the group's first row. The fee-outlay builders, whose parent id is 1027, call
 * ComputeSums on the finished report; the summary builders, whose parent id is 1050, fill
 * report.Fees from the whole activity list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.Docs;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.MesuroMaitre.DataContracts;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataBridge;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Lists the fee-outlay rows per client instead of per matter. Its parent id 1027 is the report
    /// id of ARTecFeeOutlayByMatterReport below.
    /// </summary>
    public class ARTecFeeOutlayByClientReport : TecDetailsReport, IReportBuilder
    {
        public ARTecFeeOutlayByClientReport(Context context) : base(context) { }

        public override int GetReportSystemId()
        {
            return 1028;
        }

        public override int GetParentSystemId()
        {
            return 1027;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // The base returns RpTecMatterDetails rows, which are regrouped here without being
            // changed.
            var data = base.FetchData(progress, cancellationToken) as List<RpTecMatterDetails>;
            RpTecFeeOutlayActors report = new RpTecFeeOutlayActors();
            report.Actors = new List<RpTecActorDetails>();

            // GroupBy yields groups in the order in which each key first appears, so sorting by
            // client number first puts the clients in number order. A client whose rows carry
            // different numbers is placed by the lowest of them.
            foreach (var grp in data.OrderBy(x => x.MatterClientNumber).GroupBy(x => x.MatterClientId))
            {
                var record = new RpTecActorDetails(grp);
                // A grouping from GroupBy always holds at least one element, so firstMatter is not
                // null here. All the client fields come from this row, which is the one with the
                // lowest client number.
                var firstMatter = grp.FirstOrDefault();
                record.ActorId = firstMatter.MatterClientId;
                record.ActorName = firstMatter.MatterClientName;
                record.ActorNumber = firstMatter.MatterClientNumber;
                record.ActorPhone = firstMatter.MatterClientPhone;
                report.Actors.Add(record);
            }
            // ComputeSums runs once, after every client record is added, so it sees the complete
            // Actors list.
            report.ComputeSums();
            return report;
        }

    }

    /// <summary>
    /// Root of the fee-outlay family: its report id and its parent id are both 1027.
    /// </summary>
    public class ARTecFeeOutlayByMatterReport : TecDetailsReport, IReportBuilder
    {
        public ARTecFeeOutlayByMatterReport(Context context) : base(context) { }

        public override int GetReportSystemId()
        {
            return 1027;
        }

        public override int GetParentSystemId()
        {
            return 1027;
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var data = base.FetchData(progress, cancellationToken) as List<RpTecMatterDetails>;
            RpTecFeeOutlayMatters report = new RpTecFeeOutlayMatters();
            // No grouping is done here; the matter rows are only sorted by matter number before
            // the sums are computed.
            report.Matters = data.OrderBy(x => x.MatterMatterNumber).ToList();
            report.ComputeSums();
            return report;
        }
    }

    /// <summary>
    /// Summary by client, which adds to each client record the name read from that client's
    /// IndexedClient.
    /// </summary>
    public class ARTecSummaryByClientReport : ARTecActivityDetailReport, IReportBuilder
    {
        public ARTecSummaryByClientReport(Context context) : base(context) { }

        public override int GetReportSystemId()
        {
            return 1051;
        }

        public override int GetParentSystemId()
        {
            return 1050;
        }

        public override string DataName
        {
            get { return "Data"; }
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // Each summary builder takes the RpMatterActivies that ARTecActivityDetailReport
            // produces and works on its Activities list.
            var data = base.FetchData(progress, cancellationToken) as RpMatterActivies;
            RpTecSummaryActors report = new RpTecSummaryActors();

            // Sorting by client number and then grouping by client id puts the clients in number
            // order, because each group takes the position of its first row.
            foreach (var grp in data.Activities.OrderBy(x => x.MatterClientNumber).GroupBy(x => x.MatterClientId))
            {
                var first = grp.First();
                // Unlike the other summary builders, this one uses RpTecSummaryActorWithERC, which
                // has the extra ERCName field set below.
                var record = new RpTecSummaryActorWithERC(grp);
                record.ActorId = first.MatterClientId;
                record.ActorName = first.MatterClientName;
                record.ActorNumber = first.MatterClientNumber;
                record.ActorPhone = first.MatterClientPhone;
                // A new IndexedClient is loaded for every client group, so this makes one lookup
                // per client. Only a Ready status copies ResponsibleActorName into ERCName; any
                // other status leaves ERCName unset by this loop.
                IndexedClient ic = new IndexedClient(Context);
                var test = ic.Load(new Criterion(IndexedDataEntity.Client, StandardAttributes.Id, record.ActorId));
                if (test == Status.Ready)
                {
                    record.ERCName = ic.ResponsibleActorName;
                }
                report.Actors.Add(record);
            }

            // Fees are built from the full activity list and not per group, so they span all
            // activities whatever the grouping above.
            report.Fees = RpTecSummaryFee.BuildSummaryFees(data.Activities);

            return report; 
        }
    }

    /// <summary>
    /// Groups the activities by their actor, using the same RpTecSummaryActorMatters record type as
    /// the ERD-by-matter builder.
    /// </summary>
    public class ARTecSummaryByEmployeeMatterReport : ARTecActivityDetailReport, IReportBuilder
    {
        public ARTecSummaryByEmployeeMatterReport(Context context) : base(context) { }

        public override int GetReportSystemId()
        {
            return 1055;
        }

        public override int GetParentSystemId()
        {
            return 1050;
        }

        public override string DataName
        {
            get { return "Data"; }
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var data = base.FetchData(progress, cancellationToken) as RpMatterActivies;
            RpTecSummaryActorsMatters report = new RpTecSummaryActorsMatters();

            // Rows are sorted by full name but grouped by id. Two actors with the same name
            // therefore stay in separate groups, and an actor whose rows carry different names
            // takes the first of them in sort order.
            foreach (var grp in data.Activities.OrderBy(x => x.ActorFullName).GroupBy(x => x.ActorId))
            {
                var first = grp.First();
                var record = new RpTecSummaryActorMatters(grp);
                record.ActorId = first.ActorId;
                record.ActorName = first.ActorFullName;
                report.Actors.Add(record);
            }

            report.Fees = RpTecSummaryFee.BuildSummaryFees(data.Activities);

            return report;
        }
    }

    /// <summary>
    /// Uses the same grouping as the employee-matter builder, but each group becomes the flat
    /// RpTecSummaryActor record.
    /// </summary>
    public class ARTecSummaryByEmployeeReport : ARTecActivityDetailReport, IReportBuilder
    {
        public ARTecSummaryByEmployeeReport(Context context) : base(context) { }

        public override int GetReportSystemId()
        {
            return 1054;
        }


        public override int GetParentSystemId()
        {
            return 1050;
        }

        public override string DataName
        {
            get { return "Data"; }
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var data = base.FetchData(progress, cancellationToken) as RpMatterActivies;
            RpTecSummaryActors report = new RpTecSummaryActors();

            // Groups are placed in full-name order, and ActorName is read from each group's first
            // row.
            foreach (var grp in data.Activities.OrderBy(x => x.ActorFullName).GroupBy(x => x.ActorId))
            {
                var first = grp.First();
                var record = new RpTecSummaryActor(grp);
                record.ActorId = first.ActorId;
                record.ActorName = first.ActorFullName;
                report.Actors.Add(record);
            }

            report.Fees = RpTecSummaryFee.BuildSummaryFees(data.Activities);

            return report;
        }
    }

    /// <summary>
    /// Groups the activities by the matter's ERC. Unlike the other builders, it adds its records to
    /// MainActors and not to Actors.
    /// </summary>
    public class ARTecSummaryByERCClientReport : ARTecActivityDetailReport, IReportBuilder
    {
        public ARTecSummaryByERCClientReport(Context context) : base(context) { }

        public override int GetReportSystemId()
        {
            return 1056;
        }

        public override int GetParentSystemId()
        {
            return 1050;
        }

        public override string DataName
        {
            get { return "Data"; }
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var data = base.FetchData(progress, cancellationToken) as RpMatterActivies;
            RpTecSummaryActorsClients report = new RpTecSummaryActorsClients();

            // The ERC id and name come from the matter fields on each activity, so an activity is
            // filed under its matter's ERC and not under its own actor.
            foreach (var grp in data.Activities.OrderBy(x => x.MatterERCName).GroupBy(x => x.MatterERCId))
            {
                var first = grp.First();
                var record = new RpTecSummaryActorClients(grp);
                record.ActorId = first.MatterERCId;
                record.ActorName = first.MatterERCName;
                report.MainActors.Add(record);
            }

            report.Fees = RpTecSummaryFee.BuildSummaryFees(data.Activities);

            return report;
        }
    }

    /// <summary>
    /// Builds the same grouping as the ERC-client builder, but each group becomes the flat
    /// RpTecSummaryActor record in Actors.
    /// </summary>
    public class ARTecSummaryByERCReport : ARTecActivityDetailReport, IReportBuilder
    {
        public ARTecSummaryByERCReport(Context context) : base(context) { }

        public override int GetReportSystemId()
        {
            return 1052;
        }

        public override int GetParentSystemId()
        {
            return 1050;
        }

        public override string DataName
        {
            get { return "Data"; }
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var data = base.FetchData(progress, cancellationToken) as RpMatterActivies;
            RpTecSummaryActors report = new RpTecSummaryActors();

            foreach (var grp in data.Activities.OrderBy(x => x.MatterERCName).GroupBy(x => x.MatterERCId))
            {
                var first = grp.First();
                var record = new RpTecSummaryActor(grp);
                record.ActorId = first.MatterERCId;
                record.ActorName = first.MatterERCName;
                report.Actors.Add(record);
            }

            report.Fees = RpTecSummaryFee.BuildSummaryFees(data.Activities);

            return report;
        }
    }

    /// <summary>
    /// Groups the activities by the matter's ERD, with records of type RpTecSummaryActorMatters.
    /// </summary>
    public class ARTecSummaryByERDMatterReport : ARTecActivityDetailReport, IReportBuilder
    {
        public ARTecSummaryByERDMatterReport(Context context) : base(context) { }

        public override int GetReportSystemId()
        {
            return 1057;
        }


        public override int GetParentSystemId()
        {
            return 1050;
        }

        public override string DataName
        {
            get { return "Data"; }
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var data = base.FetchData(progress, cancellationToken) as RpMatterActivies;
            RpTecSummaryActorsMatters report = new RpTecSummaryActorsMatters();

            // Sorting by ERD name and grouping by ERD id puts the groups in name order; each
            // group's name comes from its first row.
            foreach (var grp in data.Activities.OrderBy(x => x.MatterERDName).GroupBy(x => x.MatterERDId))
            {
                var first = grp.First();
                var record = new RpTecSummaryActorMatters(grp);
                record.ActorId = first.MatterERDId;
                record.ActorName = first.MatterERDName;
                report.Actors.Add(record);
            }

            report.Fees = RpTecSummaryFee.BuildSummaryFees(data.Activities);

            return report;
        }
    }

    /// <summary>
    /// Builds the same ERD grouping, but each group becomes the flat RpTecSummaryActor record.
    /// </summary>
    public class ARTecSummaryByERDReport : ARTecActivityDetailReport, IReportBuilder
    {
        public ARTecSummaryByERDReport(Context context) : base(context) { }

        public override int GetReportSystemId()
        {
            return 1053;
        }


        public override int GetParentSystemId()
        {
            return 1050;
        }

        public override string DataName
        {
            get { return "Data"; }
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var data = base.FetchData(progress, cancellationToken) as RpMatterActivies;
            RpTecSummaryActors report = new RpTecSummaryActors();

            foreach (var grp in data.Activities.OrderBy(x => x.MatterERDName).GroupBy(x => x.MatterERDId))
            {
                var first = grp.First();
                var record = new RpTecSummaryActor(grp);
                record.ActorId = first.MatterERDId;
                record.ActorName = first.MatterERDName;
                report.Actors.Add(record);
            }

            report.Fees = RpTecSummaryFee.BuildSummaryFees(data.Activities);

            return report;
        }
    }

    /// <summary>
    /// Root of the summary family: its report id and its parent id are both 1050, the parent that
    /// every other summary builder names.
    /// </summary>
    public class ARTecSummaryByMatterReport : ARTecActivityDetailReport, IReportBuilder
    {
        public ARTecSummaryByMatterReport(Context context) : base(context) { }

        public override int GetReportSystemId()
        {
            return 1050;
        }

        public override int GetParentSystemId()
        {
            return 1050;
        }

        public override string DataName
        {
            get { return "Data"; }
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var data = base.FetchData(progress, cancellationToken) as RpMatterActivies;
            RpTecSummaryMatters report = new RpTecSummaryMatters();

            // Each matter record is built directly from its group, and no header fields are copied
            // here.
            foreach (var grp in data.Activities.OrderBy(x => x.MatterMatterNumber).GroupBy(x => x.MatterMatterId))
            {
                report.Matters.Add(new RpTecSummaryMatter(grp));
            }

            report.Fees = RpTecSummaryFee.BuildSummaryFees(data.Activities);

            return report;
        }
    }
}
