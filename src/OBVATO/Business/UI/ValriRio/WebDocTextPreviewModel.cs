/*
 * Lets the user preview and edit one content text for the first referenced object and keep an
 * edited copy on the server. Initialize must be called after construction: it fetches any text
 * already attached to that object, builds the default text by fusing the content template through
 * the field loader, and shows the attached text if there is one. SaveCommand stores an edit that
 * differs from the default, or removes the stored copy when the text is back at the default.
 * CancelCommand reverts the editor to the default, and IsAttached drives the save button's style
 * through a binding.
 */
using OBVATO.Business.Model;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Filters;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.WebApi.Client;
using AlvoBex.Client;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Utilities.Helpers; 
using OBVATO.Core.HelpKeys;

namespace OBVATO.Business.UI.ValriRio
{
    public class WebDocTextPreviewModel : WebCoreView
    {
        /// <summary>
        /// API comes from the field loader, so every server call in this model uses the loader's
        /// client.
        /// </summary>
        public WebDocTextPreviewModel(ContentTextViewModel content, FieldLoaderWeb90 fieldLoader) : base(fieldLoader.Api, null)
        {
            this.FieldLoader = fieldLoader;
            this.Content = content;
        }

        public void Initialize()
        {
            // With no content or loader, nothing is loaded and CanAttachValue stays false, so save
            // and cancel stay disabled.
            if (this.Content is null || this.FieldLoader is null)
                return;

            m_FirstRef = this.FieldLoader.Refs.FirstOrDefault();

            // Attaching needs a concrete object. A ref whose ClassId or Id is 0 skips the server
            // lookup and disables save and cancel.
            if(m_FirstRef.ClassId != 0 && m_FirstRef.Id != 0)
            {
                m_AttachedText = ATDocGenerator.LoadObjectTextValue(API as AlvoBexClient, this.Content.Id, m_FirstRef.ClassId, m_FirstRef.Id);
                this.m_CanAttachValue = true;
            }
            else
            {
                this.m_CanAttachValue = false;
            }
            m_DefaultText = this.FieldLoader.FusionFlowDocument(this.Content.Text);

            // When nothing is attached, m_AttachedText is set to the default, so
            // CanExecuteSaveCommand stays false until the user changes the text.
            if (!string.IsNullOrEmpty(m_AttachedText))
            {
                this.m_TextValue = m_AttachedText;
                this.m_IsAttached = true;
            }
            else
            {
                this.m_TextValue = m_DefaultText;
                this.m_AttachedText = m_DefaultText;
            }

            // The fields above were set directly, bypassing the setters. Passing null rather than
            // a name follows the INotifyPropertyChanged convention that all properties changed.
            this.NotifyPropertyChanged(null);
        }

        /// <summary>
        /// Shows the editor through ShowModal and returns the text as it stands when that call
        /// returns.
        /// </summary>
        public string ConfirmText()
        {         
            JCEmptyWindow ld = new JCEmptyWindow();
            ContainerManager.ShowModal(ld, this.Content.Name, this.ControlView, this);

            return this.TextValue;
        }

        #region properties

        public AlvoBex.Client.ContentTextViewModel Content
        {
            get { return this.m_Content; }
            private set
            {
                if (this.m_Content != value)
                {
                    this.m_Content = value;
                    this.NotifyPropertyChanged("Content");
                }
            }
        }

        public AlvoBex.Client.FieldLoaderWeb90 FieldLoader
        {
            get { return this.m_FieldLoader; }
            set
            {
                if (this.m_FieldLoader != value)
                {
                    this.m_FieldLoader = value;
                    this.NotifyPropertyChanged("FieldLoader");
                }
            }
        }

        public bool CanAttachValue
        {
            get { return this.m_CanAttachValue; }
            set
            {
                if(this.m_CanAttachValue != value)
                {
                    this.m_CanAttachValue = value;
                    this.NotifyPropertyChanged("CanAttachValue");
                }
            }
        }

        #endregion

        #region Toolbar
        public ObservableCollection<IJCExecutableItem> ExtendedToolbarItems
        {
            get
            {
                if (this.m_ExtendedToolbarItems is null)
                {
                    this.m_ExtendedToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    m_ExtendedToolbarItems.Add(new JCStandardToolbarItemModel(GetSaveCommandButton(), null));
                    // The refresh-styled item runs CancelCommand, which reverts the editor to the
                    // default text.
                    m_ExtendedToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["RefreshButton"] as Style, this.CancelCommand,  OBVATO.Business.UI.JDUIStrings.TxtRevertTextContent, null));
                }
                return this.m_ExtendedToolbarItems;
            }
        }
        #endregion

        #region Control
        public string TextValue
        {
            get { return this.m_TextValue; }
            set
            {
                if (this.m_TextValue != value)
                {
                    this.m_TextValue = value;
                    this.NotifyPropertyChanged("TextValue");
                }
            }
        }

        public Style SaveButtonStyle
        {
            get
            {
                if(!IsAttached)
                {
                    return Singleton<JCCoreResource>.Instance.Dictionary["SaveButton"] as Style;
                }
                return Singleton<JCCoreResource>.Instance.Dictionary["SavedButton"] as Style;
            }
        }

        public bool IsAttached
        {
            get { return this.m_IsAttached; }
            set
            {
                if (this.m_IsAttached != value)
                {
                    this.m_IsAttached = value;
                    this.NotifyPropertyChanged("IsAttached");
                    // SaveButtonStyle is derived from IsAttached, so its binding must be told to
                    // read it again.
                    this.NotifyPropertyChanged("SaveButtonStyle");
                }
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement elem = new OBVATO.Business.UI.ValriRio.ElemTextInputControl();
            elem.DataContext = this;
            return elem;
        }

        #endregion

        #region Commands

        public ICommand ResetValueCommand
        {
            get
            {
                if (m_ResetValueCommand is null)
                {
                    m_ResetValueCommand = new NamedRelayCommand("", ExecuteResetValueCommand, CanExecuteResetValueCommand, 0, 1);
                }

                return m_ResetValueCommand;
            }
        }

        private void ExecuteResetValueCommand(object parameter)
        {
            
        }

        private bool CanExecuteResetValueCommand(object parameter)
        {
            return true;
        }

        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand is null)
                {
                    m_SaveCommand = new NamedRelayCommand("", ExecuteSaveCommand, CanExecuteSaveCommand, 0, 1);
                }

                return m_SaveCommand;
            }
        }

        /// <summary>
        /// Acts only when CanExecuteSaveCommand allows it. Text that differs from the default is
        /// saved, and the server's returned text replaces the editor text and becomes the attached
        /// value. Text equal to the default deletes the stored copy when one is attached. Example:
        /// with default 'A', editing to 'B' and saving stores 'B' and sets IsAttached true;
        /// reverting to 'A' and saving deletes the copy and sets IsAttached false.
        /// </summary>
        private void ExecuteSaveCommand(object parameter)
        {
            if (CanExecuteSaveCommand(parameter))
            {
                if (this.TextValue != m_DefaultText)
                {
                    string elemText = ATDocGenerator.SaveObjectTextValue(this.API as AlvoBexClient, this.Content.Id, m_FirstRef.ClassId, m_FirstRef.Id, this.TextValue);
                    // An empty result from the server leaves the text and the attached state
                    // unchanged.
                    if (!string.IsNullOrEmpty(elemText))
                    {
                        this.m_AttachedText = elemText;
                        this.TextValue = elemText;
                        this.IsAttached = true;
                        return;
                    }
                }
                else
                {
                    if (this.IsAttached)
                    {
                        if (ATDocGenerator.DeleteObjectTextValue(this.API as AlvoBexClient, this.Content.Id, m_FirstRef.ClassId, m_FirstRef.Id))
                        {
                            IsAttached = false;
                            return;
                        }
                    }
                }
            }
        }

        private bool CanExecuteSaveCommand(object parameter)
        {
            // Enabled only when attaching is possible and the text differs from the last stored or
            // initial value.
            return (this.CanAttachValue && this.TextValue != this.m_AttachedText);
        }

        public ICommand CancelCommand
        {
            get
            {
                if (m_CancelCommand is null)
                {
                    m_CancelCommand = new NamedRelayCommand(OBVATO.Business.UI.JDUIStrings.TxtRevertTextContent, ExecuteCancelCommand, CanExecuteCancelCommand, 0, 1);
                }

                return m_CancelCommand;
            }
        }

        private void ExecuteCancelCommand(object parameter)
        {
            this.TextValue = m_DefaultText;
        }

        private bool CanExecuteCancelCommand(object parameter)
        {
            // Disabled once the editor already shows the default text.
            return (this.CanAttachValue && this.TextValue != m_DefaultText);
        }

        private FrameworkElement GetSaveCommandButton()
        {
            Button btn = new Button();
            btn.SetValue(Button.CommandProperty, this.SaveCommand);
            // The style is bound rather than set, so the icon switches between SaveButton and
            // SavedButton as IsAttached changes. The DataContext set below supplies the binding
            // source.
            Binding bnd = new Binding("SaveButtonStyle");
            btn.SetBinding(Button.StyleProperty, bnd);
            btn.SetValue(Button.ToolTipProperty, JDUIStrings.TxtSaveTextContent);
            btn.SetValue(Button.BorderThicknessProperty, new Thickness() { Bottom = 0, Left = 0, Right = 0, Top = 0 });
            btn.DataContext = this;
            return btn;
        }

        #endregion

        #region Fields

        private AlvoBex.Client.ContentTextViewModel m_Content;

        private AlvoBex.Client.FieldLoaderWeb90 m_FieldLoader;

        private bool m_CanAttachValue;

        private ObservableCollection<IJCExecutableItem> m_ExtendedToolbarItems;

        private string m_TextValue;

        private bool m_IsAttached;

        //commands
        private ICommand m_ResetValueCommand;
        private ICommand m_SaveCommand;
        private ICommand m_CancelCommand;

        /// <summary>
        /// Text produced from the content template by the field loader. It is the baseline for save
        /// and revert.
        /// </summary>
        private string m_DefaultText;

        /// <summary>
        /// Last text known to be stored for the object, or the default when none was stored. It is
        /// compared with TextValue to enable saving.
        /// </summary>
        private string m_AttachedText;

        /// <summary>
        /// First ref of the field loader; its ClassId and Id address every load, save and delete.
        /// </summary>
        private AlvoBex.Client.FusionWordRef m_FirstRef;

        #endregion
    }
}
