/*
 * Builds the conflict-of-interest report from a ConflictReport query that searches either by an
 * actor id or by a list of names, within an entity id and excluding the given matter and client
 * ids. FetchData counts the matching rows with Criteria, pages through them with
 * EnumerableHelper.Paginate, turns each ConflictReportItem into an RpConflictInterestItem and
 * records the joined search names. GetCount runs the same count on its own. The company name, when
 * set, is added to the report variables.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Reporting.Builder
{
    public class ConflictOfInterestReport : BaseReport, IReportBuilder
    {
        #region Properties (8) 

        public string[] SearchNames { get; set; }

        public Criteria Criteria { get; set; }
        
        public SortDescriptor SortDescriptor { get; set; }
        
        public string CieName { get; set; }
        
        public int ActorId { get; set; } 

        public int EntityId { get; set; } 
        
        public int[] ExcludeMatterIds { get; set; }

        public int[] ExcludeClientIds { get; set; }

        #endregion Properties 
        
        public ConflictOfInterestReport(Context context) : base(context)
        {
            Title = "Conflit d'intérêt";
            SubTitle = "";
        }
        
        public override int GetReportSystemId()
        {
            return 103;
        }

        public override string DataName => "Data";

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            // With no names to search and either id left at zero, no query is run and an empty
            // result is returned. For example, null names with ActorId 5 and EntityId 0 give the
            // empty result, while names present with both ids at zero go on to a query by names.
            if ((SearchNames == null || !SearchNames.Any()) && (ActorId == 0 || EntityId == 0))
            {
                return new RpConflictInterest{ SearchInfo = string.Empty };
            }
            
            if (progress != null)
            {
                progress.Reset(Resources.JCReportingStrings.TxtGeneratingReport);
                progress.IncrementValue(null, TemplateRef?.Name == null ? Title : TemplateRef.Name.Value);
            }

            ConflictReport conflictReport;
            // A non-zero ActorId takes precedence, so the names are ignored for the query but
            // still fill SearchInfo.
            if (ActorId != 0)
                conflictReport = new ConflictReport(Context, ActorId, EntityId, ExcludeMatterIds, ExcludeClientIds);
            else
                conflictReport = new ConflictReport(Context, SearchNames, EntityId, ExcludeMatterIds, ExcludeClientIds);

            long count = conflictReport.QueryCount(Criteria);
            if (progress != null)
            {
                progress.Maximum = count;
                progress.Value = 0;
            }
            
            // Each page callback builds a fresh ConflictReport with the same arguments and applies
            // SortDescriptor, which the count query does not use. It then loads the window given
            // by offset and limit, narrowed from long to int.
            var report = EnumerableHelper.Paginate(count, (offset, limit) =>
            {
                if (ActorId != 0)
                    conflictReport = new ConflictReport(Context, ActorId, EntityId, ExcludeMatterIds, ExcludeClientIds);
                else
                    conflictReport = new ConflictReport(Context, SearchNames, EntityId, ExcludeMatterIds, ExcludeClientIds);
                
                conflictReport.SortDescriptor = SortDescriptor;
                conflictReport.Load(Criteria, (int) offset, (int) limit);

                return conflictReport;
            });
            
            RpConflictInterest conflictInterest = new RpConflictInterest();

            conflictInterest.SearchInfo = SearchNames != null && SearchNames.Any() ? string.Join(" ", SearchNames) : string.Empty;
            conflictInterest.Items = new List<RpConflictInterestItem>();
            foreach (ConflictReportItem conflictReportItem in report)
            {
                conflictInterest.Items.Add(new RpConflictInterestItem(conflictReportItem));
                        
                if (progress != null)
                {
                    progress.Value++;
                }
                // Cancellation is checked after the current item has been added, so the partial
                // list gathered so far is returned.
                if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                    break;
            }
            
            return conflictInterest;
        }

        public override long GetCount()
        {
            ConflictReport conflictReport;
            if (ActorId != 0)
                conflictReport = new ConflictReport(Context, ActorId, EntityId, ExcludeMatterIds, ExcludeClientIds);
            else
                conflictReport = new ConflictReport(Context, SearchNames, EntityId, ExcludeMatterIds, ExcludeClientIds);
            
            return conflictReport.QueryCount(Criteria);
        }

        public override Dictionary<string, object> CreateReportVariables()
        {
            Dictionary<string, object> variables = base.CreateReportVariables();
            // A blank or whitespace CieName leaves whatever the base set for the company-name
            // variable.
            if (!string.IsNullOrWhiteSpace(CieName))
            {
                variables[c_VarCieName] = CieName;
            }

            return variables;
        }
    }
}
