/*
 * Builds the data for an activity card report by resolving one Activity and wrapping it in an
 * RpActivityCard. FetchData uses the activity set through ActivityId and otherwise falls back to
 * the activity with the highest id, while GetCount reports zero.
 */
using Newtonsoft.Json;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using System.Linq;
using System.Threading;
using OBVATO.Core.FormObjects;
using OBVATO.Core.Conflict;

namespace OBVATO.Reporting.Builder
{
    public class ActivityCardReport : BaseReport, IReportBuilder
    {
        private int m_ActivityId;

        public ActivityCardReport(Context context) : this(context, 0)
        {
        }
        
        /// <summary>
        /// The one-argument constructor passes an id of zero, which makes FetchData use the
        /// fallback lookup.
        /// </summary>
        public ActivityCardReport(Context context, int id) : base(context)
        {
            ActivityId = id;
            
            Title = Resources.JCReportingStrings.RpActivityCardTtitle;
            SubTitle = "";
        }

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.ActivityCard;
        }
        
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            if (progress != null)
            {
                progress.Reset(Resources.JCReportingStrings.TxtGeneratingReport);
                // Adds one progress step, labelled with the attached template's name when it has
                // one and otherwise with Title.
                progress.IncrementValue(null, TemplateRef?.Name == null ? Title : TemplateRef.Name.Value);
            }
            
            RpActivityCard rp = null;
            
            Activity activity = null;
            if (ActivityId > 0)
                activity = ActivityCreator.Instance.Create(ActivityId, Context);

            // Reached when ActivityId is zero or negative or the creator returns null. Sorting by
            // id descending and loading offset 0 with limit 1 picks the activity with the highest
            // id. With no activities at all, null is passed to RpActivityCard.
            if (activity == null)
            {
                ActivityCollection activities = new ActivityCollection(Context);
                activities.SortDescriptor.Add(EventEntity.Activity, StandardAttributes.Id, SortOrder.Descending);
                activities.Load(0, 1);
                activity = activities.FirstOrDefault();
            }

            rp = new RpActivityCard(activity);

            return rp;
        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName => "Activity";

        public int ActivityId
        {
            get { return m_ActivityId; }
            set
            {
                if (m_ActivityId == value)
                    return;

                m_ActivityId = value;
            }
        }
    }
}
