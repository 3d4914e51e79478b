/*
 * Keeps the search index entry of a planning in line with the planning. SyncFrom reads the
 * Planning with its activities, their assignees, its responsible actor and its matter, derives the
 * values the lists need, adds the searched texts and saves. A deleted planning instead removes an
 * entry that was saved. Every property is a typed view of one value in the shared Attributes, so
 * SyncFrom, a query result and a caller all read and write the same store.
 */
using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entry of a planning (table indexed_data.planning, same id): its name,
    /// template, reference date, matter and responsible, and what its activities give: the end
    /// of the last one (EndDate), whether all are completed, and their assignees (ids, and
    /// names joined by ", "). The searched texts are the name and the matter number.
    /// </summary>
    public class IndexedPlanning : IndexedObject<Planning>
    {
        private const int c_NumberOfPredeterminedColumns = 2;

        /// <summary>
        /// Id 0 gives an empty entry that SyncFrom fills.
        /// </summary>
        public IndexedPlanning(Context context = null)
            : this(0, context)
        {
        }

        public IndexedPlanning(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        public IndexedPlanning(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedPlanning(Context.Storage);
        }

        /// <summary>
        /// The creator of Planning objects, the source of the entry, not of IndexedPlanning
        /// entries.
        /// </summary>
        protected override IBusinessObjectCreator<Planning> InstanceCreator
        {
            get { return Singleton<PlanningCreator>.Instance; }
        }

        /// <summary>
        /// Brings the entry in line with the planning and saves it; a deleted planning removes
        /// its entry.
        /// </summary>
        public override void SyncFrom(Planning planning)
        {
            // Id 0 means the planning was never stored and IsNew means the entry was never saved;
            // in either case there is no row to delete, and nothing is written for a deleted
            // planning.
            if (planning.IsDeleted)
            {
                if (planning.Id != 0 && !IsNew)
                    Delete();
                return;
            }

            // The entry takes the planning's id, so entry and planning share one key.
            Id = planning.Id;
            Name = planning.Name;
            Signed = planning.Signed;
            // Template id 0 means none and is stored as null: 0 gives null, 7 gives 7.
            TimeTableTemplateId = planning.TemplateId != 0 ? planning.TemplateId : (int?)null;
            ReferenceDate = planning.ReferenceDate;
            MatterId = planning.MatterId;
            ResponsibleId = planning.ResponsibleActorId;
            // The actor is read only when an id is set; a missing actor gives a null name.
            ResponsibleName = planning.ResponsibleActorId.HasValue ? planning.ResponsibleActor?.FullName : null;
            ClassificationDefIds = IndexedDataUtility.AddClassificationDefIds(planning.Classifications);
            ClassificationItemIds = IndexedDataUtility.AddClassificationItemIds(planning.Classifications);

            // Deleted activities are dropped first, so a planning whose activities are all deleted
            // gets a null EndDate, IsCompleted false and no assignees.
            var activities = planning.Activities.Where(x => !x.IsDeleted).ToList();
            // The latest end among the kept activities: ends at T1 and T2, with T2 later, give T2.
            EndDate = activities.Count > 0 ? activities.Max(x => x.EndTime) : (DateTime?)null;
            // All is true on an empty list, so the Count test keeps a planning without activities
            // from showing as completed.
            IsCompleted = activities.Count > 0 && activities.All(x => x.IsCompleted);
            // Non-deleted assignees of all kept activities, one per actor id, in the order first
            // met: actor 5 on two activities and actor 8 on one give 5 then 8.
            var assignees = activities.SelectMany(x => x.Assignees.Where(y => !y.IsDeleted)).GroupBy(x => x.ActorId).Select(x => x.First()).ToList();
            // Null, not an empty array, when there is no assignee.
            AssigneeActorIds = assignees.Count > 0 ? assignees.Select(x => x.ActorId).ToArray() : null;
            // Names follow the same order but skip actors whose name is missing or empty, so ids 5
            // and 8 can give one name only; no assignee gives null.
            AssigneeActorNames = assignees.Count > 0 ? string.Join(", ", assignees.Select(x => x.Actor?.FullName).Where(x => !string.IsNullOrEmpty(x))) : null;

            // MatterId 0 means no matter, and the matter is then not read; the matter number,
            // restriction and info bureau values become null or false.
            Matter matter = planning.MatterId != 0 ? planning.Matter : null;
            MatterNumber = matter?.Number;
            MatterIsRestricted = matter != null && matter.IsRestricted;
            InfoBureauId = matter?.InfoBureauId;
            InfoBureauIdentifiant = matter?.InfoBureauRef?.Identifiant;

            // The texts are added, then finalized, then the entry is saved, so a new searched text
            // goes before FinalizeSearchParts.
            AddToSearchParts(Name, true);
            AddToSearchParts(MatterNumber, true);
            FinalizeSearchParts();
            Save();
        }

        #region Properties

        public string Name
        {
            get { return Attributes[IndexedPlanningAttributes.Name] as string; }
            set { SetAttribute(IndexedPlanningAttributes.Name, value); }
        }

        public bool Signed
        {
            get { return Attributes[IndexedPlanningAttributes.Signed].CastTo<bool>(); }
            set { SetAttribute(IndexedPlanningAttributes.Signed, value); }
        }

        /// <summary>
        /// Null when the planning has no template.
        /// </summary>
        public int? TimeTableTemplateId
        {
            get { return Attributes[IndexedPlanningAttributes.TimeTableTemplateId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedPlanningAttributes.TimeTableTemplateId, value); }
        }

        public DateTime? ReferenceDate
        {
            get { return Attributes[IndexedPlanningAttributes.ReferenceDate].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedPlanningAttributes.ReferenceDate, value); }
        }

        public int[] ClassificationDefIds
        {
            get { return Attributes[IndexedPlanningAttributes.ClassificationDefIds].CastTo<int[]>(); }
            set { SetAttribute(IndexedPlanningAttributes.ClassificationDefIds, value); }
        }

        public int[] ClassificationItemIds
        {
            get { return Attributes[IndexedPlanningAttributes.ClassificationItemIds].CastTo<int[]>(); }
            set { SetAttribute(IndexedPlanningAttributes.ClassificationItemIds, value); }
        }

        public int MatterId
        {
            get { return Attributes[IndexedPlanningAttributes.MatterId].CastTo<int>(); }
            set { SetAttribute(IndexedPlanningAttributes.MatterId, value); }
        }

        /// <summary>
        /// Null without a matter; one of the two searched texts.
        /// </summary>
        public string MatterNumber
        {
            get { return Attributes[IndexedPlanningAttributes.MatterNumber] as string; }
            set { SetAttribute(IndexedPlanningAttributes.MatterNumber, value); }
        }

        /// <summary>
        /// The end of the last activity of the planning.
        /// </summary>
        public DateTime? EndDate
        {
            get { return Attributes[IndexedPlanningAttributes.EndDate].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedPlanningAttributes.EndDate, value); }
        }

        public int[] AssigneeActorIds
        {
            get { return Attributes[IndexedPlanningAttributes.AssigneeActorIds].CastTo<int[]>(); }
            set { SetAttribute(IndexedPlanningAttributes.AssigneeActorIds, value); }
        }

        /// <summary>
        /// True when the planning has activities and all of them are completed.
        /// </summary>
        public bool IsCompleted
        {
            get { return Attributes[IndexedPlanningAttributes.IsCompleted].CastTo<bool>(); }
            set { SetAttribute(IndexedPlanningAttributes.IsCompleted, value); }
        }

        public int? ResponsibleId
        {
            get { return Attributes[IndexedPlanningAttributes.ResponsibleId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedPlanningAttributes.ResponsibleId, value); }
        }

        public string AssigneeActorNames
        {
            get { return Attributes[IndexedPlanningAttributes.AssigneeActorNames] as string; }
            set { SetAttribute(IndexedPlanningAttributes.AssigneeActorNames, value); }
        }

        /// <summary>
        /// Not a column of the index: the name a query gives under it, or the one set by SyncFrom.
        /// </summary>
        public string ResponsibleName
        {
            get { return Attributes[IndexedPlanningAttributes.ResponsibleName] as string; }
            set { SetAttribute(IndexedPlanningAttributes.ResponsibleName, value); }
        }

        /// <summary>
        /// False when the planning has no matter.
        /// </summary>
        public bool MatterIsRestricted
        {
            get { return Attributes[IndexedPlanningAttributes.MatterIsRestricted].CastTo<bool>(); }
            set { SetAttribute(IndexedPlanningAttributes.MatterIsRestricted, value); }
        }

        public int? InfoBureauId
        {
            get { return Attributes[IndexedPlanningAttributes.InfoBureauId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedPlanningAttributes.InfoBureauId, value); }
        }

        public string InfoBureauIdentifiant
        {
            get { return Attributes[IndexedPlanningAttributes.InfoBureauIdentifiant] as string; }
            set { SetAttribute(IndexedPlanningAttributes.InfoBureauIdentifiant, value); }
        }

        #endregion
    }
}
