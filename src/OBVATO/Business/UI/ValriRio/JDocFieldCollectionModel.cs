using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.ValriRio.Fields;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// Choice of a ValriRio merge field on the desktop, with the options of the chosen field beside
    /// the list (JDocFieldOptionModel, a new one for each field chosen; SynchUI shows one set from
    /// outside).
    /// </summary>
    public class JDocFieldCollectionModel : JCCollectionView
    {
        private JDocFieldOptionModel m_JDocFieldOptionModel;
        private ICommand m_AcceptSelectionCommand;

        public JDocFieldCollectionModel(ObservableCollection<JDField> fields, Context context)
            : base(fields, context)
        {
            Title = JDUIStrings.TxtFieldModel;
            ModelUniqueTag = "JDocFieldCollection";
            ColumnDefinitions.Add(new JCTextColumnDefinition("Code", "Code") { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition("Description", "Description") { IsReadOnly = true, IsSortable = true });
            InitializeFind();
        }

        public JDocFieldOptionModel JDocFieldOptionModel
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
                JDocFieldOptionModel = new JDocFieldOptionModel(new JDFieldOption() { Tag = field.Code }, Context);
            }
            else if (field == null)
            {
                JDocFieldOptionModel = null;
            }
            SynchUI();
            base.UpdatePreviewControl();
        }

        /// <summary>
        /// Accepts the field chosen and closes the dialog.
        /// </summary>
        public ICommand AcceptSelectionCommand
        {
            get
            {
                if (m_AcceptSelectionCommand == null)
                {
                    m_AcceptSelectionCommand = new NamedRelayCommand("", x => ContainerManager.CloseContainer(true), x => SelectedItem != null);
                }
                return m_AcceptSelectionCommand;
            }
        }

        /// <summary>
        /// The code of the field chosen (null when none), to choose it again with InitSelection.
        /// </summary>
        public string GetSelection()
        {
            JDField field = SelectedItem as JDField;
            return field != null ? field.Code : null;
        }

        /// <summary>
        /// Chooses the field of the code given (as GetSelection gives it); with overwrite, a code
        /// that no field has leaves no field chosen.
        /// </summary>
        public new void InitSelection(string selection, bool overwrite)
        {
            JDField field = Collection.OfType<JDField>().FirstOrDefault(x => string.Equals(x.Code, selection, StringComparison.OrdinalIgnoreCase));
            if (field != null || overwrite)
            {
                SelectedItem = field;
            }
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
