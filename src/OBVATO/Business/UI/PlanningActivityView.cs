/*
 * Wraps one activity model for a planning screen, exposing its dates as formatted text and the
 * activity definition code as commands, and lazily building the assignee view. The constructor
 * subscribes to the model's PropertyChanged, and the handler turns model property names into this
 * view's own change notifications. A flag stops the handler from running again while it is still
 * handling a change, and it does nothing while the model is validating. Setting a start date on a
 * different day can move that date through the planning template's business-day rules.
 */
using System;
using System.ComponentModel;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Business.UI.ValriRio;
using System.Windows.Input;
using OBVATO.Licensing;

namespace OBVATO.Business.UI
{
    public class PlanningActivityView : JCBaseModel
    {
        private ICSRHandler m_CSRHandler;
        private ICommand m_SearchActivityDefCommand;
        private ICommand m_ListActivityDefCommand;

        public PlanningActivityView(ActivityModel activity, Matter[] matters, Context context = null)
        {
            m_Activity = activity;


            // With no matters supplied, the activity's own matter is the only one, and its id is
            // the one passed to the assignee view.
            if (matters != null)
                m_Matters = matters;
            else m_Matters = new Matter[] { activity.Matter };
            m_Context = context ?? Contexts.Instance.CurrentContext;

            // The subscription is what keeps the formatted dates, opacity and code lock in step
            // with edits made directly on the model.
            m_Activity.PropertyChanged += m_Activity_PropertyChanged;
        }

        public void SetActivityDefinition(string code, bool removeRefOnEmpty = true)
        {
            // An empty code clears the definition only when removeRefOnEmpty is true. With false,
            // even an empty code goes to the lookup, so the search command clears on empty input
            // while the list command does not.
            if (string.IsNullOrEmpty(code) == false || removeRefOnEmpty == false)
            {
                ActivityDefinition activityDefinition = EventHelper.LookForSimilarActivityCode(this.Context, code, true);

                // Assigning only when a match is found and differs avoids a needless DefinitionId
                // change, which would make the handler below run SyncActivityDefinition.
                if (activityDefinition != null && this.Model.DefinitionId != activityDefinition.Id)
                    this.Model.DefinitionId = activityDefinition.Id;
            }
            else
            {
                this.Model.DefinitionId = 0;
            }
        }

        public Context Context
        {
            get { return m_Context; }
        }

        public ActivityModel Model
        {
            get { return m_Activity; }
        }

        public ActivityAssigneeCollectionView Assignees
        {
            get
            {
                // Built on first read from the model's assignees and the ids of m_Matters. The
                // handler sets it back to null when the whole model changes.
                if (m_Assignees == null)
                {
                    m_Assignees = new ActivityAssigneeCollectionView(this.Model.Assignees,
                        m_Matters.Select(x => x.Id).ToArray(), this.Context);
                }
                return m_Assignees;
            }
        }

        public string UIStartDate
        {
            get
            {
                if (Model != null)
                {
                    // All-day activities show only the date format; others show date and time,
                    // both in the context's culture.
                    if (Model.AllDay)
                        return Model.StartTime.ToString(Context.ApplicationSettings.DateFormat, Context.Culture);
                    else return Model.StartTime.ToString(Context.ApplicationSettings.DateTimeFormat, Context.Culture);
                }
                return null;
            }
        }

        public DateTime ModelStartDate
        {
            get { return Model.StartTime; }
            set
            {
                if (Model.StartTime != value)
                {
                    // Correction applies only to activities with a planning reference, and only
                    // when the calendar day changes. Moving 09:00 to 14:00 on the same day skips
                    // it.
                    if (Model.PlanningRef != null && Model.StartTime.Date != value.Date)
                    {
                        // Holds the requested value before the ref call may change it, so the
                        // warning can show both the requested and the corrected date.
                        DateTime oldStartTime = value;
                        if (BTEventTemplate.CorrectActivityStartDate(Context, ref value, Model.PlanningRef.ReferenceDate, Model.CalculationMethod, this.Model.PlanningRef.Template))
                        {
                            JCMsgBox.ShowWarning(string.Format(ModelStrings.TemplateStartDateNotBusinessDayWarning, oldStartTime, value), "");
                        }
                    }
                    Model.StartTime = value;

                    NotifyPropertyChanged("ModelStartDate");
                    NotifyPropertyChanged("UIStartDate");
                }
            }
        }

        public string UIEndDate
        {
            get
            {
                // EndTime is nullable, and with no end time the text is null.
                if (Model != null && Model.EndTime != null)
                {
                    if (Model.AllDay)
                        return Model.EndTime.Value.ToString(Context.ApplicationSettings.DateFormat, Context.Culture);
                    else return Model.EndTime.Value.ToString(Context.ApplicationSettings.DateTimeFormat, Context.Culture);
                }
                return null;
            }
        }

        public double ToggleFullDayOpacity
        {
            // Half opacity marks an all-day activity; a missing model counts as not all-day.
            get { return (Model != null) ? (Model.AllDay) ? 0.5 : 1 : 1; }
        }

        /// <summary>
        /// The code is locked once at least one time entry exists.
        /// </summary>
        public bool CodeIsReadOnly { get { return Model.Times.Count != 0; } }

        public bool HasDocuments
        {
            get
            {
                // The permission check comes first, so the document lookup runs only when access
                // is granted.
                return
                    (PermissionManager.Instance.HasAccess(-195, 1, this.Context)) 
                    && JaltetroDocumentCollectionView.HasDocuments(Model.GetData());
            }
        }

        public ICSRHandler CSRHandler
        {
            get
            {
                // Created on first read with the model's matter as its parameters, unless a
                // handler was set beforehand.
                if (m_CSRHandler == null)
                    m_CSRHandler = new CSRHandler(Context, parameters:Model.Matter);

                return m_CSRHandler;
            }
            set
            {
                // Notifies only when a different handler is assigned.
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;

                    NotifyPropertyChanged("CSRHandler");
                }
            }
        }

        public bool IsReadOnly { get { return !this.Model.CanEdit; } }

        public ICommand SearchActivityDefCommand
        {
            get
            {
                if (m_SearchActivityDefCommand == null)
                {
                    m_SearchActivityDefCommand = new RelayCommand((x) =>
                    {
                        SetActivityDefinition(x as string, removeRefOnEmpty: true);
                    });
                }
                return m_SearchActivityDefCommand;
            }
        }

        public ICommand ListActivityDefCommand
        {
            get
            {
                if (m_ListActivityDefCommand == null)
                {
                    m_ListActivityDefCommand = new RelayCommand((x) =>
                    {
                        SetActivityDefinition(x as string, removeRefOnEmpty: false);
                    });
                }
                return m_ListActivityDefCommand;
            }
        }

        private void m_Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Model changes are ignored during validation. The flag keeps changes raised by
            // SyncActivityDefinition or by listeners from running this handler again.
            if (checkPropertyChangedReentry == false && this.Model.IsValidating == false)
            {
                checkPropertyChangedReentry = true;

                switch (e.PropertyName)
                {
                    // A null name means every property may have changed, so the assignee view is
                    // dropped so it can be rebuilt and every binding is refreshed.
                    case null:
                        m_Assignees = null;
                        NotifyPropertyChanged(null);
                        break;

                    case "DefinitionId":
                        this.Model.SyncActivityDefinition();
                        break;

                    case "AllDay":
                        NotifyPropertyChanged("ToggleFullDayOpacity");
                        break;

                    case "StartTime":
                        NotifyPropertyChanged("UIStartDate");
                        NotifyPropertyChanged("ModelStartDate");
                        break;

                    case "EndTime":
                        NotifyPropertyChanged("UIEndDate");
                        NotifyPropertyChanged("ModelEndDate");
                        break;

                    case "Times":
                        NotifyPropertyChanged("CodeIsReadOnly");
                        break;
                }
                // The guard is cleared only after the notifications above, so changes raised while
                // they run are not handled again.
                checkPropertyChangedReentry = false;
            }
        }

        private bool checkPropertyChangedReentry = false;
        private Context m_Context;
        private ActivityModel m_Activity;
        private ActivityAssigneeCollectionView m_Assignees;

        private Matter[] m_Matters;
    }
}
