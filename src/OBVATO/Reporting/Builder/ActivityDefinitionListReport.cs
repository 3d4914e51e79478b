/*
 * Builds the list of activity definitions for a report, optionally limited to the ids in
 * ActivityDefIds. FetchData counts the matching records and sizes the progress bar from that
 * count. It then pulls the records page by page through EnumerableHelper.Paginate and wraps each
 * one in an RpActivityDefinition. GetCount builds the same filter, so its count agrees with what
 * FetchData would load.
 */
using System.Collections.Generic;
using System.Threading;
using OBVATO.Core.Benchmark;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;

namespace OBVATO.Reporting.Builder
{
    public class ActivityDefinitionListReport : BaseReport, IReportBuilder
    {
        public ActivityDefinitionListReport(Context context)
            : base(context)
        {
            Title = "Liste des codes d'activités";
            SubTitle = "";
        }

        /// <summary>
        /// Constant identifier, distinct from the ones returned by the other builders here.
        /// </summary>
        public override int GetReportSystemId()
        {
            return 29;
        }

        /// <summary>
        /// Backing field; null means no id filter is applied.
        /// </summary>
        private int[] m_ActivityDefIds;

        public int[] ActivityDefIds
        {
            get
            {
                return m_ActivityDefIds;
            }
            // Compares references only, so assigning a different array holding the same ids still
            // replaces the stored one.
            set
            {
                if (m_ActivityDefIds != value)
                    m_ActivityDefIds = value;
            }
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            if (progress != null)
            {
                progress.Reset(JCReportingStrings.TxtGeneratingReport);
                // The progress caption uses the template name when a named template is set,
                // otherwise the report Title.
                progress.IncrementValue(null, TemplateRef?.Name != null ? TemplateRef?.Name.Value : Title);
            }

            List<RpActivityDefinition> l_List = new List<RpActivityDefinition>();
            Criterion a_Crit = null;
            // Only null skips the filter; an empty array still builds an IN criterion with no ids
            // in it.
            if (ActivityDefIds != null)
                a_Crit = new Criterion(EventEntity.ActivityDefinition, StandardAttributes.ID, ActivityDefIds, Criterion.Operators.IN, null);

            ActivityDefinitionCollection a_Def = new ActivityDefinitionCollection(Context);
            long li_Count = a_Def.QueryCount(a_Crit);
            if (progress != null)
            {
                // The maximum is the count taken before loading, so the bar reaches it only if the
                // number of matching records does not change during the load.
                progress.Maximum = li_Count;
                progress.Value = 0;
            }

            var x_Source = EnumerableHelper.Paginate(li_Count, 
                                                   (offset, limit) =>
                                                   {
                                                       // Each page gets a fresh collection sorted by
                                                       // ascending ID, so successive offset and limit
                                                       // windows walk through the records in one stable
                                                       // order.
                                                       a_Def = new ActivityDefinitionCollection(Context);
                                                       a_Def.SortDescriptor.Add(EventEntity.ActivityDefinition,
                                                                                StandardAttributes.ID,
                                                                                SortOrder.ASCENDING);
                                                       a_Def.Load(a_Crit, offset, limit);

                                                       return a_Def;
                                                   });
            foreach (var x_Ad in x_Source)
            {
                l_List.Add(new RpActivityDefinition(x_Ad));
                if (progress != null)
                    progress.Value = progress.Value + 1;
                // Cancellation is checked after the current item is added and counted, so a
                // cancelled run returns the items read so far instead of throwing.
                if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                    break;
            }

            return l_List;
        }

        public override long GetCount()
        {
            // Must build the same criterion as FetchData for the two counts to match.
            Criterion a_Crit = null;
            if (ActivityDefIds != null)
                a_Crit = new Criterion(EventEntity.ActivityDefinition, StandardAttributes.ID, ActivityDefIds, Criterion.Operators.IN,
                    null);

            var a_Def = new ActivityDefinitionCollection(Context);
            return a_Def.QueryCount(a_Crit);
        }

        public override string DataName
        {
            get
            {
                return "ActivityDefinitions";
            }
        }
    }
}
