using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Core.UI;
using OBVATO.ESCCRAC.UI;
using OBVATO.RENBEDOR;
using OBVATO.RENBEDOR.BusinessTool;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The Ontario articles of incorporation of a corporate request (its Incorporation), edited by
    /// JCESCOntarioIncoWizardModel: its name-search (NUANS) reports, its validation, its submission
    /// to the registration service, the status the service gives back and, once the service has
    /// invoiced it, its result files filed in the document manager.
    /// </summary>
    public class JCESCOntarioIncorporationModel : JCBaseModel
    {
        /// <summary>
        /// The articles hold two name reservations (FirstNUANSReservation, SecondNUANSReservation).
        /// </summary>
        private const int c_MaxNUANSReport = 2;

        private readonly IncorporationData m_CorpoRequest;
        private readonly RENBEDOR.RENBEDOR m_Service;
        private readonly Context m_Context;
        private JCESCOntarioIncorporation m_Data;
        private JCNUANSReportCollectionModel m_NUANSReportCollectionModel;
        private RENBEDOROrderStatus? m_OrderStatus;
        private bool m_IsDirty;

        public JCESCOntarioIncorporationModel(JCESCOntarioIncorporation data, IncorporationData corpoRequest, RENBEDOR.RENBEDOR service, Context context = null)
        {
            m_CorpoRequest = corpoRequest;
            m_Service = service;
            m_Context = context ?? corpoRequest.Context;
            Data = data;
            m_IsDirty = false;
        }

        public JCESCOntarioIncorporation Data
        {
            get { return m_Data; }
            set
            {
                if (m_Data != value)
                {
                    if (m_Data != null)
                        m_Data.PropertyChanged -= Data_PropertyChanged;
                    m_Data = value;
                    if (m_Data != null)
                        m_Data.PropertyChanged += Data_PropertyChanged;
                    m_NUANSReportCollectionModel = null;
                    IsDirty = true;
                    NotifyPropertyChanged("Data");
                    NotifyPropertyChanged("NUANSReportCollectionModel");
                }
            }
        }

        private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IsDirty = true;
        }

        /// <summary>
        /// True once the articles or the name reports were changed since they were loaded.
        /// </summary>
        public bool IsDirty
        {
            get { return m_IsDirty; }
            set
            {
                if (m_IsDirty != value)
                {
                    m_IsDirty = value;
                    NotifyPropertyChanged("IsDirty");
                }
            }
        }

        /// <summary>
        /// True once the articles were created (the creation step passed): the request is then
        /// created, sent to the service or invoiced by it.
        /// </summary>
        public bool IsCreated
        {
            get
            {
                JCIncorporationState state = m_CorpoRequest.IncoStatus;
                return state == JCIncorporationState.Created
                    || state == JCIncorporationState.Sent
                    || state == JCIncorporationState.Invoiced
                    || state == JCIncorporationState.Completed;
            }
        }

        /// <summary>
        /// The name-search reports of the articles (at most the two reservations); the wizard
        /// stores them back into the articles when its NUANS step is left.
        /// </summary>
        public JCNUANSReportCollectionModel NUANSReportCollectionModel
        {
            get
            {
                if (m_NUANSReportCollectionModel == null && m_Data != null)
                {
                    IList<NameSearchData> reports = BTESCIncorporation.GetNameSearchDataCollectionFromRENBEDORIncorporation(m_Data, m_Context);
                    var collection = new ObservableCollection<NameSearchData>(reports ?? Enumerable.Empty<NameSearchData>());
                    collection.CollectionChanged += (sender, e) => IsDirty = true;
                    m_NUANSReportCollectionModel = new JCNUANSReportCollectionModel(collection, c_MaxNUANSReport, null, m_Context);
                }
                return m_NUANSReportCollectionModel;
            }
        }

        /// <summary>
        /// The status of the order that the service gave at the last status request; null before.
        /// </summary>
        public RENBEDOROrderStatus? OrderStatus
        {
            get { return m_OrderStatus; }
            private set
            {
                if (m_OrderStatus != value)
                {
                    m_OrderStatus = value;
                    NotifyPropertyChanged("OrderStatus");
                }
            }
        }

        /// <summary>
        /// Runs every rule of the articles; the errors are shown when one fails.
        /// </summary>
        public bool ValidateIncorporation()
        {
            if (m_Data == null)
                return false;

            if (m_Data.IsValid())
                return true;

            JCMsgBox.ShowError(m_Data.Error);
            return false;
        }

        /// <summary>
        /// Sends the articles to the registration service; gives the number of the order, null
        /// (the errors shown) when the service refuses them or cannot be reached.
        /// </summary>
        public string SubmitIncorporation()
        {
            if (m_Data == null || m_Service == null)
                return null;

            JCESCIncoResult result = BTESCIncorporation.SubmitIncorporationToService(m_Data, m_Service);
            if (result == null || result.HasError || string.IsNullOrEmpty(result.OrderNumber))
            {
                ShowErrors(result);
                return null;
            }

            OrderStatus = m_Service.GetRENBEDOROrderStatus(result.OrderStatus);
            return result.OrderNumber;
        }

        /// <summary>
        /// Takes the status that the service gave for the order (BTESCIncorporation.GetIncoStatus
        /// has already stored it on the request); its errors are shown.
        /// </summary>
        public void GetIncorporationStatus(JCESCIncoResult result)
        {
            if (result == null || result.HasError)
            {
                ShowErrors(result);
                return;
            }

            if (m_Service != null)
                OrderStatus = m_Service.GetRENBEDOROrderStatus(result.OrderStatus);
            NotifyPropertyChanged("IsCreated");
        }

        /// <summary>
        /// Files the result documents of the invoiced order in the document manager, each where
        /// the user chooses (the matter of the previous one first).
        /// </summary>
        public void GetFilesFromInvoicedInco(IncorporationData corpoRequest)
        {
            if (m_Service == null || corpoRequest == null || string.IsNullOrEmpty(corpoRequest.ServiceRefNumber))
                return;

            List<JCESCFile> files = m_Service.getResultFiles(corpoRequest.ServiceRefNumber);
            if (files != null && files.Any())
            {
                JCCRACIncorporationHelper.SaveFileGED(files, m_Context);
            }
        }

        private static void ShowErrors(JCESCIncoResult result)
        {
            string message = result != null && result.Error.Any()
                ? string.Join(Environment.NewLine, result.Error)
                : ESCCRACUIStrings.ErrorServiceNotFound;
            JCMsgBox.ShowError(message);
        }
    }
}
