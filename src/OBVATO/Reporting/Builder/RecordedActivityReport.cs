using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Search;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Licensing;
using Stimulsoft.Report;
using OBVATO.Utilities.Extensions;
using System.Data;
using OBVATO.Utilities;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using System.Threading;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Reporting.Builder
    {
    /// <summary>
    /// Lists each time entry and each outlay as its own row, without totalling. Explicit id lists
    /// can fix the rows; otherwise they are searched by dates and matters.
    /// </summary>
    public class RecordedActivityReport : Reporting.Builder.BaseReport, IReportBuilder
        {
        public RecordedActivityReport(OBVATO.Core.DataObjects.Context context) : this(context, null)
            { }
        public RecordedActivityReport(OBVATO.Core.DataObjects.Context context, DateRange range) : base(context)
            {
            Dates = range;

            this.Title = "Activités enregistrées";

            this.SubTitle = "";

            }

        #region IReportBuilder Members

        public override int GetReportSystemId()
            {
            return Classes.ReportSystemIds.RecordedActivity;
            }

        public override ReportBuilderParams GetAvailableParams()
            {
            return base.GetAvailableParams() | ReportBuilderParams.MatterChoice | ReportBuilderParams.DateRange | ReportBuilderParams.EmployeeChoice;
            }
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
            {
            // The restriction line ends up above the date line, which sits above any subtitle set
            // beforehand. Trim removes the stray line breaks when the restriction line or the
            // previous subtitle is empty.
            SubTitle = GetDatesString() + Environment.NewLine + SubTitle;
            SubTitle = (BusinessTools.BTRpData.GetStatsRestrictionsSubTitle(Context) + Environment.NewLine + SubTitle).Trim();

            var data_time = new ActivityTimeCollection(Context);
            // Stays empty unless a matter filter is set and matching activities are found.
            int[] outlayRemove = new int[] { };
            var criteria = new Criteria();
            // A null id list means search. A non-null list, even an empty one, replaces the search
            // entirely.
            if (this.TimeEntryObjectIds == null)
                {
                this.AddDateRangeCriteria(criteria, EventEntity.ActivityTime, ActivityTimeAttributes.OccurredOn);
                // The matter filter reaches time entries through their activity: only activities
                // in the selected matters that the user is allowed to see are kept.
                bool matterHasActivities = true;
                if (this.MatterIds != null)
                    {
                    var newMatters = new ActivityCollection(null);
                    var final_criteria = new Criteria();
                    this.AddMatterCriteria(final_criteria, EventEntity.Activity, ActivityAttributes.MatterId);
                    ICriteria auth_criteria = BTMatter.GetAllowedMatterIdsCriteria(EventEntity.Activity, ActivityAttributes.MatterId, Context);
                    newMatters.Query(new Enum[] { StandardAttributes.Id }, BTCriteria.JoinCriteria(final_criteria, auth_criteria), 0, 0);
                    matterHasActivities = newMatters.Any();
                    if (matterHasActivities)
                        {
                        outlayRemove = newMatters.Select(x => x.Id).ToArray();
                        criteria.Add(new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.ActivityId, outlayRemove, Criterion.Operators.In));
                        }
                    }
                // With no date range and no matter filter, every time entry is loaded.
                if (matterHasActivities && !criteria.IsEmpty)
                    data_time.Load(criteria);
                else if (matterHasActivities)
                    data_time.Load();
                }
            else
                {
                // An empty explicit list loads nothing, so the report then has no time rows.
                if (this.TimeEntryObjectIds.Any())
                    {
                    criteria.Add(new Criterion(EventEntity.ActivityTime, StandardAttributes.Id, TimeEntryObjectIds, Criterion.Operators.In));
                    data_time.Load(criteria);
                    }
                }

            var result = data_time.Select(x => new RpTimeStats(x)).ToList();
            // Activities already represented by a loaded time entry are excluded from the outlay
            // search below so they are not listed twice.
            var ids = data_time.Select(x => x.ActivityId).Distinct().ToArray();

            var outlays = new IndexedActivityCollection(Context);
            int[] outlayIds;
            criteria = new Criteria();
            if (this.OutlayObjectIds == null)
                {
                this.AddDateRangeCriteria(criteria, IndexedDataEntity.Activity, IndexedActivityAttributes.StartTime);
                this.AddMatterCriteria(criteria, IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId);
                // Only added when there are ids to exclude.
                if (ids.Any())
                    criteria.Add(new Criterion(IndexedDataEntity.Activity, StandardAttributes.Id, ids, Criterion.Operators.NotIn));

                var outlayTan = outlays.GetIds(StandardAttributes.Id, criteria, true);
                outlayIds = outlayTan.ToArray();
                }
            else
                {
                // Explicit outlay ids bypass the date, matter and exclusion filters.
                outlayIds = this.OutlayObjectIds;
                }
            if (outlayIds.Any())
                {
                var data_outlay = new ActivityCollection(this.Context);
                data_outlay.Load(
                    new Criterion(EventEntity.Activity, StandardAttributes.Id, outlayIds.ToArray(), Criterion.Operators.In));
                if (data_outlay.Any())
                    result.AddRange(data_outlay.Select(x => new RpTimeStats(x)));
                }

            // si un staff intéressé est demandé, on filtre
            var actors = this.GetActorIds();
            // Null means every employee; an empty set removes every row.
            if (actors != null)
                {
                result = result.Where(x => actors.Contains(x.EmployeId)).ToList();
                }
            // Zero-amount rows are dropped only from searched results. Explicitly requested
            // entries are always kept.
            if (this.TimeEntryObjectIds == null)
                return result.Where(x => x.MntTotalFeeAndOutlay.AmountIsNotZero()).ToList();
            return result.ToList();
            }
        public override long GetCount()
            {
            return 0;
            }

        #endregion

        public override string DataName
            {
            get { return "Times"; }
            }

        /// <summary>
        /// Renvoie une liste contenant les ids des employés à afficher dans le rapport.
        /// Soit la liste est un champ de la classe, soit elle est retournée par le systme de restriction
        /// global de l'utilisateur. La liste peut être null (=tous), vide (aucun) ou contenir un par un les éléments inclus.
        /// </summary>
        /// <returns>Un iteratif is possible pour le résultat ou null si aucune restriction n'est défnie</returns>
        public HashSet<int> GetActorIds()
            {
            // An empty ActorIds is treated like null and falls back to the user's restriction.
            if (this.ActorIds != null && ActorIds.Any())
                {
                return new HashSet<int>(this.ActorIds);
                }
            else
                {
                var r = this.Context.GetCurrentRestrictionStats();
                // A restriction may yield an empty set, which hides every row. Only NoRestriction
                // returns null.
                if (r != Core.DataObjects.RestrictionLevel.NoRestriction)
                    return new HashSet<int>(Singleton<PermissionManager>.Instance.GetActorIdsFromRestriction(r, this.Context));
                return null; // pas d'info c'est donc que tous les employés sont accessibles
                }
            }
        /// <summary>
        /// Les identifiants des enregistrements de temps à inclure dans le rapport. S'il est mis le rapport montrera
        /// uniquement ces enregistrements.
        /// S'il est mis à null, tous les enregistrements seront recherchés
        /// </summary>
        public int[] TimeEntryObjectIds { get; set; }
        /// <summary>
        /// Les identifiants demandés explicitement de débours à inclure dans le rapport,
        /// S'il est mis le rapport montrera uniquement ces enregistrements.
        /// S'il est mis à null tous les enregistrements seront recherchés
        /// </summary>
        public int[] OutlayObjectIds { get; set; }


        }
    }
