/*
 * Shows a string in a modal text editor on top of the API-backed WebCoreView and tells the caller
 * whether the user saved. EditText loads the given string into TextValue, opens a fixed-size
 * window titled by Title, and returns the modal result set by SaveCommand (true) or CancelCommand
 * (false). The caller reads the edited text from TextValue afterwards. CSRHandler is only stored
 * and change-notified here.
 */
using OBVATO.Business.UI.ValriRio;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using AlvoBex.Client;

namespace OBVATO.Business.UI.Valririo
{
    /// <summary>
    /// Machine d'etat soportant l'edition d'un texte.
    /// </summary>
    public class WebDocTextEditorView : WebCoreView
    {
        /// <summary>
        /// No container manager is passed to the base, so WebCoreView creates one lazily on first
        /// use.
        /// </summary>
        public WebDocTextEditorView(AlvoBexClient api)  : base(api) { }

        /// <summary>
        /// ICSRHandler: CSR Manager of the document.
        /// </summary>
        public ICSRHandler CSRHandler
        {
            get
            {
                return m_CSRHandler;
            }
            set
            {
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;
                    // Raises the change notification only when a different handler reference is
                    // set.
                    NotifyPropertyChanged("CSRHandler");
                }
            }
        }

        /// <summary>
        /// Get/Set the text of this model as a string
        /// </summary>
        public string TextValue
        {
            get
            {
                return m_TextValue;
            }
            set
            {
                if (m_TextValue != value)
                {
                    m_TextValue = value;
                    NotifyPropertyChanged("TextValue");
                }
            }
        }
        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement dialogView = new WebDocTextEditorControl();
            // The control binds to this object for TextValue and the Save and Cancel commands.
            dialogView.DataContext = this;
            return dialogView;
        }

        #region Commands
        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                {
                    // Passing true makes EditText return true.
                    m_SaveCommand = new RelayCommand(o => ContainerManager.CloseContainer(true), o => true);
                }
                return m_SaveCommand;
            }
        }
        public ICommand CancelCommand
        {
            get
            {
                if (m_CancelCommand == null)
                {
                    // Passing false makes EditText return false.
                    m_CancelCommand = new RelayCommand(o => ContainerManager.CloseContainer(false), o => true);
                }
                return m_CancelCommand;
            }
        }
        #endregion

        #region Private

        public bool EditText(string content)
        {
            // Set before the window opens so the editor starts with the given text; after the call
            // TextValue keeps whatever was typed, even on cancel, so callers must check the
            // returned bool.
            TextValue = content;
            var window = new JCEmptyWindow() { Width = 600, Height = 500, SizeToContent = SizeToContent.Manual };
            window.JCIconPath = OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["ValriRioumentIcon"] as Style;

            // Title falls back to an empty string when it was never set.
            return ContainerManager.ShowModal(window, Title, ControlView, this);
        }

        private ICSRHandler m_CSRHandler;
        private string m_TextValue;
        private RelayCommand m_SaveCommand;
        private RelayCommand m_CancelCommand;
        #endregion
    }
}
