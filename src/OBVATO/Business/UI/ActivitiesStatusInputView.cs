/*
 * Shows a modal dialog where the user picks an activity status and confirms or cancels the choice.
 * ShowDialog sets the title, builds a window that sizes to its content, and passes the window,
 * title, control and this view to the container manager. GetDefaultControl binds the status
 * control to this object, so its bindings reach the status list, the selected id and the two
 * commands. The selected id drives the displayed name, which is looked up in the cached status
 * list. Save and Cancel close the container with true and false respectively.
 */
using OBVATO.Core.UI;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.ESCCRAC.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class ActivitiesStatusInputView : JCCoreView
    {
        //-------------------------------------------------------------------------------------

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context"></param>
        /// <param name="containerManager"></param>
        public ActivitiesStatusInputView(Context context = null, JCContainerManager containerManager = null) : base(context, containerManager)
        {

        }

        //-------------------------------------------------------------------------------------

        /// <summary>
        /// ShowDialog
        /// </summary>
        /// <returns></returns>
        public bool ShowDialog()
        {
           
            // Title is set before ShowModal because the same property is passed as the dialog
            // caption.
            Title = BUIStrings.EditActivitiesStatusTitle;
            JCEmptyWindow w = new JCEmptyWindow();
            // The "as" cast yields null if the dictionary entry is not a Style.
            w.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ChangeStatusIcon"] as System.Windows.Style;
            // The window grows to fit the status control rather than using a fixed size.
            w.SizeToContent = SizeToContent.WidthAndHeight;
            return ContainerManager.ShowModal(w, this.Title, this.ControlView, this);
        }

        //-------------------------------------------------------------------------------------
        private List<ClassificationItem> m_AvalaibleStatus;
        public List<ClassificationItem> AvalaibleStatus
        {
            get
            {
                // The states are fetched on the first read only and reused for the lifetime of
                // this view, so later changes to the states are not reflected.
                if (m_AvalaibleStatus == null)
                {
                    m_AvalaibleStatus = BTActivity.GetActivityStates(Context);                    
                }
                return m_AvalaibleStatus;
            }
        }
        //-------------------------------------------------------------------------------------
        private int? m_SelectedStatusId;
        public int? SelectedStatusId
        {
            get
            {
                return m_SelectedStatusId;
            }
            set
            {
                // Notifications are raised only when the value actually changes, so setting the
                // same id twice does not trigger bindings.
                if (m_SelectedStatusId != value)
                {
                    m_SelectedStatusId = value;
                    NotifyPropertyChanged("SelectedStatusId");
                    // SelectedStatusName has no setter and is computed from the id, so it must be
                    // announced here or bound labels would show the old name.
                    NotifyPropertyChanged("SelectedStatusName");
                }
            }
        }
        //-------------------------------------------------------------------------------------
        public string SelectedStatusName
        {
            get
            {
                // With no selection, the name is empty rather than null.
                if (!SelectedStatusId.HasValue)
                {
                    return string.Empty;
                }

                // The first item whose Id matches wins; for example, id 3 with no item of Id 3
                // falls through to an empty string.
                ClassificationItem clasAct = AvalaibleStatus.FirstOrDefault(x => x.Id == SelectedStatusId.Value);
                if (clasAct == null)
                {
                    return string.Empty;
                }
                                
                return clasAct.PathValue;
            }
        }
        //-------------------------------------------------------------------------------------

        /// <summary>
        /// GetDefaultControl
        /// </summary>
        /// <returns></returns>
        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new ActivityStatusInputControl();
            // Using this view as DataContext lets the control bind directly to SaveCommand,
            // CancelCommand and the status properties.
            control.DataContext = this;
            return control;
        }

        //-------------------------------------------------------------------------------------
        #region SaveCommand

        private ICommand m_SaveCommand;

        /// <summary>
        /// SaveCommand
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                {
                    // The command is built once and cached, so every binding gets the same
                    // instance.
                    m_SaveCommand = new RelayCommand(x => ExecuteSaveCommand(), x => CanExecuteSaveCommand());
                }
                return m_SaveCommand;
            }
        }

        /// <summary>
        /// CanExecuteSaveCommand
        /// </summary>
        /// <returns></returns>
        private bool CanExecuteSaveCommand()
        {
            // Save is always enabled, even when no status is selected.
            return true;
        }

        /// <summary>
        /// ExecuteSaveCommand
        /// </summary>
        private void ExecuteSaveCommand()
        {
            // Closing with true marks the dialog as confirmed.
            ContainerManager.CloseContainer(true);
        }

        #endregion
        //-------------------------------------------------------------------------------------
        #region CancelCommand

        private ICommand m_CancelCommand;

        /// <summary>
        /// CancelCommand
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (m_CancelCommand == null)
                {
                    m_CancelCommand = new RelayCommand(x => ExecuteCancelCommand(), x => CanExecuteCancelCommand());
                }
                return m_CancelCommand;
            }
        }

        /// <summary>
        /// CanExecuteCancelCommand
        /// </summary>
        /// <returns></returns>
        private bool CanExecuteCancelCommand()
        {
            return true;
        }

        /// <summary>
        /// ExecuteCancelCommand
        /// </summary>
        private void ExecuteCancelCommand()
        {
            // Closing with false marks the dialog as cancelled.
            ContainerManager.CloseContainer(false);
        }

        #endregion

    }
}
