/*
 * Edits the text of a text or email document content in a modal window. A constructor stores the
 * content as Model, uses its Data.Name as the window title and copies its text into TextValue.
 * EditText shows the JDocContentTextEditorControl, which is bound to this object. Only when the
 * modal returns true is TextValue written back into the content's Data.Text. SaveCommand closes
 * with true and CancelCommand closes with false, so a cancel leaves the content untouched.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Core.Tools.ErrorHandler;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.UI.Valririo
{
    public class JDocContentTextEditorModel : JCCoreView
    {
        public JDocContentTextEditorModel(JDocContentTextModel content)
            : base(content.Context)
        {
            // Model must be set before GetTextFromContent, which reads the text through Model.
            Model = content;
            DataName = content.Data.Name;
            GetTextFromContent();
        }

        /// <summary>
        /// The same flow for email content: store it, take its name, then copy its text.
        /// </summary>
        public JDocContentTextEditorModel(JDocContentEmailModel content)
            : base(content.Context)
        {
            Model = content;
            DataName = content.Data.Name;

            GetTextFromContent();
        }

        /// <summary>
        /// Launch the edition of the document content.
        /// </summary>
        public void EditText()
        {

            // A fixed 600 by 500 size with manual sizing, so the window does not shrink or grow to
            // fit the editor.
            var window = new JCEmptyWindow() { Width = 600, Height = 500, SizeToContent = SizeToContent.Manual };
            window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ValriRioumentIcon"] as Style;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The owner is the content's container only when that container is a Window; otherwise
            // the cast gives null.
            window.Owner = Model.ContainerManager.ContainerModel.Container as Window;
            // Blocks until the container closes and returns the bool passed to CloseContainer by
            // Save or Cancel.
            var result = ContainerManager.ShowModal(window, DataName, ControlView, this);

            
            // On cancel TextValue keeps the edits, but the content's text is not changed.
            if (result)
            {
                SetTextToContent();
            }
        }
        /// <summary>
        /// Used as the modal window's title and taken from the content's Data.Name at construction.
        /// </summary>
        public string DataName { get; set; }

        /// <summary>
        /// Get/Set the content
        /// </summary>
        public JCCoreView Model
        {
            get
            {
                return m_Model;
            }
            private set
            {
                // Notifies only when a different reference is assigned.
                if (m_Model != value)
                {
                    m_Model = value;
                    NotifyPropertyChanged("Model");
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


        #region Private :
        private void SetTextToContent()
        {
            // Model can only be one of the two content types accepted by the constructors, and
            // each branch writes to that type's Data.Text.
            if (Model is JDocContentTextModel)
            {
                Model.CastTo<JDocContentTextModel>().Data.Text = m_TextValue;
            }
            else if (Model is JDocContentEmailModel)
            {
                Model.CastTo<JDocContentEmailModel>().Data.Text = m_TextValue;
            }

        }

        private void GetTextFromContent()
        {
            // Mirrors SetTextToContent: reads Data.Text from whichever of the two content types
            // Model holds.
            if (Model is JDocContentTextModel)
            {
                TextValue = Model.CastTo<JDocContentTextModel>().Data.Text;
            }
            else if (Model is JDocContentEmailModel)
            {
                TextValue = Model.CastTo<JDocContentEmailModel>().Data.Text;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement dialogView = new JDocContentTextEditorControl();
            // The editor control uses this object as its DataContext, which gives it TextValue and
            // both commands.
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
                    // Closing with true makes EditText copy TextValue back into the content.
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
                    // Closing with false ends the modal without writing the text back.
                    m_CancelCommand = new RelayCommand(o => ContainerManager.CloseContainer(false), o => true);
                }
                return m_CancelCommand;
            }
        }
        #endregion
        #endregion

        private JCCoreView m_Model;
        private string m_TextValue;

        private RelayCommand m_SaveCommand;
        private RelayCommand m_CancelCommand;
    }
}
