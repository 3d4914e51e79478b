/*
 * Hosts the modal editor for a multi-transfer of shares in one corporation, with the date set to
 * today. The view owns an STMultiTransferModel and listens to its property changes. When
 * Certificates changes, the list of certificate view wrappers is rebuilt in place. When
 * NewCertificates changes, the sorted view is dropped and rebuilt on the next read. Saving reads
 * the model's messages, asks the user to confirm any warnings, and closes the window only when the
 * save succeeds.
 */
using System;
using System.Collections.ObjectModel;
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
    public class STMultiTransferView : JCCoreView
    {

        #region private variables

        private ICSRHandler m_CSRHandler;
        private ICommand m_CancelCommand;
        private ICommand m_SaveCommand;

        private STMultiTransferModel m_Model;
        private ObservableCollection<STMultiTransferCertificateView> m_Certificates;
        private ICollectionView m_CollectionView;
        private ICollectionView m_NewCertificatesCollectionView;

        #endregion
        #region Constructor

        public STMultiTransferView(int corpoInfoId, Context context = null, JCContainerManager containerManager = null) :
            base(context, containerManager)
        {
            ModelUniqueTag = "STMultiTransferView";

            // Assigning through the property subscribes to the model's changes before any
            // certificate is loaded.
            this.Model = new STMultiTransferModel(context)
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
            window.Title = BUIStrings.ShareTranscationsMultiTransferTitle;
            ContainerManager.CanCloseParentWindow = true;
            return ContainerManager.ShowModal(window, window.Title, ControlView, (object)this);
        }

        public ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                {
                    // Built once from the model's corporation id on first read. A later change of
                    // CorporationId does not rebuild it.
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

        public STMultiTransferModel Model
        {
            get
            {
                return m_Model;
            }

            set
            {
                if (m_Model != value)
                {
                    // The handler is detached from the old model first, so a replaced model no
                    // longer triggers reloads.
                    if (m_Model != null)
                        m_Model.PropertyChanged -= m_Model_PropertyChanged;

                    m_Model = value;

                    if (m_Model != null)
                        m_Model.PropertyChanged += m_Model_PropertyChanged;

                    NotifyPropertyChanged(nameof(Model));
                }
            }
        }

        private void m_Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Model.Certificates))
                LoadCertificates();
            else if (e.PropertyName == nameof(Model.NewCertificates))
            {
                // Dropping the cache and raising the change makes bindings call the getter again,
                // which builds a view over the new collection.
                m_NewCertificatesCollectionView = null;
                NotifyPropertyChanged(nameof(NewCertificatesCollectionView));
            }
        }

        public ObservableCollection<STMultiTransferCertificateView> Certificates
        {
            get
            {
                if (m_Certificates == null)
                {
                    m_Certificates = new ObservableCollection<STMultiTransferCertificateView>();
                    // The collection instance is created once and refilled in place, so bindings
                    // to it stay valid across reloads.
                    LoadCertificates();
                }

                return m_Certificates;
            }
        }
        public ICollectionView CollectionView
        {
            get
            {
                if (m_CollectionView == null)
                    m_CollectionView = CollectionViewSource.GetDefaultView(Certificates);

                return m_CollectionView;
            }
        }

        public ICollectionView NewCertificatesCollectionView
        {
            get
            {
                if (m_NewCertificatesCollectionView == null)
                {
                    m_NewCertificatesCollectionView = CollectionViewSource.GetDefaultView(Model.NewCertificates);
                    // New certificates are shown in ascending Rank order.
                    m_NewCertificatesCollectionView.SortDescriptions.Add(new SortDescription("Rank", ListSortDirection.Ascending));
                }

                return m_NewCertificatesCollectionView;
            }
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


        // protected				//

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement view = new STMultiTransferControl();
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
                // The result of IsValid is not used here. The level 1 text read next decides
                // whether the user must confirm.
                Model.IsValid();

                string warning = Model.GetErrorMsg(1);

                // Any warning text asks Yes or No, and any answer other than Yes stops without
                // saving.
                if (!String.IsNullOrEmpty(warning)
                    && JCMsgBox.ShowYesNo(warning) != System.Windows.MessageBoxResult.Yes)
                {
                    return;
                }

                Status status = Model.Save();

                // FAIL_OTHER shows the model's level 0 messages, and any other status that is not
                // OK shows generic status text. Only OK closes the container with true.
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
            return true;
        }

        private void Cancel(object obj)
        {
            ContainerManager.CloseContainer(false);
        }

        private void LoadCertificates()
        {
            if (Model != null)
            {
                // Every model certificate is wrapped again, and each wrapper subscribes to its own
                // certificate's assignee changes.
                Certificates.Clear();

                foreach (var item in Model.Certificates)
                    Certificates.Add(new STMultiTransferCertificateView(Context) { Model = item });
            }
        }
    }
}
