/*
 * Builds a report of CorpoMatterReportItem entries filtered by search words. Setting SearchText to
 * a different array clears DataAccessInstance, and GetDAInstance creates a DACorpoMatterReport
 * carrying the current words. Each created item derives its other result from those same words.
 * LoadAssigneeActorNames then fetches names for all distinct assignee ids in one query and writes
 * each entry's AssigneeNames.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using System.Linq;
using OBVATO.Utilities.Logging;
using System.Collections.Generic;
using System;

namespace OBVATO.Core.DataObjects
{
    public class CorpoMatterReport : BaseReport<CorpoMatterReportItem>
    {
        string[] m_SearchText;
        private Logger m_logger;

        public CorpoMatterReport(Context context) : base(context) { }

        public string[] SearchText
        {
            get { return m_SearchText; }
            set
            {
                // This is a reference comparison, so changing elements inside the same array
                // leaves DataAccessInstance in place.
                if (m_SearchText != value)
                {
                    m_SearchText = value;
                    DataAccessInstance = null;
                }
            }
        }
        public void LoadAssigneeActorNames()
        {
            // This is a deferred query, so it is evaluated again by Any and by the foreach below.
            var entries = this.Where(x => x.AssigneeIds != null);
            var assignees = new IndexedActorCollection(Context, null);
            if (entries.Any()) //the query breaks when the assignee id list is empty
            {
                var ids = entries
                    .SelectMany(x => x.AssigneeIds)
                    .Distinct().ToArray();
                if (ids != null && ids.Any())
                    assignees.Query(new Enum[] { StandardAttributes.Id, IndexedActorAttributes.Name },
                        new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, ids, Criterion.Operators.In), 0, 0);
            }
            // If the query returned nothing, AssigneeNames is left unchanged on every entry.
            if (assignees.Count > 0)
            {
                var assigneesDict = assignees.ToDictionary(x => x.Id, x => ((IndexedActor)x));
                foreach (var item in entries)
                {
                    IndexedActor current;
                    var names = new List<string>();
                    // Ids with no matching actor are skipped. For example, ids [3, 7] with only
                    // actor 3 found give a list holding just actor 3's name.
                    foreach (var assigneeId in item.AssigneeIds)
                    {
                        if (assigneesDict.TryGetValue(assigneeId, out current))
                        {
                            names.Add(current.Name);
                        }
                    }
                    item.AssigneeNames = names;
                }
            }
        }        
        internal override DataAccessCollector GetDAInstance()
        {
            // The current words are copied onto the new collector, so it filters with whatever
            // SearchText held at creation.
            return new DACorpoMatterReport(Context.Storage) { SearchText = this.SearchText };
        }

        protected override CorpoMatterReportItem CreateInstance(JCAttributeCollection attributes)
        {
            var toReturn = new CorpoMatterReportItem(attributes, Context);
            toReturn.SetOtherResultFromSearchWordResults(SearchText);
            return toReturn;
        }

        private Logger Log
        {
            get
            {
                // The logger is created lazily on first use and then reused.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.CorpoMatterReport");
                }
                return m_logger;
            }
        }

    }
}
