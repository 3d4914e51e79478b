/*
 * Runs an editor for a list of id number descriptors that shows French and English descriptions
 * and sorts them by description. Change events from the list set IsDirty once AttachCollection has
 * subscribed to them, and a dirty list enables Save and Cancel. Save writes each item and then the
 * source collection, clears the cached descriptor collection and may close the container. Cancel
 * unsubscribes, reloads everything from the source, subscribes again and clears the flag. Adding,
 * removing and editing each depend on a separate permission check.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;

using OBVATO.Core.UI;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;

using OBVATO.Core;

namespace OBVATO.Business.UI
{
    public class JCIdNumberDescriptorCollectionView : JCCollectionView
    {
        /// <summary>
        /// Local change flag. IsDirty also reports the source collection's own flag.
        /// </summary>
        private bool m_isDirty = false;
        private IdNumberDescriptorModel m_SelectedItem;
        private RelayCommand m_SaveCommand;
        private RelayCommand m_CancelCommand;

        public JCIdNumberDescriptorCollectionView(Context context, IdNumberDescriptorCollectionModel stringList) : base(stringList, null, null)
        {
            ModelUniqueTag = "JCIdNumberDescriptorCollectionView";

            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.LanguageFrench, "Description[fr]", true) { Width = 0 });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.LanguageEnglish, "Description[en]", true) { Width = 0 });
        }



        public bool ShowEditDialog()
        {
            return false;
        }

        public IdNumberDescriptorCollectionModel StringList
        {
            get { return Collection as IdNumberDescriptorCollectionModel; }
        }

        public bool IsDirty
        {
            get
            {
                // True if either flag is set. Setting IsDirty to false clears only the local flag,
                // so a dirty source collection still counts as dirty.
                return m_isDirty || StringList.SourceColllection.IsDirty;
            }
            set
            {
                if (m_isDirty != value)
                {
                    m_isDirty = value;
                    NotifyPropertyChanged("IsDirty");
                }
            }
        }

        #region Properties

        public string Name { get { return StringList.Name; } }

        public IdNumberDescriptorModel SelectedItem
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

        /// <summary>
        /// True when the permission check at level 2 fails. Save and Cancel are then disabled.
        /// </summary>
        public bool IsModeConsultationOnly
        {
            get { return !Singleton <OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-202, 2, Context); }
        }
        #endregion


        /// <summary>
        /// This is a direct cast, so an item that is not an IdNumberDescriptorModel throws instead
        /// of returning a default id.
        /// </summary>
        protected override object GetId(object item)
        {
            return ((IdNumberDescriptorModel)item).Id;
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return new JCIdNumberDescriptorsEditControl() { DataContext = this };
        }
        #region Command

        #region SaveCommand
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

        /// <summary>
        /// Checks the list before writing anything. If it is invalid, the collection error message
        /// is shown, nothing is saved, and the method returns false.
        /// </summary>
        protected virtual bool ExecuteSave(object parameter)
        {
            if (StringList.IsValid())
            {
                Status result = Status.OK;

                // Once an item fails, the loop still runs but saves no more items. Result keeps
                // the first failure.
                foreach (IdNumberDescriptorModel item in StringList)
                {
                    if (result == Status.OK)
                    {
                        result = item.Save();
                    }
                }

                // The source collection is saved only after every item has saved with OK.
                if (result == Status.OK)
                    result = StringList.SourceColllection.Save();

                if (result == Status.OK)
                {
                    NotifyPropertyChanged("Data");
                    IsDirty = false;
                    // Clears the cached collection for this object class so that later reads load
                    // the saved data.
                    IdNumberDescriptorCollection.RemoveInCache(StringList.ObjectClassId, Context);
                    if (ContainerManager.CanCloseContainer())
                        ContainerManager.CloseContainer(true);
                }
                else
                {
                    JCMsgBox.ShowError(String.Format(UIStrings.ErrSaveStatus, CoreStringsHelper.GetStatusString(result)));
                    // Keeps the editor dirty after a failed save so that Save and Cancel stay
                    // enabled.
                    IsDirty = true;
                }

                return result == Status.OK;
            }
            else
            {
                JCMsgBox.ShowError(StringList.GetCollectionErrorMsg(UIStrings.ErrInvalidData));
            }

            return false;
        }

        protected virtual bool CanExecuteSave(object parameter)
        {
            return (StringList != null && IsDirty && (!IsModeConsultationOnly));
        }
        #endregion

        #region CancelCommand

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
            // Unsubscribing first stops the reload below from raising change events. Those events
            // would set IsDirty back to true.
            DetachCollection();
            Singleton <LocalizableStringManager>.Instance.ResetStringList("id_number_type", Context);
            StringList.SourceColllection.Refresh();
            foreach (IdNumberDescriptorModel descriptor in StringList)
            {
                descriptor.Data.Refresh();
                descriptor.RefreshDescription();
            }
            // Rebuilds the model list from the reloaded source collection. Only then are the
            // change handlers attached again.
            StringList.RefreshCollection(StringList.SourceColllection);
            AttachCollection();
            IsDirty = false;
        }

        protected virtual bool CanExecuteCancel(object parameter)
        {
            return (StringList != null && IsDirty &&(!IsModeConsultationOnly));
        }
        #endregion

        #endregion

        public override void AttachCollection()
        {
            base.AttachCollection();

            if (StringList != null)
            {
                StringList.Changed += StringList_Changed;
                StringList.CollectionItemModified += StringList_CollectionItemModified;
            }
            
            // Sorts the view ascending by each item's description value.
            if (CollectionView != null)
                CollectionView.SortDescriptions.Add(new SortDescription("Description.Value", ListSortDirection.Ascending));

            NotifyPropertyChanged("Name");
        }

        void StringList_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            IsDirty = true;
        }

        public override void DetachCollection()
        {
            base.DetachCollection();

            if (StringList != null)
            {
                StringList.Changed -= StringList_Changed;
                StringList.CollectionItemModified -= StringList_CollectionItemModified;
            }
        }

        #region items operation

        /// <summary>
        /// New descriptors get SystemId -1 and start active. The negative SystemId is what later
        /// lets CanExecuteRemoveItem allow their removal.
        /// </summary>
        protected override object CreateNewItem(object parameter)
        {
            return new IdNumberDescriptorModel(new IdNumberDescriptor(Context) { ObjectClassId = StringList.ObjectClassId, SystemId = -1, IsActive = true });
        }

        protected override bool CanExecuteAddItem(object parameter)
        {
            return Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-202, 3, Context);
        }

        protected override bool CanExecuteRemoveItem(object parameter)
        {
            // Only descriptors with a negative SystemId, such as those made by CreateNewItem, can
            // be removed. The permission check at level 4 must also pass. For example, a
            // descriptor with SystemId 3 cannot be removed, even with access.
            return (parameter != null) && (parameter is IdNumberDescriptorModel) && ((parameter as IdNumberDescriptorModel).SystemId < 0) && (Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(-202, 4, Context));
        }

        protected override void ExecuteRemoveItem(object parameter)
        {
            // Checking the type first keeps the cast from throwing. Any other parameter is
            // ignored.
            if (parameter != null && parameter is IdNumberDescriptorModel)
                base.ExecuteRemoveItem((IdNumberDescriptorModel)parameter);
        }

        #endregion

        /// <summary>
        /// Any change to the list itself, not only to an item, marks the editor dirty.
        /// </summary>
        void StringList_Changed(object sender, EventArgs e)
        {
            IsDirty = true;
        }



    }
}
