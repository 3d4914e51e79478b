/*
 * Wraps one Activity data object in a bindable model. Most properties read or write straight
 * through to the Activity and raise change notifications for themselves and for the properties
 * that depend on them, so bound views refresh the right fields. Derived values are built on first
 * read and cached in private fields: child collection models, permission flags, recurrence
 * settings, the date-calculation method and the financial figures. Setters that change their
 * inputs reset the matching caches, and DetachData clears most of them. Recurrence is driven by
 * IsRecurrent, which creates, stashes or restores the Activity's Periodicity; the periodicity
 * properties only act while it is on. Validation combines per-property rules with the validity of
 * each child collection, and Delete unlinks the activity from its parent before deleting the
 * children and the activity in one storage transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using OBVATO.Core;
using OBVATO.Core.BusinessTools.Ledger;

using static OBVATO.Core.DataObjects.ClassificationItem;
using OBVATO.Utilities;
using OBVATO.Classes;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Model over a single Activity. The constructor hands the activity to the base model as its
    /// data, and the Activity property near the end recovers it by casting Data.
    /// </summary>
    public class ActivityModel : BusinessObjectModel
    {
        #region Variables
        /// <summary>
        /// Date-calculation settings resolved lazily by CalculationMethod. The DefinitionId setter
        /// resets this to null so that the next read rebuilds it for the new definition.
        /// </summary>
        protected ActivityDateCalculation m_CalculationMethod;
        /// <summary>
        /// Permission results are cached as nullable flags. Null means the check has not run yet;
        /// once it has run, the value is kept for the life of the cache.
        /// </summary>
        private bool? m_CanEdit;
        private bool? m_CanManageDocuments;
        private bool? m_CanRead;
        /// <summary>
        /// Cached GL number. NoGL sets it to an empty string rather than leaving it null, so the
        /// lookup runs only once even when there is no GL transaction.
        /// </summary>
        private string m_NoGL;
        private int? m_GLTransId;
        /// <summary>
        /// Distinct employee ids taken from the matter's fee impositions, built on the first read
        /// of FeeImpositionActorIds.
        /// </summary>
        private List<int> m_FeeImpositionActorIds;
        /// <summary>
        /// Cached result of casting Data to Activity. DetachData clears it so that the next read
        /// casts the new data.
        /// </summary>
        private Activity m_Activity;
        private ClassificationItemModel m_ActivityState;
        /// <summary>
        /// Null means recurrence is derived from whether Activity.Periodicity exists. After the
        /// IsRecurrent setter runs, it holds the value that was set.
        /// </summary>
        private bool? m_IsRecurrent;
        /// <summary>
        /// Holds the periodicity removed when recurrence was switched off, so switching it back on
        /// restores the same object and its settings.
        /// </summary>
        private Periodicity m_PreviousPeriodicity;
        /// <summary>
        /// Cached periodicity type. Null means PeriodicityType derives it from the current
        /// definition on its next read.
        /// </summary>
        private PeriodictyType? m_PeriodicityType;
        private NoteCollectionModel m_Notes;
        private ActivityAssigneeCollectionModel m_Assignees;
        private StatutoryHolidayModel m_StatutoryHoliday;
        private ClassificationItemLinkCollectionModel m_Classifications;
        private ActivityTimeCollectionModel m_Times;
        private ActivityChildCollectionModel m_ChildActivities;
        /// <summary>
        /// Parent and sibling (or child) activities, built once by LinkedActivities.
        /// </summary>
        private List<ActivityChildModel> m_LinkedActivities;
        /// <summary>
        /// States loaded once by GetDefaultActivityState and reused on later calls.
        /// </summary>
        private List<ClassificationItem> m_ActivityStates;
        /// <summary>
        /// Matter-dependent caches. The MatterId setter clears these three fields so they reload
        /// for the new matter.
        /// </summary>
        private List<BOActivityModel> m_CollectionActivities;
        private FinancialStatusModel m_FinancialStatus;
        private FinancialSummaryModel m_FinancialSummary;
        #endregion
        #region Properties
        public ActivityModel(Activity activity)
            : base(activity)
        {
        }

        /// <summary>
        /// Read only by ValidateTimes. When true, that rule can add a level-1 warning about time
        /// entries dated on a different day than StartTime.
        /// </summary>
        public bool ShowActivityTimeWarning { get; set; }

        /// <summary>
        /// Synchronizes a source activity with its definition
        /// </summary>
        public void SyncActivityDefinition()
        {
            // Copies the definition's values onto the activity, then drops the cached assignee
            // model so that the next Assignees read rebuilds it from the activity's current
            // assignee collection.
            BTActivity.SyncActivityDefinition(Activity);
            m_Assignees = null;

            // The description is merged with the context and matter through EventHelper.
            // ComputeHonoraire then runs so that Amount reflects the quantity and price left by
            // the sync.
            Description = EventHelper.FusionDescription(Description, Context, Matter);
            ComputeHonoraire();

            // The notifications are raised only after every change has been made, so listeners
            // never see a half-synced activity.
            NotifyPropertyChanged("Assignees");
            NotifyPropertyChanged("Description");
            NotifyPropertyChanged("Quantity");
            NotifyPropertyChanged("UnitPrice");
            NotifyPropertyChanged("Amount");
            NotifyPropertyChanged("ComputedAmount");
        }

        /// <summary>
        /// Synchonizes the Activity's quantity with the sum of the activity times
        /// </summary>
        public void SyncActivityTimes()
        {
            // For a fixed-fee activity, Quantity is not tied to the time entries, so nothing
            // happens. Otherwise Quantity becomes the sum of ElapsedTime: for entries of 1.5 and
            // 2.25, Quantity becomes 3.75 and Amount is recomputed from it.
            if (!IsFixedFee)
            {
                Quantity = Times.Sum(x => x.ElapsedTime);
                ComputeHonoraire();

                NotifyPropertyChanged("Times");
                NotifyPropertyChanged("ComputedAmount");
                NotifyPropertyChanged("Amount");
            }
        }

        /// <summary>
        /// Computes the honoraire amount of an activity
        /// </summary>
        public void ComputeHonoraire()
        {
            // Amount is refreshed only for activities that are not fixed fee. A new activity whose
            // definition is not an outlay and has a non-zero price keeps its current Amount.
            // Example: a new activity with a priced, non-outlay definition leaves Amount alone,
            // while the same activity after it is saved gets Amount = ComputedAmount.
            var refreshAmount = !Activity.IsFixedFee;
            if (IsNew && Activity.Definition != null &&
                !Activity.Definition.IsOutlay && Activity.Definition.Price.AmountIsNotZero())
                refreshAmount = false;

            // This goes through the Amount setter, which stores the value and raises a
            // notification only when it differs from the stored Activity.Amount.
            if (refreshAmount)
                Amount = Activity.ComputedAmount;
        }

        /// <summary>
        /// Loads the state list once per model and returns the state whose SystemId is Scheduled,
        /// or null if no state has that system id.
        /// </summary>
        public ClassificationItem GetDefaultActivityState()
        {
            if (m_ActivityStates == null)
                m_ActivityStates = BTActivity.GetActivityStates(Context);
            return m_ActivityStates.FirstOrDefault(x => x.SystemId == ActivityStatusIds.Scheduled);
        }

        /// <summary>
        /// Leaves ActivityStateId unchanged when no Scheduled state exists.
        /// </summary>
        public void SetDefaultActivityState()
        {
            var state = GetDefaultActivityState();
            if (state != null)
                ActivityStateId = state.Id;
        }

        public string GetDeleteError()
        {

            string errorMsg = string.Empty;
            // The checks run in order and || stops at the first failure, so
            // CanEditActivityChildren runs only if CanEditActivity passed. The returned text is
            // whatever the last evaluated check wrote to errorMsg, including CanDeleteActivity
            // when both edit checks pass.
            if (!BTActivity.CanEditActivity(Activity, out errorMsg, true, true) || !BTActivity.CanEditActivityChildren(Activity, out errorMsg, true))
            {
                return errorMsg;
            }
            else if (!BTActivity.CanDeleteActivity(Activity, out errorMsg))
            {
                return errorMsg;
            }
            else
            {
                return errorMsg;
            }
        }

        public string GetDeleteWarning()
        {
            // Collects up to three messages, joined by newlines. The result is an empty string
            // when none apply.
            string warning = string.Empty;
            List<string> warnings = new List<string>();
            Context context = this.Context;
            bool childTECDateWarning = false;

            // Looks for the first billable child whose TecDate is not after the activity limit
            // date. One such child is enough to use the "with children" wording.
            if (Activity.Children.Any())
            {
                foreach (Activity child in Activity.Children)
                {
                    if (!BTActivity.IsAfterActivityLimitDate(child.TecDate, context)
                        && child.Definition != null
                        && child.Definition.IsFacturable)
                    {
                        childTECDateWarning = true;
                        break;
                    }
                }
            }

            // When both the activity and a child fall on or before the limit, the single "with
            // children" message covers both. When only a child does, the same message is used, but
            // its second date is still this activity's TecDate. A null TecDate formats as
            // DateTime's default value.
            if (!BTActivity.IsAfterActivityLimitDate(Activity.TecDate, context)
                && Activity.Definition != null
                && Activity.Definition.IsFacturable)
            {
                if (childTECDateWarning)
                {
                    warnings.Add(String.Format(CoreStrings.ActivityTECLimitWithChildrenWarning,
                        BTActivity.GetActivityLimitDate(context).GetValueOrDefault().ToString(context.ApplicationSettings.DateFormat),
                        Activity.TecDate.GetValueOrDefault().ToString(context.ApplicationSettings.DateFormat)));
                }
                else
                {
                    warnings.Add(String.Format(CoreStrings.ActivityTECLimitWarning,
                        BTActivity.GetActivityLimitDate(context).GetValueOrDefault().ToString(context.ApplicationSettings.DateFormat),
                        Activity.TecDate.GetValueOrDefault().ToString(context.ApplicationSettings.DateFormat)));
                }
            }
            else if (childTECDateWarning)
            {
                warnings.Add(String.Format(CoreStrings.ActivityTECLimitWithChildrenWarning,
                    BTActivity.GetActivityLimitDate(context).GetValueOrDefault().ToString(context.ApplicationSettings.DateFormat),
                    Activity.TecDate.GetValueOrDefault().ToString(context.ApplicationSettings.DateFormat)));
            }

            // This warning is added whenever children exist, whatever their dates, because Delete
            // also deletes every child.
            if (Activity.Children.Count > 0)
            {
                warnings.Add(string.Format(ModelStrings.ActivityChildrenDeleteWarning));
            }

            if (warnings.Count > 0)
            {
                warning = string.Join(Environment.NewLine, warnings);
            }

            return warning;
        }

        public DateTime? AutoCalculatedAgreedDelayDate { get; set; }

        /// <summary>
        /// Changing the matter invalidates the collection activities, financial status and
        /// financial summary, since each was loaded for the old matter. The final call passes null,
        /// the change-notification convention for "every property".
        /// </summary>
        public int MatterId
        {
            get { return Activity.MatterId; }
            set
            {
                if (Activity.MatterId != value)
                {
                    Activity.MatterId = value;
                    m_CollectionActivities = null;
                    m_FinancialStatus = null;
                    m_FinancialSummary = null;
                    NotifyPropertyChanged("MatterId");
                    NotifyPropertyChanged("MatterLanguage");
                    NotifyPropertyChanged("MatterPricing");
                    NotifyPropertyChanged(null);
                }
            }
        }
        public string MatterNumber
        {
            get
            {
                var matter = Activity.Matter;
                return matter == null ? string.Empty : matter.Number;
            }
        }
        public string MatterDescription
        {
            get
            {
                var matter = Activity.Matter;
                return matter == null ? string.Empty : matter.Description;
            }
        }
        /// <summary>
        /// Returns the display name of the matter's client-or-supplier intervenor's actor. It
        /// returns an empty string when there is no matter, no such intervenor or no actor.
        /// </summary>
        public string MatterClientName
        {
            get
            {
                var matter = Activity.Matter;
                if (matter != null)
                {
                    var intervenor = BTIntervenor.GetClientOrSupplier(matter);
                    if (intervenor != null && intervenor.Actor != null)
                    {
                        return intervenor.Actor.DisplayName;
                    }
                }
                return string.Empty;
            }
        }
        public Matter Matter
        {
            get
            {
                return Activity.Matter;
            }
        }
        /// <summary>
        /// Returns the name of the matter's language, or an empty string when the matter has no
        /// language.
        /// </summary>
        public string MatterLanguage
        {
            get
            {
                return Activity.Matter.Language != null ? Activity.Matter.Language.Name : string.Empty;
            }
        }
        public LocalizableString MatterPricing
        {
            get
            {
                return Matter.PricingModeString;
            }
        }
        /// <summary>
        /// False when the activity has no planning.
        /// </summary>
        public bool IsSigned
        {
            get
            {
                return Activity.Planning != null ? Activity.Planning.Signed : false;
            }
        }
        public string Description
        {
            get { return Activity.Description; }
            set
            {
                if (Activity.Description != value)
                {
                    Activity.Description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }
        public bool AllDay
        {
            get { return Activity.AllDay; }
            // Also re-raises StartTime and EndTime so that views bound to them refresh when the
            // all-day flag flips.
            set
            {
                if (Activity.AllDay != value)
                {
                    Activity.AllDay = value;
                    NotifyPropertyChanged("AllDay");
                    NotifyPropertyChanged("StartTime");
                    NotifyPropertyChanged("EndTime");
                }
            }
        }
        public DateTime StartTime
        {
            get { return Activity.StartTime; }
            // Also re-raises EndTime and AgreedDelay, which bound views show alongside the start.
            set
            {
                if (Activity.StartTime != value)
                {
                    Activity.StartTime = value;
                    NotifyPropertyChanged("StartTime");
                    NotifyPropertyChanged("EndTime");
                    NotifyPropertyChanged("AgreedDelay");
                }
            }
        }
        public DateTime? EndTime
        {
            get { return Activity.EndTime; }
            set
            {
                if (Activity.EndTime != value)
                {
                    Activity.EndTime = value;
                    NotifyPropertyChanged("EndTime");
                }
            }
        }
        public bool IsFixedFee
        {
            get { return Activity.IsFixedFee; }
        }
        public Planning PlanningRef
        {
            get { return Activity.Planning; }
        }
        public int? PlanningId
        {
            get { return Activity.PlanningId; }
            // The null notification refreshes every property, including PlanningName,
            // PlanningDisplayName and HasTemplate, which all read the planning.
            set
            {
                if (Activity.PlanningId != value)
                {
                    Activity.PlanningId = value;
                    NotifyPropertyChanged(null);
                }
            }
        }
        public string PlanningName
        {
            get
            {
                var plan = Activity.Planning;
                if (plan != null)
                {
                    return plan.Name;
                }
                return string.Empty;
            }
        }

        public string PlanningDisplayName
        {
            get
            {
                return GetPlanningDisplayName(Activity.Planning);
            }
        }

        /// <summary>
        /// True only when a planning exists and that planning has a template.
        /// </summary>
        public bool HasTemplate
        {
            get
            {
                var planning = Activity.Planning;
                return planning != null ? planning.Template != null : false;
            }
        }
        public int DefinitionId
        {
            get { return Activity.DefinitionId; }
            // CalculationMethod is cleared before the definition changes, so the next read
            // resolves it for the new definition. The id is assigned before Activity.Definition is
            // read, so the outlay check and DefaultMinimumTime use the definition the activity
            // exposes after the change.
            set
            {
                if (Activity.DefinitionId != value)
                {
                    CalculationMethod = null;
                    Activity.DefinitionId = value;
                    if (this.Activity.Definition != null && this.Activity.Definition.IsOutlay)
                    {
                        // For an outlay, Quantity is reset to the definition's DefaultMinimumTime
                        // through the Quantity setter.
                        this.Quantity = this.Activity.Definition.DefaultMinimumTime;
                    }
                    NotifyPropertyChanged("DefinitionId");
                    NotifyPropertyChanged("DefinitionCode");
                    NotifyPropertyChanged("DefinitionDescription");
                    NotifyPropertyChanged("DefinitionTypeName");
                    NotifyPropertyChanged("CanHaveLocation");
                    NotifyPropertyChanged("IsFacturable");
                    NotifyPropertyChanged("Quantity");
                    NotifyPropertyChanged("IsOutlay");
                    NotifyPropertyChanged("CalculationMethod");
                    NotifyPropertyChanged("CanEditOutlayPrice");
                }
            }
        }
        public string DefinitionCode
        {
            get
            {
                var definition = Activity.Definition;
                return definition != null ? Activity.Definition.Code : string.Empty;
            }
        }
        public string DefinitionColor
        {
            get
            {
                var definition = Activity.Definition;
                return definition != null ? Activity.Definition.Color : string.Empty;
            }
        }
        public LocalizableString DefinitionDescription
        {
            get
            {
                var definition = Activity.Definition;
                return definition != null ? Activity.Definition.Description : null;
            }
        }
        /// <summary>
        /// Returns one of four labels chosen by IsOutlay and IsLegalFees; see
        /// GetActivityTypeDefinition.
        /// </summary>
        public string DefinitionTypeName
        {
            get
            {
                return this.GetActivityTypeDefinition();
            }
        }
        /// <summary>
        /// Returns the tax group type's path value when the definition has one. Otherwise it
        /// returns the name of the tax entry with system id NoTax, or an empty string if that entry
        /// is not found.
        /// </summary>
        public string DefinitionFeeTypeName
        {
            get
            {
                var definition = Activity.Definition;
                if (definition != null && definition.TaxGroupType != null)
                {
                    return Activity.Definition.TaxGroupType.PathValue;
                }
                else
                {
                    var tax = BTTax.GetBySystemId(TaxSystemId.NoTax, Context);
                    return tax != null ? tax.Name.Value : string.Empty;
                }
            }
        }
        public bool DefinitionIsExpense
        {
            get
            {
                var definition = Activity.Definition;
                if (definition != null)
                {
                    return Activity.Definition.IsExpense;
                }
                return false;
            }
        }
        public int? DefinitionFeeLevelId
        {
            get
            {
                var definition = Activity.Definition;
                return definition != null ? Activity.Definition.FeeLevelId : (int?)null;
            }
        }
        /// <summary>
        /// Null when there is no definition or the definition has no code type.
        /// DisplayCollectionSection compares this value with 2.
        /// </summary>
        public int? DefinitionTypeSystemId
        {
            get
            {
                var definition = Activity.Definition;
                var codeType = definition != null ? Activity.Definition.CodeType : null;
                return codeType != null ? (int?)codeType.SystemId : (int?)null;
            }
        }
        public bool CanHaveLocation
        {
            get
            {
                return Activity.Definition != null ? Activity.Definition.CanHaveLocation : false;
            }
        }
        public bool IsFacturable
        {
            get
            {
                return Activity.Definition != null ? Activity.Definition.IsFacturable : false;
            }
        }
        /// <summary>
        /// False without a definition. Otherwise BTTax decides, with null passed as the second
        /// argument.
        /// </summary>
        public bool IsTPSTaxable
        {
            get
            {
                return Activity.Definition != null ? BTTax.IsTaxGroupTPSTaxable(Activity.Definition, null) : false;
            }
        }
        public bool IsTVQTaxable
        {
            get
            {
                return Activity.Definition != null ? BTTax.IsTaxGroupTVQTaxable(Activity.Definition, null) : false;
            }
        }
        public bool IsOutlay
        {
            get
            {
                return Activity.Definition != null ? Activity.Definition.IsOutlay : false;
            }
        }
        public bool IsLegalFees
        {
            get
            {
                var definition = Activity.Definition;
                return definition != null ? definition.IsLegalFees : false;
            }
        }
        /// <summary>
        /// Wraps Activity.ActivityState on first read. While the activity has no state, the cache
        /// stays null and each read checks again.
        /// </summary>
        public ClassificationItemModel ActivityState
        {
            get
            {
                var state = Activity.ActivityState;
                if (m_ActivityState == null && state != null)
                {
                    m_ActivityState = new ClassificationItemModel(state);
                }
                return m_ActivityState;
            }
        }
        public int? ActivityStateId
        {
            get { return Activity.ActivityStateId; }
            set
            {
                // The cached state model is dropped after the id changes, so the ActivityState
                // notification makes listeners read a model for the new state.
                if (Activity.ActivityStateId != value)
                {
                    Activity.ActivityStateId = value;
                    NotifyPropertyChanged("ActivityStateId");

                    m_ActivityState = null;
                    NotifyPropertyChanged("ActivityState");
                }
            }
        }
        /// <summary>
        /// Loads the state list on every read; it is not cached. If the activity's current state is
        /// not in the list, it is appended so that a selector bound to this list can still show the
        /// current value.
        /// </summary>
        public List<ClassificationItem> AvailableActivityState
        {
            get
            {
                var states = BTActivity.GetActivityStates(Context);
                if ((ActivityStateId.HasValue) && ActivityState != null && ActivityState.Data is ClassificationItem)
                {
                    var current = ActivityState.Data as ClassificationItem;
                    if (!states.Any(x => x.Id == current.Id))
                        states.Add(current);
                }
                return states;
            }
        }
        public string CompletedBy
        {
            get
            {
                return Activity.CompletedBy;
            }
        }
        public DateTime? CompletedOn
        {
            get
            {
                return Activity.CompletedOn;
            }
        }
        public bool IsActive
        {
            get { return Activity.IsActive; }
            set
            {
                if (Activity.IsActive != value)
                {
                    Activity.IsActive = value;
                    NotifyPropertyChanged("IsActive");
                }
            }
        }
        /// <summary>
        /// For an invoiced activity whose invoice has a transaction date, appends that date to the
        /// base tracking text. The date is formatted with the application date format and the
        /// context culture.
        /// </summary>
        public override string TrackingInfo
        {
            get
            {
                var data = base.TrackingInfo;
                if (Activity.InvoiceId > 0 && Activity.Invoice != null && Activity.Invoice.TransDate.HasValue)
                {
                    data += " - Facturé le " + Activity.Invoice.TransDate.Value.ToString(Data.Context.ApplicationSettings.DateFormat, Data.Context.Culture);
                }
                return data;
            }
        }
        public bool IsRecurrent
        {
            get
            {
                // The first read derives the flag from whether a Periodicity exists; later reads
                // use the cached value.
                if (!m_IsRecurrent.HasValue)
                {
                    m_IsRecurrent = Activity.Periodicity != null;
                }
                return m_IsRecurrent.Value;
            }
            set
            {
                // The comparison is against the nullable cache, so the first assignment always
                // runs the block, even when it matches what the getter would have derived.
                if (m_IsRecurrent != value)
                {
                    m_IsRecurrent = value;
                    if (value)
                    {
                        // The first time recurrence is switched on, an existing Periodicity is
                        // reused. Otherwise a new one is created, starting at StartTime, with a
                        // definition for the current PeriodicityType. The result is remembered,
                        // and later switches back on restore that same object.
                        if (m_PreviousPeriodicity == null)
                        {
                            if (Activity.Periodicity == null)
                            {
                                this.Activity.Periodicity = new Periodicity(Context);
                                this.Activity.Periodicity.StartingDate = this.Activity.StartTime;
                                this.Activity.Periodicity.Definition = PeriodicityDefinition.Create(this.Context, this.PeriodicityType);
                            }
                            m_PreviousPeriodicity = Activity.Periodicity;
                        }
                        else
                        {
                            Activity.Periodicity = m_PreviousPeriodicity;
                        }
                    }
                    else
                    {
                        // Switching off stashes the current Periodicity before removing it, so an
                        // off-then-on toggle restores the start date, frequencies and holiday
                        // settings.
                        m_PreviousPeriodicity = Activity.Periodicity;
                        Activity.Periodicity = null;
                    }
                    // Every recurrence-dependent property is re-raised, because each returns a
                    // default value while recurrence is off.
                    NotifyPropertyChanged("IsRecurrent");
                    NotifyPropertyChanged("PeriodicityType");
                    NotifyPropertyChanged("StatutoryHolidaysId");
                    NotifyPropertyChanged("StatutoryHoliday");
                    NotifyPropertyChanged("PeriodicityStartDate");
                    NotifyPropertyChanged("PeriodicityEndDate");
                    NotifyPropertyChanged("Frequencies");
                    NotifyPropertyChanged("NumberOfOccurences");
                }
            }
        }
        public PeriodictyType PeriodicityType
        {
            get
            {
                // Derived once and cached. The value is None when the activity is not recurrent or
                // its periodicity has no definition.
                if (!m_PeriodicityType.HasValue)
                {
                    if (Data != null && this.IsRecurrent && this.Activity.Periodicity.Definition != null)
                    {
                        m_PeriodicityType = PeriodicityDefinition.GetPeriodicityType(this.Activity.Periodicity.Definition);
                    }
                    else
                    {
                        m_PeriodicityType = PeriodictyType.None;
                    }
                }
                return m_PeriodicityType.Value;
            }
            set
            {
                if (m_PeriodicityType != value)
                {
                    // Ignored while the activity is not recurrent. Otherwise a new definition is
                    // created for the chosen type and replaces the existing one on the
                    // periodicity.
                    if (IsRecurrent)
                    {
                        m_PeriodicityType = value;
                        Activity.Periodicity.Definition = PeriodicityDefinition.Create(this.Context, m_PeriodicityType.Value);
                        NotifyPropertyChanged("PeriodicityType");
                        NotifyPropertyChanged("PeriodicityEndDate");
                    }
                }
            }
        }
        public int StatutoryHolidaysId
        {
            // Returns 0 when the activity is not recurrent. The setter does nothing in that case.
            get
            {
                if (IsRecurrent)
                {
                    return this.Activity.Periodicity.Definition.StatutoryHolidaysId;
                }
                return 0;
            }
            set
            {
                if (IsRecurrent && (this.Activity.Periodicity.Definition.StatutoryHolidaysId != value))
                {
                    Activity.Periodicity.Definition.StatutoryHolidaysId = value;
                    NotifyPropertyChanged("StatutoryHolidaysId");
                    // The cached holiday model is dropped so that StatutoryHoliday reloads for the
                    // new id.
                    m_StatutoryHoliday = null;
                    NotifyPropertyChanged("StatutoryHoliday");
                }
            }
        }
        public StatutoryHolidayModel StatutoryHoliday
        {
            get
            {
                // Loaded through the StatutoryHolidaysCreator singleton only while recurrent. If
                // the creator returns null, the cache stays null and the next read tries again.
                if (m_StatutoryHoliday == null && IsRecurrent)
                {
                    var statutoryHoliday = Singleton<StatutoryHolidaysCreator>.Instance.Create(this.Activity.Periodicity.Definition.StatutoryHolidaysId, this.Context);
                    if (statutoryHoliday != null)
                        m_StatutoryHoliday = new StatutoryHolidayModel(statutoryHoliday);
                }
                return m_StatutoryHoliday;
            }
        }
        public DateTime PeriodicityStartDate
        {
            get
            {
                // Returns the current time when the activity is not recurrent; the setter is
                // ignored in that case.
                if (IsRecurrent)
                {
                    return Activity.Periodicity.StartingDate;
                }
                else
                {
                    return DateTime.Now;
                }
            }
            set
            {
                // A new start date changes the number of occurrences between start and end, so
                // NumberOfOccurences is re-raised as well.
                if (IsRecurrent && Activity.Periodicity.StartingDate != value)
                {
                    Activity.Periodicity.StartingDate = value;
                    NotifyPropertyChanged("PeriodicityStartDate");
                    NotifyPropertyChanged("NumberOfOccurences");
                }
            }
        }
        public DateTime? PeriodicityEndDate
        {
            get
            {
                if (IsRecurrent)
                {
                    return Activity.Periodicity.EndingDate;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (IsRecurrent && Activity.Periodicity.EndingDate != value)
                {
                    Activity.Periodicity.EndingDate = value;
                    NotifyPropertyChanged("PeriodicityEndDate");
                    NotifyPropertyChanged("NumberOfOccurences");
                }
            }
        }
        public int Frequencies
        {
            // Returns 0 when the activity is not recurrent. ValidateFrequencies requires a value
            // above 0 only while recurrent.
            get
            {
                if (IsRecurrent)
                {
                    return this.Activity.Periodicity.Definition.Frequencies;
                }
                return 0;
            }
            set
            {
                // A change of frequency can move the computed end date, so PeriodicityEndDate is
                // re-raised too.
                if (IsRecurrent && (this.Activity.Periodicity.Definition.Frequencies != value))
                {
                    Activity.Periodicity.Definition.Frequencies = value;
                    NotifyPropertyChanged("Frequencies");
                    NotifyPropertyChanged("PeriodicityEndDate");
                }
            }
        }
        public int? NumberOfOccurences
        {
            get
            {
                if (IsRecurrent)
                {
                    return Activity.Periodicity.NumberOfOccurences;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Setting an occurrence count re-raises PeriodicityEndDate, since the count and
                // the end date bound the same series.
                if (IsRecurrent && (Activity.Periodicity.NumberOfOccurences != value))
                {
                    Activity.Periodicity.NumberOfOccurences = value;
                    NotifyPropertyChanged("NumberOfOccurences");
                    NotifyPropertyChanged("PeriodicityEndDate");
                }
            }
        }
        public string Location
        {
            get { return Activity.Location; }
            set
            {
                if (Activity.Location != value)
                {
                    Activity.Location = value;
                    NotifyPropertyChanged("Location");
                }
            }
        }
        public int? LocationAddressId
        {
            get { return Activity.AddressId; }
            set
            {
                // The address object and its actor name depend on this id, so both are re-raised.
                if (Activity.AddressId != value)
                {
                    Activity.AddressId = value;
                    NotifyPropertyChanged("LocationAddressId");
                    NotifyPropertyChanged("LocationAddress");
                    NotifyPropertyChanged("LocationAddressActorName");
                }
            }
        }
        public Address LocationAddress
        {
            get
            {
                // Created through AddressCreator on every read; it is not cached. A null or 0 id
                // gives null.
                if (Activity.AddressId.GetValueOrDefault(0) != 0)
                {
                    return Singleton<AddressCreator>.Instance.Create((int)Activity.AddressId, Context);
                }
                return null;
            }
        }
        public string LocationAddressActorName
        {
            get
            {
                if (LocationAddress != null)
                {
                    return LocationAddress.Actor.DisplayName;
                }
                return string.Empty;
            }
        }
        public decimal? Amount
        {
            // Falls back to ComputedAmount while no explicit Amount is stored. Example: with
            // Amount null and ComputedAmount 150, the getter returns 150; setting 150 then differs
            // from the stored null, so 150 is stored explicitly.
            get { return Activity.Amount == null ? Activity.ComputedAmount : Activity.Amount; }
            set
            {
                if (Activity.Amount != value)
                {
                    Activity.Amount = value;
                    NotifyPropertyChanged("Amount");
                }
            }
        }
        public bool IsInvoicable
        {
            // False when the activity has no state or its state's system id is Canceled.
            get { return Activity.ActivityState != null && Activity.ActivityState.SystemId != ActivityStatusIds.Canceled; }
        }
        public decimal InvoicableAmount
        {
            get { return Activity.InvoicableAmount; }
            set
            {
                if (Activity.InvoicableAmount != value)
                {
                    Activity.InvoicableAmount = value;
                    NotifyPropertyChanged("InvoicableAmount");
                }
            }
        }
        public int? ExpenseId{get{return Activity.ExpenseId;}}
        public decimal? ExpenseTotal
        {
            get { return Activity.ExpenseTotal; }
            set
            {
                if (Activity.ExpenseTotal != value)
                {
                    Activity.ExpenseTotal = value;
                    NotifyPropertyChanged("ExpenseTotal");
                }
            }
        }
        public decimal? ComputedAmount
        {
            get
            {
                return Activity.ComputedAmount;
            }
        }
        public decimal? Quantity
        {
            get { return Activity.Quantity; }
            set
            {
                if (Activity.Quantity != value)
                {
                    Activity.Quantity = value;
                    NotifyPropertyChanged("Quantity");
                }
            }
        }
        public decimal? UnitPrice
        {
            get { return Activity.UnitPrice; }
            set
            {
                if (Activity.UnitPrice != value)
                {
                    Activity.UnitPrice = value;
                    NotifyPropertyChanged("UnitPrice");
                }
            }
        }
        /// <summary>
        /// Each collection property wraps the activity's collection once and returns the same model
        /// on later reads until the cache is cleared.
        /// </summary>
        public ActivityAssigneeCollectionModel Assignees
        {
            get
            {
                if (m_Assignees == null)
                {
                    m_Assignees = new ActivityAssigneeCollectionModel(Activity.Assignees);
                }
                return m_Assignees;
            }
        }
        public ClassificationItemLinkCollectionModel Classifications
        {
            get
            {
                if (m_Classifications == null)
                {
                    // The field is typed as the base collection model, but it holds the
                    // activity-specific subclass.
                    m_Classifications = new ActivityClassificationItemLinkCollectionModel(Activity.Classifications);
                }
                return m_Classifications;
            }
        }
        public NoteCollectionModel Notes
        {
            get
            {
                if (m_Notes == null)
                {
                    m_Notes = new NoteCollectionModel(Activity.Notes);
                }
                return m_Notes;
            }
        }
        public ActivityTimeCollectionModel Times
        {
            get
            {
                if (m_Times == null)
                {
                    m_Times = new ActivityTimeCollectionModel(Activity.TimeEntries);
                }
                return m_Times;
            }
        }
        public int? ParentId
        {
            get
            {
                return Activity.ParentId;
            }
            set
            {
                // Stores the new parent id without raising any notification.
                if (Activity.ParentId != value)
                {
                    Activity.ParentId = value;
                }
            }
        }
        public Planning ParentPlanning
        {
            get
            {
                // Returns the parent's planning only when both ParentId and the parent's
                // PlanningId are greater than 0; otherwise it returns null.
                if (ParentId.GetValueOrDefault(0) > 0)
                {
                    if (Activity.Parent.PlanningId.GetValueOrDefault(0) > 0)
                    {
                        return Activity.Parent.Planning;
                    }
                }
                return null;
            }
        }
        public string ParentPlanningDisplayName
        {
            get
            {
                return GetPlanningDisplayName(ParentPlanning);
            }
        }
        public ActivityChildCollectionModel ChildActivities
        {
            get
            {
                if (m_ChildActivities == null)
                {
                    m_ChildActivities = new ActivityChildCollectionModel(Activity.Children);
                }
                return m_ChildActivities;
            }
        }
        public List<ActivityChildModel> LinkedActivities
        {
            get
            {
                if (m_LinkedActivities == null)
                {
                    var activities = new List<ActivityChildModel>();
                    // For a child activity, the list is its parent (passed with a null parent),
                    // then every sibling except this one. For a parent, the list is its own
                    // children. Otherwise the list is empty. The list is built once and cached.
                    if (Activity.Parent != null)
                    {
                        activities.Add(new ActivityChildModel(Activity.Parent, null));

                        foreach (var childActivity in Activity.Parent.Children)
                        {
                            if (childActivity.Id != this.Id)
                            {
                                activities.Add(new ActivityChildModel(childActivity, Activity.Parent));
                            }
                        }
                    }
                    else if (Activity.Children.Any())
                    {
                        foreach (var childActivity in Activity.Children)
                        {
                            activities.Add(new ActivityChildModel(childActivity, Activity));
                        }
                    }
                    m_LinkedActivities = activities;
                }
                return m_LinkedActivities;
            }
        }
        public ActivityDateCalculation CalculationMethod
        {
            get
            {
                if (m_CalculationMethod == null)
                {
                    // Sources are tried in order: metadata stored on the activity, then a
                    // calculation created from the definition when ActivityDefForceNotHoliday says
                    // so. Otherwise the value stays null and later reads try again.
                    var metaData = Activity.MetaDataCollection.GetData<ActivityDateCalculation>();
                    if (metaData != null)
                    {
                        m_CalculationMethod = metaData;
                    }
                    else if (BTEventTemplate.ActivityDefForceNotHoliday(Activity.Definition))
                    {
                        m_CalculationMethod = BTEventTemplate.CreateActivityDateCalculation(Activity.Definition);
                    }

                    // When the calculation has no delay, adjusted delay or holiday set, and the
                    // activity does not start at its planning's reference date, the gap is written
                    // into AdjustedDelay in days, including fractions. Example: a start 3 days and
                    // 12 hours after the reference date gives 5040 / 1440 = 3.5. A start before
                    // the reference date gives a negative value.
                    if (m_CalculationMethod != null && m_CalculationMethod.Delay == 0 && m_CalculationMethod.AdjustedDelay == 0 && m_CalculationMethod.StatutoryHolidaysId == 0
                        && this.Activity.Planning != null && this.StartTime != Activity.Planning.ReferenceDate)
                    {
                        m_CalculationMethod.AdjustedDelay = Convert.ToDecimal((this.StartTime - Activity.Planning.ReferenceDate).TotalMinutes / (24 * 60));
                    }
                }
                return m_CalculationMethod;
            }
            // Assigning null forces the getter to resolve the calculation again on its next read.
            set { m_CalculationMethod = value; }
        }
        public bool CanEdit
        {
            get
            {
                if (!m_CanEdit.HasValue)
                {
                    string error;
                    // Computed once with the same flags GetDeleteError passes. The error text is
                    // discarded, and the result is not reset when the data changes.
                    m_CanEdit = BTActivity.CanEditActivity(Activity, out error, true, true);
                }
                return m_CanEdit.Value;
            }
        }
        public bool CanManageDocuments
        {
            get
            {
                if (!m_CanManageDocuments.HasValue)
                {
                    string error;
                    m_CanManageDocuments = BTActivity.CanManageDocuments(Activity, out error, true, true);
                }
                return m_CanManageDocuments.Value;
            }
        }
        public bool CanEditOutlayPrice
        {
            get
            {
                // Requires edit rights and an outlay definition. The price is then editable with
                // permission -1009 or when the definition's price is zero. IsOutlay is true only
                // with a definition, and && stops before Definition.Price is read when it is
                // false.
                return CanEdit && IsOutlay && (Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-1009, 1, Context) || Activity.Definition.Price == 0);
            }
        }
        public bool CanEditFixedTotal
        {
            // Not cached: the permission check runs on every read.
            get { return CanEdit && Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-1010, 1, Context); }
        }
        public bool CanDelete
        {
            get { return Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-1001, 4, Context); }
        }
        public bool CanRead
        {
            get
            {
                // For this access type code, reading is allowed at once, and nothing is cached.
                var isAnonymous = Context.CurrentAccessTypeCode == "JMANONYMOUS";
                if (isAnonymous)
                    return true;

                if (!m_CanRead.HasValue)
                {
                    // Reading needs permission -1001 at level 1. If granted and the activity has a
                    // definition, the answer is narrowed by the definition's role links for the
                    // current roles. The result is cached.
                    m_CanRead = Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-1001, 1, Context);
                    if (m_CanRead.GetValueOrDefault() && Activity.Definition != null)
                    {
                        m_CanRead = BTRoleObjectLink.ValidateCurrentRoles(Activity.Definition.RoleObjectLinks, Context);
                    }
                }
                return m_CanRead.Value;
            }
        }
        public DateTime? TECDate
        {
            get { return Activity.TecDate; }
        }
        public int? InvoiceId
        {
            get { return Activity.InvoiceId; }
        }
        public DateTime? InvoiceDate
        {
            get { return Activity.InvoiceId > 0 && Activity.Invoice != null ? Activity.Invoice.TransDate : null; }
        }
        public DateTime? CreatedOn
        {
            get { return Activity.CreatedOn; }
        }
        public string CreatedBy
        {
            get { return Activity.CreatedBy; }
        }
        public string CreatedByActor
        {
            get { return Activity.CreatedByActor; }
        }
        public DateTime? ModifiedOn
        {
            get { return Activity.ModifiedOn; }
        }
        public string ModifiedBy
        {
            get { return Activity.ModifiedBy; }
        }
        public string ModifiedByActor
        {
            get { return Activity.ModifiedByActor; }
        }
        public ActivityChrono Chrono
        {
            get
            {
                // Runs a query on every read and returns the first chrono recorded for this
                // activity's id, or null.
                var chronoCollec = new ActivityChronoCollection(Context);
                chronoCollec.Load(new Criterion(EventEntity.ActivityChrono, ActivityChronoAttributes.ActivityId, this.Id), 0, 0);
                return chronoCollec.FirstOrDefault();
            }
        }

        public bool DisplayCollectionSection
        {
            get
            {
                // Gates the collection and financial properties below: while it is false, they
                // return null without loading anything.
                return DefinitionTypeSystemId.HasValue && DefinitionTypeSystemId.Value == 2;
            }
        }

        public List<BOActivityModel> CollectionActivities
        {
            get
            {
                if (m_CollectionActivities == null && DisplayCollectionSection)
                {
                    // Loaded once for the current MatterId and this activity's id, with each
                    // result wrapped in a BOActivityModel.
                    m_CollectionActivities = BTActivity.GetCollectionActivities(this.MatterId, this.Context, this.Id)
                        .Select(x => new BOActivityModel(x)).ToList();
                }
                return m_CollectionActivities;
            }
        }

        public FinancialStatusModel FinancialStatus
        {
            get
            {
                if (m_FinancialStatus == null && DisplayCollectionSection)
                {
                    // Built from the current matter and cached until MatterId changes or the data
                    // is detached.
                    m_FinancialStatus = FinancialStatusHelper.GetFinancialStatus(Matter);
                }
                return m_FinancialStatus;
            }
        }

        public FinancialSummaryModel FinancialSummary
        {
            get
            {
                if (m_FinancialSummary == null && DisplayCollectionSection)
                {
                    // Built for this single matter and immediately refreshed. It is cleared
                    // when MatterId changes, like the status and activity list.
                    m_FinancialSummary = new FinancialSummaryModel(Context, new int[] { Matter.Id }, false);
                    m_FinancialSummary.UpdateAmount();
                }
                return m_FinancialSummary;
            }
        }

        public string NoGL
        {
            get
            {
                if (m_NoGL == null)
                {
                    m_NoGL = "";
                    // Only a saved activity (Id > 0) with a source transaction that references a
                    // GL transaction gets a number. Every other case caches the empty string.
                    if (Id > 0 && Activity.SrcTransId > 0)
                    {
                        if (Activity.SrcTrans != null 
                            && Activity.SrcTrans.GLTransactionRef != null)
                        {
                            m_NoGL = Activity.SrcTrans.GLTransactionRef.Number;
                        }
                    }
                }
                return m_NoGL;
            }
        }

        public int? GLTransId
        {
            get
            {
                // Unlike NoGL, this has no Id check. When there is no GL reference, the cache
                // stays null and the lookup repeats on the next read.
                if (!m_GLTransId.HasValue)
                {
                    if (Activity.SrcTrans != null
                        && Activity.SrcTrans.GLTransactionRef != null)
                    {
                        m_GLTransId = Activity.SrcTrans.GLTransactionRef.Id;
                    }
                }
                return m_GLTransId;
            }
        }

        public bool GoogleCalendarSyncFailed { get; set; }

        public List<int> FeeImpositionActorIds
        {
            get
            {
                if (m_FeeImpositionActorIds != null)
                {
                    return m_FeeImpositionActorIds;
                }
                else
                {
                    if(m_FeeImpositionActorIds == null)
                    {
                        m_FeeImpositionActorIds = new List<int>();
                    }

                    // Without a matter, the empty list is kept. Otherwise the impositions with an
                    // employee are grouped by employee, and one id is taken per group. Example:
                    // employee ids 5, 5, 7 and one missing give [5, 7].
                    if(Matter != null)
                    {
                        m_FeeImpositionActorIds = Matter.FeeImpositions.Where(x => x.EmployeeId.HasValue)
                            .GroupBy(x => x.EmployeeId).Select(x => x.First().EmployeeId.GetValueOrDefault(0)).ToList();
                    }
                    
                    return m_FeeImpositionActorIds;
                }
            }
        }

        public bool HasDocuments
        {
            get
            {
                // Queries on every read and counts the indexed documents whose object id is this
                // activity's id and whose class is this model's class id.
                var indexCollec = new IndexedJaltetroDocCollection(Context, null);
                var criteria = new Criteria();
                criteria.Add(new Criterion(IndexedJaltetroEntity.IndexedJaltetroDoc, IndexedJaltetroDocAttributes.IndexableObjId, this.Id));
                criteria.Add(new Criterion(IndexedJaltetroEntity.IndexedJaltetroDoc, IndexedJaltetroDocAttributes.IndexableClass, this.ClassId),
                    Criteria.LogicalOperartors.And);
                return indexCollec.QueryCount(criteria) > 0;
            }
        }
        #endregion

        public override Status Delete()
        {
            // The activity is first removed from its parent's child list, and the parent is saved
            // on its own. A failed parent save returns its status before anything is deleted. That
            // save happens outside the transaction below, so it stays in place even if the later
            // deletes fail.
            if (Activity.Parent != null)
            {
                var parentModel = new ActivityModel(Activity.Parent);
                var child = parentModel.ChildActivities.FirstOrDefault(x => x.Id == this.Id);
                if (child != null)
                {
                    parentModel.ChildActivities.Remove(child);
                    var statusParent = parentModel.Save();
                    if (statusParent != Status.Ok)
                    {
                        return statusParent;
                    }
                }
            }

            // The children are captured before the transaction. The delegate deletes each one,
            // stops at the first status that is not Ok and returns it; only when every child
            // succeeds does it delete this activity through the base class.
            var children = Activity.Children;
            var status = Context.Storage.Transaction(delegate ()
            {
                var batchStatus = Status.Ok;
                foreach (Activity child in children)
                {
                    batchStatus = child.Delete();
                    if (batchStatus != Status.Ok)
                        return batchStatus;
                }
                batchStatus = base.Delete();
                return batchStatus;
            });
            return status;
        }

        protected override void AttachData()
        {
            base.AttachData();
            // Refreshes every binding after new data is attached, with TECDate also raised by
            // name.
            NotifyPropertyChanged(null);
            NotifyPropertyChanged("TECDate");
        }

        protected override void DetachData()
        {
            base.DetachData();
            // Drops the cached wrappers and derived values, so they are rebuilt against the next
            // data object instead of pointing at the detached one.
            m_Activity = null;
            m_ActivityState = null;
            m_IsRecurrent = null;
            m_PreviousPeriodicity = null;
            m_PeriodicityType = null;
            m_Notes = null;
            m_Assignees = null;
            m_StatutoryHoliday = null;
            m_Classifications = null;
            m_Times = null;
            m_LinkedActivities = null;
            m_CanEdit = null;
            m_CollectionActivities = null;
            m_FinancialStatus = null;
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            // Adds one entry per child collection, after the base messages, each indented with
            // this bullet prefix.
            string tab = "      • ";
            base.FillErrorMsg(errors, errorLevel);
            errors.Add(Assignees.GetCollectionErrorMsg(Assignees.Name, tab, errorLevel));
            errors.Add(Classifications.GetCollectionErrorMsg(Classifications.Name, tab, errorLevel));
            errors.Add(Notes.GetCollectionErrorMsg(Notes.Name, tab, errorLevel));
            errors.Add(Times.GetCollectionErrorMsg(Times.Name, tab, errorLevel));
            errors.Add(ChildActivities.GetCollectionErrorMsg(ChildActivities.Name, tab, errorLevel));
        }

        protected override void InitializeValidationManager()
        {
            // Each registered rule runs for the named property. Amount is checked against the
            // credit limit, and ActivityStateId must be set.
            base.InitializeValidationManager();
            ValidationManager.Register("Frequencies", ValidateFrequencies);
            ValidationManager.Register("TECDate", ValidateTECDate);
            ValidationManager.Register("Times", ValidateTimes);
            ValidationManager.Register("Amount", ValidateCreditLimit);
            ValidationManager.Register("ActivityStateId", ValidateActivityState);
        }

        void ValidateFrequencies(ValidationResult result)
        {
            // Applies only while recurrent: Frequencies must be positive, so a value of 0 is an
            // error.
            if (IsRecurrent && !(Frequencies > 0))
            {
                result.ErrorMessage = ModelStrings.ActivityFrequenciesError;
            }
        }

        void ValidateTECDate(ValidationResult result)
        {
            // Applies only to a changed, billable activity whose TEC date is not after the limit
            // date. The level-1 warning is reported only with permission -1008; without it, this
            // rule sets nothing. The message shows the limit date and the new TEC date from
            // GetNewTECDate.
            if (IsDirty
                && !BTActivity.IsAfterActivityLimitDate(Activity)
                && IsFacturable)
            {
                if (Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-1008, 1, Context))
                {
                    result.ErrorLevel = 1;
                    result.ErrorMessage = String.Format(CoreStrings.ActivityTECLimitWarning,
                        BTActivity.GetActivityLimitDate(Context).GetValueOrDefault().ToString(Context.ApplicationSettings.DateFormat),
                        BTActivity.GetNewTECDate(Activity).GetValueOrDefault().ToString(Context.ApplicationSettings.DateFormat));
                }
            }
        }

        void ValidateTimes(ValidationResult result)
        {
            if (IsDirty && !IsOutlay)
            {
                // When no tracker exists for the time entries, the rights check and the
                // TimeEntriesChanged check are skipped.
                var tracker = Activity.TimeEntries.Tracker.GetCollectionTracker(Activity.TimeEntries);
                string reason = null;
                // A blocking error (level 0) is raised when any deleted time entry fails
                // CanEditActivityTime. The reason text is not used.
                if (tracker != null && tracker.DeletedItems.Count > 0 && tracker.DeletedItems.Cast<ActivityTime>().Any(x => !BTActivity.CanEditActivityTime(x, out reason, false)))
                {
                    result.ErrorLevel = 0;
                    result.ErrorMessage = CoreStrings.ErrorStatusInvalidRight;
                }
                else if (ShowActivityTimeWarning)
                {
                    // isNoTime is true when the NoTime attribute is among the activity's tracked
                    // changes. hasTimeOfSameDay is true when any time entry's OccurredOn falls on
                    // a different calendar day than StartTime.
                    var tracking = Data.Tracker.CastTo<BOChangeTracker>();
                    var isNoTime = tracking.Changes.Keys.Any(x => (ActivityAttributes)x == ActivityAttributes.NoTime);
                    var hasTimeOfSameDay = Times.Any(x => x.OccurredOn.HasValue && StartTime.Date != x.OccurredOn.Value.Date);
                    // The warning needs a time entry on another day than StartTime, plus either a
                    // change to NoTime or a change to the time entries as judged by
                    // TimeEntriesChanged.
                    if ((isNoTime && hasTimeOfSameDay) || (tracker != null && TimeEntriesChanged(tracker) && hasTimeOfSameDay))
                    {
                        result.ErrorLevel = 1;
                        result.ErrorMessage = ModelStrings.ActivityTimeWarning;
                    }
                }
            }
        }

        private bool TimeEntriesChanged(CollectionTracker collectionTracker)
        {
            // Any added entry counts as a change. Updated entries count only when OccurredOn
            // moved, and deletions are not considered. Example: one entry whose hours changed but
            // whose date did not gives false.
            if (collectionTracker.AddedItems.Count > 0)
            {
                return true;
            }
            else
            {
                if (collectionTracker.UpdatedItems.Count > 0) // Check for change in chargeable date
                {
                    foreach (Change change in collectionTracker.UpdatedItems)
                    {
                        ActivityTime initial = change.Initial as ActivityTime;
                        ActivityTime newData = change.New as ActivityTime;
                        if (initial.OccurredOn != newData.OccurredOn)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        void ValidateCreditLimit(ValidationResult result)
        {
            // Delegated to FinancialStatusHelper, which fills the result from the activity.
            FinancialStatusHelper.ValidateCreditLimit(result, Activity);
        }

        void ValidateActivityState(ValidationResult result)
        {
            // Applies only to changed activities; a null or 0 state id is rejected.
            if (IsDirty && ActivityStateId.GetValueOrDefault() == 0)
            {
                result.ErrorMessage = ModelStrings.ErrorEmptyStatus;
            }
        }

        public override bool IsValid()
        {
            // Every child collection's IsValid is called, even after an earlier one fails, so each
            // one runs its own validation before FillErrorMsg gathers their messages.
            bool valid = base.IsValid();
            if (!Assignees.IsValid())
            {
                valid = false;
            }
            if (!Classifications.IsValid())
            {
                valid = false;
            }
            if (!Notes.IsValid())
            {
                valid = false;
            }
            if (!Times.IsValid())
            {
                valid = false;
            }
            if (!ChildActivities.IsValid())
            {
                valid = false;
            }
            return valid;
        }

        protected override void PreloadData()
        {
            var activity = Activity;
            // Loads the assignees' actors with only these attributes in one batch and attaches
            // them. Classification items and their definitions are loaded and attached the same
            // way, so later reads find them already in place.
            var actorAttributes = new Enum[] { StandardAttributes.Name, ActorAttributes.ActorTypeId, LifetimeAttributes.IsActive,
                PhysicalActorAttributes.LastName, PhysicalActorAttributes.FirstName, MoralActorAttributes.DisplayName,
                MoralActorAttributes.RepresentativeId};
            var actors = activity.Assignees.LoadRelatedActors(actorAttributes);
            activity.Assignees.AssignActors(actors);

            var itemCollec = activity.Classifications.LoadRelatedClassificationItems();
            var defCollec = itemCollec.LoadRelatedClassificationDefs();
            itemCollec.AssignClassificationDefs(defCollec);
            activity.Classifications.AssignClassificationItems(itemCollec);
        }

        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);
            // Routes a data-level recurrence change through the model's IsRecurrent setter, so its
            // periodicity stash and notifications run.
            if (propertyName == nameof(Activity.IsRecurrent))
                this.IsRecurrent = this.Activity.IsRecurrent;
        }

        public Activity Activity
        {
            get
            {
                if (m_Activity == null)
                {
                    // Cast once and cached. The result is null when Data is not an Activity, and
                    // it is cleared by DetachData.
                    m_Activity = Data as Activity;
                }
                return m_Activity;
            }
        }

        public string GetPlanningDisplayName(Planning planning)
        {
            // Formats as "<reference date> : <name>", using the application date format and the
            // context culture. Returns an empty string for a null planning.
            if (planning != null)
            {
                var date = planning.ReferenceDate.ToString(Context.ApplicationSettings.DateFormat, Context.Culture);
                return date + " : " + planning.Name;
            }
            return string.Empty;
        }

        public string GetActivityTypeDefinition()
        {
            // Picks one of four labels from the outlay flag and the legal-fees flag. Both flags
            // read false when there is no definition.
            if (this.IsOutlay)
            {
                if (IsLegalFees)
                {
                    return ModelStrings.OutlayLegalFees;
                }
                else
                {
                    return ModelStrings.OutlayNotLegalFees;
                }
            }
            else
            {
                if (IsLegalFees)
                {
                    return ModelStrings.NotOutlayLegalFees;
                }
                else
                {
                    return ModelStrings.NotOutlayNotLegalFees;
                }
            }
        }
    }
}
