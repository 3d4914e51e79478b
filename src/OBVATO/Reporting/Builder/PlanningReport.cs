/*
 * Builds a list of planning records for the planning list report. FetchData and GetCount both get
 * their criteria from GetCriteria, which uses the planning ids given to the constructor, or
 * failing that the base MatterIds filter, or else no filter at all. FetchData counts the matches,
 * reads them page by page sorted by id descending and wraps each Planning in an RpPlanning.
 */
using OBVATO.Core.BaseObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    public class PlanningReport : BaseReport, IReportBuilder
    {
        private int[] m_PlanningIds;
        
        public PlanningReport(Context context) : this(context, null)
        {
        }
        
        /// <summary>
        /// A null ids sequence leaves m_PlanningIds null, which lets GetCriteria fall back to
        /// MatterIds. Otherwise the sequence is copied once into an array.
        /// </summary>
        public PlanningReport(Context context, IEnumerable<int> ids) : base(context)
        {
            if (ids != null)
                m_PlanningIds = ids.ToArray();
            
            Title = "Liste des planifications";
            SubTitle = "";
        }

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.PlanningList;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            // Adds the employee choice flag to the parameters offered by the base report.
            return base.GetAvailableParams() | ReportBuilderParams.EmployeeChoice;
        }
        
        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            if (progress != null)
            {
                progress.Reset(Resources.JCReportingStrings.TxtGeneratingReport);
                progress.IncrementValue(null, TemplateRef?.Name == null ? Title : TemplateRef.Name.Value);
            }

            List<RpPlanning> items = new List<RpPlanning>();

            PlanningCollection plannings = new PlanningCollection(Context);
            
            ICriteria criteria = GetCriteria();
            long count = plannings.QueryCount(criteria);
            if (progress != null)
            {
                progress.Maximum = count;
                progress.Value = 0;
            }

            // Each page creates a new collection with the descending id sort and loads the window
            // given by offset and limit. The count above ran without any sort.
            var plan = EnumerableHelper.Paginate(count, (offset, limit) =>
            {
                plannings = new PlanningCollection(Context);
                plannings.SortDescriptor.Add(EventEntity.Planning, StandardAttributes.Id, SortOrder.Descending);
                plannings.Load(criteria, offset, limit);
                
                return plannings;
            });

            foreach (Planning planning in plan)
            {
                items.Add(new RpPlanning(planning));
                
                if (progress != null)
                {
                    progress.Value++;
                }
                // Checked after the item is added and progress advanced, so a cancelled run
                // returns the items gathered so far.
                if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                    break;
            }
            
            return items;
        }

        private ICriteria GetCriteria()
        {
            Criteria criteria = new Criteria();

            // A non-null but empty id array still adds the InList criterion and skips the matter
            // filter.
            if (m_PlanningIds != null)
            {
                criteria.Add(new Criterion(EventEntity.Planning, StandardAttributes.Id, m_PlanningIds,
                    Criterion.Operators.InList), Criteria.LogicalOperartors.And);
            }
            else if (MatterIds != null)
            {
                AddMatterCriteria(criteria, EventEntity.Planning, PlanningAttributes.MatterId);
            }

            return criteria;
        }

        public override long GetCount()
        {
            PlanningCollection plannings = new PlanningCollection(Context);

            ICriteria criteria = GetCriteria();
            
            return plannings.QueryCount(criteria);
        }

        public override string DataName => "Planning";
    }
}
