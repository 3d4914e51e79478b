/*
 * Shows a modal editor where a check number is assigned to a CheckModel, and can print a check
 * report for that check's transaction. ShowDialog builds a 600×400 window and passes it, along
 * with the control from GetDefaultControl, to the container manager. The result of ShowModal
 * becomes the dialog result. Cancel sets the dirty-notification suppression flag before it closes
 * the container with false.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Business.Model;
using OBVATO.Business.UI.Control;
using OBVATO.Utilities;
using System.Windows;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.UI;

namespace OBVATO.Business.UI
{
    public class CheckEditView : BusinessObjectEditView
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CheckEditView(CheckModel model, Context context = null, JCContainerManager containerManager = null)
            : base(model, context, containerManager)
        {
            // Identifies this view to the base class, and differs from the tags set by the other
            // edit views here.
            ModelUniqueTag = "CheckEditView";
        }

        /// <summary>
        /// ShowDialog.
        /// </summary>
        public bool ShowDialog()
        {
            Title = "Assigner un numéro de chèque";

            JCEmptyWindow window = new JCEmptyWindow()
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["EditIcon"] as global::System.Windows.Style,

                Width = 600,
                Height = 400
            };

            // Set before ShowModal so that the setting is in force for this modal session.
            ContainerManager.CanCloseParentWindow = true;

            // ClientRefundEditView's check command stops without printing when this returns false.
            if (ContainerManager.ShowModal(window, Title, ControlView, this))
            {
                return true;
            }

            return false;
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new CheckInfoControl();

            // The control binds to the view, not the model, so its bindings reach Check and the
            // commands through this object.
            control.DataContext = this;

            return control;
        }

        protected override void ExecuteCancelCommand(object parameter)
        {
            // Set before CloseContainer runs, because the container is closed inside the next
            // call.
            m_SupressDirtyNotification = true;

            ContainerManager.CloseContainer(false);
        }

        public CheckModel Check
        {
            get
            {
                object model = Model;

                // Cast with as, so Check is null when the model is not a CheckModel.
                return model as CheckModel;
            }
        }

        public void ShowReport()
        {
            // The report is keyed by the check's TransactionId and shown with a null second
            // argument.
            CheckPrintReport reportBld = new CheckPrintReport(Context, Check.TransactionId);
            JCReportingHelper.Show(reportBld, null);
        }

        /// <summary>
        /// Execute Save
        /// </summary>
        protected override bool ExecuteSaveCommand(object parameter)
        {
            return base.ExecuteSaveCommand(parameter);
        }
    }
}
