/*
 * Loads matter report rows through a search-text-aware data access object, then fills display
 * fields on demand. LoadTypeStrings and LoadAssigneeActorNames each gather the distinct ids from
 * the loaded matters, run one In query for them and match the results through a dictionary. Both
 * must run after the matters are loaded, because they only read what is already in the collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects.Users;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class MatterReport : BaseReport<MatterReportItem>
    {
        private string[] m_SearchText = null;
        private Logger m_logger;
        private Logger Log { get { if (m_logger == null) m_logger = Logger.GetLogger(typeof(MatterReport).FullName); return m_logger; } }


        public MatterReport(Context context)
            : base(context)
        { }

        public string[] SearchText
        {
            get { return m_SearchText; }
            // The array is compared by reference, so a new array with the same words still resets
            // DataAccessInstance. A data access object made after that by GetDAInstance carries
            // the new text.
            set { if (m_SearchText != value) { m_SearchText = value; DataAccessInstance = null; } }
        }

        /// <summary>
        /// goes through all the matter reports in this collection and loads the TypeString
        /// for their type
        /// </summary>
        public void LoadTypeStrings()
        {
            ClassificationItemCollection loc_types = new ClassificationItemCollection(Context);
            if (Count > 0)
            {
                // Duplicate types are queried once, so types 4, 4 and 7 produce a query for 4 and
                // 7.
                int[] loc_ids = this.Select(x => x.Type).Distinct().ToArray();
                loc_types.Query(new Enum[] { StandardAttributes.Id, ClassificationItemAttributes.Value },
                    new Criterion(ListEntity.ClassificationItem, StandardAttributes.Id, loc_ids, Criterion.Operators.In), 0, 0);
            }
            // When the report is empty, nothing is queried. A matter whose type is not found keeps
            // its current TypeString.
            if (loc_types.Count > 0)
            {
                var loc_typedict = loc_types.ToDictionary(x => x.Id);
                foreach (var loc_mat in this)
                {
                    if (loc_typedict.TryGetValue(loc_mat.Type, out ClassificationItem loc_type))
                    { loc_mat.TypeString = loc_type.Value; }
                }
            }
        }

        public void LoadAssigneeActorNames()
        {
            var loc_newmats = this.Where(x => x.AssigneeIds != null);
            IndexedActorCollection loc_actors = new IndexedActorCollection(Context, null);
            if (loc_newmats.Any())
            {
                // Assignee lists [3, 5] and [5] produce one query for actors 3 and 5.
                int[] loc_actorids = loc_newmats.SelectMany(x => x.AssigneeIds).Distinct().ToArray();
                if (loc_actorids != null && loc_actorids.Any())
                {
                    loc_actors.Query(new Enum[] { StandardAttributes.Id, IndexedActorAttributes.Name },
                        new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, loc_actorids, Criterion.Operators.In), 0, 0);
                }
            }
            // If no actors were found, AssigneeNames on every matter is left as it was.
            if (loc_actors.Count > 0)
            {
                var loc_actdict = loc_actors.ToDictionary(x => x.Id, x => (IndexedActor)x);
                foreach (var loc_mat in loc_newmats)
                {
                    List<string> loc_assignees = new List<string>();
                    foreach (var loc_idp in loc_mat.AssigneeIds)
                    {
                        if (loc_actdict.TryGetValue(loc_idp, out IndexedActor loc_act))
                        {
                            loc_assignees.Add(loc_act.Name);
                        }
                    }
                    // Names follow the order of AssigneeIds, and ids with no matching actor are
                    // skipped. Ids [3, 8] with only 3 found give one name.
                    loc_mat.AssigneeNames = loc_assignees;
                }
            }
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAMatterReport(Context.Storage) { SearchText = SearchText };
        }
        protected override MatterReportItem CreateInstance(JCAttributeCollection attributes)
        {
            MatterReportItem loc_mat = new MatterReportItem(attributes, Context);
            // Each item's search-word results use the SearchText that is current when the item is
            // created.
            loc_mat.SetOtherResultFromSearchWordResults(SearchText);
            return loc_mat;
        }
    }
}
