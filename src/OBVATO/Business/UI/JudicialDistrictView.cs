/*
 * Shows a judicial district model in an editable view inside a modal window, with a toolbar button
 * that opens a report for that model. GetDefaultControl builds the control and sets this view as
 * its data context. AttachModel raises a change notice for ControlView so bindings pick up the
 * control. DetachModel clears the cached model and the control. The left toolbar's report button
 * runs SendToReportCommand, which hands the current Context and the model to the reporting helper.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Reporting.Builder;

namespace OBVATO.Business.UI
{
    public class JudicialDistrictView : BusinessObjectEditView, IJCToolbarMenu
    {
        //******************************//
        //*** Fields and Properties ***//
        //******************************//
        #region Fields and Properties

        JudicialDistrictModel m_JudicialDistrictModel;
        /// <summary>
        /// The cast result is cached. If Model is not a JudicialDistrictModel, the field stays
        /// null, so each read tries the cast again and returns null.
        /// </summary>
        protected JudicialDistrictModel JudicialDistrictModel
            =>
                 m_JudicialDistrictModel ?? (m_JudicialDistrictModel = Model as JudicialDistrictModel);

        /// <summary>
        /// Both toolbar collections are created on the first read of their properties and then
        /// reused.
        /// </summary>
        ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        ObservableCollection<IJCExecutableItem> m_RightToolbalItems;

        ICommand m_SendToReportCommand;

        #endregion

        /*******************/
        /***   Methods   ***/
        /*******************/
        #region Methods

        public JudicialDistrictView(JudicialDistrictModel JudicialDistrictModel, Context context = null, JCContainerManager containerManager = null) 
            : base(JudicialDistrictModel, context, containerManager)
        {
        }

        
        public bool ShowDialog()
        {
            var window = new JCEmptyWindow { SizeToContent = System.Windows.SizeToContent.WidthAndHeight };
            // The window sizes itself to the control's content, and the result of ShowModal is
            // returned unchanged.
            return ContainerManager.ShowModal(window, BUIStrings.JurisdictionAndDistrictWindowTitle, ControlView, this);
        }

        protected override void AttachModel()
        {
            base.AttachModel();
            // The notice is raised after the base attach so that bound hosts read ControlView
            // again once the model is in place.
            NotifyPropertyChanged("ControlView");
        }

        protected override void DetachModel()
        {
            base.DetachModel();
            // Clearing the cached cast lets a later attach cast the new Model instead of reusing
            // the old instance.
            m_JudicialDistrictModel = null;
            ControlView = null;
            
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new JCJudicialDistrictControl();
            control.DataContext = this;

            return control;
        }

        #endregion

        #region Toolbar

        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    // This is the only left item: a button with the print-preview style that runs
                    // SendToReportCommand.
                    m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(
                        JCCoreControl.ResourceDictionary["PrintPreviewButton"] as Style,
                        SendToReportCommand, UIStrings.TxtReport, null));
                }
                return m_LeftToolbarItems;
            }
        }

        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbalItems == null)
                {
                    // Nothing is added here, so the right toolbar stays empty unless a caller adds
                    // items.
                    m_RightToolbalItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_RightToolbalItems;
            }
        }

        public ICommand SendToReportCommand
        {
            get
            {
                if (m_SendToReportCommand == null)
                {
                    // The command is created once with an empty name. It can always execute,
                    // because CanExecuteSendToReportCommand returns true.
                    m_SendToReportCommand = new NamedRelayCommand("", ExecuteSendToReportCommand, CanExecuteSendToReportCommand);
                }
                return m_SendToReportCommand;
            }
        }

        void ExecuteSendToReportCommand(object parameter)
        {
            // Each run builds a new report from the current Context and the cached model.
            JCBusinessReportingHelper.ShowReport(new JudicialDistrictReport(Context, JudicialDistrictModel));
        }

        bool CanExecuteSendToReportCommand(object parameter)
        {
            return true;
        }

        #endregion
    }
}
