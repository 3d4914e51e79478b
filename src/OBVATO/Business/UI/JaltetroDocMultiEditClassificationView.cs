/*
 * Lets the user change the classification assignments of several documents at once, in a modal
 * dialog. The constructor builds a ClassificationMultiEditModel from the document ids and wraps
 * its Items in a grouped, filtered collection view. Items_Changed marks the view dirty, and
 * Items_CollectionItemModified keeps each row's displayed path value in step with its chosen item
 * id. The add and remove commands edit Model.Items directly, then refresh the view and re-raise
 * AvailableDefinitions. Save asks for confirmation, applies the model to every document's Data
 * through SynchClassifications and saves them in one storage transaction; Cancel calls
 * InitializeClassifications again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core.BusinessConnect;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.ComponentModel;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.UI;
using OBVATO.DataContracts;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class JaltetroDocMultiEditClassificationView : JCCoreView
    {
        /// <summary>
        /// View over m_Model.Items that groups rows by ClassificationDefId and hides rows without a
        /// NewClassificationItemId (see CanDisplayMultiEditItem); it has to be refreshed after
        /// direct changes to Items so the filter is re-evaluated.
        /// </summary>
        private ICollectionView m_CollectionView;
        /// <summary>
        /// Lazily built cache keyed by classification definition id, holding that definition's
        /// flattened items sorted by PathValue; it is used to resolve a chosen item id back to its
        /// path text.
        /// </summary>
        private Dictionary<int, List<ClassificationItem>> m_ClassificationItemLists;
        private List<ClassificationDef> m_ClassificationDefs;
        private IEnumerable<JaltetroDocumentView> m_JaltetroDocs;
        private ClassificationMultiEditModel m_Model;
        private ICommand m_SaveCommand;
        private ICommand m_CancelCommand;
        private ICommand m_AddItemCommand;
        private ICommand m_RemoveItemCommand;
        private bool m_IsDirty;
        #region Constructors

        public JaltetroDocMultiEditClassificationView(IEnumerable<JaltetroDocumentView> documents, Context context) : base(context)
        {
            this.ModelUniqueTag = "JaltetroDocMultiEditClassificationView";
            m_JaltetroDocs = documents;

            // The model works from these ids, while Save later works with the documents' Data
            // objects themselves.
            var docIds = m_JaltetroDocs.Select(x => x.Data.Id).ToArray();

            m_Model = new ClassificationMultiEditModel(this.Context, docIds, ClassIds.Get(typeof(JaltetroDoc)));
            m_Model.InitializeClassifications();

            m_CollectionView = CollectionViewSource.GetDefaultView(m_Model.Items);
            // Grouping by ClassificationDefId puts all rows of the same definition under one group
            // in the control.
            m_CollectionView.GroupDescriptions.Add(new PropertyGroupDescription("ClassificationDefId"));
            m_CollectionView.Filter = CanDisplayMultiEditItem;
            // Any change to Items sets IsDirty, which is what enables Save and Cancel; row-level
            // edits are handled separately so the path text can follow the selected item.
            m_Model.Items.Changed += Items_Changed;
            m_Model.Items.CollectionItemModified += Items_CollectionItemModified;
        }
        #endregion

        #region Properties

        public IEnumerable<JaltetroDocumentView> JaltetroDocs
        {
            get
            {
                return m_JaltetroDocs;
            }
        }
        public ClassificationMultiEditModel Model
        {
            get
            {
                return m_Model;
            }
        }

        public bool IsDirty
        {
            get
            {
                return m_IsDirty;
            }
            set
            {
                // Notifies only on an actual change, so repeated sets to true raise no extra
                // events.
                if (m_IsDirty != value)
                {
                    m_IsDirty = value;
                    this.NotifyPropertyChanged("IsDirty");
                }
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                {
                    m_SaveCommand = new RelayCommand(x => ExecuteSave(), x => CanExecuteSave());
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
                    m_CancelCommand = new RelayCommand(x => ExecuteCancel(), x => CanExecuteCancel());
                }
                return m_CancelCommand;
            }
        }

        public ICommand AddItemCommand
        {
            get
            {
                if (m_AddItemCommand == null)
                {
                    m_AddItemCommand = new RelayCommand(x => ExecuteAddItem(x), x => CanExecuteAddItem(x));
                }
                return m_AddItemCommand;
            }
        }

        public ICommand RemoveItemCommand
        {
            get
            {
                if (m_RemoveItemCommand == null)
                {
                    m_RemoveItemCommand = new RelayCommand(x => ExecuteRemoveItem(x), x => CanExecuteRemoveItem(x));
                }
                return m_RemoveItemCommand;
            }
        }

        /// <summary>
        /// Built on first access from ClassificationDefs; a definition whose GetFlatDictionaryItems
        /// returns null gets no entry, so later TryGetValue lookups for it simply find nothing.
        /// </summary>
        public Dictionary<int, List<ClassificationItem>> ClassificationItemLists
        {
            get
            {
                if (m_ClassificationItemLists == null)
                {
                    m_ClassificationItemLists = new Dictionary<int, List<ClassificationItem>>();
                    foreach (var classDef in this.ClassificationDefs)
                    {
                        var flatItems = classDef.Items.GetFlatDictionaryItems();
                        if (flatItems != null)
                        {
                            m_ClassificationItemLists.Add(classDef.Id, 
                                flatItems.Values.OrderBy(x => x.PathValue).ToList());
                        }
                    }
                }

                return m_ClassificationItemLists;
            }
        }

        /// <summary>
        /// Loaded once from BTClassification for the JaltetroDoc type and then kept for the life of
        /// the view.
        /// </summary>
        public List<ClassificationDef> ClassificationDefs
        {
            get
            {
                if (m_ClassificationDefs == null)
                {
                    m_ClassificationDefs = BTClassification.GetClassificationDef(this.Context, new Type[] { typeof(JaltetroDoc) });
                }

                return m_ClassificationDefs;
            }
        }

        /// <summary>
        /// Recomputed on every read: a definition is offered only while no row in Model.Items has
        /// its ClassificationDefId together with a non-null NewClassificationItemId. For example,
        /// if definition 5 has a row with NewClassificationItemId 12, definition 5 is left out;
        /// once that row is removed or its id cleared, 5 is listed again. The add and remove
        /// handlers raise this property so bindings read it again.
        /// </summary>
        public List<ClassificationDef> AvailableDefinitions
        {
            get
            {
                return this.ClassificationDefs.Where(x => !this.Model.Items.Any(y =>
                       y.NewClassificationItemId.HasValue && x.Id == y.ClassificationDefId)).ToList();
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the title and shows ControlView modally inside an empty window with the
        /// classification icon, returning the result of ShowModal.
        /// </summary>
        public bool ShowDialog()
        {
            this.Title = BUIStrings.TxtMultiEditClassifications;

            // A window will be needed to display this view
            JCEmptyWindow wnd = new JCEmptyWindow()
            {
                JCIconPath = JCCoreResource.Instance.Dictionary["ClassificationIcon"] as Style
            };

            return this.ContainerManager.ShowModal(wnd, this.Title, this.ControlView, this);
        }

        #endregion

        #region Overridden Methods

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement result = new MultiEditClassificationControl();
            result.DataContext = this;
            return result;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Reacts only when NewClassificationItemId is set to a value. It finds that item in the
        /// definition's cached list and copies its PathValue into ClassificationItemValue, so the
        /// shown text matches the selection. Clearing the id leaves the value as it is here, which
        /// is why ExecuteRemoveItem clears ClassificationItemValue itself.
        /// </summary>
        private void Items_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            if (e.PropertyName == "NewClassificationItemId")
            {
                var meModel = e.ModifiedItem as ClassificationMultiEditItemModel;
                if (meModel.NewClassificationItemId.HasValue)
                {
                    if (meModel.ClassificationDefId.HasValue)
                    {
                        List<ClassificationItem> classItems;
                        if (this.ClassificationItemLists.TryGetValue(meModel.ClassificationDefId.Value, out classItems))
                        {
                            var classItem = classItems.FirstOrDefault(x => x.Id == meModel.NewClassificationItemId.Value);
                            if (classItem != null)
                            {
                                meModel.ClassificationItemValue = classItem.PathValue;
                            }
                        }
                    }
                }
            }
        }

        private void Items_Changed(object sender, EventArgs e)
        {
            this.IsDirty = true;
        }

        /// <summary>
        /// Discards edits by reinitializing the model. IsDirty is reset after that call, so any
        /// Changed event raised while reloading does not leave the view dirty. Notifying with a
        /// null name tells bindings that every property changed, and the refresh re-applies the
        /// filter and grouping.
        /// </summary>
        private void ExecuteCancel()
        {
            m_Model.InitializeClassifications();
            this.IsDirty = false;
            NotifyPropertyChanged(null);
            m_CollectionView.Refresh();
        }

        private bool CanExecuteCancel()
        {
            return this.IsDirty;
        }

        /// <summary>
        /// Saving is all or nothing per attempt: inside one transaction each document is saved in
        /// turn, and the first failing Save records that document in lastError and returns its
        /// status. On failure that document's error is shown and the dialog stays open with
        /// bindings refreshed; on success the model is reinitialized, IsDirty is cleared and the
        /// container is closed with true.
        /// </summary>
        private void ExecuteSave()
        {
            if (JCMsgBox.ShowYesNo(string.Format(BUIStrings.ClassificationMultiEditConfirmation),
                MessageBoxYesNoAction.No) != MessageBoxResult.Yes)
            {
                return;
            }
            // This query is deferred, so it is enumerated once by SynchClassifications and again
            // inside the transaction.
            var jaltetroDocDatas = m_JaltetroDocs.Select(x => x.Data);
            m_Model.SynchClassifications(jaltetroDocDatas);

            JaltetroDoc lastError = null;
            var status = this.Context.Storage.Transaction(() =>
            {
                Status valStatus = Status.OK;
                foreach(var jaltetroDocData in jaltetroDocDatas)
                {
                    valStatus = jaltetroDocData.Save();
                    if (valStatus != Status.OK)
                    {
                        lastError = jaltetroDocData;
                        return valStatus;
                    }
                }
                return valStatus;
            }, true, false);
            if (status != Status.OK)
            {
                JCMsgBox.ShowError(UIStrings.ErrInvalidData + Environment.NewLine + lastError.Error);
                NotifyPropertyChanged(null);
                m_CollectionView.Refresh();
                return;
            }

            m_Model.InitializeClassifications();
            this.IsDirty = false;
            this.ContainerManager.CloseContainer(true);
        }

        private bool CanExecuteSave()
        {
            return this.IsDirty;
        }

        /// <summary>
        /// Given a ClassificationDef, it adds a row for that definition that preselects the first
        /// value of its flattened dictionary; a definition with no items adds nothing. Given an
        /// existing row, it adds a new row with the same definition and item values. In both cases
        /// the view is refreshed and AvailableDefinitions re-raised, since the new row can take its
        /// definition out of that list.
        /// </summary>
        private void ExecuteAddItem(object parameter)
        {
            if (parameter is ClassificationDef)
            {
                var classDef = parameter as ClassificationDef;
                if (classDef != null)
                {
                    var flatItems = classDef.Items.GetFlatDictionaryItems();
                    if (flatItems != null)
                    {
                        var classItem = flatItems.Values.FirstOrDefault();
                        if (classItem != null)
                        {
                            this.Model.Items.Add(new ClassificationMultiEditItemModel()
                            {
                                ClassificationDefId = classDef.Id,
                                ClassificationDefName = classDef.Name.Value,
                                NewClassificationItemId = classItem.Id,
                                ClassificationItemValue = classItem.PathValue
                            });
                        }
                    }
                }
            }
            else if (parameter is ClassificationMultiEditItemModel)
            {
                var meItem = parameter as ClassificationMultiEditItemModel;
                if (meItem != null)
                {
                    this.Model.Items.Add(new ClassificationMultiEditItemModel()
                    {
                        ClassificationDefId = meItem.ClassificationDefId,
                        ClassificationDefName = meItem.ClassificationDefName,
                        NewClassificationItemId = meItem.NewClassificationItemId, 
                        ClassificationItemValue = meItem.ClassificationItemValue
                    });
                }
            }
            m_CollectionView.Refresh();
            NotifyPropertyChanged("AvailableDefinitions");
        }

        private bool CanExecuteAddItem(object parameter)
        {
            return parameter != null;
        }

        /// <summary>
        /// A row that had an original classification is kept and only cleared, so the filter hides
        /// it while the model still holds it with a null new id. A row created in this dialog has
        /// no OriginalClassificationItemId and is removed outright. Either way the definition
        /// becomes available to add again.
        /// </summary>
        private void ExecuteRemoveItem(object parameter)
        {
            if (parameter is ClassificationMultiEditItemModel)
            {
                var meItem = parameter as ClassificationMultiEditItemModel;
                if (meItem.OriginalClassificationItemId != null)
                {
                    meItem.ClassificationItemValue = null;
                    meItem.NewClassificationItemId = null;
                }
                else
                {
                    this.Model.Items.Remove(meItem);
                }
                m_CollectionView.Refresh();
                NotifyPropertyChanged("AvailableDefinitions");
            }
        }

        private bool CanExecuteRemoveItem(object parameter)
        {
            return parameter != null;
        }

        /// <summary>
        /// Filter for the collection view: only rows with a NewClassificationItemId are shown,
        /// which hides the rows cleared by ExecuteRemoveItem.
        /// </summary>
        private bool CanDisplayMultiEditItem(object item)
        {
            if (item is ClassificationMultiEditItemModel)
            {
                return (item as ClassificationMultiEditItemModel).NewClassificationItemId.HasValue;
            }
            return false;
        }
        #endregion
    }
}
