/*
 * Modal form built around a CAIJModel; its control is bound to this view, so the bindings reach
 * Model, HMTLModel and SubmitCommand. ShowDialog sets the window and container icons and then
 * shows the control modally. Submitting runs the model's search on a background task while a
 * spinner shows a waiting message. The search result is then handled in one of two ways: it is
 * used as a URL format for a unique search, or otherwise written as HTML into the HTML model.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace OBVATO.Business.UI
{
    public class CAIJFormView : JCCoreView
    {
        #region Fields

        private OBVATO.Business.Model.CAIJModel m_Model;
        private JCHTMLModel m_HMTLModel;
        private ICommand m_SubmitCommand;

        #endregion

        #region Constructors

        public CAIJFormView(OBVATO.Business.Model.CAIJModel model, Context context = null, JCContainerManager containerManager = null)
            : base(context, containerManager)
        {
            ModelUniqueTag = "CAIJFormView";
            m_Model = model;
        }

        #endregion

        #region Methods

        public bool ShowDialog()
        {
            JCCoreWindow window = new JCCoreWindow()
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["CAIJIcon"] as Style,
                SizeToContent = System.Windows.SizeToContent.WidthAndHeight
            };

            // The container icon is set before ShowModal so the modal container already shows it
            // when it opens.
            ContainerManager.ContainerModel.Icon = Singleton<JCCoreResource>.Instance.Dictionary["CAIJImageSource"] as ImageSource;

            return ContainerManager.ShowModal(window, "CAIJ", ControlView, this);
        }

        #endregion

        #region Properties

        public OBVATO.Business.Model.CAIJModel Model
        {
            get
            {
                return m_Model;
            }
        }

        #endregion

        #region Protected Methods

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement formView = new JCCAIJFormControl();

            // Binding the control to this view rather than to the model lets the control reach
            // HMTLModel and SubmitCommand as well as Model.
            formView.DataContext = this;

            return formView;
        }

        #endregion

        public JCHTMLModel HMTLModel
        {
            get
            {
                // The HTML model is built once, on first read, from the model's IntroHTML with its
                // toolbar off; later submits replace its HTML in place.
                if (m_HMTLModel == null)
                {
                    m_HMTLModel = new JCHTMLModel(this.Model.IntroHTML, Context) { DisableToolbar = true };
                }

                return m_HMTLModel;
            }
        }

        #region Submit Command

        public ICommand SubmitCommand
        {
            get
            {
                if (m_SubmitCommand == null)
                {
                    // The command is created once and cached, so bindings always see the same
                    // instance.
                    m_SubmitCommand = new RelayCommand(x => ExecuteSubmitCommand(), x => CanExecuteSubmitCommand());
                }

                return m_SubmitCommand;
            }
        }

        private void ExecuteSubmitCommand()
        {
            // The result stays empty unless the background search has finished and stored a value
            // by the time the checks below run.
            string result = string.Empty;

            JCProgressModel progress = new JCProgressModel(new Core.Types.JCProgress(), null);
            progress.ControlView = new JCSpinner() { SpinnerOwner = ContainerManager.ContainerModel.Container as System.Windows.Window };
            progress.Title = "CAIJ";

            progress.Progress.Description = BUIStrings.WaitingServices;

            // The search runs on a worker task and ends the progress when it completes, so the UI
            // thread is not blocked by the service call.
            progress.OnStartAction = () =>
            {
                //Permet d'afficher un message d'attente sans gelé l'appli.
                Task.Factory.StartNew(() => result = this.Model.ExecuteSearch())
                    .ContinueWith(x => progress.End());
            };

            progress.Start();

            // The result is read right after Start returns; an empty result makes the method stop
            // without changing the display.
            if (result == string.Empty)
                return;

            if (this.Model.IsUnikSearch)
            {
                // The result is used as a format string: its placeholder receives the escaped
                // TextOrNumArticle, and the final string goes to Process.Start instead of the HTML
                // pane.
                Process.Start(string.Format(result, Uri.EscapeUriString(this.Model.TextOrNumArticle)));
                return;
            }

            // Turning the toolbar on here means the intro HTML shows no toolbar, and a search
            // result does.
            HMTLModel.HTML = result;
            HMTLModel.DisableToolbar = false;
        }

        private bool CanExecuteSubmitCommand()
        {
            // Submit is enabled only after an article title has been selected; null and empty both
            // count as not selected.
            return !String.IsNullOrEmpty(this.Model.ArticleTitleSelected);
        }

        #endregion
    }
}
