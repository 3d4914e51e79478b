/*
 * Hosts a client view and a supplier view of sub-ledger transactions inside one
 * JCMultipleViewControl, and shows the one that SelectedView names. Each view is built on first
 * access with the matter ids and selection options, then starts loading through InitializeAsync. A
 * selection made here is pushed into the views already built, and a change in a view's
 * SelectedExternalView flows back through its PropertyChanged event, with a paused flag breaking
 * the loop. GetSelectedActor and GetSelectedActors read the selection from the view currently
 * shown, and the children's collections are detached once the modal window closes.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Business.UI
{
    public class JCMainSubLedgerTransactionView : JCCoreView
    {
        /// <summary>
        /// Both views stay null until their getter first runs.
        /// </summary>
        private IndexedSubLedgerTransactionClientView m_Clients;
        private IndexedSubLedgerTransactionSupplierView m_Suppliers;
        private SubLedgerTransactionViewType m_SelectedView;
        private bool m_CloseOnSelect;
        private bool m_AllowMultipleSelections;
        private int[] m_MatterIds;
        private SubLedgerTransactionViewType[] m_ViewTypes;
        /// <summary>
        /// Set while SelectedView pushes its value into the children, so their change events do not
        /// re-enter the setter.
        /// </summary>
        private bool m_SelectedViewChangedPaused;

        #region Constructors

        /// <summary>
        /// viewTypes must contain at least one element, because element 0 becomes the initial
        /// selection.
        /// </summary>
        public JCMainSubLedgerTransactionView(SubLedgerTransactionViewType[] viewTypes, Context context = null, JCContainerManager containerManager = null, bool closeOnSelect = false, bool allowMultipleSelections = true)
           : base(context, containerManager)
        {
            m_ViewTypes = viewTypes;
            m_SelectedView = viewTypes[0];
            m_CloseOnSelect = closeOnSelect;
            m_AllowMultipleSelections = allowMultipleSelections;
        }

        /// <summary>
        /// Runs the general constructor, then limits both views to these matter ids.
        /// </summary>
        public JCMainSubLedgerTransactionView(int[] matterIds, SubLedgerTransactionViewType[] actorViewTypes, Context context = null, JCContainerManager containerManager = null, bool closeOnSelect = false, bool allowMultipleSelections = true)
             : this(actorViewTypes, context, containerManager, closeOnSelect, allowMultipleSelections)
        {
            m_MatterIds = matterIds;
        }

        #endregion Constructors

        #region Public Methods

        public bool ShowDialog()
        {
            var window = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["DollarIcon"] as Style, WindowState = System.Windows.WindowState.Maximized };

            // ShowModal blocks until the window closes, and its result is returned after the
            // collections are detached.
            bool result = ContainerManager.ShowModal(window, GetWindowTitle(), ControlView, this);

            DetachCollections();

            return result;
        }

        /// <summary>
        /// Only views that were actually created are detached.
        /// </summary>
        public void DetachCollections()
        {
            if (m_Clients != null)
                m_Clients.DetachCollection();
            if (m_Suppliers != null)
                m_Suppliers.DetachCollection();
        }

        /// <summary>
        /// Charge en mémoire la vue de transaction qui est affichée à l'écran ET retourne la transaction SubLedger sélectionnée
        /// </summary>
        /// <returns>La transaction Sub-Ledger sélectionnée</returns>
        public SubLedgerTransaction GetSelectedActor()
        {
            // Only the view that is shown is asked for its selection, and it is built first if
            // needed; any enum value other than the two cases returns null.
            switch (SelectedView)
            {
                case SubLedgerTransactionViewType.Clients:
                    return Clients.GetSelectedTransaction();

                case SubLedgerTransactionViewType.Suppliers:
                    return Suppliers.GetSelectedTransaction();
            }

            return null;
        }

        /// <summary>
        /// Charge en mémoire la vue de transaction qui est affichée à l'écran ET retourne les transactions SubLedger sélectionnées
        /// </summary>
        /// <returns>La transaction Sub-Ledger sélectionnée</returns>
        public SubLedgerTransactionCollection GetSelectedActors()
        {
            // As with GetSelectedActor, any selection in the view that is not shown is ignored.
            switch (SelectedView)
            {
                case SubLedgerTransactionViewType.Clients:
                    return Clients.GetSelectedTransactions();

                case SubLedgerTransactionViewType.Suppliers:
                    return Suppliers.GetSelectedTransactions();
            }

            return null;
        }

        #endregion Public Methods

        #region Properties

        public FrameworkElement SelectedControlView
        {
            get
            {
                // Reading this getter builds the selected view on demand; any other enum value
                // returns null.
                switch (SelectedView)
                {
                    case SubLedgerTransactionViewType.Clients:
                        return Clients.ControlView;

                    case SubLedgerTransactionViewType.Suppliers:
                        return Suppliers.ControlView;
                }

                return null;
            }
        }

        public IndexedSubLedgerTransactionClientView Clients
        {
            get
            {
                if (m_Clients == null)
                {
                    // No initial criteria are passed, so the view starts with whatever default
                    // filtering it applies itself.
                    Criteria initialCriteria = null;

                    m_Clients = new IndexedSubLedgerTransactionClientView(initialCriteria, m_MatterIds, Context, ContainerManager, m_CloseOnSelect);
                    m_Clients.AllowSelectionMultiple = m_AllowMultipleSelections;
                    m_Clients.ExternalViews.AddRange(m_ViewTypes.Cast<Enum>());
                    m_Clients.SelectedExternalView = SelectedView;

                    // The lambda reads m_Clients when the event fires, so it forwards the view's
                    // current SelectedExternalView.
                    m_Clients.PropertyChanged += (x, y) => SelectedView_PropertyChanged(m_Clients.SelectedExternalView, y);
                    m_Clients.InitializeAsync();
                }

                return m_Clients;
            }
        }

        /// <summary>
        /// Same construction as Clients, but for the supplier view; it is built independently the
        /// first time it is read.
        /// </summary>
        public IndexedSubLedgerTransactionSupplierView Suppliers
        {
            get
            {
                if (m_Suppliers == null)
                {
                    Criteria initialCriteria = null;

                    m_Suppliers = new IndexedSubLedgerTransactionSupplierView(initialCriteria, m_MatterIds, Context, ContainerManager, m_CloseOnSelect);
                    m_Suppliers.AllowSelectionMultiple = m_AllowMultipleSelections;
                    m_Suppliers.ExternalViews.AddRange(m_ViewTypes.Cast<Enum>());
                    m_Suppliers.SelectedExternalView = SelectedView;

                    m_Suppliers.PropertyChanged += (x, y) => SelectedView_PropertyChanged(m_Suppliers.SelectedExternalView, y);
                    m_Suppliers.InitializeAsync();
                }

                return m_Suppliers;
            }
        }

        public SubLedgerTransactionViewType SelectedView
        {
            get { return m_SelectedView; }
            set
            {
                // The equality check lets the echo from a child end the cycle without doing
                // anything.
                if (m_SelectedView != value)
                {
                    m_SelectedView = value;

                    //On empèche l'update de la propriété pour le moment
                    m_SelectedViewChangedPaused = true;

                    //Ces update peuvent provoquer une boucle (quand on rentre ici après avoir cliqué sur parent view)
                    if (m_Clients != null)
                        m_Clients.SelectedExternalView = m_SelectedView;

                    if (m_Suppliers != null)
                        m_Suppliers.SelectedExternalView = m_SelectedView;

                    m_SelectedViewChangedPaused = false;

                    // Raising SelectedControlView makes the bound control switch views, creating
                    // the new one if needed.
                    NotifyPropertyChanged("SelectedView");
                    NotifyPropertyChanged("SelectedControlView");
                }
            }
        }

        #endregion Properties

        #region JCCoreView Members

        protected override FrameworkElement GetDefaultControl()
        {
            return new JCMultipleViewControl() { DataContext = this };
        }

        #endregion JCCoreView Members

        #region Private Methods

        /// <summary>
        /// A null or empty Title falls back to the transaction menu string.
        /// </summary>
        private string GetWindowTitle()
        {
            if (string.IsNullOrEmpty(this.Title))
                return BUIStrings.TxtTransactionMenu;
            return this.Title;
        }

        private void SelectedView_PropertyChanged(Enum selectedView, PropertyChangedEventArgs e)
        {
            // Only SelectedExternalView changes made outside a push-down update SelectedView; the
            // Enum is cast back to SubLedgerTransactionViewType.
            if (m_SelectedViewChangedPaused == false && e.PropertyName == "SelectedExternalView")
            {
                this.SelectedView = (SubLedgerTransactionViewType)selectedView;
            }
        }
        #endregion Private Methods
    }
}
