/*
 * Edits one Word field whose code has the form ACCORD <tag>, pairing that agreement tag with the
 * field's displayed result text. The constructor parses the field into GNTag and Text and then
 * clears IsDirty, which those setters raise. Save writes both values back into the Word field and
 * closes the host dialog with a true result. Cancel closes it with false. Both commands stay
 * disabled until something changes. GNList supplies the tags the user can choose from the field
 * loader, and the dictionary command opens the plural-form list in its own modal window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using Microsoft.Office.Interop.Word;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.DocGenerator.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace OBVATO.Business.UI.ValriRio
{
    public class JDocPluralDetailModel : JCCoreView
    {
        public JDocPluralDetailModel(Context context, Field wordField, OBVATO.Core.Types.IFieldLoader loader) : base(context)
        {
            this.Title = JDUIStrings.TxtFieldModel;
            Loader = loader;
            WordField = wordField;
            ProcessField(this.WordField);
            // ProcessField assigns GNTag and Text through their setters, which set IsDirty.
            // Resetting it afterwards makes a freshly opened field count as unchanged, so Save and
            // Cancel start disabled.
            IsDirty = false;
            this.Context = context;
            this.ModelUniqueTag = "JDociconeAccord";
        }
        #region property
        private List<Tuple<string, string>> m_GNList = null;
        /// <summary>
        /// Built on first read from the loader's field list. Only codes containing _GN_ are kept,
        /// sorted by description, each as a (Code, Description) pair. Loader must be set before the
        /// first read, and assigning null makes the next read rebuild the list.
        /// </summary>
        public List<Tuple<string, string>> GNList
        {
            get
            {
                if (m_GNList == null)
                {
                    m_GNList = new List<Tuple<string, string>>();
                    var fields = Loader.GetFieldList(true).Where(x => x.Code.Contains("_GN_"));
                    m_GNList.AddRange(fields.OrderBy(x => x.Description).Select(x => new Tuple<string, string>(x.Code, x.Description)));
                }
                return m_GNList;
            }
            set
            {
                if (m_GNList != value)
                {
                    m_GNList = value;
                    this.NotifyPropertyChanged("GNList");
                }
            }
        }
        private bool m_IsDirty;
        /// <summary>
        /// Gate for both Save and Cancel. It is set by the GNTag and Text setters and cleared by
        /// the constructor and by a save.
        /// </summary>
        public bool IsDirty
        {
            get { return m_IsDirty; }
            set
            {
                if (m_IsDirty != value)
                {
                    m_IsDirty = value;
                    this.NotifyPropertyChanged("IsDirty");
                }
            }
        }
        private string m_GNTag;
        public string GNTag
        {
            get { return m_GNTag; }
            set
            {
                // Only a real change marks the view dirty, so assigning the same tag again leaves
                // Save disabled.
                if (m_GNTag != value)
                {
                    m_GNTag = value;
                    this.NotifyPropertyChanged("GNTag");
                    IsDirty = true;
                }
            }
        }
        private string m_Text;
        public string Text
        {
            get { return m_Text; }
            set
            {
                if (m_Text != value)
                {
                    m_Text = value;
                    this.NotifyPropertyChanged("Text");
                    IsDirty = true;
                    // The preview is refreshed only once a preview document exists. ProcessField
                    // sets it to null for fields that are not ACCORD fields.
                    if (FieldPreview != null)
                    {
                        LoadPreview();
                    }
                }
            }
            
        }
        FlowDocument m_FieldPreview = null;
        public FlowDocument FieldPreview
        {
            get { return m_FieldPreview; }
            set
            {
                if (m_FieldPreview != value)
                {
                    m_FieldPreview = value;
                    this.NotifyPropertyChanged("FieldPreview");
                }
            }
        }
        public OBVATO.Core.Types.IFieldLoader Loader { get; set; }
        public Field WordField { get; set; }
        #endregion
        #region private method
        private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Text")
                LoadPreview();
        }

        private void ProcessField(Field field)
        {
            string result = field.Code.Text;
            result = result.Trim();
            // Example: the code  ACCORD "F_GN_X"  is trimmed, the seven characters of "ACCORD "
            // are skipped, and surrounding spaces and double quotes are stripped, leaving F_GN_X.
            if (result.StartsWith("ACCORD "))
            {
                result = result.Substring(7).Trim(" \"".ToCharArray());
                GNTag = result;
            }
            else
            {
                // Any other field code yields an empty tag and no preview, and Text is not read
                // from the field result.
                GNTag = "";
                FieldPreview = null;
                return;
            }
            this.Text = field.Result.Text;
            LoadPreview();
        }
        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new Control.PluralDetailControl();
            control.DataContext = this;
            return control;
        }
        #endregion
        #region user method
        
        private void LoadPreview()
        {
        }
        #endregion
        #region Commands
        RelayCommand m_SaveCommand = null;
        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                {
                    m_SaveCommand = new RelayCommand(x => ExecuteSave(x), x => CanExecuteSave(x));
                }
                return m_SaveCommand;
            }
        }
        protected virtual bool ExecuteSave(object parameter)
        {
            // The tag is written back without quotes, a form that the parsing in ProcessField also
            // accepts.
            this.WordField.Code.Text = "ACCORD " + GNTag;
            this.WordField.Result.Text = Text;
            this.IsDirty = false;
            // The host window is found by walking up from the view's control. Setting DialogResult
            // on a window shown as a dialog also closes it. When no window is found, nothing is
            // closed, although the field has already been updated.
            var win = ControlExtension.GetVisualParent<System.Windows.Window>(this.ControlView);
            if (win != null)
                win.DialogResult = true;
            return true;
        }

        protected virtual bool CanExecuteSave(object parameter)
        {
            return IsDirty;
        }

        RelayCommand m_CancelCommand = null;
        public ICommand CancelCommand
        {
            get
            {
                if (m_CancelCommand == null)
                {
                    m_CancelCommand = new RelayCommand(x => ExecuteCancel(x), x => CanExecuteCancel(x));
                }
                return m_CancelCommand;
            }
        }

        protected virtual void ExecuteCancel(object parameter)
        {
            var win = ControlExtension.GetVisualParent<System.Windows.Window>(this.ControlView);
            if (win != null)
                win.DialogResult = false;
        }

        /// <summary>
        /// Like Save, Cancel is enabled only while there are unsaved changes.
        /// </summary>
        protected virtual bool CanExecuteCancel(object parameter)
        {
            return IsDirty;
        }



        RelayCommand m_DictionaryCommand = null;
        public ICommand DictionaryCommand
        {
            get
            {
                if (m_DictionaryCommand == null)
                {
                    m_DictionaryCommand = new RelayCommand(x => ExecuteDictionary(x), x => true);
                }
                return m_DictionaryCommand;
            }
        }

        protected virtual bool ExecuteDictionary(object parameter)
        {
            try
            {
                PluralFormCollection collection = new PluralFormCollection(this.Context);
                // Load reports failure through its status. Any status other than eSuccess is shown
                // with its name in the error text, and thrown exceptions are shown by their
                // message, so the command returns true in every case.
                var res = collection.Load();
                if (res == Status.eSuccess)
                {
                    var view = new JDocPluralFormCollectionModel(collection, this.Context);
                    view.ContainerManager.ShowModal(new JCEmptyWindow
                    {
                        JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ValriRioumentIcon"] as System.Windows.Style
                    }, JDUIStrings.DlglAccordTitle, view.ControlView, view);
                    // Runs after the modal dialog has returned, detaching the collection from the
                    // list view and dropping its cached editor.
                    view.DetachCollection();
                }
                else
                {
                    JCMsgBox.ShowError(string.Format(JDUIStrings.ErrReadDictionary, res.ToString()));
                }

            }
            catch (Exception e)
            {
                JCMsgBox.ShowError(e.Message);
            }
            return true;
        }
        #endregion
    }
}
