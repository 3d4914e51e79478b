/*
 * Edits one localizable string list in a grid with French and English columns and saves or
 * discards the changes through two commands. AttachCollection subscribes to the list's Changed
 * event, which sets IsDirty. Save and Cancel are enabled only while the list exists, is dirty and
 * the user holds the edit permission. Saving drops blank entries, validates, saves and closes the
 * container with true, while Cancel refreshes the list and closes with false. Removing an entry
 * still referenced elsewhere asks for confirmation and goes through
 * JCLocalizableStringRelationsModel first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System.Windows.Input;
using OBVATO.Core.BusinessTools;
using OBVATO.Core;

namespace OBVATO.Business.UI
{
    public class JCStringListModel : JCCollectionView
    {
        #region Champs privés

        /// <summary>
        /// Set by StringList_Changed and cleared after a successful save or a cancel; it gates both
        /// commands.
        /// </summary>
        private bool m_isDirty;
        private LocalizableString m_SelectedItem;

        private RelayCommand m_SaveCommand;
        private RelayCommand m_CancelCommand;
        #endregion

        #region Constructeur

        /// <summary> Constructeur d'instance pour la classe <see cref="JCStringListModel" />. </summary>
        public JCStringListModel(Context context, LocalizableStringList stringList)
            : base(stringList)
        {
            ModelUniqueTag = "JCStringListModel";
            // Columns bind through indexers keyed by the language codes fr and en on each item.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.LanguageFrench, "[fr]", true) { Width = 0d});
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.LanguageEnglish, "[en]", true) { Width = 0d});
        }

        #endregion

        #region Methodes

        public bool ShowEditDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow();
            window.SizeToContent = SizeToContent.Height;
            window.Width = 500;
            string title = StringList.Descriptor.DisplayName.Value;

            // Set before showing so the container may close its parent window; the method returns
            // true only when ShowModal does, which ExecuteSave brings about by closing with true.
            ContainerManager.CanCloseParentWindow = true;
            if (ContainerManager.ShowModal(window, title, ControlView, this))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Propriétés
        public LocalizableStringList StringList
        {
            get { return Collection as LocalizableStringList; }
        }

        
        /// <summary> Un changement a eu lieu dans le modele courant pour la collection de donnée associé. </summary>
        public bool IsDirty
        {
            get { return m_isDirty; }
            set
            {
                if (m_isDirty != value)
                {
                    m_isDirty = value;
                    NotifyPropertyChanged("IsDirty");
                }
            }
        }

        public string Name
        {
            get { return StringList.Descriptor.DisplayName.Value; }
        }

        public LocalizableString SelectedItem
        {
            get { return m_SelectedItem; }
            set
            {
                if (m_SelectedItem != value)
                {
                    m_SelectedItem = value;
                    NotifyPropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary> Retourne <c>True</c> si l'utilisateur n'a pas le droit de modifier les listes. </summary>
        public bool IsModeConsultationOnly
        {
            get
            {
                // Evaluated on every read, so a change of permissions shows up at the next command
                // check.
                return !Singleton<PermissionManager>.Instance.HasAccess(-202, 2, Context);
            }
        }

        #endregion

        #region IJCGridModel implémentation

        protected override object GetId(object item)
        {
            return (item as LocalizableString).Id;
        }

        #endregion

        protected override FrameworkElement GetDefaultControl()
        {
            return new JCStringListEditControl { DataContext = this };
        }

        #region Commands

        #region SaveCommand

        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                {
                    m_SaveCommand = new RelayCommand((x) => ExecuteSave(x), (x) => CanExecuteSave(x));
                }
                return m_SaveCommand;
            }
        }

        /// <summary> Execute la commande "Save". </summary>
        /// <param name="parameter"> Instance du controle demandant l'operation. </param>
        protected virtual bool ExecuteSave(object parameter)
        {
            //Retirer les mots clés vides
            foreach (LocalizableString stringItem in StringList.ToArray())
            {
                // All() is true for an item with no values at all, so such items are removed too;
                // looping over a ToArray copy lets the list be changed inside the loop.
                if (stringItem.Values.All(x => string.IsNullOrEmpty(x.Value)))
                {
                    StringList.Remove(stringItem);
                }
            }

            // Blank entries stay removed even when validation fails below.
            if (StringList.IsValid())
            {
                Status saveStatus = StringList.Save();
                if (saveStatus == Status.Ok)
                {
                    NotifyPropertyChanged("Data");
                    // Cleared only after Status.Ok, which disables Save and Cancel again.
                    IsDirty = false;

                    if (ContainerManager.CanCloseContainer())
                    {
                        ContainerManager.CloseContainer(true);
                    }
                }
                else
                {
                    JCMsgBox.ShowError(string.Format(UIStrings.ErrSaveStatus, CoreStringsHelper.GetStatusString(saveStatus)));
                    // Forced back to true so Save stays enabled for a retry.
                    IsDirty = true;
                }

                // The return value mirrors the save status; the command lambda discards it.
                return saveStatus == Status.Ok;
            }
            else
            {
                // The message is built from every item's validation errors, joined with a bullet
                // separator.
                JCMsgBox.ShowError(GetCollectionErrorMsg(UIStrings.ErrInvalidData, "  • "));
                return false;
            }
        }

        /// <summary>
        /// Joins every distinct validation message of the collection into one string, counting
        /// repeats. For item errors A, B, A the list goes [(A,1)], then [(A,1),(B,1)], then A is
        /// removed and re-added as (A,2), giving [(B,1),(A,2)]. The result is collectionName +
        /// separator + "B" + separator + "A (2)", so a repeated message moves to the end. With no
        /// errors the result is empty.
        /// </summary>
        public virtual string GetCollectionErrorMsg(string collectionName, string separator)
        {
            string result = string.Empty;
            List<Tuple<string, int>> occurences = new List<Tuple<string, int>>();
            foreach (LocalizableString item in this.Collection)
            {
                string[] itemErrors = item.ValidationManager.GetErrorMessages();
                for (int i = 0; i < itemErrors.Length; i++)
                {
                    string message = itemErrors[i];
                    Tuple<string, int> errors = occurences.FirstOrDefault(x => x.Item1 == message);
                    if (errors != null)
                    {
                        occurences.Remove(errors);
                        occurences.Add(new Tuple<string, int>(message, errors.Item2 + 1));
                    }
                    else
                    {
                        occurences.Add(new Tuple<string, int>(message, 1));
                    }
                }
            }
            if (occurences.Count > 0)
            {
                result = collectionName + separator + String.Join(separator, occurences.Select(x => x.Item2 > 1 ? String.Format("{0} ({1})", x.Item1, x.Item2) : x.Item1));
            }

            return result;
        }

        /// <summary> Determine si la commande "Save" peut s'executer. </summary>
        /// <param name="parameter"> Instance du controle demandant l'operation. </param>
        protected virtual bool CanExecuteSave(object parameter)
        {
            return StringList != null && IsDirty && !IsModeConsultationOnly;
        }

        #endregion

        #region CancelCommand

        public ICommand CancelCommand
        {
            get
            {
                if (m_CancelCommand == null)
                {
                    m_CancelCommand = new RelayCommand((x) => ExecuteCancel(x), (x) => CanExecuteCancel(x));
                }
                return m_CancelCommand;
            }
        }

        /// <summary> Execute la commande "Cancel". </summary>
        /// <param name="parameter"> Instance du controle demandant l'operation. </param>
        protected virtual void ExecuteCancel(object parameter)
        {
            // Refreshes the list and drops the selection and the dirty flag before closing with
            // false, so the caller's modal result is false.
            StringList.Refresh();
            SelectedItem = null;
            IsDirty = false;

            if (ContainerManager.CanCloseContainer())
            {
                ContainerManager.CloseContainer(false);
            }
        }

        /// <summary> Determine si la commande "Cancel" peut s'executer. </summary>
        /// <param name="parameter"> Instance du controle demandant l'operation. </param>
        protected virtual bool CanExecuteCancel(object parameter)
        {
            // Same condition as CanExecuteSave, so both commands are enabled together.
            return StringList != null && IsDirty && !IsModeConsultationOnly;
        }

        #endregion

        #region CollectionChanged

        /// <summary> Lance l'observation de la <see cref="CollectionView" />. </summary>
        public override void AttachCollection()
        {
            base.AttachCollection();

            if (StringList != null)
            {
                // The handler is paired with DetachCollection so a list no longer shown stops
                // marking this model dirty.
                StringList.Changed += StringList_Changed;
            }

            // Name is derived from StringList, so it is re-announced whenever a list is attached.
            NotifyPropertyChanged("Name");
        }

        /// <summary> Arrête l'observation de la <see cref="CollectionView" />. </summary>
        public override void DetachCollection()
        {
            base.DetachCollection();

            if (StringList != null)
            {
                StringList.Changed -= StringList_Changed;
            }
        }

        #endregion

        #endregion
        #region Overrides

        protected override object CreateNewItem(object parameter)
        {
            return new LocalizableString();
        }

        protected override bool CanExecuteAddItem(object parameter)
        {
            // Adding requires a list that is not system-only and the HasAccess check with 3 in
            // place of the 2 used for the consultation check.
            return
                !StringList.Descriptor.IsSystemOnly &&
                Singleton<PermissionManager>.Instance.HasAccess(-202, 3, Context);
        }

        protected override bool CanExecuteRemoveItem(object parameter)
        {
            // Entries flagged IsSystem can never be removed, whatever the permissions.
            return parameter != null
                   && parameter is LocalizableString
                   && !(parameter as LocalizableString).IsSystem
                   && Singleton<PermissionManager>.Instance.HasAccess(-202, 4, Context);
        }

        protected override void ExecuteRemoveItem(object parameter)
        {
            if (parameter != null && parameter is LocalizableString)
            {
                LocalizableString localizableString = parameter as LocalizableString;
                // References are searched with the list's type name before deleting. If any exist,
                // the user must accept the warning and then the relations dialog. That dialog
                // returns true when its container closes with true, as it does once no relation
                // remains. Either refusal leaves the entry in place.
                List<DataRelation> relations = LocalizableStringRelationFinders.FindRelations(Context, localizableString, StringList.Descriptor.TypeName);
                if (relations.Any())
                {
                    if (JCMsgBox.ShowYesNo(
                        UIStrings.ErrLocalizableStringInUse + Environment.NewLine + Environment.NewLine +
                        UIStrings.TxtUsedConsultList) != MessageBoxResult.Yes)
                    {
                        return;
                    }

                    JCLocalizableStringRelationsModel jclocalizableStringRelationsModel =
                        new JCLocalizableStringRelationsModel(relations, localizableString,
                            StringList.Descriptor.TypeName);
                    if (!jclocalizableStringRelationsModel.ShowDialog(string.Format(UIStrings.TxtUsedlist, localizableString.Value)))
                    {
                        return;
                    }
                }

                base.ExecuteRemoveItem(parameter);
            }
        }

        #endregion

        void StringList_Changed(object sender, EventArgs e)
        {
            // Any change on the attached list marks the model dirty, enabling Save and Cancel when
            // permissions allow.
            IsDirty = true;
        }

    }
}
