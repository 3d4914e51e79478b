/*
 * Keeps an editable list of NameSearchData items capped at MaxNUANSReport. Adding opens a
 * multi-select dialog of indexed requests filtered by AddItemCriteria. Each picked entry becomes a
 * NameSearchData through ThirdPartyDataCreator and is added while the cap allows. Add is disabled
 * at the cap, and delete is allowed only for a NameSearchData argument. The default control is
 * bound to this model and takes IsReadOnly when it is built.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using OBVATO.Utilities;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;
using System.Windows;
using OBVATO.ESCCRAC.UI;
using OBVATO.Core.Filter;
using OBVATO.Core.ThirdParty.DataObjects;

namespace OBVATO.Business.UI
{
    public class JCNUANSReportCollectionModel : JCBusinessObjectCollectionView<NameSearchData>
    {
        /// <summary>
        /// The upper limit on items, checked both by CanExecuteAddItem and inside the add loop.
        /// </summary>
        private int m_MaxNUANSReport;
        private Criteria m_AddItemCriteria;
        private bool m_IsReadOnly;

        public JCNUANSReportCollectionModel(ObservableCollection<NameSearchData> collection, int MaxNUANS, Criteria critere = null, Context context = null, JCContainerManager containerManager = null)
            : base(collection, false, context, containerManager, false)
        {
            ModelUniqueTag = "JCNUANSReportCollectionModel";
            m_AddItemCriteria = critere;
            m_MaxNUANSReport = MaxNUANS;
        }

        #region Properties
        public int MaxNUANSReport
        {
            get
            {
                return m_MaxNUANSReport;
            }
            set
            {
                if (m_MaxNUANSReport != value)
                {
                    m_MaxNUANSReport = value;
                }
            }
        }

        public Criteria AddItemCriteria
        {
            get
            {
                return m_AddItemCriteria;
            }
            set
            {
                if (m_AddItemCriteria != value)
                {
                    m_AddItemCriteria = value;
                }
            }
        }

        #endregion

        #region Commands

        protected override void ExecuteAddItem(object parameter)
        {
            JCIndexedRequestCollectionModel véritableCol = new JCIndexedRequestCollectionModel(AddItemCriteria, Context, ContainerManager, true);
            // The dialog's data load is started before multiple selection is switched on and the
            // dialog is shown.
            véritableCol.InitializeAsync();
            véritableCol.AllowSelectionMultiple = true;

            if (véritableCol.ShowDialog() && véritableCol.SelectedItems.Any())
            {
                foreach (IVirtualListItem item in véritableCol.SelectedItems)
                {
                    // The cap is checked for each picked item; for example, with a cap of 3 and 2
                    // rows already present, picking 3 items adds only the first, and the rest are
                    // skipped without a message.
                    if (Collection.Count < MaxNUANSReport)
                    {
                        // The created object is looked up by the IndexedRequest Id; the as cast
                        // gives null when the created object is not a NameSearchData.
                        NameSearchData aNameSearchData = Singleton<ThirdPartyDataCreator>.Instance.Create((item.Data as IndexedRequest).Id, Context) as NameSearchData;

                        AddItem(aNameSearchData);
                    }
                }
            }
        }

        protected override bool CanExecuteAddItem(object parameter)
        {
            // Add is disabled once the count reaches the cap, and also when the cap is zero or
            // negative.
            if (Collection.Count >= MaxNUANSReport)
            {
                return false;
            }
            return true;
        }

        protected override bool CanExecuteDeleteItem(object parameter)
        {
            // A null argument or any other type disables delete.
            if (parameter != null && parameter is NameSearchData)
            {
                return true;
            }
            return false;
        }

        #endregion

        protected ThirdPartyDataCollection NameSearchs
        {
            get
            {
                // The as cast gives null when the underlying collection is not a
                // ThirdPartyDataCollection.
                return Collection as ThirdPartyDataCollection;
            }
        }

        protected override object GetId(object item)
        {
            // Items are identified by their Id.
            return ((NameSearchData)item).Id;
        }

        protected override FrameworkElement GetDefaultControl()
        {
            JCNUANSReportCollectionControl véritavleSheQuiCollectionControl = new JCNUANSReportCollectionControl();
            véritavleSheQuiCollectionControl.DataContext = this;
            // The read-only flag is copied once, when the control is built.
            véritavleSheQuiCollectionControl.IsReadOnly = IsReadOnly;
            return véritavleSheQuiCollectionControl;
        }

        public bool IsReadOnly
        {
            get { return m_IsReadOnly; }
            // Notifies on every assignment, even when the value is unchanged, unlike the other
            // setters here.
            set { m_IsReadOnly = value; NotifyPropertyChanged("IsReadOnly"); }
        }
    }
}
