/*
 * Keeps a flat copy of an activity in its own row under the activity's id, so readers get the
 * activity's values, its definition's flags and codes, and its matter's number, client and office
 * without loading those objects. SyncFrom is the only method here that writes the row. It copies
 * plain values, derives the planned and real hours and the fee or outlay amount, builds the search
 * text, then saves; for a deleted activity it deletes the row instead. The properties map one
 * attribute each through CastTo; TotalTEC and InvoicableAmount are computed from the stored
 * columns. InstanceCreator hands IndexedObject the creator of activities.
 */
using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entry of an activity (table indexed_data.activity, same id as the
    /// activity): the values the lists, filters and work-in-progress reports read without
    /// loading the activity, its matter and its kind. SyncFrom copies them from the activity;
    /// the searched texts are the description, the matter number and the kind's code.
    /// </summary>
    public class IndexedActivity : IndexedObject<Activity>
    {
        /// <summary>
        /// Every constructor hands this value to IndexedObject along with the id or the attributes.
        /// </summary>
        private const int c_NumberOfPredeterminedColumns = 3;

        /// <summary>
        /// Chains to the id constructor with 0, giving an entry not yet tied to any activity.
        /// </summary>
        public IndexedActivity(Context context = null)
            : this(0, context)
        {
        }

        public IndexedActivity(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        public IndexedActivity(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedActivity(Context.Storage);
        }

        protected override IBusinessObjectCreator<Activity> InstanceCreator
        {
            get { return Singleton<ActivityCreator>.Instance; }
        }

        /// <summary>
        /// Brings the entry in line with the activity and saves it; a deleted activity removes
        /// its entry. The amount of the activity (its amount, else its computed amount) goes to
        /// Debours for an outlay and to Honoraires for any other kind; the planned time is the
        /// length of the activity in hours, the real time the sum of its time entries.
        /// </summary>
        public override void SyncFrom(Activity activity)
        {
            // A deleted activity ends the sync here, and nothing is copied or saved.
            if (activity.IsDeleted)
            {
                // Only an entry that is already stored and matches a saved activity is deleted. A
                // new entry for a deleted or never-saved activity is left alone.
                if (activity.Id != 0 && !IsNew)
                    Delete();
                return;
            }

            // The entry takes the activity's id, and that id is how the entry is found again on
            // the next sync.
            Id = activity.Id;
            Description = activity.Description;
            MatterId = activity.MatterId;
            StartTime = activity.StartTime;
            EndTime = activity.EndTime;
            AllDay = activity.AllDay;
            DefinitionId = activity.DefinitionId;
            PlanningId = activity.PlanningId;
            // The template id is read only when PlanningId is set. A set id whose Planning does
            // not load still gives null.
            TimeTableTemplateId = activity.PlanningId.HasValue ? activity.Planning?.TemplateId : null;
            IsCompleted = activity.IsCompleted;
            IsImmutable = activity.IsImmutable;
            InvoiceId = activity.InvoiceId;
            ActivityState = activity.ActivityStateId;
            TecDate = activity.TecDate;
            Quantity = activity.Quantity;
            UnitPrice = activity.UnitPrice;
            IsFixedFee = activity.IsFixedFee;
            AddressId = activity.AddressId;
            ExpenseId = activity.ExpenseId;

            // Deleted assignees are left out and an actor assigned twice is kept once. For
            // example, assignees 5, 5 and 7 (deleted) give [5]. When none remain the column gets
            // null, not an empty array.
            int[] assignees = activity.Assignees.Where(x => !x.IsDeleted).Select(x => x.ActorId).Distinct().ToArray();
            AssigneeActorIds = assignees.Length > 0 ? assignees : null;
            // Both arrays are built from the same classification links, one holding the definition
            // ids and the other the item ids.
            ClassificationDefIds = IndexedDataUtility.AddClassificationDefIds(activity.Classifications);
            ClassificationItemIds = IndexedDataUtility.AddClassificationItemIds(activity.Classifications);

            // An all-day activity or one with no end gives null rather than 0. Otherwise the span
            // is taken in hours and rounded by AsAmount: 9:00 to 10:30 gives 1.5. An end before
            // the start gives a negative value.
            PlanifiedTime = activity.AllDay || !activity.EndTime.HasValue ? (decimal?)null : ((decimal)(activity.EndTime.Value - activity.StartTime).TotalHours).AsAmount();
            // The live time entries are materialized once, so the count and the sum see the same
            // set.
            var entries = activity.TimeEntries.Where(x => !x.IsDeleted).ToList();
            // No live entries gives null, which keeps an activity without time entries apart from
            // one whose entries add up to 0. Entries of 1.25 and 0.5 give 1.75.
            RealTime = entries.Count > 0 ? entries.Sum(x => x.ElapsedTime) : (decimal?)null;

            // The definition is read once. Without a definition every flag below is false and
            // every code, level and type column is null.
            ActivityDefinition definition = activity.Definition;
            DefinitionCode = definition?.Code;
            IsOutlay = definition != null && definition.IsOutlay;
            IsFacturable = definition != null && definition.IsFacturable;
            IsLegalFee = definition != null && definition.IsLegalFees;
            FeeLevel = definition?.FeeLevelId;
            TaxGroupTypeId = definition?.TaxGroupTypeId;
            // The system ids are looked up only when the matching id is set. A set id whose type
            // object does not load gives null.
            TaxGroupTypeSystemId = definition?.TaxGroupTypeId != null ? definition.TaxGroupType?.SystemId : null;
            CodeTypeId = definition?.CodeTypeId;
            CodeTypeSystemId = definition?.CodeTypeId != null ? definition.CodeType?.SystemId : null;
            CodeColor = definition?.Color;

            // Amount wins whenever it has a value, even 0; ComputedAmount is used only when Amount
            // is null.
            decimal amount = activity.Amount ?? activity.ComputedAmount;
            // Exactly one of the two columns gets the amount and the other gets null. For example,
            // a ComputedAmount of 250 on an outlay gives Debours 250 and Honoraires null.
            // Otherwise it gives Honoraires 250 and Debours null.
            Honoraires = IsOutlay ? (decimal?)null : amount;
            Debours = IsOutlay ? amount : (decimal?)null;

            // A MatterId of 0 skips loading the matter. Every matter column below is then null,
            // and MatterIsRestricted is false.
            Matter matter = activity.MatterId != 0 ? activity.Matter : null;
            MatterNumber = matter?.Number;
            MatterDescription = matter?.Description;
            MatterIsRestricted = matter != null && matter.IsRestricted;
            MatterType = matter?.MatterTypeId;
            // PricingMode always holds the matter's system id, while PricingModeSystemId prefers
            // the activity's own. Activity 5 with matter 3 gives 3 and 5; an activity with none on
            // matter 3 gives 3 and 3.
            PricingMode = matter?.PricingModeSystemId;
            PricingModeSystemId = activity.PricingModeSystemId ?? matter?.PricingModeSystemId;
            // The office id and identifier come from the matter, so an activity without a matter
            // has neither.
            InfoBureauId = matter?.InfoBureauId;
            InfoBureauIdentifiant = matter?.InfoBureauRef?.Identifiant;
            // The client, its actor and the name can each be missing, and the column is then null.
            MatterClientName = matter?.GetClient()?.Actor?.FullName;

            // The three texts are added in this order. FinalizeSearchParts comes after the last of
            // them and before Save, so the saved row carries the search text built from these
            // values.
            AddToSearchParts(Description, true);
            AddToSearchParts(MatterNumber, true);
            AddToSearchParts(DefinitionCode, true);
            FinalizeSearchParts();
            // The save happens inside SyncFrom; a caller that syncs needs no save of its own.
            Save();
        }

        #region Properties

        public string Description
        {
            // Null when no description is stored or the stored value is not a string.
            get { return Attributes[IndexedActivityAttributes.Description] as string; }
            set { SetAttribute(IndexedActivityAttributes.Description, value); }
        }

        public int MatterId
        {
            get { return Attributes[IndexedActivityAttributes.MatterId].CastTo<int>(); }
            set { SetAttribute(IndexedActivityAttributes.MatterId, value); }
        }

        public int[] ClassificationDefIds
        {
            get { return Attributes[IndexedActivityAttributes.ClassificationDefIds].CastTo<int[]>(); }
            set { SetAttribute(IndexedActivityAttributes.ClassificationDefIds, value); }
        }

        public int[] ClassificationItemIds
        {
            get { return Attributes[IndexedActivityAttributes.ClassificationItemIds].CastTo<int[]>(); }
            set { SetAttribute(IndexedActivityAttributes.ClassificationItemIds, value); }
        }

        public DateTime StartTime
        {
            get { return Attributes[IndexedActivityAttributes.StartTime].CastTo<DateTime>(); }
            set { SetAttribute(IndexedActivityAttributes.StartTime, value); }
        }

        public DateTime? EndTime
        {
            get { return Attributes[IndexedActivityAttributes.EndTime].CastTo<DateTime?>(); }
            // A nullable end goes through SetNullableAttribute, so clearing it stores null rather
            // than a default date.
            set { SetNullableAttribute(IndexedActivityAttributes.EndTime, value); }
        }

        public string MatterNumber
        {
            get { return Attributes[IndexedActivityAttributes.MatterNumber] as string; }
            set { SetAttribute(IndexedActivityAttributes.MatterNumber, value); }
        }

        public int? TimeTableTemplateId
        {
            get { return Attributes[IndexedActivityAttributes.TimeTableTemplateId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.TimeTableTemplateId, value); }
        }

        public int DefinitionId
        {
            get { return Attributes[IndexedActivityAttributes.DefinitionId].CastTo<int>(); }
            set { SetAttribute(IndexedActivityAttributes.DefinitionId, value); }
        }

        public string DefinitionCode
        {
            get { return Attributes[IndexedActivityAttributes.DefinitionCode] as string; }
            set { SetAttribute(IndexedActivityAttributes.DefinitionCode, value); }
        }

        public int[] AssigneeActorIds
        {
            get { return Attributes[IndexedActivityAttributes.AssigneeActorIds].CastTo<int[]>(); }
            set { SetAttribute(IndexedActivityAttributes.AssigneeActorIds, value); }
        }

        public int? PlanningId
        {
            get { return Attributes[IndexedActivityAttributes.PlanningId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.PlanningId, value); }
        }

        public bool IsCompleted
        {
            get { return Attributes[IndexedActivityAttributes.IsCompleted].CastTo<bool>(); }
            set { SetAttribute(IndexedActivityAttributes.IsCompleted, value); }
        }

        public bool IsImmutable
        {
            get { return Attributes[IndexedActivityAttributes.IsImmutable].CastTo<bool>(); }
            set { SetAttribute(IndexedActivityAttributes.IsImmutable, value); }
        }

        public bool MatterIsRestricted
        {
            get { return Attributes[IndexedActivityAttributes.MatterIsRestricted].CastTo<bool>(); }
            set { SetAttribute(IndexedActivityAttributes.MatterIsRestricted, value); }
        }

        public bool AllDay
        {
            get { return Attributes[IndexedActivityAttributes.AllDay].CastTo<bool>(); }
            set { SetAttribute(IndexedActivityAttributes.AllDay, value); }
        }

        /// <summary>
        /// The planned time in hours (the length of the activity).
        /// </summary>
        public decimal? PlanifiedTime
        {
            get { return Attributes[IndexedActivityAttributes.PlanifiedTime].CastTo<decimal?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.PlanifiedTime, value); }
        }

        /// <summary>
        /// The time entered in hours (the sum of the time entries).
        /// </summary>
        public decimal? RealTime
        {
            get { return Attributes[IndexedActivityAttributes.RealTime].CastTo<decimal?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.RealTime, value); }
        }

        /// <summary>
        /// The fee amount of an activity that is not an outlay.
        /// </summary>
        public decimal? Honoraires
        {
            get { return Attributes[IndexedActivityAttributes.Honoraires].CastTo<decimal?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.Honoraires, value); }
        }

        public decimal? Quantity
        {
            get { return Attributes[IndexedActivityAttributes.Quantity].CastTo<decimal?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.Quantity, value); }
        }

        /// <summary>
        /// The amount of an outlay.
        /// </summary>
        public decimal? Debours
        {
            get { return Attributes[IndexedActivityAttributes.Debours].CastTo<decimal?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.Debours, value); }
        }

        /// <summary>
        /// The work in progress value of the activity: its outlay amount, or its fee amount.
        /// </summary>
        public decimal? TotalTEC
        {
            // Because SyncFrom fills only one of Debours and Honoraires, picking by IsOutlay
            // returns the one that was set.
            get { return IsOutlay ? Debours : Honoraires; }
        }

        public bool IsOutlay
        {
            get { return Attributes[IndexedActivityAttributes.IsOutlay].CastTo<bool>(); }
            set { SetAttribute(IndexedActivityAttributes.IsOutlay, value); }
        }

        public bool IsLegalFee
        {
            get { return Attributes[IndexedActivityAttributes.IsLegalFee].CastTo<bool>(); }
            set { SetAttribute(IndexedActivityAttributes.IsLegalFee, value); }
        }

        public int? MatterType
        {
            get { return Attributes[IndexedActivityAttributes.MatterType].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.MatterType, value); }
        }

        public int? FeeLevel
        {
            get { return Attributes[IndexedActivityAttributes.FeeLevel].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.FeeLevel, value); }
        }

        public int? InvoiceId
        {
            get { return Attributes[IndexedActivityAttributes.InvoiceId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.InvoiceId, value); }
        }

        /// <summary>
        /// The id of the activity's status (classification item), column "state" (State is the
        /// business object's own state).
        /// </summary>
        public int? ActivityState
        {
            // This property reads and writes the attribute named State.
            get { return Attributes[IndexedActivityAttributes.State].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.State, value); }
        }

        public int? TaxGroupTypeId
        {
            get { return Attributes[IndexedActivityAttributes.TaxGroupTypeId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.TaxGroupTypeId, value); }
        }

        public int? TaxGroupTypeSystemId
        {
            get { return Attributes[IndexedActivityAttributes.TaxGroupTypeSystemId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.TaxGroupTypeSystemId, value); }
        }

        /// <summary>
        /// The amount an invoice would bill (not stored: the value a query gives under this
        /// name, else nothing for a kind that is not billable, else the outlay or fee amount).
        /// </summary>
        public decimal InvoicableAmount
        {
            get
            {
                // A value stored under InvoicableAmount, by a query or by the setter, wins over
                // the computed one. SyncFrom never writes it.
                decimal? value = Attributes[IndexedActivityAttributes.InvoicableAmount].CastTo<decimal?>();
                if (value.HasValue)
                    return value.Value;
                // With no stored value the result is computed. A kind that is not billable gives
                // 0. For a billable outlay with Debours 80 it gives 80. A billable fee with
                // Honoraires null gives 0 through GetValueOrDefault.
                if (!IsFacturable)
                    return decimal.Zero;
                return (IsOutlay ? Debours : Honoraires).GetValueOrDefault();
            }
            // The setter stores a non-null decimal, so from then on the getter returns it without
            // computing.
            set { SetAttribute(IndexedActivityAttributes.InvoicableAmount, value); }
        }

        public int? PricingMode
        {
            get { return Attributes[IndexedActivityAttributes.PricingMode].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.PricingMode, value); }
        }

        public DateTime? TecDate
        {
            get { return Attributes[IndexedActivityAttributes.TecDate].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.TecDate, value); }
        }

        public string MatterDescription
        {
            get { return Attributes[IndexedActivityAttributes.MatterDescription] as string; }
            set { SetAttribute(IndexedActivityAttributes.MatterDescription, value); }
        }

        public string MatterClientName
        {
            get { return Attributes[IndexedActivityAttributes.MatterClientName] as string; }
            set { SetAttribute(IndexedActivityAttributes.MatterClientName, value); }
        }

        public bool IsFacturable
        {
            get { return Attributes[IndexedActivityAttributes.IsFacturable].CastTo<bool>(); }
            set { SetAttribute(IndexedActivityAttributes.IsFacturable, value); }
        }

        public int? CodeTypeId
        {
            get { return Attributes[IndexedActivityAttributes.CodeTypeId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.CodeTypeId, value); }
        }

        public int? CodeTypeSystemId
        {
            get { return Attributes[IndexedActivityAttributes.CodeTypeSystemId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.CodeTypeSystemId, value); }
        }

        public string CodeColor
        {
            get { return Attributes[IndexedActivityAttributes.CodeColor] as string; }
            set { SetAttribute(IndexedActivityAttributes.CodeColor, value); }
        }

        public int? InfoBureauId
        {
            get { return Attributes[IndexedActivityAttributes.InfoBureauId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.InfoBureauId, value); }
        }

        public string InfoBureauIdentifiant
        {
            get { return Attributes[IndexedActivityAttributes.InfoBureauIdentifiant] as string; }
            set { SetAttribute(IndexedActivityAttributes.InfoBureauIdentifiant, value); }
        }

        public decimal? UnitPrice
        {
            get { return Attributes[IndexedActivityAttributes.UnitPrice].CastTo<decimal?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.UnitPrice, value); }
        }

        /// <summary>
        /// Whether the activity is billed at a fixed fee (the activity's flag).
        /// </summary>
        public bool IsFixedFee
        {
            // A missing or null FixedFee value reads as false.
            get { return Attributes[IndexedActivityAttributes.FixedFee].CastTo<bool?>() ?? false; }
            set { SetAttribute(IndexedActivityAttributes.FixedFee, value); }
        }

        public int? AddressId
        {
            get { return Attributes[IndexedActivityAttributes.AddressId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.AddressId, value); }
        }

        public int? PricingModeSystemId
        {
            get { return Attributes[IndexedActivityAttributes.PricingModeSystemId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.PricingModeSystemId, value); }
        }

        public int? ExpenseId
        {
            get { return Attributes[IndexedActivityAttributes.ExpenseId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedActivityAttributes.ExpenseId, value); }
        }

        #endregion
    }
}
