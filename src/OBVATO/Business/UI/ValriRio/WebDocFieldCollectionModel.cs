using OBVATO.Core.UI;
using OBVATO.ValriRio.Fields;
using AlvoBex.Client;
using System.Collections.ObjectModel;
using System.Windows;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// Choice of a merge field served by the web API, with the options of the chosen field beside
    /// the list (JDocFieldOptionModel, a new one for each field chosen; SynchUI shows one set
    /// from outside).
    /// </summary>
    public class WebDocFieldCollectionModel : JCCollectionView
    {
        private readonly AlvoBexClient m_Api;
        private WebDocFieldOptionModel m_JDocFieldOptionModel;

        public WebDocFieldCollectionModel(ObservableCollection<JDField> fields, AlvoBexClient api)
            : base(fields)
        {
            m_Api = api;
            Title = JDUIStrings.TxtFieldModel;
            ModelUniqueTag = "WebDocFieldCollection";
            ColumnDefinitions.Add(new JCTextColumnDefinition("Code", "Code") { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition("Description", "Description") { IsReadOnly = true, IsSortable = true });
            InitializeFind();
        }

        public WebDocFieldOptionModel JDocFieldOptionModel
        {
            get { return m_JDocFieldOptionModel; }
            set
            {
                if (m_JDocFieldOptionModel != value)
                {
                    m_JDocFieldOptionModel = value;
                    NotifyPropertyChanged("JDocFieldOptionModel");
                }
            }
        }

        /// <summary>
        /// Shows the options of JDocFieldOptionModel beside the list.
        /// </summary>
        public void SynchUI()
        {
            SelectedItemPreviewControl = m_JDocFieldOptionModel != null ? m_JDocFieldOptionModel.ControlView : null;
        }

        /// <summary>
        /// A field chosen in the list gets new options, unless they are already those of that field.
        /// </summary>
        protected override void UpdatePreviewControl()
        {
            JDField field = SelectedItem as JDField;
            if (field != null && (m_JDocFieldOptionModel == null || m_JDocFieldOptionModel.Data == null || m_JDocFieldOptionModel.Data.Tag != field.Code))
            {
                JDocFieldOptionModel = new WebDocFieldOptionModel(new JDFieldOption() { Tag = field.Code }, m_Api);
            }
            else if (field == null)
            {
                JDocFieldOptionModel = null;
            }
            SynchUI();
            base.UpdatePreviewControl();
        }

        /// <summary>
        /// True when a field was accepted.
        /// </summary>
        public bool ShowDialog()
        {
            ContainerManager.CanCloseParentWindow = true;
            return ContainerManager.ShowModal(new JCEmptyWindow(), Title, ControlView, this) && SelectedItem != null;
        }
    }
}
