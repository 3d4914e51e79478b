/*
 * Lets the user edit one content text for the current matter and keeps that edit as an
 * ObjectTextValue record. The default text comes from the content's own text, merged through the
 * Word generator and stored as XAML. GetOrCreateTextValue finds the stored record by the parent's
 * class id, the parent's id and the content id. If no record loads, it returns an unsaved one with
 * those keys filled in. The constructor picks the starting text, and ConfirmText opens the input
 * control in a modal window. The save command writes, or deletes, the record, and the cancel
 * command puts the default text back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.DocGenerator.Doc;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.ValriRio.Fields;
using OBVATO.Core.DocGenerator.UI.Preview;
using System.Windows.Input;
using OBVATO.Utilities.Extensions;
using WORD = Microsoft.Office.Interop.Word;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System;
using OBVATO.Utilities.Helpers;
using OBVATO.ValriRio.Word;
using OBVATO.ValriRio.Word.WordDataObjects;
using OBVATO.Core;

namespace OBVATO.Business.UI.ValriRio
{
    public class JDocTextPreviewModel : JCCoreView
    {
        private ContentText m_Content;
        private ValriRioWordGenerator m_WordFusion;
        private bool m_CanAttachValue;
        private ObservableCollection<IJCExecutableItem> m_ExtendedToolbarItems;
        private string m_TextValue;
        /// <summary>
        /// Merged XAML of the content text, worked out once in the constructor and used as the
        /// baseline for save and cancel.
        /// </summary>
        private string m_DefaultText;
        /// <summary>
        /// Text last known to match what is stored; comparing TextValue against it decides whether
        /// Save is enabled.
        /// </summary>
        private string m_AttachedText;
        private ICommand m_ResetValueCommand;
        private ICommand m_SaveCommand;
        private ICommand m_CancelCommand;

        public JDocTextPreviewModel(ContentText content, ValriRioWordGenerator wf)
            : base(content.Context, null)
        {
            // WordFusion and Content must be assigned before the lookups below, because
            // GetOrCreateTextValue and GetDefaultTextValue both read them.
            this.WordFusion = wf;
            this.Content = content;

            ObjectTextValue otv = GetOrCreateTextValue();
            m_DefaultText = GetDefaultTextValue();
            m_AttachedText = otv?.ObjectValue;

            // A stored, non-empty value wins; a new record or an empty stored value falls back to
            // the merged default.
            if (otv != null && !otv.IsNew && !string.IsNullOrEmpty(m_AttachedText))
            {
                this.TextValue = m_AttachedText;
            }
            else
            {
                //Necessaire d'attendre que les champs soit fusionné avant d'aller chercher la valeur du texte
                //Puisque c'est potentiellement un champ désigné texte du dossier.
                TextValue = m_DefaultText;
                // Counting the default as already attached keeps Save disabled until the user
                // changes the text.
                m_AttachedText = m_DefaultText;
            }

            // With no matter reference there is nowhere to store a value, so Save and Cancel both
            // stay disabled.
            CanAttachValue = otv != null;
        }

        public string ConfirmText()
        {
            JCEmptyWindow jcEmptyWin = new JCEmptyWindow();
            // The returned text is whatever the bound control left in TextValue, whether or not it
            // was saved.
            ContainerManager.ShowModal(jcEmptyWin, Content.Name, ControlView, this);

            return this.TextValue;
        }

        public ContentText Content
        {
            get { return m_Content; }
            private set
            {
                if (m_Content != value)
                {
                    m_Content = value;
                    NotifyPropertyChanged("Content");
                }
            }
        }

        public ValriRioWordGenerator WordFusion
        {
            get { return m_WordFusion; }
            set
            {
                if (m_WordFusion != value)
                {
                    m_WordFusion = value;
                    NotifyPropertyChanged("WordFusion");
                }
            }
        }

        public bool CanAttachValue
        {
            get { return m_CanAttachValue; }
            set
            {
                if (m_CanAttachValue != value)
                {
                    m_CanAttachValue = value;
                    NotifyPropertyChanged("CanAttachValue");
                }
            }
        }

        /// <summary>
        /// Contains all extended toolbar items displayed on the right side of the topbar.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> ExtendedToolbarItems
        {
            get
            {
                if (m_ExtendedToolbarItems == null)
                {
                    m_ExtendedToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    // The save button is built in code so that its Style can be bound to
                    // SaveButtonStyle; the second item reuses CancelCommand as a revert button.
                    m_ExtendedToolbarItems.Add(new JCStandardToolbarItemModel(GetSaveCommandButton(), null));
                    m_ExtendedToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["RefreshButton"] as Style, CancelCommand, JDUIStrings.TxtRevertTextContent, null));
                }
                return m_ExtendedToolbarItems;
            }
        }

        public string TextValue
        {
            get { return m_TextValue; }
            set
            {
                if (m_TextValue != value)
                {
                    m_TextValue = value;
                    NotifyPropertyChanged("TextValue");
                }
            }
        }

        /// <summary>
        /// retourne le style pour le bouton sauvegarder
        /// </summary>
        public Style SaveButtonStyle
        {
            get
            {
                // Each read queries the store again; ExecuteSaveCommand raises the change
                // notification so this getter runs again after a save or a delete.
                ObjectTextValue otv = GetOrCreateTextValue();
                if (otv == null || otv.IsNew)
                {
                    return JCCoreResource.Instance.Dictionary["SaveButton"] as Style;
                }

                return JCCoreResource.Instance.Dictionary["SavedButton"] as Style;
            }
        }

        /// <summary>
        /// méthode pour obtenir le contrôle par défaut
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            ElemTextInputControl control = new ElemTextInputControl();
            control.DataContext = this;
            return control;
        }

        /// <summary>
        /// méthode qui retourne la valeur de texte créée
        /// </summary>
        protected ObjectTextValue GetOrCreateTextValue()
        {
            BusinessObject parent = null;
            // A parent exists only when the loader is a FieldLoader90 with a MatterRef; any other
            // loader yields null and no record.
            if (WordFusion.FieldLoader is FieldLoader90 && (WordFusion.FieldLoader as FieldLoader90).MatterRef != null)
            {
                parent = (WordFusion.FieldLoader as FieldLoader90).MatterRef;
            }

            if (parent == null)
            {
                return null;
            }

            var otv = new ObjectTextValue(Context);
            var filterOfValue = new Criteria();
            filterOfValue.Add(new Criterion(DocGeneratorEntity.ObjectTextValue, ObjectTextValueAttributes.ObjectClassId, parent.ClassId));
            filterOfValue.Add(new Criterion(DocGeneratorEntity.ObjectTextValue, ObjectTextValueAttributes.ObjectId, parent.Id));
            filterOfValue.Add(new Criterion(DocGeneratorEntity.ObjectTextValue, ObjectTextValueAttributes.ContentId, Content.Id));

            // Any status other than Ok is treated as "nothing stored": a fresh record is returned
            // with its keys set and IsNew true, but it is not saved here.
            if (otv.Load(filterOfValue) != Status.Ok)
            {
                otv = new ObjectTextValue(Context);
                otv.ObjectClassId = parent.ClassId;
                otv.ObjectId = parent.Id;
                otv.ContentId = Content.Id;
            }

            return otv;
        }

        public ICommand ResetValueCommand
        {
            get
            {
                if (m_ResetValueCommand == null)
                {
                    m_ResetValueCommand = new NamedRelayCommand("", new Action<object>(ExecuteResetValueCommand),
                        new Predicate<object>(CanExecuteResetValueCommand));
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
                if (m_SaveCommand == null)
                {
                    m_SaveCommand = new NamedRelayCommand("", new Action<object>(ExecuteSaveCommand),
                        new Predicate<object>(CanExecuteSaveCommand));
                }
                return m_SaveCommand;
            }
        }

        /// <summary>
        /// méthode qui exécute la sauvregarde
        /// </summary>
        private void ExecuteSaveCommand(object parameter)
        {
            ObjectTextValue otv = GetOrCreateTextValue();
            if (otv != null)
            {
                // Example: the default is "A" and the user types "B", so "B" is saved and becomes
                // the attached text. If the user later returns to "A" and saves, the stored row is
                // deleted, so the default applies again next time.
                if (TextValue != m_DefaultText)
                {
                    otv.ObjectValue = TextValue;
                    if (otv.Save() == Status.Ok)
                    {
                        // The attached text moves only when the save succeeds, so after a failure
                        // Save stays enabled for another try.
                        m_AttachedText = TextValue;
                    }
                }
                else if (!otv.IsNew)
                {
                    if (otv.Delete() == Status.Ok)
                    {
                        m_AttachedText = TextValue;
                    }

                }
                // Refreshes the button's style between the saved and unsaved look, since a record
                // may have been created or removed.
                NotifyPropertyChanged("SaveButtonStyle");
            }
        }

        private bool CanExecuteSaveCommand(object parameter)
        {
            // Enabled only when a matter is present and the text differs from the last value that
            // was persisted.
            return CanAttachValue && TextValue != m_AttachedText;
        }

        public ICommand CancelCommand
        {
            get
            {
                if (m_CancelCommand == null)
                {
                    m_CancelCommand = new NamedRelayCommand(JDUIStrings.TxtRevertTextContent, new Action<object>(ExecuteCancelCommand),
                        new Predicate<object>(CanExecuteCancelCommand));
                }
                return m_CancelCommand;
            }
        }

        private void ExecuteCancelCommand(object parameter)
        {
            // Reverts to the merged default rather than to the last saved value; saving afterwards
            // deletes any stored row.
            TextValue = m_DefaultText;
        }


        private string GetDefaultTextValue()
        {
            // The content text becomes a flow document, its fields are merged by the Word
            // generator, and the result is written out as XAML, so TextValue holds XAML rather
            // than plain text.
            var flowRslt = Content.Text.ToFlowDocument();
            flowRslt = WordFusion.FusionFlowDocument(flowRslt);

            return FlowDocumentHelper.GetXaml(flowRslt);
        }


        private bool CanExecuteCancelCommand(object parameter)
        {
            // Disabled without a matter or when the text already equals the default.
            return CanAttachValue && TextValue != m_DefaultText;
        }

        /// <summary>
        /// méthode qui retourne le bouton de commande save
        /// </summary>
        private FrameworkElement GetSaveCommandButton()
        {
            Button btn = new Button();
            // DataContext is set to this model so the SaveButtonStyle binding resolves here even
            // outside the control's visual tree.
            btn.SetValue(Button.CommandProperty, this.SaveCommand);
            var bnd = new Binding("SaveButtonStyle");
            btn.SetBinding(Button.StyleProperty, bnd);
            btn.SetValue(Button.ToolTipProperty, JDUIStrings.TxtSaveTextContent);
            btn.SetValue(Button.BorderThicknessProperty, new Thickness(0));
            btn.DataContext = this;
            return btn;
        }

    }
}
