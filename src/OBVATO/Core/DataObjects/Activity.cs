using System;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An activity of a matter: an event of its calendar (a hearing, a meeting...), a time entry
    /// (work billed by the time the assignees spend, TimeEntries) or an outlay (Quantity at
    /// UnitPrice), of a kind (Definition). Its amount is billed by an invoice (Invoice); until then
    /// it is work in progress, counted on its TecDate.
    /// </summary>
    public class Activity : BusinessObject, IClassificableObject
    {
        #region Fields

        private LazyBusinessObject<ActivityDefinition> m_Definition;
        private LazyBusinessObject<Matter> m_Matter;
        private LazyBusinessObject<Planning> m_Planning;
        private LazyBusinessObject<Periodicity> m_Periodicity;
        private LazyBusinessObject<EventTemplate> m_EventTemplate;
        private LazyBusinessObject<ClassificationItem> m_ActivityState;
        private LazyBusinessObject<SubLedgerTransaction> m_Invoice;
        private LazyBusinessObject<SubLedgerTransaction> m_SrcTrans;
        private LazyBusinessObject<Activity> m_Parent;
        private LazyBusinessObject<Address> m_Address;
        private LazyBusinessObjectCollection<ActivityCollection> m_Children;
        private LazyBusinessObjectCollection<ActivityTimeCollection> m_TimeEntries;
        private LazyBusinessObjectCollection<ActivityAssigneeCollection> m_Assignees;
        private LazyBusinessObjectCollection<NoteCollection> m_Notes;
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;
        private LazyBusinessObjectCollection<MetaDataCollection> m_MetaDataCollection;
        private decimal? m_InvoicableAmount;

        #endregion

        #region Constructors

        public Activity(Context context = null) : base(context)
        {
        }

        public Activity(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Activity(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Definition = new LazyBusinessObject<ActivityDefinition>(Singleton<ActivityDefinitionCachedCreator>.Instance, this, ActivityAttributes.DefinitionId, false, Context);
            m_Matter = new LazyBusinessObject<Matter>(Singleton<MatterCreator>.Instance, this, ActivityAttributes.MatterId, false, Context);
            m_Planning = new LazyBusinessObject<Planning>(Singleton<PlanningCreator>.Instance, this, ActivityAttributes.PlanningId, false, Context);
            m_Periodicity = new LazyBusinessObject<Periodicity>(Singleton<PeriodicityCreator>.Instance, this, ActivityAttributes.PeriodicityId, true, Context);
            m_EventTemplate = new LazyBusinessObject<EventTemplate>(Singleton<EventTemplateCreator>.Instance, this, ActivityAttributes.EventTemplateId, false, Context);
            m_ActivityState = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, ActivityAttributes.ActivityStateId, false, Context);
            m_Invoice = new LazyBusinessObject<SubLedgerTransaction>(Singleton<SubLedgerTransactionCreator>.Instance, this, ActivityAttributes.InvoiceId, false, Context);
            m_SrcTrans = new LazyBusinessObject<SubLedgerTransaction>(Singleton<SubLedgerTransactionCreator>.Instance, this, ActivityAttributes.SrcTransId, false, Context);
            m_Parent = new LazyBusinessObject<Activity>(Singleton<ActivityCreator>.Instance, this, ActivityAttributes.ParentId, false, Context);
            m_Address = new LazyBusinessObject<Address>(Singleton<AddressCreator>.Instance, this, ActivityAttributes.AddressId, false, Context);
            m_Children = CreateLazyDependency(Singleton<ActivityCollectionCreator>.Instance, ActivityAttributes.ParentId);
            m_TimeEntries = CreateLazyDependency(Singleton<ActivityTimeCollectionCreator>.Instance, ActivityTimeAttributes.ActivityId);
            m_Assignees = CreateLazyDependency(Singleton<ActivityAssigneeCollectionCreator>.Instance, ActivityAssigneeAttributes.ActivityId);
            m_Notes = CreateLazyDependency(Singleton<NoteCollectionCreator>.Instance, NoteAttributes.ObjectId);
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
            m_MetaDataCollection = CreateLazyDependency(Singleton<MetaDataCollectionCreator>.Instance, MetaDataAttributes.ObjectId);
        }

        internal void SetLoadedDefinition(ActivityDefinition value)
        {
            m_Definition.Value = value;
        }

        internal void SetLoadedMatter(Matter value)
        {
            m_Matter.Value = value;
        }

        internal void SetLoadedTimeEntries(ActivityTimeCollection value)
        {
            m_TimeEntries.Value = value;
        }

        internal void SetLoadedNotes(NoteCollection value)
        {
            m_Notes.Value = value;
        }

        internal void SetLoadedInvoice(SubLedgerTransaction value)
        {
            m_Invoice.Value = value;
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAActivity(Context.Storage);
        }

        public override string ToString()
        {
            return Description ?? string.Empty;
        }

        /// <summary>
        /// A new or moved activity gets the date it is counted in the work in progress; the
        /// amount it had when it was last not invoiced is kept with it; a new or changed
        /// periodicity is written before it.
        /// </summary>
        public override Status DoSave()
        {
            if (!IsDeleted)
            {
                if (!TecDate.HasValue)
                    TecDate = BTActivity.GetNewTECDate(this);
                if (!InvoiceId.HasValue)
                    AmountBeforeInvoice = Amount;

                // The periodicity is written first: the activity refers to it.
                Periodicity periodicity = m_Periodicity.IsNull() ? null : Periodicity;
                if (periodicity != null && (periodicity.IsNew || periodicity.IsDirty || periodicity.HasChanged))
                {
                    Status status = periodicity.DoSave();
                    if (status != Status.Success)
                        return status;
                    Attributes[ActivityAttributes.PeriodicityId] = periodicity.Id;
                }
            }
            // The event is made before the save, with the state and the changes it saves; its
            // subscribers (the ActivityChanges web hook, the calendar sync) get it once committed.
            ActivitySavedEvent savedEvent = !IsDeleted && (IsNew || IsDirty || HasChanged)
                ? new ActivitySavedEvent(this, IsNew ? SavedState.Created : SavedState.Updated, Tracker.Changes) : null;
            Status saved = base.DoSave();
            if (saved == Status.Success && !IsDeleted)
            {
                SyncIndex();
                if (savedEvent != null)
                    Context.Storage.AddOnCommit(() => Singleton<EventBus>.Instance.Publish(savedEvent));
            }
            return saved;
        }

        public override Status DoDelete()
        {
            bool wasNew = IsNew;
            Status status = base.DoDelete();
            if (status == Status.Success)
            {
                SyncIndex();
                if (!wasNew)
                {
                    ActivitySavedEvent deletedEvent = new ActivitySavedEvent(this, SavedState.Deleted, Tracker.Changes);
                    Context.Storage.AddOnCommit(() => Singleton<EventBus>.Instance.Publish(deletedEvent));
                }
            }
            return status;
        }

        /// <summary>
        /// Brings the search index entry and the time sheet rows of the activity in line with it
        /// (removes them once deleted).
        /// </summary>
        internal void SyncIndex()
        {
            IndexedObject<Activity> entry = Singleton<IndexedActivityCreator>.Instance.Create(Id, Context) ?? new IndexedActivity(Context);
            entry.SyncFrom(this);
            IndexedTimesheet.SyncFrom(this);
        }

        #endregion

        #region Amounts

        /// <summary>
        /// The value of the activity computed from its entries: for an outlay, its quantity at
        /// its unit price; for a fixed fee, its amount; else the time of each entry at its rate.
        /// </summary>
        public decimal ComputedAmount
        {
            get
            {
                if (Definition != null && Definition.IsOutlay)
                    return (Quantity.GetValueOrDefault() * UnitPrice.GetValueOrDefault()).AsAmount();
                if (IsFixedFee)
                    return Amount.GetValueOrDefault();
                return TimeEntries.Where(x => !x.IsDeleted).Sum(x => x.ElapsedTime * x.FeeRate).AsAmount();
            }
        }

        /// <summary>
        /// What an invoice bills for the activity: the amount set here for the invoice being made,
        /// else its amount (its computed amount when none is set), nothing when its kind is not
        /// billable. Not stored.
        /// </summary>
        public decimal InvoicableAmount
        {
            get
            {
                if (m_InvoicableAmount.HasValue)
                    return m_InvoicableAmount.Value;
                if (Definition != null && !Definition.IsFacturable)
                    return decimal.Zero;
                return Amount ?? ComputedAmount;
            }
            set
            {
                if (m_InvoicableAmount != value)
                {
                    m_InvoicableAmount = value;
                    NotifyPropertyChanged(nameof(InvoicableAmount));
                }
            }
        }

        /// <summary>
        /// A new activity with the same values (kind, matter, dates, amounts...), and with copies of
        /// the time entries, the assignees and the notes when asked.
        /// </summary>
        public Activity Clone(bool withTimeEntries = false, bool withAssignees = true, bool withNotes = true)
        {
            Activity copy = new Activity(Context);
            copy.CopyFrom(this, true, ActivityAttributes.InvoiceId);
            copy.m_InvoicableAmount = m_InvoicableAmount;

            if (withTimeEntries)
            {
                foreach (ActivityTime entry in TimeEntries.Where(x => !x.IsDeleted))
                {
                    ActivityTime entryCopy = new ActivityTime(Context);
                    entryCopy.CopyFrom(entry, true, ActivityTimeAttributes.ActivityId);
                    entryCopy.Activity = copy;
                    copy.TimeEntries.Add(entryCopy);
                }
            }

            if (withAssignees)
            {
                foreach (ActivityAssignee assignee in Assignees.Where(x => !x.IsDeleted))
                    copy.Assignees.Add(new ActivityAssignee(Context) { Activity = copy, ActorId = assignee.ActorId });
            }

            if (withNotes)
            {
                foreach (Note note in Notes.Where(x => !x.IsDeleted))
                {
                    Note noteCopy = new Note(Context);
                    noteCopy.CopyFrom(note, true, NoteAttributes.ObjectId);
                    copy.Notes.Add(noteCopy);
                }
            }
            return copy;
        }

        #endregion

        #region Properties

        public int DefinitionId
        {
            get { return Convert.ToInt32(Attributes[ActivityAttributes.DefinitionId]); }
            set
            {
                if (SetAttribute(ActivityAttributes.DefinitionId, value))
                {
                    m_Definition.Reset();
                    NotifyPropertyChanged(nameof(Definition));
                }
            }
        }

        /// <summary>
        /// The kind of activity (its code).
        /// </summary>
        public ActivityDefinition Definition
        {
            get { return m_Definition.Value; }
            set { SetObjectProperty(nameof(Definition), m_Definition, value); }
        }

        public int MatterId
        {
            get { return Convert.ToInt32(Attributes[ActivityAttributes.MatterId]); }
            set
            {
                if (SetAttribute(ActivityAttributes.MatterId, value))
                {
                    m_Matter.Reset();
                    NotifyPropertyChanged(nameof(Matter));
                }
            }
        }

        public Matter Matter
        {
            get { return m_Matter.Value; }
            set { SetObjectProperty(nameof(Matter), m_Matter, value); }
        }

        public DateTime StartTime
        {
            get { return (Attributes[ActivityAttributes.StartTime] as DateTime?).GetValueOrDefault(); }
            set { SetAttribute(ActivityAttributes.StartTime, value); }
        }

        public DateTime? EndTime
        {
            get { return Attributes[ActivityAttributes.EndTime] as DateTime?; }
            set { SetNullableAttribute(ActivityAttributes.EndTime, value); }
        }

        public bool AllDay
        {
            get { return Convert.ToBoolean(Attributes[ActivityAttributes.AllDay]); }
            set { SetAttribute(ActivityAttributes.AllDay, value); }
        }

        public string Location
        {
            get { return Attributes[ActivityAttributes.Location] as string; }
            set { SetAttribute(ActivityAttributes.Location, value); }
        }

        public string Description
        {
            get { return Attributes[ActivityAttributes.Description] as string; }
            set { SetAttribute(ActivityAttributes.Description, value); }
        }

        public int? PlanningId
        {
            get { return Attributes[ActivityAttributes.PlanningId] as int?; }
            set
            {
                if (SetNullableAttribute(ActivityAttributes.PlanningId, value))
                {
                    m_Planning.Reset();
                    NotifyPropertyChanged(nameof(Planning));
                }
            }
        }

        /// <summary>
        /// The planning (timetable of a matter) the activity was made by.
        /// </summary>
        public Planning Planning
        {
            get { return m_Planning.Value; }
            set { SetObjectProperty(nameof(Planning), m_Planning, value); }
        }

        public int? PeriodicityId
        {
            get { return Attributes[ActivityAttributes.PeriodicityId] as int?; }
            set
            {
                if (SetNullableAttribute(ActivityAttributes.PeriodicityId, value))
                {
                    m_Periodicity.Reset();
                    NotifyPropertyChanged(nameof(Periodicity));
                    NotifyPropertyChanged(nameof(IsRecurrent));
                }
            }
        }

        /// <summary>
        /// How the activity repeats; saved with it.
        /// </summary>
        public Periodicity Periodicity
        {
            get { return m_Periodicity.Value; }
            set
            {
                SetObjectProperty(nameof(Periodicity), m_Periodicity, value);
                NotifyPropertyChanged(nameof(IsRecurrent));
            }
        }

        /// <summary>
        /// True when the activity repeats (it has a periodicity).
        /// </summary>
        public bool IsRecurrent
        {
            get { return PeriodicityId.HasValue || (!m_Periodicity.IsNull() && Periodicity != null); }
        }

        /// <summary>
        /// EventTemplateId as the old schema steps read and clear it (0 = none).
        /// </summary>
        public int EventTemplateId_Deprecated
        {
            get { return EventTemplateId ?? 0; }
            set { EventTemplateId = value != 0 ? value : (int?)null; }
        }

        public int? EventTemplateId
        {
            get { return Attributes[ActivityAttributes.EventTemplateId] as int?; }
            set
            {
                if (SetNullableAttribute(ActivityAttributes.EventTemplateId, value))
                {
                    m_EventTemplate.Reset();
                    NotifyPropertyChanged(nameof(EventTemplate));
                }
            }
        }

        /// <summary>
        /// The event of a timetable template the activity was made from.
        /// </summary>
        public EventTemplate EventTemplate
        {
            get { return m_EventTemplate.Value; }
            set { SetObjectProperty(nameof(EventTemplate), m_EventTemplate, value); }
        }

        /// <summary>
        /// The amount billed for the activity; none: its computed amount.
        /// </summary>
        public decimal? Amount
        {
            get { return Attributes[ActivityAttributes.Amount] == null ? (decimal?)null : Convert.ToDecimal(Attributes[ActivityAttributes.Amount]); }
            set { SetNullableAttribute(ActivityAttributes.Amount, value.HasValue ? value.Value.AsAmount() : (decimal?)null); }
        }

        /// <summary>
        /// The amount the activity had before an invoice changed it.
        /// </summary>
        public decimal? AmountBeforeInvoice
        {
            get { return Attributes[ActivityAttributes.AmountBeforeInvoice] == null ? (decimal?)null : Convert.ToDecimal(Attributes[ActivityAttributes.AmountBeforeInvoice]); }
            set { SetNullableAttribute(ActivityAttributes.AmountBeforeInvoice, value); }
        }

        public decimal? Quantity
        {
            get { return Attributes[ActivityAttributes.Quantity] == null ? (decimal?)null : Convert.ToDecimal(Attributes[ActivityAttributes.Quantity]); }
            set { SetNullableAttribute(ActivityAttributes.Quantity, value); }
        }

        public decimal? UnitPrice
        {
            get { return Attributes[ActivityAttributes.UnitPrice] == null ? (decimal?)null : Convert.ToDecimal(Attributes[ActivityAttributes.UnitPrice]); }
            set { SetNullableAttribute(ActivityAttributes.UnitPrice, value); }
        }

        /// <summary>
        /// The activity is billed at a fixed amount, not by its time.
        /// </summary>
        public bool IsFixedFee
        {
            get { return Convert.ToBoolean(Attributes[ActivityAttributes.FixedFee]); }
            set { SetAttribute(ActivityAttributes.FixedFee, value); }
        }

        public int? CompletionStateId
        {
            get { return Attributes[ActivityAttributes.CompletionStateId] as int?; }
            set { SetNullableAttribute(ActivityAttributes.CompletionStateId, value); }
        }

        public bool IsCompleted
        {
            get { return Convert.ToBoolean(Attributes[ActivityAttributes.IsCompleted]); }
            set { SetAttribute(ActivityAttributes.IsCompleted, value); }
        }

        public DateTime? CompletedOn
        {
            get { return Attributes[ActivityAttributes.CompletedOn] as DateTime?; }
            set { SetNullableAttribute(ActivityAttributes.CompletedOn, value); }
        }

        public string CompletedBy
        {
            get { return Attributes[ActivityAttributes.CompletedBy] as string; }
            set { SetAttribute(ActivityAttributes.CompletedBy, value); }
        }

        public bool IsImmutable
        {
            get { return Convert.ToBoolean(Attributes[ActivityAttributes.IsImmutable]); }
            set { SetAttribute(ActivityAttributes.IsImmutable, value); }
        }

        /// <summary>
        /// Whether the activity is active; an activity never deactivated (no value stored) is.
        /// </summary>
        public bool IsActive
        {
            get { return Attributes[ActivityAttributes.IsActive] == null || Convert.ToBoolean(Attributes[ActivityAttributes.IsActive]); }
            set { SetAttribute(ActivityAttributes.IsActive, value); }
        }

        public int? InvoiceId
        {
            get { return Attributes[ActivityAttributes.InvoiceId] as int?; }
            set
            {
                if (SetNullableAttribute(ActivityAttributes.InvoiceId, value))
                {
                    m_Invoice.Reset();
                    NotifyPropertyChanged(nameof(Invoice));
                }
            }
        }

        /// <summary>
        /// The invoice that bills the activity; none while it is work in progress.
        /// </summary>
        public SubLedgerTransaction Invoice
        {
            get { return m_Invoice.Value; }
            set { SetObjectProperty(nameof(Invoice), m_Invoice, value); }
        }

        public int? SrcTransId
        {
            get { return Attributes[ActivityAttributes.SrcTransId] as int?; }
            set
            {
                if (SetNullableAttribute(ActivityAttributes.SrcTransId, value))
                {
                    m_SrcTrans.Reset();
                    NotifyPropertyChanged(nameof(SrcTrans));
                }
            }
        }

        /// <summary>
        /// The transaction that made the activity (a supplier purchase billed again...).
        /// </summary>
        public SubLedgerTransaction SrcTrans
        {
            get { return m_SrcTrans.Value; }
            set { SetObjectProperty(nameof(SrcTrans), m_SrcTrans, value); }
        }

        public int? ActivityStateId
        {
            get { return Attributes[ActivityAttributes.ActivityStateId] as int?; }
            set
            {
                if (SetNullableAttribute(ActivityAttributes.ActivityStateId, value))
                {
                    m_ActivityState.Reset();
                    NotifyPropertyChanged(nameof(ActivityState));
                }
            }
        }

        /// <summary>
        /// The state of the activity: an item of the activity statuses.
        /// </summary>
        public ClassificationItem ActivityState
        {
            get { return m_ActivityState.Value; }
            set { SetObjectProperty(nameof(ActivityState), m_ActivityState, value); }
        }

        /// <summary>
        /// The date the activity counts in the work in progress.
        /// </summary>
        public DateTime? TecDate
        {
            get { return Attributes[ActivityAttributes.TecDate] as DateTime?; }
            set { SetNullableAttribute(ActivityAttributes.TecDate, value); }
        }

        public int? ParentId
        {
            get { return Attributes[ActivityAttributes.ParentId] as int?; }
            set
            {
                if (SetNullableAttribute(ActivityAttributes.ParentId, value))
                {
                    m_Parent.Reset();
                    NotifyPropertyChanged(nameof(Parent));
                }
            }
        }

        public Activity Parent
        {
            get { return m_Parent.Value; }
            set { SetObjectProperty(nameof(Parent), m_Parent, value); }
        }

        public ActivityCollection Children
        {
            get { return m_Children.Value; }
        }

        public int? AddressId
        {
            get { return Attributes[ActivityAttributes.AddressId] as int?; }
            set
            {
                if (SetNullableAttribute(ActivityAttributes.AddressId, value))
                {
                    m_Address.Reset();
                    NotifyPropertyChanged(nameof(Address));
                }
            }
        }

        /// <summary>
        /// Where the activity takes place.
        /// </summary>
        public Address Address
        {
            get { return m_Address.Value; }
            set { SetObjectProperty(nameof(Address), m_Address, value); }
        }

        /// <summary>
        /// The pricing mode of the matter when the activity was invoiced.
        /// </summary>
        public int? PricingModeSystemId
        {
            get { return Attributes[ActivityAttributes.PricingModeSystemId] as int?; }
            set { SetNullableAttribute(ActivityAttributes.PricingModeSystemId, value); }
        }

        /// <summary>
        /// The expense the activity bills again.
        /// </summary>
        public int? ExpenseId
        {
            get { return Attributes[ActivityAttributes.ExpenseId] as int?; }
            set { SetNullableAttribute(ActivityAttributes.ExpenseId, value); }
        }

        public decimal? ExpenseTotal
        {
            get { return Attributes[ActivityAttributes.ExpenseTotal] == null ? (decimal?)null : Convert.ToDecimal(Attributes[ActivityAttributes.ExpenseTotal]); }
            set { SetNullableAttribute(ActivityAttributes.ExpenseTotal, value); }
        }

        /// <summary>
        /// The time each assignee spent on the activity, at their rate.
        /// </summary>
        public ActivityTimeCollection TimeEntries
        {
            get { return m_TimeEntries.Value; }
        }

        /// <summary>
        /// Takes as its classifications and its assignees those read for a whole collection.
        /// </summary>
        internal void SetLoadedClassifications(ClassificationItemLinkCollection classifications)
        {
            m_Classifications.Value = classifications;
        }

        internal void SetLoadedAssignees(ActivityAssigneeCollection assignees)
        {
            m_Assignees.Value = assignees;
        }

        public ActivityAssigneeCollection Assignees
        {
            get { return m_Assignees.Value; }
        }

        public NoteCollection Notes
        {
            get { return m_Notes.Value; }
        }

        public ClassificationItemLinkCollection Classifications
        {
            get { return m_Classifications.Value; }
        }

        public MetaDataCollection MetaDataCollection
        {
            get { return m_MetaDataCollection.Value; }
        }

        #endregion
    }
}
