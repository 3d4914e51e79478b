/*
 * Fills the existing-lawyer collection from the lawyer information web service through a modal
 * search dialog. Do shows the simple search control modally; ExecuteSearch runs inside that
 * dialog, sends SearchString to GetLawyersByName, builds a new collection and, on success, hands
 * it to the collection model, resets the sort to last name, clears custom filters and closes the
 * dialog with true, after which Do puts the collection view back as content. Error statuses and
 * exceptions show a message, leave the existing collection untouched and close with false. The
 * endpoint comes from LawyerServicesUrl, which falls back to a built-in default.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Windows;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Searching existing Lawyer
    /// </summary>
    public class JCExistingLawyersSearchModel : JCSearchModel
    {
        /// <summary>
        /// Backing field; the getter turns null into an empty string.
        /// </summary>
        private string m_SearchString;
        private string m_LawyerServicesUrl;
        /// <summary>
        /// Endpoint used by LawyerServicesUrl whenever no other URL has been set.
        /// </summary>
        private string m_default_url = "https://services.lawyerdirectory.example/lookup.svc";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="collection">set of existing Lawyers</param>
        public JCExistingLawyersSearchModel(JCExistingLawyersCollectionModel collection)
            : base(collection)
        {
            AllowSearch = true;
            DoCommand = new RelayCommand(x => Do(x), x => CanDo(x));
            ModelUniqueTag = "JCExistingLawyersSearchModel";
        }

        /// <summary>
        /// Get default Control for Jclawyer
        /// </summary>
        /// <returns>JCSimpleSearchControl</returns>
        protected override FrameworkElement GetDefaultControl()
        {
            // The control's DataContext is this model, so its bindings resolve against
            // SearchString, Name and the commands here.
            return new JCSimpleSearchControl { DataContext = this };
        }

        /// <summary>
        /// Execute search
        /// </summary>
        /// <param name="parameter">parameter</param>
        private void Do(object parameter)
        {
            // The dialog icon comes from the core resource dictionary; content is reset only when
            // the modal result is true, which ExecuteSearch gives on a successful search.
            if (ContainerManager.ShowModal(new JCDialog { SizeToContent = SizeToContent.Height, JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["SearchIcon"] as Style }, UIStrings.SearchForLawyer, ControlView, this))
            {
                CollectionModel.ContainerManager.SetContent(CollectionModel.ControlView);
            }
        }

        /// <summary>
        /// Fixed display label with no setter.
        /// </summary>
        public string Name
        {
            get { return UIStrings.ActorName; }
        }

        /// <summary>
        /// Search string property
        /// </summary>
        public string SearchString
        {
            get
            {
                // Null is normalised to empty, so the service call below never gets null search
                // text from this property.
                if (m_SearchString == null)
                {
                    m_SearchString = string.Empty;
                }
                return m_SearchString;
            }
            set
            {
                // PropertyChanged is raised only when the text actually changes.
                if (m_SearchString != value)
                {
                    m_SearchString = value;
                    NotifyPropertyChanged("SearchString");
                }
            }
        }

        /// <summary>
        /// Execute Search
        /// </summary>
        /// <param name="parameter">parameter</param>
        protected override void ExecuteSearch(object parameter)
        {
            ObservableCollection<OBVATO.Core.LawyerInfoWebAccess.Lawyer> lwyrs = new ObservableCollection<OBVATO.Core.LawyerInfoWebAccess.Lawyer>();
            Binding myBinding;

            try
            {
                if (LawyerServicesUrl.ToString().StartsWith("https://"))
                {
                    myBinding = new BasicHttpBinding();
                    ((BasicHttpBinding)myBinding).Security.Mode = BasicHttpSecurityMode.Transport;
                    ((BasicHttpBinding)myBinding).Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                }
                else
                {
                    myBinding = new BasicHttpBinding();
                }

                // A new client is created for every search, using the binding chosen above and the
                // current LawyerServicesUrl.
                OBVATO.Core.LawyerInfoWebAccess.LawyerInfoWebAccessClient client = new OBVATO.Core.LawyerInfoWebAccess.LawyerInfoWebAccessClient(myBinding, new EndpointAddress(LawyerServicesUrl));
                OBVATO.Core.LawyerInfoWebAccess.LawyerList result = client.GetLawyersByName("YOUR-LAWYER-SERVICE-KEY", SearchString, null, 100, true);

                // Success and MoreObjectAvailable are the only statuses treated as success; anything
                // else reports the status name and closes with false.
                if (result.Status != OBVATO.Core.LawyerInfoWebAccess.Status.Success && result.Status != OBVATO.Core.LawyerInfoWebAccess.Status.MoreObjectAvailable)
                {
                    // The error text includes the status name returned by the service.
                    JCMsgBox.ShowError(string.Format(UIStrings.LawyerServiceWebInfoErrorMsg, result.Status.ToString()));
                    // The dialog is closed with false only when the container allows closing;
                    // otherwise it stays open after the message.
                    if (ContainerManager.CanCloseContainer()) ContainerManager.CloseContainer(false);
                    return;
                }
                else if (result.Status == OBVATO.Core.LawyerInfoWebAccess.Status.MoreObjectAvailable)
                {
                    // MoreObjectAvailable still shows the returned results, with a notice that the
                    // list is not complete.
                    JCMsgBox.ShowInfo(UIStrings.LawyerServiceWebInfoMoreAvailableMsg);
                }

                // Each returned lawyer passes through BTActor.RemoveAddressRedundancy before it is
                // added; a null Lawyers list throws here and ends in the catch below.
                foreach (OBVATO.Core.LawyerInfoWebAccess.Lawyer n in result.Lawyers)
                {
                    BTActor.RemoveAddressRedundancy(n);
                    lwyrs.Add(n);
                }
            }
            catch
            {
                // Any exception in the try, from binding, service call or loop, shows the
                // connection error; the current collection is kept because lwyrs is assigned only
                // after the try.
                JCMsgBox.ShowError(UIStrings.LawyerServiceWebInfoConnectionErrorMsg);
                if (ContainerManager.CanCloseContainer()) ContainerManager.CloseContainer(false);
                return;
            }

            CollectionModel.Collection = lwyrs;
            // Sorts are cleared before adding, so last name ascending is the only sort on the new
            // results.
            CollectionModel.CollectionView.SortDescriptions.Clear();
            CollectionModel.CollectionView.SortDescriptions.Add(new SortDescription("LastName", ListSortDirection.Ascending));
            // Custom filters are cleared so choices made on the previous result set do not hide
            // new rows.
            CollectionModel.ClearCustomFilters();
            if (ContainerManager.CanCloseContainer()) ContainerManager.CloseContainer(true);
        }

        /// <summary>
        /// Check if can execute search
        /// </summary>
        /// <param name="parameter">parameter</param>
        /// <returns>True = can search</returns>
        protected override bool CanExecuteSearch(object parameter)
        {
            // Searching is allowed whenever AllowSearch is set, which the constructor sets to
            // true.
            return AllowSearch;
        }

        /// <summary>
        /// Get Search Button Control
        /// </summary>
        /// <returns>JCButton</returns>
        protected override FrameworkElement GetSearchButtonControl()
        {
            FrameworkElement buttonControl = new JCButton();
            buttonControl.ToolTip = UIStrings.ToolTipSearchActor;
            // The button runs DoCommand, which opens the modal dialog through Do rather than
            // running the search directly.
            buttonControl.SetBinding(JCButton.CommandProperty, new System.Windows.Data.Binding("DoCommand") { Source = this });
            buttonControl.Style = JCCoreControl.ResourceDictionary["SearchButton"] as Style;
            return buttonControl;
        }

        /// <summary>
        /// Gets the lawyer information web service URL (the default one when none is set).
        /// </summary>
        /// <returns>The URL of the lawyer information web service.</returns>
        private string LawyerServicesUrl
        {
            get
            {
                // A null or empty stored URL is replaced by the default and the default is stored,
                // so later reads return it directly.
                if (String.IsNullOrEmpty(m_LawyerServicesUrl) && string.IsNullOrEmpty(m_LawyerServicesUrl))
                {
                    m_LawyerServicesUrl = m_default_url;
                }
                return m_LawyerServicesUrl;
            }
            set
            {
                // The value is stored as given; an empty value falls back to the default on the
                // next read.
                m_LawyerServicesUrl = value;
            }
        }
    }
}
