/*
 * Builds time usage statistics by reading detailed invoiced-activity rows page by page and
 * totalling them into one RpTimeStats per group of matter, employee, billable flag and price mode.
 * FetchData sets the subtitle, builds the date and matter criteria, then passes each row to the
 * virtual AddData. Derived reports override AddData to add a period to the group key. Groups are
 * held in a dictionary keyed by the GroupKey struct. After all pages are read, the groups are
 * limited to the employees returned by GetActorIds.
 */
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
    public class TimeStatsReport : Reporting.Builder.BaseReport, IReportBuilder
        {
        public TimeStatsReport(OBVATO.Core.DataObjects.Context context) : this(context, null)
            { }
        public TimeStatsReport(OBVATO.Core.DataObjects.Context context, DateRange range) : base(context)
            {
            Dates = range;

            this.Title = "Statistiques d'utilisations";

            this.SubTitle = "";

            }

        #region IReportBuilder Members

        public override int GetReportSystemId()
            {
            return Classes.ReportSystemIds.TimeStats;
            }

        public override ReportBuilderParams GetAvailableParams()
            {
            return base.GetAvailableParams() | ReportBuilderParams.MatterChoice | ReportBuilderParams.DateRange | ReportBuilderParams.EmployeeChoice;
            }
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
            {
            var invoicedActivities = new Dictionary<GroupKey, RpTimeStats>();
            // A subtitle that is already set is kept, and only an empty one is replaced by the
            // date text. The restriction text is then put in front of it.
            if (string.IsNullOrEmpty(SubTitle))
                SubTitle = GetDatesString();
            SubTitle = (BusinessTools.BTRpData.GetStatsRestrictionsSubTitle(Context) + Environment.NewLine + SubTitle).Trim();


            var criteria = new Criteria();
            AddDateRangeCriteria(criteria, EventEntity.ActivityTime, ActivityTimeAttributes.OccurredOn);
            AddMatterCriteria(criteria, IndexedDataEntity.Matter, StandardAttributes.Id);
            // Rows with no time entry id are excluded, so only rows that come from a recorded time
            // are counted.
            criteria.Add(new Criterion(EventEntity.ActivityTime, StandardAttributes.Id, null, Criterion.Operators.NotEqual));

            // Sorting by the time entry id gives the same order on every call. The offset paging
            // below needs this so that no row is skipped or read twice.
            var sorts = new SortDescriptor();
            sorts.Add(EventEntity.ActivityTime, StandardAttributes.Id);
            int limit = 4995;
            int i = 0;
            var res = BTInvoicedActivity.GetInvoicedActivityReportList(InvoicedActivityViewType.Detailed, false, this.Context, sorts, null, null, criteria, null, limit, i);
            // Pages are requested at offsets 0, 4995, 9990 and so on, until a call returns no row.
            // All pages feed the same dictionary, so one group can collect rows from several
            // pages.
            while(res.Count > 0)
                {
                res.ToList().ForEach(x=>AddData(x, invoicedActivities));
                i += limit;
                res = BTInvoicedActivity.GetInvoicedActivityReportList(InvoicedActivityViewType.Detailed, false, this.Context, sorts, null, null, criteria, null, limit, i);
                }
            // si un staff intéressé est demandé, on filtre
            var actors = this.GetActorIds();
            // Filtering after grouping works because the employee id is part of every group key. A
            // null set means there is no restriction, and all groups are returned.
            if (actors != null)
                {
                return invoicedActivities.Values.Where(x=>actors.Contains(x.EmployeId)).ToList();
                }
            return invoicedActivities.Values.ToList();
            }


        /// <summary>
        /// ajoute un enregistement à la totalisation
        /// </summary>
        /// <param name="item">la ligne brute représentant l'enr de temps</param>
        /// <param name="data">les data où le comptage est fait</param>
        protected virtual void AddData(InvoicedActivityReportItem item, Dictionary<GroupKey, RpTimeStats> data)
            {
            // A null price mode is stored as -1, the same value as the constructor default.
            var key = new GroupKey(item.MatterId, item.EmployeeId, item.Billable, item.InvoicePriceMode ?? -1);
            RpTimeStats v = null;
            if (!data.TryGetValue(key, out v))
                {
                v = new RpTimeStats(item);
                data[key] = v;
                }
            else
                {
                // Take two rows with the same key and a fee rate of 100, with elapsed times of 1.5
                // and then 2. The first row creates the entry through the RpTimeStats constructor,
                // and the second adds 200 to MntTotal and 2 to TimeTotal.
                v.MntTotal += item.FeeRate * item.ElapsedTime;
                v.TimeTotal += item.ElapsedTime;
                }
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
            // A non-empty ActorIds is used as given. An empty array is treated like null and falls
            // back to the user's statistics restriction: NoRestriction gives null, and any other
            // level gives the set from the PermissionManager.
            if (this.ActorIds != null && ActorIds.Any())
                {
                return new HashSet<int>(this.ActorIds);
                }
            else
                {
                var r = this.Context.GetCurrentRestrictionStats();
                if (r != Core.DataObjects.RestrictionLevel.NoRestriction)
                    return new HashSet<int>(Singleton<PermissionManager>.Instance.GetActorIdsFromRestriction(r, this.Context));
                return null; // pas d'info c'est donc que tous les employés sont accessibles
                }
            }


        /// <summary>
        /// Serves as the dictionary key. It has no Equals or GetHashCode override, so it uses the
        /// default struct comparison of all five fields, and two keys match only when every field
        /// matches.
        /// </summary>
        protected struct GroupKey
            {
            private int m_MatterId;
            private int m_ActorId;
            private bool m_Billable;
            private int m_PriceMode;
            private int m_DateCode;

            public GroupKey(int matterId, int actorId, bool billable, int priceMode=-1)
                {
                m_MatterId = matterId;
                m_ActorId = actorId;
                m_Billable = billable;
                m_PriceMode = priceMode;
                // A date code of 0 puts every row with the same matter, employee, billable flag
                // and price mode into one group, whatever its date.
                m_DateCode = 0;
                }

            public GroupKey(int matterId, int actorId, bool billable, int priceMode, int date)
                {
                m_MatterId = matterId;
                m_ActorId = actorId;
                m_Billable = billable;
                m_PriceMode = priceMode;
                m_DateCode = date;
                }

            public int MatterId
                {
                get
                    {
                    return m_MatterId;
                    }
                }

            public int ActorId
                {
                get
                    {
                    return m_ActorId;
                    }
                }

            public bool Billable
                {
                get
                    {
                    return m_Billable;
                    }
                }

            public int PriceMode
                {
                get
                    {
                    return m_PriceMode;
                    }
                }

            public int DateCode
                {
                get
                    {
                    return m_DateCode;
                    }
                }

            }



        }
    }
