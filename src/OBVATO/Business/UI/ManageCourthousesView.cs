using System;
using System.Windows;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The administration list of the courthouses (the moral actor of each, its French and English
    /// names, district, jurisdiction, address and phone): rows are added and removed in a modal
    /// window, the district and the address of the selected one are edited beside the list, and
    /// all are saved together with OK, which deletes the removed ones.
    /// </summary>
    public class ManageCourthousesView : JCCollectionView
    {
        private RelayCommand m_SaveCommand;
        private RelayCommand m_CancelCommand;
        private JudicialDistrictCollection m_JudicialDistricts;

        public ManageCourthousesView(Context context, JCContainerManager containerManager = null)
            : base(new CourthouseCollectionModel(LoadCourthouses(context)), context, containerManager)
        {
            ModelUniqueTag = "ManageCourthousesView";

            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.LanguageFrench, "NameFR", true) { Width = 0 });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.LanguageEnglish, "NameEN", true) { Width = 0 });
            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Code, "JudicialDistrictCode", true) { IsReadOnly = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_JurisDiction, "JurisdictionCode", true) { IsReadOnly = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Phone, "Phone.Number", false));
        }

        public CourthouseCollectionModel Courthouses
        {
            get { return Collection as CourthouseCollectionModel; }
        }

        /// <summary>
        /// The judicial districts a courthouse may belong to (the district list of the window).
        /// </summary>
        public JudicialDistrictCollection JudicialDistricts
        {
            get
            {
                if (m_JudicialDistricts == null)
                {
                    m_JudicialDistricts = new JudicialDistrictCollection(Context);
                    m_JudicialDistricts.Load();
                }
                return m_JudicialDistricts;
            }
        }

        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow();
            return ContainerManager.ShowModal(window, BUIStrings.AdminCourthouse, ControlView, this);
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return new ManageCourthousesControl() { DataContext = this };
        }

        protected override object GetId(object item)
        {
            return ((CourthouseCollectionItemModel)item).Id;
        }

        /// <summary>
        /// The address of the selected courthouse is edited beside the list.
        /// </summary>
        protected override void UpdatePreviewControl()
        {
            CourthouseCollectionItemModel courthouse = SelectedItem as CourthouseCollectionItemModel;
            SelectedItemPreviewControl = courthouse != null && courthouse.Address != null
                ? new JCAddressModel(courthouse.Address, ContainerManager).ControlView
                : null;
        }

        protected override object CreateNewItem(object parameter)
        {
            return new CourthouseCollectionItemModel(new Courthouse(Context));
        }

        #region Commands

        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                {
                    m_SaveCommand = new RelayCommand(x => ExecuteSave(x), x => Courthouses != null);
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
                    m_CancelCommand = new RelayCommand(x => ContainerManager.CloseContainer(false));
                }
                return m_CancelCommand;
            }
        }

        /// <summary>
        /// Saves the changed rows and deletes the removed ones; an invalid list (an address or
        /// phone missing, a removed courthouse still used by an activity) shows its messages and
        /// keeps the window open.
        /// </summary>
        private void ExecuteSave(object parameter)
        {
            if (!Courthouses.IsValid())
            {
                JCMsgBox.ShowError(UIStrings.ErrInvalidData + Environment.NewLine + Courthouses.GetCollectionErrorMsg("  • "));
                return;
            }

            Status status = Courthouses.SaveCollection();
            if (status == Status.Ok)
            {
                Courthouses.DeletedItems.Clear();
                ContainerManager.CloseContainer(true);
            }
            else
            {
                JCMsgBox.ShowError(String.Format(UIStrings.ErrSaveStatus, CoreStringsHelper.GetStatusString(status)));
            }
        }

        #endregion

        private static CourthouseCollection LoadCourthouses(Context context)
        {
            CourthouseCollection courthouses = new CourthouseCollection(context);
            courthouses.Load();
            return courthouses;
        }
    }
}
