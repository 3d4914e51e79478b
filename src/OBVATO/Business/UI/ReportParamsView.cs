/*
 * Backs the report parameters dialog by wrapping a ReportParamsModel, exposing its start and end
 * dates as separate year and month selections, and offering commands to confirm, to add actors or
 * employees, to add bureaux and to remove either kind of item. Selections reach the model through
 * UpdateStartDate and UpdateEndDate, which always write the first day of the chosen month. Changes
 * to the model's StartDate or EndDate come back through m_Model_PropertyChanged, which writes the
 * backing fields directly so the update does not loop. ShowDialog shows a ReportParamsControl
 * bound to this view in a modal window and returns the container's result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using OBVATO.Core.UI;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Collections;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class ReportParamsView : JCCoreView
    {
        #region Constructor

        public ReportParamsView(ReportParamsModel model, JCContainerManager containerManager = null)
            : base(model.Context, containerManager)
        {
            Model = model;

            // Selections are seeded only when a quarter range is available. In that case StartDate
            // and EndDate must have values and their months must appear in AvailableMonthsName, or
            // Value or First throws. Otherwise the years stay 0 and the month keys stay 0 until
            // the model raises a date change or a selection is set.
            if(model.QuarterRangeIsAvailable)
            {
                m_SelectedStartYear = model.StartDate.Value.Year;
                m_SelectedStartMonth = model.AvailableMonthsName.Where(x => x.Key == model.StartDate.Value.Month).First();

                m_SelectedEndMonth = model.AvailableMonthsName.Where(x => x.Key == model.EndDate.Value.Month).First();
                m_SelectedEndYear = model.EndDate.Value.Year;
            }
        }

        public bool ShowDialog()
        {
            Title = BUIStrings.ReportParamsViewTitle;

            // The icon style is looked up by key in the shared resource dictionary, and the as
            // cast leaves it null when the entry is not a Style.
            JCEmptyWindow window = new JCEmptyWindow()
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["PrintPreviewIcon"] as Style,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            // Returns what ShowModal reports; ExecuteNextCommand closes the container with true
            // once validation passes.
            return ContainerManager.ShowModal(window, Title, ControlView, this);
        }

        public string ActorSectionTitle
        {
            get
            {
                // Reports built with the EmployeeChoice flag list employees, matching the employee
                // picker used in ExecuteAddActorCommand.
                if (Model.BuilderParams.HasFlag(OBVATO.Core.DocGenerator.BusinessTools.ReportBuilderParams.EmployeeChoice))
                {
                    return UIStrings.Employees;
                }

                return BUIStrings.ReportActors;
            }
        }
        #endregion //Constructor

        #region JCCoreView

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new ReportParamsControl();
            // Setting this view as DataContext makes its selection properties and commands
            // available to the control's bindings.
            control.DataContext = this;
            return control;
        }

        #endregion // JCCoreView

        #region IReportParamsView

        private ReportParamsModel m_Model;

        public ReportParamsModel Model
        {
            get { return m_Model; }
            set
            {
                // Replacing the model moves the PropertyChanged subscription from the old instance
                // to the new one, so a discarded model no longer updates these selections;
                // assigning the same instance does nothing.
                if (m_Model != value)
                {
                    if (m_Model != null)
                    {
                        m_Model.PropertyChanged -= m_Model_PropertyChanged;
                    }

                    m_Model = value;

                    if (m_Model != null)
                    {
                        m_Model.PropertyChanged += m_Model_PropertyChanged;
                    }

                    NotifyPropertyChanged("Model");
                }
            }
        }

        /// <summary>
        /// Only StartDate and EndDate changes are handled, and a change to a null date leaves the
        /// selections as they were.
        /// </summary>
        private void m_Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "StartDate")
            {
                if (Model.StartDate.HasValue)
                {
                    // Backing fields are written instead of the properties so that UpdateStartDate
                    // is not called again from inside the model's own change notification.
                    m_SelectedStartYear = Model.StartDate.Value.Year;
                    // First throws if the new month key is missing from AvailableMonthsName.
                    m_SelectedStartMonth = Model.AvailableMonthsName.Where(x => x.Key == Model.StartDate.Value.Month).First();

                    NotifyPropertyChanged("SelectedStartYear");
                    NotifyPropertyChanged("SelectedStartMonth");
                }
            }
            else if (e.PropertyName == "EndDate")
            {
                if (Model.EndDate.HasValue)
                {
                    m_SelectedEndYear = Model.EndDate.Value.Year;
                    m_SelectedEndMonth = Model.AvailableMonthsName.Where(x => x.Key == Model.EndDate.Value.Month).First();

                    NotifyPropertyChanged("SelectedEndYear");
                    NotifyPropertyChanged("SelectedEndMonth");
                }
            }
        }

        private int m_SelectedStartYear;

        public int SelectedStartYear
        {
            get { return m_SelectedStartYear; }
            set
            {
                // The equality check skips rewriting StartDate when the same year is chosen again.
                if (m_SelectedStartYear != value)
                {
                    m_SelectedStartYear = value;
                    NotifyPropertyChanged("SelectedStartYear");

                    UpdateStartDate();
                }
            }
        }

        private int m_SelectedEndYear;

        public int SelectedEndYear
        {
            get { return m_SelectedEndYear; }
            set
            {
                if (m_SelectedEndYear != value)
                {
                    m_SelectedEndYear = value;
                    NotifyPropertyChanged("SelectedEndYear");

                    UpdateEndDate();
                }
            }
        }

        private KeyValuePair<int, string> m_SelectedStartMonth;

        public KeyValuePair<int, string> SelectedStartMonth
        {
            get { return m_SelectedStartMonth; }
            set
            {
                // Unlike the year setters, the month setters have no equality check, so choosing
                // the same month again still writes StartDate.
                m_SelectedStartMonth = value;
                NotifyPropertyChanged("SelectedStartMonth");

                UpdateStartDate();
            }
        }

        private KeyValuePair<int, string> m_SelectedEndMonth;

        public KeyValuePair<int, string> SelectedEndMonth
        {
            get { return m_SelectedEndMonth; }
            set
            {
                m_SelectedEndMonth = value;
                NotifyPropertyChanged("SelectedEndMonth");

                UpdateEndDate();
            }
        }

        private void UpdateEndDate()
        {
            // Example: month key 11 with the selected end year gives the first of November of that
            // year. A month key outside 1 to 12, such as the default 0, or a year of 0 makes the
            // DateTime constructor throw.
            Model.EndDate = new DateTime(SelectedEndYear, SelectedEndMonth.Key, 1);
        }

        private void UpdateStartDate()
        {
            // Both parts must be valid together, so setting a start year while the start month key
            // is still 0 throws.
            Model.StartDate = new DateTime(SelectedStartYear, SelectedStartMonth.Key, 1);
        }
        #endregion //IReportParamsView

        #region Methods and commands

        /// <summary>
        /// Command instances are created on first access and then reused.
        /// </summary>
        private ICommand m_NextCommand;
        private ICommand m_AddActorCommand;
        private ICommand m_RemoveItemCommand;


        public ICommand NextCommand { get { if (m_NextCommand == null) m_NextCommand = new NamedRelayCommand(UIStrings.BtnOK, ExecuteNextCommand, CanExecuteNextCommand); return m_NextCommand; } }

        private void ExecuteNextCommand(object parameter)
        {
            // An invalid model shows message 0 as an error and returns without closing the
            // container.
            if(!Model.IsValid())
            {
                JCMsgBox.ShowError(Model.GetErrorMsg(0), "");
                return;
            }

            // Message 1 is only a warning: it is shown when non-empty, but the container still
            // closes with true afterwards.
            string validationErrorMsg = Model.GetErrorMsg(1);
            if(!string.IsNullOrEmpty(validationErrorMsg))
            {
                JCMsgBox.ShowWarning(validationErrorMsg, "");
            }

            ContainerManager.CloseContainer(true);
        }

        private bool CanExecuteNextCommand(object parameter)
        {
            return true;
        }


        public ICommand AddActorCommand { get { if (m_AddActorCommand == null) m_AddActorCommand = new NamedRelayCommand("Add Actor", ExecuteAddActorCommand, CanExecuteAddActorCommand); return m_AddActorCommand; } }

        private void ExecuteAddActorCommand(object parameter)
        {
            ActorCollection actors = null;

            // With EmployeeChoice, the picker offers employees filtered by a restriction level
            // chosen by report family: the stats restriction for Stats reports and the timesheet
            // restriction for any other family.
            if (this.Model.BuilderParams.HasFlag(OBVATO.Core.DocGenerator.BusinessTools.ReportBuilderParams.EmployeeChoice))
            {
                RestrictionLevel restrictLevel = 0;
                if(OBVATO.Core.DocGenerator.BusinessTools.BTReportTemplate.GetFamily(this.Model.ReportSystemId) == OBVATO.Core.DocGenerator.BusinessTools.ReportFamily.Stats)
                {
                    restrictLevel = Context.GetCurrentRestrictionStats();
                }
                else
                {
                    restrictLevel = Context.GetCurrentRestrictionTimesheet();
                }

                // Use Employees instead of Actors.
                var employeeIds = EmployeeHelper.SelectEmployeesWithRestriction(Context, restrictLevel);
                // Selected employee ids are loaded as Actor objects through an ID In criterion on
                // the Employee entity; when no employee is selected, actors stays null and nothing
                // is added.
                if(employeeIds != null && employeeIds.Any())
                {
                    actors = new ActorCollection(Context);
                    actors.Load(new Criterion(BusinessEntity.Employee, StandardAttributes.ID, employeeIds.ToArray(), Criterion.Operators.In));
                }                    
            }
            else
            {
                actors = ActorHelper.SelectActors(Context, ActorMenuType.All);
            }

            if (actors != null && actors.Count > 0)
            {
                foreach (Actor actor in actors)
                {
                    // Actors are matched by Id, so choosing one that is already listed does not
                    // add a duplicate.
                    if (!this.Model.Actors.Any(x => x.Id == actor.Id))
                    {
                        this.Model.Actors.Add(actor);
                    }
                }
            }
        }

        private bool CanExecuteAddActorCommand(object parameter)
        {
            return true;
        }


        public ICommand RemoveItemCommand { get { if (m_RemoveItemCommand == null) m_RemoveItemCommand = new RelayCommand(ExecuteRemoveItemCommand, CanExecuteRemoveItemCommand); return m_RemoveItemCommand; } }

        private void ExecuteRemoveItemCommand(object parameter)
        {
            // The parameter's type picks the list: an Actor is removed from Actors, an InfoBureau
            // from InfoBureaux, and null or any other type is ignored.
            if(parameter != null && parameter is Actor)
            {
                this.Model.Actors.Remove(parameter as Actor);
            }
            else if (parameter != null && parameter is InfoBureau)
            {
                this.Model.InfoBureaux.Remove(parameter as InfoBureau);
            }
        }

        private bool CanExecuteRemoveItemCommand(object parameter)
        {
            return true;
        }


        public ICommand AddInfoBureauCommand { get { if (m_AddInfoBureauCommand == null) m_AddInfoBureauCommand = new RelayCommand(ExecuteAddInfoBureauCommand, CanExecuteAddInfoBureauCommand); return m_AddInfoBureauCommand; } }

        private ICommand m_AddInfoBureauCommand;

        private void ExecuteAddInfoBureauCommand(object parameter)
        {
            var infoBureaux = InfoBureauHelper.SelectInfoBureaux(Context);
            // Bureaux already in the list, matched by Id, are skipped.
            if(infoBureaux.Count > 0)
            {
                foreach(var infoBureau in infoBureaux)
                {
                    if(!Model.InfoBureaux.Any(x => x.Id == infoBureau.Id))
                    {
                        Model.InfoBureaux.Add(infoBureau);
                    }
                }
            }
        }

        private bool CanExecuteAddInfoBureauCommand(object parameter)
        {
            // Adding bureaux is enabled only when the model's IsMultiBureau is true.
            return Model.IsMultiBureau;
        }
        #endregion //Methods and commands
    }
}
