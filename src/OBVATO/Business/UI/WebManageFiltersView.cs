/*
 * Shows a modal dialog for managing filters: the user ticks which filters are selected and which
 * are open, and the choices are posted through ATList. The filter list loads lazily from
 * ATList.LoadFilterParams the first time FilterItems is read, and is grouped by GroupKey. Any
 * change to the list marks the view dirty, and both Save and Cancel are enabled only while it is
 * dirty. Save copies the keys of checked and open items into the form, then saves it to the same
 * URL. A failure shows an error and keeps the dialog open.
 */
using OBVATO.Core.UI;
using OBVATO.Core.UI.Controls;
using OBVATO.WebApi.Client;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    public class WebManageFiltersView : WebCoreView
    {
        /// <summary>
        /// The same URL is used both to load the filter parameters and to save them.
        /// </summary>
        private string m_SaveFilterURL;
        private SaveFiltersForm m_Form;
        private bool m_IsDirty;

        private ObservableItemCollection<ManageFiltersItemViewModel> m_FilterItems;

        private ICommand m_SaveCommand;
        private ICommand m_CancelCommand;

        public WebManageFiltersView(WebAPIClient api, string saveFilterUri, SaveFiltersForm form = null)
            : base(api)
        {
            m_SaveFilterURL = saveFilterUri;
            // When no form is supplied, a new SaveFiltersForm is used, so m_Form is never null
            // afterwards.
            m_Form = form ?? new SaveFiltersForm();
        }

        public bool ShowDialog()
        {
            Title = UIStrings.FiltersManagement;
            JCEmptyWindow window = new JCEmptyWindow();
            window.Height = 600;
            window.Width = 400;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.JCIconPath = (Singleton<JCCoreResource>.Instance.Dictionary["SettingsIcon"] as Style);
            ContainerManager.CanCloseParentWindow = true;
            // Returns true only after a successful save, because SaveCommand is the path that
            // closes the container with true.
            return ContainerManager.ShowModal(window, Title, this.ControlView, this);
        }

        public bool IsDirty
        {
            get
            {
                return m_IsDirty;
            }
            set
            {
                if (m_IsDirty != value)
                {
                    m_IsDirty = value;
                    NotifyPropertyChanged("IsDirty");
                }
            }
        }

        public ObservableItemCollection<ManageFiltersItemViewModel> FilterItems
        {
            get
            {
                if (m_FilterItems == null)
                {
                    // The load runs only on the first access, and later reads return the cached
                    // collection; when the load yields null, an empty collection is used, so a
                    // save then sends empty key lists.
                    ManageFiltersViewModel filters = ATList.LoadFilterParams(API, m_SaveFilterURL, m_Form);
                    if (filters != null)
                    {
                        m_FilterItems = filters.SelectedFilterKeys;
                    }
                    else
                    {
                        m_FilterItems = new ObservableItemCollection<ManageFiltersItemViewModel>();
                    }
                    // Subscribed inside the null check, so the handler is attached exactly once to
                    // the collection that is kept.
                    m_FilterItems.Changed += m_FilterItems_Changed;
                    // Grouping is added to the default collection view, so a control bound to
                    // FilterItems shows the filters grouped by GroupKey.
                    CollectionViewSource.GetDefaultView(m_FilterItems).GroupDescriptions.Add(new PropertyGroupDescription("GroupKey"));
                }
                return m_FilterItems;
            }
        }

        void m_FilterItems_Changed(object sender, EventArgs e)
        {
            // Any Changed event on the filter list sets this flag, which is what enables both Save
            // and Cancel.
            IsDirty = true;
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new WebManageFiltersControl();
            control.DataContext = this;
            return control;
        }

        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                {
                    m_SaveCommand = new NamedRelayCommand("", ExecuteSaveCommand, CanExecuteSaveCommand);
                }
                return m_SaveCommand;
            }
        }

        private void ExecuteSaveCommand(object parameter)
        {
            try
            {
                // Checked and Open are read independently, so the same key can appear in both
                // lists.
                m_Form.SelectedFilterKeys = (from filter in FilterItems where filter.Checked select filter.Key).ToList();
                m_Form.OpenFilters = (from filter in FilterItems where filter.Open select filter.Key).ToList();

                // If saving throws, the catch shows the message and the dialog stays open, while
                // the form keeps the newly assigned key lists.
                ATList.SaveFilterParams(API, m_SaveFilterURL, m_Form);
                ContainerManager.CanCloseParentWindow = true;
                ContainerManager.CloseContainer(true);
            }
            catch (Exception ex)
            {
                JCMsgBox.ShowError(ex.Message, UIStrings.ErrorCaption);
            }
        }

        private bool CanExecuteSaveCommand(object parameter)
        {
            return IsDirty;
        }

        public ICommand CancelCommand
        {
            get
            {
                if (m_CancelCommand == null)
                {
                    m_CancelCommand = new NamedRelayCommand("", ExecuteCancelCommand, CanExecuteCancelCommand);
                }
                return m_CancelCommand;
            }
        }

        private void ExecuteCancelCommand(object parameter)
        {
            ContainerManager.CanCloseParentWindow = true;
            ContainerManager.CloseContainer(false);
        }

        private bool CanExecuteCancelCommand(object parameter)
        {
            // Cancel is enabled under the same condition as Save, so it stays disabled until
            // something has changed.
            return IsDirty;
        }
    }
}
