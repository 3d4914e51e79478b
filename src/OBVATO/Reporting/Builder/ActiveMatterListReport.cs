/*
 * Builds the list of matters active during the report's date range, optionally limited to chosen
 * matter ids, with each matter paired with its invoiced activity up to the end date. GetCriteria
 * builds the matter filter and, when Dates.End is null, sets it to the current time; FetchData and
 * GetCount both rely on it. FetchData must call GetCriteria before reading Dates.End.Value.
 * Matters are loaded in pages together with their classifications, intervenors and meta-data, and
 * then each matter's activity is loaded one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Reporting.Builder;

public class ActiveMatterListReport : BaseReport, IReportBuilder
{
    /// <summary>
    /// Passing null ids leaves MatterIds unset, so no id restriction is applied.
    /// </summary>
    public ActiveMatterListReport(Context context)
        : this(context, null)
    {
    }

    public ActiveMatterListReport(Context context, IEnumerable<int> ids)
        : base(context)
    {
        if (ids != null)
        {
            MatterIds = ids.ToArray();
        }

        Title = "Liste de dossiers";
        SubTitle = "";
    }

    public override int GetReportSystemId()
    {
        return 41;
    }

    public override ReportBuilderParams GetAvailableParams()
    {
        return base.GetAvailableParams() | ReportBuilderParams.MatterChoice;
    }

    public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
    {
        if (progress != null)
        {
            progress.Reset(JCReportingStrings.TxtGeneratingReport);
            progress.IncrementValue(null, TemplateRef?.Name != null ? TemplateRef.Name.Value : Title);
        }
        var matterInfoCollection = new List<RpMatterInfos>();
        var criteria = GetCriteria();
        // Runs after GetCriteria so that Dates.End has a value; any time on day D becomes 23:59:59
        // on day D.
        var end = Dates.End.Value.AddDays(1).Date.AddSeconds(-1);
        var matters = new MatterCollection(Context);
        // The total count sizes both the pagination and the progress maximum.
        var totalCount = matters.QueryCount(criteria);
        if (progress != null)
        {
            progress.Maximum = totalCount;
            progress.Value = 0;
        }

        // The loader is called with an offset and limit for each page of up to 1000 matters, each
        // page going into a new collection.
        var matterList = EnumerableHelper.Paginate(totalCount,
            (offset, limit) =>
            {
                matters = new MatterCollection(Context);
                // Sorting by number gives successive offsets a stable order, so pages neither
                // overlap nor skip matters.
                matters.SortDescriptor.Add(MatterEntity.Number);
                matters.Load(criteria, offset, limit);
                // chargement des classifications des mandats
                var mCl = matters.LoadRelatedClassifications();
                var clItem = mCl.LoadRelatedClassificationItems();
                var clDef = clItem.LoadRelatedClassificationDefs();
                // Definitions are attached to items, items to classifications, then
                // classifications to matters, so each level is complete before it is attached.
                clItem.AssignClassificationDefs(clDef);
                mCl.AssignClassificationItems(clItem);
                matters.AssignClassifications(mCl);
                // chargement des intervenants avec leur classifications
                var inter = matters.LoadRelatedIntervenors();
                // The matter classifications were already assigned to the matters, so reusing the
                // variable for intervenor classifications leaves them in place.
                mCl = inter.LoadRelatedClassifications();
                inter.AssignClassifications(mCl);
                matters.AssignIntervenors(inter);
                // chargement des meta-datas
                var meta = matters.LoadRelatedMetaDatas();
                matters.AssignMetaDatas(meta);

                return matters;
            }, 1000u);

        foreach (var matter in matterList)
        {
            var activity = new InvoicedActivityAggregate(Context, false)
            {
                ReportType = InvoicedActivityViewType.Matters
            };
            var crit = new Criteria();
            crit.Add(IndexedActivityJoin.MatterId, matter.Id, Criterion.Operators.Equal);
            // Only activity dated before the end-of-day bound computed above is aggregated for
            // this matter.
            crit.Add(IndexedActivityJoin.ActivityDate, end, Criterion.Operators.LessThan);

            activity.Load(crit);
            // The untruncated end date is passed here, not the end-of-day bound.
            matterInfoCollection.Add(new RpActiveMatterFullInfos(matter, activity, Dates.End.Value));
            if (progress != null)
            {
                progress.Value++;
            }

            // Cancellation is checked after each matter, so the matters processed so far are still
            // returned.
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
            {
                break;
            }
        }

        return matterInfoCollection;
    }

    private ICriteria GetCriteria()
    {
        // Sets the shared end date when unset, which FetchData later reads.
        Dates.End ??= DateTime.Now;
        var idCrit = new Criteria();
        var tauxDebutCrit = new Criteria();
        var tauxFinCrit = new Criteria();
        // A null or empty id array adds no id restriction.
        if (MatterIds is { Length: > 0 })
        {
            idCrit.Add(MatterJoin.Id, MatterIds, Criterion.Operators.In);
        }

        // Keeps matters that have no end date or that closed after the start date.
        if (Dates.Start != null)
        {
            tauxDebutCrit.Add(MatterJoin.EndDate, null, Criterion.Operators.IsNull);
            tauxDebutCrit.Add(MatterJoin.EndDate, Dates.Start.Value, Criterion.Operators.GreaterThan,
                Criteria.LogicalOperartors.Or);
        }

        if (Dates.End != null)
        {
            // Before the day after End means opened on or before the end day, whatever the time;
            // matters with no opening date are kept too.
            tauxFinCrit.Add(MatterJoin.OpenedOn, Dates.End.Value.AddDays(1), Criterion.Operators.LessThan);
            tauxFinCrit.Add(MatterJoin.OpenedOn, null, Criterion.Operators.IsNull, Criteria.LogicalOperartors.Or);
        }

        // The three groups are added as nested criteria, and a group stays empty when its
        // condition was not met.
        var crActive = new Criteria();
        crActive.Add(idCrit);
        crActive.Add(tauxDebutCrit);
        crActive.Add(tauxFinCrit);
        return crActive;
    }

    public override long GetCount()
    {
        var criteria = GetCriteria();
        var matterCollection = new MatterCollection(Context);
        return matterCollection.QueryCount(criteria);
    }

    public override string DataName => "Matters";
}
