using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.Filter;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Activities; under an activity, its children; under a planning, its activities; under an invoice, the activities it bills.
    /// </summary>
    public class ActivityCollection : BusinessObjectCollection<Activity>
    {
        public ActivityCollection(Context context = null) : base(context)
        {
        }

        public ActivityCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Activity> InstanceCreator
        {
            get { return Singleton<ActivityCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(Activity instance)
        {
            if (Parent is Activity)
                instance.Parent = (Activity)Parent;
            if (Parent is Planning)
                instance.Planning = (Planning)Parent;
            if (Parent is Matter)
                instance.Matter = (Matter)Parent;
            if (Parent is SubLedgerTransaction)
                instance.Invoice = (SubLedgerTransaction)Parent;
        }

        /// <summary>
        /// Reads what each activity refers to (its kind, its matter, its time entries and its
        /// assignees), so that a report goes through them without reading.
        /// </summary>
        public void LoadAllDependencies()
        {
            foreach (Activity activity in this)
            {
                _ = activity.Definition;
                _ = activity.Matter;
                _ = activity.TimeEntries;
                _ = activity.Assignees;
            }
        }

        /// <summary>
        /// The classification links of all the activities, read in one query.
        /// </summary>
        public ClassificationItemLinkCollection LoadRelatedClassifications()
        {
            ClassificationItemLinkCollection links = new ClassificationItemLinkCollection(Context);
            int[] ids = this.Select(x => x.Id).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
            {
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectId, ids, Criterion.Operators.In), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.Get(typeof(Activity)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                links.Load(criteria);
            }
            return links;
        }

        /// <summary>
        /// Gives each activity its links among those given, without reading them again.
        /// </summary>
        public void AssignClassifications(IEnumerable<ClassificationItemLink> links)
        {
            ILookup<int, ClassificationItemLink> byActivity = links.ToLookup(x => x.ObjectId);
            foreach (Activity activity in this)
            {
                ClassificationItemLinkCollection own = new ClassificationItemLinkCollection(activity, ClassificationItemLinkAttributes.ObjectId, false, Context);
                own.Tracker.Pause();
                own.AddRange(byActivity[activity.Id]);
                own.Tracker.Resume();
                activity.SetLoadedClassifications(own);
            }
        }

        /// <summary>
        /// The assignees of all the activities, read in one query (only the attributes given, when
        /// given).
        /// </summary>
        public ActivityAssigneeCollection LoadAssignees(Enum[] attributes = null)
        {
            ActivityAssigneeCollection assignees = new ActivityAssigneeCollection(Context);
            int[] ids = this.Select(x => x.Id).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
            {
                Criterion criterion = new Criterion(EventEntity.ActivityAssignee, ActivityAssigneeAttributes.ActivityId, ids, Criterion.Operators.In);
                if (attributes != null)
                    assignees.Query(attributes.Concat(new Enum[] { StandardAttributes.Id, ActivityAssigneeAttributes.ActivityId }).Distinct(), criterion);
                else
                    assignees.Load(criterion);
            }
            return assignees;
        }

        /// <summary>
        /// Gives each activity its assignees among those given, without reading them again.
        /// </summary>
        public void AssignAssignees(IEnumerable<ActivityAssignee> assignees)
        {
            ILookup<int, ActivityAssignee> byActivity = assignees.ToLookup(x => x.ActivityId);
            foreach (Activity activity in this)
            {
                ActivityAssigneeCollection own = new ActivityAssigneeCollection(activity, ActivityAssigneeAttributes.ActivityId, false, Context);
                own.Tracker.Pause();
                own.AddRange(byActivity[activity.Id]);
                own.Tracker.Resume();
                activity.SetLoadedAssignees(own);
            }
        }

        /// <summary>
        /// The activitydefinitions the items refer to, read in one query.
        /// </summary>
        public ActivityDefinitionCollection LoadActivityDefinitions()
        {
            ActivityDefinitionCollection result = new ActivityDefinitionCollection(Context);
            int[] ids = this.Select(x => x.DefinitionId).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
            {
                Criterion criterion = new Criterion(EventEntity.ActivityDefinition, StandardAttributes.Id, ids, Criterion.Operators.In);
                result.Load(criterion);
            }
            return result;
        }

        /// <summary>
        /// Gives each item the activitydefinition it refers to among those given, without reading it again.
        /// </summary>
        public void AssignActivityDefinitions(IEnumerable<ActivityDefinition> items)
        {
            Dictionary<int, ActivityDefinition> byId = items.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (Activity item in this)
            {
                if (byId.TryGetValue(item.DefinitionId, out ActivityDefinition found))
                    item.SetLoadedDefinition(found);
            }
        }

        /// <summary>
        /// The matters the items refer to, read in one query.
        /// </summary>
        public MatterCollection LoadMatters()
        {
            MatterCollection result = new MatterCollection(Context);
            int[] ids = this.Select(x => x.MatterId).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
            {
                Criterion criterion = new Criterion(MatterEntity.Matter, StandardAttributes.Id, ids, Criterion.Operators.In);
                result.Load(criterion);
            }
            return result;
        }

        /// <summary>
        /// Gives each item the matter it refers to among those given, without reading it again.
        /// </summary>
        public void AssignMatters(IEnumerable<Matter> items)
        {
            Dictionary<int, Matter> byId = items.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (Activity item in this)
            {
                if (byId.TryGetValue(item.MatterId, out Matter found))
                    item.SetLoadedMatter(found);
            }
        }

        /// <summary>
        /// The activitytimes of all the items, read in one query.
        /// </summary>
        public ActivityTimeCollection LoadTimeEntries()
        {
            ActivityTimeCollection result = new ActivityTimeCollection(Context);
            int[] ids = this.Select(x => x.Id).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
            {
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(EventEntity.ActivityTime, ActivityTimeAttributes.ActivityId, ids, Criterion.Operators.In), Criteria.LogicalOperartors.And);
                result.Load(criteria);
            }
            return result;
        }

        /// <summary>
        /// Gives each item its activitytimes among those given, without reading them again.
        /// </summary>
        public void AssignTimeEntries(IEnumerable<ActivityTime> children)
        {
            ILookup<int, ActivityTime> byParent = children.ToLookup(x => x.ActivityId);
            foreach (Activity item in this)
            {
                ActivityTimeCollection own = new ActivityTimeCollection(item, ActivityTimeAttributes.ActivityId, false, Context);
                own.Tracker.Pause();
                own.AddRange(byParent[item.Id]);
                own.Tracker.Resume();
                item.SetLoadedTimeEntries(own);
            }
        }

        /// <summary>
        /// The notes of all the activities, read in one query (only the attributes given, when
        /// given).
        /// </summary>
        public NoteCollection LoadNotes(Enum[] attributes)
        {
            NoteCollection result = new NoteCollection(Context);
            int[] ids = this.Select(x => x.Id).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
            {
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(BusinessEntity.Note, NoteAttributes.ObjectId, ids, Criterion.Operators.In), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(BusinessEntity.Note, NoteAttributes.ObjectClassId, ClassIds.Get(typeof(Activity)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                if (attributes != null)
                    result.Query(attributes.Concat(new Enum[] { StandardAttributes.Id, NoteAttributes.ObjectId }).Distinct(), criteria);
                else
                    result.Load(criteria);
            }
            return result;
        }

        /// <summary>
        /// Gives each activity its notes among those given, without reading them again.
        /// </summary>
        public void AssignNotes(IEnumerable<Note> notes)
        {
            ILookup<int, Note> byActivity = notes.ToLookup(x => x.ObjectId);
            foreach (Activity activity in this)
            {
                NoteCollection own = new NoteCollection(activity, NoteAttributes.ObjectId, false, Context);
                own.Tracker.Pause();
                own.AddRange(byActivity[activity.Id]);
                own.Tracker.Resume();
                activity.SetLoadedNotes(own);
            }
        }

        /// <summary>
        /// Gives each activity its invoice among the transactions given, without reading it again.
        /// </summary>
        public void AssignInvoices(IEnumerable<SubLedgerTransaction> invoices)
        {
            Dictionary<int, SubLedgerTransaction> byId = invoices.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (Activity activity in this)
            {
                if (activity.InvoiceId.HasValue && byId.TryGetValue(activity.InvoiceId.Value, out SubLedgerTransaction invoice))
                    activity.SetLoadedInvoice(invoice);
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAActivity(Context.Storage);
        }
    }
}
