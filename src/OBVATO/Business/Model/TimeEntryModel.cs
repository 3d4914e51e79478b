/*
 * Wraps either an ActivityTime or a bare Activity and derives every property from whichever is
 * present. Time is the wrapped object when it is an ActivityTime, and ActivityRef is then that
 * entry's activity; otherwise ActivityRef is the wrapped Activity itself. Setters write through to
 * these objects, and each setter that affects the amount goes through NotifyAmountChanged, so
 * TotalValue and IsDirty refresh together. The note is loaded lazily and cached, so a change to it
 * counts in IsDirty and is written by Save. The expected order is InitializeNewEntry for a fresh
 * line, then edits, then InitializeSave to attach or detach the time entry according to IsOutlay,
 * and finally Save.
 */
using System;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Classes;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// One line of the time sheet: a time entry (ActivityTime) of an activity, billed at its fee
    /// rate, or an activity without time (an outlay: a quantity at a unit price). A new entry
    /// (InitializeNewEntry) makes its own activity; saving it saves the activity, then the time
    /// entry (not for an outlay), then its note.
    /// </summary>
    public class TimeEntryModel : BusinessObjectModel
    {
        /// <summary>
        /// Cached by GetNote and null until Note is first read or set. InitializeNewEntry resets it
        /// so a new entry does not keep the previous activity's note.
        /// </summary>
        private Note m_Note;

        public TimeEntryModel(ActivityTime time) : base(time)
        {
        }

        public TimeEntryModel(Activity activity) : base(activity)
        {
        }

        #region Data

        /// <summary>
        /// The time entry; null for a line that is an activity.
        /// </summary>
        public ActivityTime Time
        {
            get { return Data as ActivityTime; }
        }

        /// <summary>
        /// The activity of the line.
        /// </summary>
        public Activity ActivityRef
        {
            // If the wrapped data is neither an ActivityTime nor an Activity, this is null and
            // every dependent property falls back to 0, an empty string or null.
            get { return Time != null ? Time.Activity : Data as Activity; }
        }

        public ActivityDefinition Definition
        {
            get { return ActivityRef != null ? ActivityRef.Definition : null; }
        }

        public Matter Matter
        {
            get { return ActivityRef != null ? ActivityRef.Matter : null; }
        }

        public override bool IsDirty
        {
            get
            {
                // A note that was never read is not counted, because it cannot have been changed.
                return base.IsDirty
                    || (ActivityRef != null && ActivityRef.IsDirty)
                    || (m_Note != null && m_Note.IsDirty);
            }
        }

        #endregion

        #region Activity

        public int DefinitionId
        {
            get { return ActivityRef != null ? ActivityRef.DefinitionId : 0; }
            set
            {
                // Without an activity the value is silently dropped. A new definition can change
                // IsOutlay and Billable, so every derived property is announced again.
                if (ActivityRef != null && ActivityRef.DefinitionId != value)
                {
                    ActivityRef.DefinitionId = value;
                    NotifyDefinitionChanged();
                }
            }
        }

        public string DefinitionCode
        {
            get { return Definition != null ? Definition.Code : string.Empty; }
        }

        public bool DefinitionAppearOnFilterList
        {
            get { return Definition != null && Definition.AppearOnFilterList; }
        }

        public bool IsOutlay
        {
            get { return Definition != null && Definition.IsOutlay; }
        }

        public bool Billable
        {
            get { return Definition != null && Definition.IsFacturable; }
        }

        public bool IsLegalFees
        {
            get { return Definition != null && Definition.IsLegalFees; }
        }

        public int MatterId
        {
            get { return ActivityRef != null ? ActivityRef.MatterId : 0; }
            set
            {
                if (ActivityRef != null && ActivityRef.MatterId != value)
                {
                    ActivityRef.MatterId = value;
                    NotifyPropertyChanged(nameof(MatterId));
                    NotifyPropertyChanged(nameof(MatterNumber));
                    NotifyPropertyChanged(nameof(MatterFullDescription));
                    NotifyPropertyChanged(nameof(IsDirty));
                }
            }
        }

        public string MatterNumber
        {
            get { return Matter != null ? Matter.Number : string.Empty; }
        }

        public string MatterFullDescription
        {
            get { return Matter != null ? Matter.GetMatterDisplayDescription() : string.Empty; }
        }

        public int InfoBureauId
        {
            get { return Matter != null ? Matter.InfoBureauId : 0; }
        }

        public string InfoBureauIdentifiant
        {
            get { return Matter != null && Matter.InfoBureauRef != null ? Matter.InfoBureauRef.Identifiant : string.Empty; }
        }

        public string Description
        {
            get { return ActivityRef != null ? ActivityRef.Description : string.Empty; }
            set
            {
                if (ActivityRef != null && ActivityRef.Description != value)
                {
                    ActivityRef.Description = value;
                    NotifyPropertyChanged(nameof(Description));
                    NotifyPropertyChanged(nameof(IsDirty));
                }
            }
        }

        /// <summary>
        /// The quantity of an outlay.
        /// </summary>
        public decimal? Quantity
        {
            // Kept on the activity even for a time entry, where TotalValue does not use it.
            get { return ActivityRef != null ? ActivityRef.Quantity : null; }
            set
            {
                if (ActivityRef != null && ActivityRef.Quantity != value)
                {
                    ActivityRef.Quantity = value;
                    NotifyAmountChanged(nameof(Quantity));
                }
            }
        }

        /// <summary>
        /// The price of one unit: the unit price of an outlay, else the hourly rate of the time.
        /// </summary>
        public decimal? UnitPrice
        {
            get
            {
                // An outlay, or a line with no time entry, keeps its price on the activity; a time
                // entry that is not an outlay keeps it as the fee rate.
                if (IsOutlay || Time == null)
                    return ActivityRef != null ? ActivityRef.UnitPrice : null;
                return Time.FeeRate;
            }
            set
            {
                // Compares with the value from whichever source applies, so repeating the same
                // value raises nothing.
                if (UnitPrice == value)
                    return;
                if (IsOutlay || Time == null)
                {
                    if (ActivityRef != null)
                        ActivityRef.UnitPrice = value;
                }
                else
                {
                    // The fee rate is not nullable, so setting null stores 0; clearing the price
                    // of a time entry makes both its rate and its TotalValue 0.
                    Time.FeeRate = value.GetValueOrDefault();
                }
                NotifyAmountChanged(nameof(UnitPrice));
            }
        }

        /// <summary>
        /// The note of the line (the first note of its activity).
        /// </summary>
        public string Note
        {
            get
            {
                Note note = GetNote(false);
                return note != null ? note.Value : null;
            }
            set
            {
                // Returning early on an equal value means a note is never created just to store
                // null.
                if (Note == value)
                    return;
                Note note = GetNote(true);
                // The note is null only when there is no activity, and then the value is dropped.
                if (note != null)
                {
                    note.Value = value;
                    NotifyPropertyChanged(nameof(Note));
                    NotifyPropertyChanged(nameof(IsDirty));
                }
            }
        }

        private Note GetNote(bool create)
        {
            if (m_Note == null && ActivityRef != null)
            {
                // A new activity has no stored notes, so the lookup is skipped. Deleted notes are
                // passed over, so the first remaining note is the one used.
                if (!ActivityRef.IsNew)
                    m_Note = ActivityRef.Notes.FirstOrDefault(x => !x.IsDeleted);
                // A read (create false) never makes a note; only a write does, so showing the line
                // never makes it dirty.
                if (m_Note == null && create)
                    m_Note = new Note(ActivityRef, Context);
            }
            return m_Note;
        }

        #endregion

        #region Time

        public int ActorId
        {
            get
            {
                if (Time != null)
                    return Time.ActorId;
                // A line that is an activity has no actor of its own, so it shows the first
                // assignee that is not deleted, or 0 when there is none.
                var assignee = ActivityRef != null ? ActivityRef.Assignees.FirstOrDefault(x => !x.IsDeleted) : null;
                return assignee != null ? assignee.ActorId : 0;
            }
            set
            {
                // Only a time entry can change its actor; on an activity line the value is
                // ignored.
                if (Time != null && Time.ActorId != value)
                {
                    Time.ActorId = value;
                    NotifyPropertyChanged(nameof(ActorId));
                    NotifyPropertyChanged(nameof(ActorName));
                    NotifyPropertyChanged(nameof(IsDirty));
                }
            }
        }

        /// <summary>
        /// The employee who did the work, known by his actor (fee rules are set per actor).
        /// </summary>
        public int EmployeeId
        {
            get { return ActorId; }
        }

        public string ActorName
        {
            get
            {
                // For an activity line the actor is created from its id through ActorCreator on
                // every read; an id of 0 gives an empty name.
                Actor actor = Time != null ? Time.Actor : (ActorId != 0 ? Singleton<ActorCreator>.Instance.Create(ActorId, Context) : null);
                return actor != null ? actor.DisplayName : string.Empty;
            }
        }

        public int? FeeId
        {
            get { return Time != null ? Time.FeeId : null; }
            set
            {
                if (Time != null && Time.FeeId != value)
                {
                    Time.FeeId = value;
                    NotifyPropertyChanged(nameof(FeeId));
                    NotifyPropertyChanged(nameof(FeeCode));
                    // Announced together with UnitPrice and TotalValue, so bound views read the
                    // rate again after a change of fee.
                    NotifyAmountChanged(nameof(UnitPrice));
                }
            }
        }

        public string FeeCode
        {
            get { return Time != null && Time.Fee != null ? Time.Fee.Code : string.Empty; }
        }

        /// <summary>
        /// The time spent, in hours (of every entry when the line is an activity).
        /// </summary>
        public decimal ElapsedTime
        {
            get
            {
                if (Time != null)
                    return Time.ElapsedTime;
                // Adds up the entries that are not deleted; entries of 1.5 and 0.25 hours plus a
                // deleted entry of 2 give 1.75.
                return ActivityRef != null ? ActivityRef.TimeEntries.Where(x => !x.IsDeleted).Sum(x => x.ElapsedTime) : decimal.Zero;
            }
            set
            {
                if (Time != null && Time.ElapsedTime != value)
                {
                    Time.ElapsedTime = value;
                    NotifyAmountChanged(nameof(ElapsedTime));
                }
            }
        }

        #endregion

        #region Amounts

        /// <summary>
        /// The value of the line: quantity at unit price for an outlay, time at its rate else.
        /// </summary>
        public decimal TotalValue
        {
            get
            {
                // 3 units at 12.50 give 37.50 before AsAmount is applied; a null quantity or price
                // counts as 0.
                if (IsOutlay)
                    return (Quantity.GetValueOrDefault() * UnitPrice.GetValueOrDefault()).AsAmount();
                // A time entry of 2.5 hours at a rate of 120 gives 300.
                if (Time != null)
                    return (Time.ElapsedTime * Time.FeeRate).AsAmount();
                // An activity line with no time entry uses the activity's own ComputedAmount.
                return ActivityRef != null ? ActivityRef.ComputedAmount : decimal.Zero;
            }
        }

        /// <summary>
        /// IsOutlay and Billable send the value to exactly one of the four amount columns below,
        /// and the hours to at most one time column. A line with no definition counts as
        /// non-billable fees.
        /// </summary>
        public decimal DebourFacturable { get { return IsOutlay && Billable ? TotalValue : decimal.Zero; } }

        public decimal DebourNonFacturable { get { return IsOutlay && !Billable ? TotalValue : decimal.Zero; } }

        public decimal HonoraireFacturable { get { return !IsOutlay && Billable ? TotalValue : decimal.Zero; } }

        public decimal HonoraireNonFacturable { get { return !IsOutlay && !Billable ? TotalValue : decimal.Zero; } }

        public decimal TempFacturable { get { return !IsOutlay && Billable ? ElapsedTime : decimal.Zero; } }

        public decimal TempNonFacturable { get { return !IsOutlay && !Billable ? ElapsedTime : decimal.Zero; } }

        /// <summary>
        /// Every change to a quantity, price, rate or time comes through here, so TotalValue and
        /// IsDirty are announced along with it.
        /// </summary>
        private void NotifyAmountChanged(string propertyName)
        {
            NotifyPropertyChanged(propertyName);
            NotifyPropertyChanged(nameof(TotalValue));
            NotifyPropertyChanged(nameof(IsDirty));
        }

        private void NotifyDefinitionChanged()
        {
            NotifyPropertyChanged(nameof(DefinitionId));
            NotifyPropertyChanged(nameof(DefinitionCode));
            NotifyPropertyChanged(nameof(IsOutlay));
            NotifyPropertyChanged(nameof(Billable));
            NotifyPropertyChanged(nameof(IsLegalFees));
            NotifyAmountChanged(nameof(UnitPrice));
        }

        #endregion

        #region New entry

        /// <summary>
        /// Makes the line a new time entry of the given day, with its own new activity, for the
        /// actor (the current user's when none) and the matter given.
        /// </summary>
        public void InitializeNewEntry(DateTime date, int? actorId, int? matterId)
        {
            // Only a line that wraps a time entry can be initialized; an activity line is left
            // unchanged.
            if (Time == null)
                return;
            Activity activity = new Activity(Context);
            activity.StartTime = date;
            activity.EndTime = date;
            if (matterId.HasValue)
                activity.MatterId = matterId.Value;
            Time.Activity = activity;
            // When no actor id is given, the current user's actor is used.
            Time.ActorId = actorId ?? Context.GetCurrentUserActorId();
            Time.OccurredOn = date;
            // Dropping the cached note makes the next access to Note look at the new activity.
            m_Note = null;
            // A null name announces every property, because all of them now read from the new
            // activity.
            NotifyPropertyChanged(null);
        }

        /// <summary>
        /// Moves a line not saved yet to another day.
        /// </summary>
        public void UpdateNewEntryTime(DateTime date)
        {
            // A saved activity keeps its dates; only an activity that is still new is moved.
            if (ActivityRef == null || !ActivityRef.IsNew)
                return;
            ActivityRef.StartTime = date;
            ActivityRef.EndTime = date;
            if (Time != null)
                Time.OccurredOn = date;
        }

        /// <summary>
        /// Whether the current user may enter time (create activities).
        /// </summary>
        public bool IsCurrentUserAllowedTimeEntries()
        {
            return Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.ActivitiesCRUDFeature, AccessRight.Create, Context);
        }

        #endregion

        #region Storage

        /// <summary>
        /// Prepares the line to be checked and saved: a time entry is one of its activity's
        /// entries, and an outlay has no time entry.
        /// </summary>
        public void InitializeSave()
        {
            Activity activity = ActivityRef;
            // An activity line has no time entry to attach or detach.
            if (Time == null || activity == null)
                return;
            // The entry is added to its activity only once. If the definition is now an outlay,
            // the entry is taken out again, so switching the definition back and forth before
            // saving still leaves the list right.
            if (!IsOutlay)
            {
                if (!activity.TimeEntries.Contains(Time))
                    activity.TimeEntries.Add(Time);
            }
            else if (activity.TimeEntries.Contains(Time))
            {
                activity.TimeEntries.Remove(Time);
            }
        }

        public override bool IsValid()
        {
            bool isValid = base.IsValid();
            // The activity is checked here only for a time entry; an activity line relies on
            // base.IsValid.
            if (Time != null && ActivityRef != null && !ActivityRef.IsValid())
                isValid = false;
            return isValid;
        }

        protected override void FillErrorMsg(System.Collections.Generic.List<string> errors, int errorLevel = 0)
        {
            base.FillErrorMsg(errors, errorLevel);
            // Activity messages are added in the same case that IsValid checks the activity, so
            // the list of messages agrees with the result.
            if (Time != null && ActivityRef != null)
                errors.AddRange(ActivityRef.ValidationManager.GetMessages(errorLevel));
        }

        /// <summary>
        /// Saves the activity, then the time entry (not for an outlay), then the note.
        /// </summary>
        public override Status Save()
        {
            Activity activity = ActivityRef;
            if (activity == null || !IsValid())
                return Status.InvalidObject;

            // The activity is saved first, so a new activity has its Id before the time entry and
            // the note are linked to it.
            Status status = activity.Save();
            if (status == Status.Ok && Time != null && !IsOutlay)
            {
                // Links the entry to the saved activity; for a new activity this is the Id its
                // save just assigned.
                if (Time.ActivityId != activity.Id)
                    Time.ActivityId = activity.Id;
                // A saved entry with no changes is not written again.
                if (Time.IsDirty || Time.IsNew)
                    status = Time.Save();
            }
            // Each later step runs only when the one before it returned Ok, so after a failure the
            // earlier writes stay saved and the rest are skipped.
            if (status == Status.Ok && m_Note != null && m_Note.IsDirty)
            {
                if (m_Note.ObjectId != activity.Id)
                    m_Note.ObjectId = activity.Id;
                status = m_Note.Save();
            }
            // Announced even after a failure, because part of the line may already have been
            // written.
            NotifyPropertyChanged(nameof(IsDirty));
            return status;
        }

        /// <summary>
        /// Deletes the time entry, and its activity when no other entry is left; an outlay
        /// deletes its activity.
        /// </summary>
        public override Status Delete()
        {
            Activity activity = ActivityRef;
            // A new entry was never stored, so only the question of deleting its activity remains.
            if (Time != null && !Time.IsNew)
            {
                Status status = Time.Delete();
                if (status != Status.Ok)
                    return status;
                // The activity is kept while another entry that is not deleted still uses it; with
                // two entries, deleting one leaves the activity and the other entry in place.
                if (activity == null || activity.IsNew || activity.TimeEntries.Any(x => x.Id != Time.Id && !x.IsDeleted))
                    return status;
            }
            // A new activity was never stored, so there is nothing to delete; an outlay line
            // deletes its saved activity here.
            if (activity == null || activity.IsNew)
                return Status.Ok;
            return activity.Delete();
        }

        #endregion
    }
}
