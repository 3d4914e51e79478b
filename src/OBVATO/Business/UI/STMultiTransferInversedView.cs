/*
 * Backs a modal dialog that edits a multi-transfer model for one corporation, with the model's
 * date set to today. The view listens to the model and to its Transferrors collection. It keeps a
 * wrapper list that mirrors those items, a filtered view of available transferrors and a sorted
 * view of new certificates. Adding or removing an item raises CollectionChanged, which rebuilds
 * the wrapper list and refreshes the filter. Save asks the model to validate, lets the user back
 * out of a warning, then saves and closes the dialog with true, or shows an error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Core.UI;
using OBVATO.Business.Model;
using OBVATO.Core.UI.Behaviors;

using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Business.UI.ValriRio;

using OBVATO.Core.DataContracts.Corporate;
using OBVATO.Core;
using OBVATO.Core.Data;


namespace OBVATO.Business.UI
{
    public class STMultiTransferInversedView : JCCoreView
    {

        #region private variables

        private ICSRHandler m_CSRHandler;
        private ICommand m_CancelCommand;
        private ICommand m_SaveCommand;
        private ICommand m_RemoveItemCommand;

        private STMultiTransferInversedModel m_Model;
        private ObservableCollection<STMultiTransferTransferrorView> m_Certificates;
        private ICollectionView m_CollectionView;
        private ICollectionView m_AvailableTransferrors;
        private ICollectionView m_NewCertificatesCollectionView;
        /// <summary>
        /// Closure that detaches both collection handlers from the exact collection instance they
        /// were attached to, so the handlers still come off after the model swaps in a new
        /// Transferrors collection.
        /// </summary>
        private Action m_UnhookTransferrors;

        #endregion
        #region Constructor

        public STMultiTransferInversedView(int corpoInfoId, Context context = null, JCContainerManager containerManager = null) :
            base(context, containerManager)
        {
            ModelUniqueTag = "STMultiTransferInversedView";

            // Going through the Model setter rather than the field attaches the property and
            // collection handlers at construction.
            this.Model = new STMultiTransferInversedModel(context)
            {
                CorporationId = corpoInfoId,
                Date = DateTime.Today
            };
        }
        #endregion


        // public					//

        public bool ShowDialog()
        {
            var window = new JCEmptyWindow();
            window.DataContext = this;
            window.Title = BUIStrings.ShareTranscationsMultiTransferInversedTitle;
            // The dialog's result is whatever ShowModal returns; Save closes the container with
            // true and Cancel with false.
            ContainerManager.CanCloseParentWindow = true;
            return ContainerManager.ShowModal(window, window.Title, ControlView, (object)this);
        }

        public ICSRHandler CSRHandler
        {
            get
            {
                // Created on first read from Model.CorporationId, so Model must be set before this
                // property is first read.
                if (m_CSRHandler == null)
                {
                    CorporationInfo corpoInfo = Singleton<CorporationInfoCreator>.Instance.Create(Model.CorporationId, Context);
                    m_CSRHandler = new ValriRio.CSRHandler(Context, corpoInfo);
                }

                return m_CSRHandler;
            }
            set
            {
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;
                    NotifyPropertyChanged(nameof(CSRHandler));
                }
            }
        }

        public STMultiTransferInversedModel Model
        {
            get
            {
                return m_Model;
            }

            set
            {
                if (m_Model != value)
                {
                    // Detaches from the outgoing model; HookTransferrors below then also runs the
                    // stored unhook closure and attaches to the new model's collection, or clears
                    // the closure when the new model is null.
                    if (m_Model != null)
                    {
                        m_Model.PropertyChanged -= m_Model_PropertyChanged;
                        m_Model.Transferrors.Changed -= Transferrors_Changed;
                        m_Model.Transferrors.CollectionChanged -= Transferrors_CollectionChanged;
                    }

                    m_Model = value;

                    if (m_Model != null)
                        m_Model.PropertyChanged += m_Model_PropertyChanged;
                    HookTransferrors();

                    NotifyPropertyChanged(nameof(Model));
                }
            }
        }

        /// <summary>
        /// Rebuilds every wrapper, not just the changed one, and refreshes the filter so an added
        /// transferror leaves the available list and a removed one returns to it.
        /// </summary>
        private void Transferrors_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            LoadTransferrors();
            AvailableTransferrors.Refresh();
        }

        /// <summary>
        /// Changed covers edits inside the collection. UpdateNewCertificates feeds the sorted
        /// certificate view once the model reports NewCertificates.
        /// </summary>
        private void Transferrors_Changed(object sender, EventArgs e)
        {
            if (Model != null)
                Model.UpdateNewCertificates();
        }

        private void HookTransferrors()
        {
            // Running the previous unhook first keeps handlers from being attached twice and lets
            // go of a replaced collection.
            if (m_UnhookTransferrors != null)
                m_UnhookTransferrors();
            m_UnhookTransferrors = null;

            if (m_Model != null)
            {
                // Captured in a local so the closure refers to this instance even if
                // Model.Transferrors later returns a different collection.
                var transferrors = m_Model.Transferrors;
                transferrors.Changed += Transferrors_Changed;
                transferrors.CollectionChanged += Transferrors_CollectionChanged;
                m_UnhookTransferrors = () =>
                {
                    transferrors.Changed -= Transferrors_Changed;
                    transferrors.CollectionChanged -= Transferrors_CollectionChanged;
                };
            }
        }

        /// <summary>
        /// Maps model changes to view updates: a new Transferrors collection means rehook, rebuild
        /// and refilter. AssigneeId only needs a refilter because the filter hides the assignee.
        /// </summary>
        private void m_Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Transferrors")
            {
                HookTransferrors();
                LoadTransferrors();
                AvailableTransferrors.Refresh();
            }
            else if (e.PropertyName == "AvailableTransferrors")
            {
                // Dropping the cached view makes the next read build one over the new source and
                // attach the filter again.
                m_AvailableTransferrors = null;
                NotifyPropertyChanged("AvailableTransferrors");
            }
            else if (e.PropertyName == "AssigneeId")
                AvailableTransferrors.Refresh();
            else if (e.PropertyName == nameof(Model.NewCertificates))
            {
                // Same pattern for the certificate view, so the Rank sort is added to the view
                // over the new collection.
                m_NewCertificatesCollectionView = null;
                NotifyPropertyChanged(nameof(NewCertificatesCollectionView));
            }
        }

        public ICommand RemoveItemCommand
        {
            get
            {
                if (m_RemoveItemCommand == null)
                    m_RemoveItemCommand = new RelayCommand(RemoveItem);

                return m_RemoveItemCommand;
            }
        }

        private void RemoveItem(object obj)
        {
            // Takes the model item, not its wrapper view; any other argument is ignored. The
            // removal reaches the wrapper list through CollectionChanged.
            if (obj != null && obj is STMultiTransferTransferror && Model != null)
                Model.Transferrors.Remove(obj as STMultiTransferTransferror);
        }

        public ObservableCollection<STMultiTransferTransferrorView> Transferrors
        {
            get
            {
                // The field is assigned before LoadTransferrors runs, because that method reads
                // this property and would otherwise create the list again.
                if (m_Certificates == null)
                {
                    m_Certificates = new ObservableCollection<STMultiTransferTransferrorView>();
                    LoadTransferrors();
                }

                return m_Certificates;
            }
        }

        public ICollectionView CollectionView
        {
            get
            {
                // Stays valid for the view's lifetime because LoadTransferrors clears and refills
                // the same collection instead of replacing it.
                if (m_CollectionView == null)
                    m_CollectionView = CollectionViewSource.GetDefaultView(Transferrors);

                return m_CollectionView;
            }
        }

        /// <summary>
        /// A zero or duplicate id is not rejected here; the available list only hides ids already
        /// present.
        /// </summary>
        public void AddItem(int transferrorId)
        {
            if (Model != null)
                Model.Transferrors.Add(new STMultiTransferTransferror(Model) { TransferrorId = transferrorId });
        }

        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                    m_SaveCommand = new RelayCommand(Save, CanSave);

                return m_SaveCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (m_CancelCommand == null)
                    m_CancelCommand = new RelayCommand(Cancel, CanCancel);

                return m_CancelCommand;
            }
        }

        public ICollectionView AvailableTransferrors
        {
            get
            {
                if (m_AvailableTransferrors == null)
                {
                    // Items are Tuple<int, string> with the id in Item1. With transferrors 5 and 7
                    // and AssigneeId 3, ids 3, 5 and 7 are hidden. The filter is evaluated only on
                    // Refresh, which is why the change handlers call it.
                    m_AvailableTransferrors = CollectionViewSource.GetDefaultView(Model.AvailableTransferrors);
                    m_AvailableTransferrors.Filter = x =>
                    {
                        int transferrorId = ((Tuple<int, string>)x).Item1;
                        return !Model.Transferrors.Any(y => y.TransferrorId == transferrorId) && transferrorId != Model.AssigneeId;
                    };
                }

                return m_AvailableTransferrors;
            }
        }

        public ICollectionView NewCertificatesCollectionView
        {
            get
            {
                if (m_NewCertificatesCollectionView == null)
                {
                    m_NewCertificatesCollectionView = CollectionViewSource.GetDefaultView(Model.NewCertificates);
                    // Added once per cached view, so rebuilding the view after a NewCertificates
                    // change is what keeps the sort from being added twice.
                    m_NewCertificatesCollectionView.SortDescriptions.Add(new SortDescription("Rank", ListSortDirection.Ascending));
                }

                return m_NewCertificatesCollectionView;
            }
        }


        // protected				//

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement view = new STMultiTransferInversedControl();
            // The control binds to this view for its commands and collections.
            view.DataContext = this;
            return view;
        }


        // private					//

        private bool CanSave(object obj)
        {
            return Model != null;
        }

        private void Save(object obj)
        {
            if (Model != null)
            {
                // The boolean result is not used; messages are read back through GetErrorMsg
                // instead.
                Model.IsValid();

                // The text read with argument 1 is treated as a warning: if it is non-empty, any
                // answer other than Yes stops before anything is saved.
                string warning = Model.GetErrorMsg(1);

                if (!String.IsNullOrEmpty(warning)
                    && JCMsgBox.ShowYesNo(warning) != System.Windows.MessageBoxResult.Yes)
                {
                    return;
                }

                Status status = Model.Save();

                // FAIL_OTHER shows the model's own message, read with argument 0; any other non-OK
                // status shows the generic status text and leaves the dialog open.
                if (status == Status.FAIL_OTHER)
                    JCMsgBox.ShowError(Model.GetErrorMsg(0));
                else if (status != Status.OK)
                    JCMsgBox.ShowError(CoreStringsHelper.GetStatusString(status));
                else
                    ContainerManager.CloseContainer(true);
            }
        }

        private bool CanCancel(object obj)
        {
            // Cancel is always enabled, even with no model.
            return true;
        }

        private void Cancel(object obj)
        {
            ContainerManager.CloseContainer(false);
        }

        private void LoadTransferrors()
        {
            if (Model != null)
            {
                // Every wrapper is recreated, so state held only in an old wrapper instance is not
                // carried over.
                Transferrors.Clear();

                foreach (var item in Model.Transferrors)
                    Transferrors.Add(new STMultiTransferTransferrorView(Context) { Model = item });
            }
        }
    }
}
