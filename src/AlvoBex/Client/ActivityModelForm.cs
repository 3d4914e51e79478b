/*
 * Plain data shapes for activities, with no logic. ActivityModelForm nests assignees, time
 * entries, notes, classification links and a date-calculation form. ActivityListForm adds
 * calendar, timeline and matter filters on top of ListForm. Each property is a settable value that
 * keeps its type's default until set.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class ActivityModelForm
    {
        public int Id { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Start and end times are nullable, so they may be left unset; PeriodicityStartDate below
        /// is not nullable and defaults to DateTime.MinValue.
        /// </summary>
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public int ActivityStateId { get; set; }
        public ActivityAssigneeModelForm[] Assignees { get; set; }
        public ActivityTimesModelForm[] Times { get; set; }
        public int DefinitionId { get; set; }
        public int MatterId { get; set; }
        /// <summary>
        /// Nullable, so an activity may have no planning link; PlanningDateRef is nullable in the
        /// same way.
        /// </summary>
        public int? PlanningId { get; set; }
        public DateTime? PlanningDateRef { get; set; }
        public int AgreedDelay { get; set; }
        public int SuggestedDelay { get; set; }
        public bool AllDay { get; set; }
        /// <summary>
        /// Amount, Quantity and UnitPrice are separate nullable decimals; nothing here computes one
        /// from the others.
        /// </summary>
        public decimal? Amount { get; set; }
        public int Frequencies { get; set; }
        public bool IsActive { get; set; }
        public bool IsRecurrent { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// NumberOfOccurences and PeriodicityEndDate are both nullable, so a recurrence may have
        /// neither set.
        /// </summary>
        public int? NumberOfOccurences { get; set; }
        public DateTime? PeriodicityEndDate { get; set; }
        public DateTime PeriodicityStartDate { get; set; }
        public PeriodictyType? PeriodicityType { get; set; }
        public decimal? Quantity { get; set; }
        public decimal? UnitPrice { get; set; }
        public int StatutoryHolidaysId { get; set; }
        public NoteForm[] Notes { get; set; }
        public ClassificationItemLinkForm[] Classifications { get; set; }
        public ActivityDateCalculationForm ActivityDateCalculation { get; set; }
    }

    public class ActivityAssigneeModelForm
    {
        public int Id { get; set; }
        public int ActorId { get; set; }
    }

    public class ActivityTimesModelForm
    {
        public int Id { get; set; }
        public int ActorId { get; set; }
        /// <summary>
        /// Decimal, so fractional values such as 1.5 are held exactly.
        /// </summary>
        public decimal ElapsedTime { get; set; }
        public DateTime? OccurredOn { get; set; }
        public string ActorDisplayName { get; set; }
        public int? FeeId { get; set; }
    }

    public class ActivityDateCalculationForm
    {
        /// <summary>
        /// Delay and AdjustedDelay are kept as separate values, with DelayUnit beside them.
        /// </summary>
        public decimal Delay { get; set; }
        public decimal AdjustedDelay { get; set; }
        public TimeUnits DelayUnit { get; set; }
        public DateCalculationMethods DateCalculation { get; set; }
        public bool ForceNotHoliday { get; set; }
        public int StatutoryHolidaysId { get; set; }
        public string FieldCode { get; set; }
    }

    public class ActivityListForm : ListForm
    {
        public bool IsCalendarView { get; set; }
        public bool IsTimelineView { get; set; }
        public DateTime? StartView { get; set; }
        public DateTime? EndView { get; set; }
        public int MatterId { get; set; }
        /// <summary>
        /// There is both a single MatterId and a MatterIds list; an unset MatterId reads as 0 and
        /// an unset list as null.
        /// </summary>
        public System.Collections.Generic.IList<int> MatterIds { get; set; }
        public ActivityStateView ActivityStateView { get; set; }
        public int? AssigneeId { get; set; }
        public int? InvoiceId { get; set; }
        public int[] ActivityIds { get; set; }
    }
}
