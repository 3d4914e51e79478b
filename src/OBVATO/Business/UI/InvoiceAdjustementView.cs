/*
 * Edits an invoice adjustment in a bound control and offers a calculator from the toolbar, both
 * tied to an optional matter. The constructor keeps the adjustment model and a matter id, where
 * zero means no matter. That id decides whether the CSR handler and each calculator view are built
 * with a matter loaded through the matter creator. The CSR handler, the toolbar lists and the
 * calculator command are created on first read and reused afterwards, so the bound control always
 * sees the same instances.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

using OBVATO.Business.Model;
using OBVATO.Business.UI.Control;
using OBVATO.Utilities;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Invoice adjustement view
    /// </summary>
    public class InvoiceAdjustementView : JCCoreView, IJCToolbarMenu
    {
        #region attributes

        /// <summary>
        /// CSR helper
        /// </summary>
        private ICSRHandler m_CSRHandler;

        /// <summary>
        /// Show calculator
        /// </summary>
        private ICommand m_CalculatorCommand;

        /// <summary>
        /// Adjustement
        /// </summary>
        private InvoiceAdjustementModel m_AdjustementModel;

        /// <summary>
        /// Left toolbar list
        /// </summary>
        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;

        /// <summary>
        /// Right toolbar list
        /// </summary>
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;

        /// <summary>
        /// Calculator
        /// </summary>
        private LedgerCalculatorView m_CalculatorView;

        /// <summary>
        /// Matter Id
        /// </summary>
        private int m_MatterId;

        #endregion attributes

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="adjustement">Adjustement</param>
        /// <param name="matterId">Matter Id</param>
        /// <param name="containerManager">Container manager</param>
        public InvoiceAdjustementView(InvoiceAdjustementModel adjustement, int matterId, JCContainerManager containerManager = null)
            : base(adjustement.Context, containerManager)
        {
            // The base view gets its context from the adjustment, so the matter lookups and
            // calculator views built later use that same context.
            m_AdjustementModel = adjustement;
            ModelUniqueTag = "InvoiceAdjustementView";
            // A matter id of zero stands for a call from outside a matter, and the CSR handler and
            // the calculator then get no matter.
            m_MatterId = matterId;
        }

        #endregion constructors

        #region properties

        /// <summary>
        /// Gets or sets the CSR helper
        /// </summary>
        public ICSRHandler CSRHandler
        {
            get
            {
                // The handler is built once on first read and reused on later reads, unless the
                // setter replaces it.
                if (m_CSRHandler == null)
                {
                    if (m_MatterId == 0) //if called from outside matter
                    {
                        m_CSRHandler = new OBVATO.Business.UI.ValriRio.CSRHandler(Context);
                    }
                    else
                    {
                        // Loads the matter from the stored id each time a handler has to be built,
                        // so the handler holds a matter object rather than just the id.
                        m_CSRHandler = new OBVATO.Business.UI.ValriRio.CSRHandler(Context, Singleton<MatterCreator>.Instance.Create(m_MatterId, Context));
                    }
                }
                return m_CSRHandler;
            }
            set
            {
                // Notifies only when a different instance is assigned, so setting the same handler
                // again does not refresh the binding.
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;
                    NotifyPropertyChanged("CSRHandler");
                }
            }
        }

        /// <summary>
        /// Left Tool bar items
        /// </summary>
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_LeftToolbarItems;
            }
        }

        /// <summary>
        /// Right toolbar items
        /// </summary>
        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                    // The calculator button is the only right toolbar item, and it is bound to the
                    // lazily created calculator command.
                    m_RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["CalculatorButton"] as Style, CalculatorCommand, BUIStrings.Calculator));
                }
                return m_RightToolbarItems;
            }
        }

        #endregion properties

        #region methods

        #region ui control methods

        /// <summary>
        /// Gets or sets the container control
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new InvoiceAdjustmentControl();
            // The control binds to this view, which exposes the adjustment model, the CSR handler,
            // the calculator command and both toolbar lists.
            control.DataContext = this;
            return control;
        }

        #endregion ui control methods

        #endregion methods

        #region properties

        /// <summary>
        /// Invoice Adjustement model
        /// </summary>
        public InvoiceAdjustementModel AdjustementModel
        {
            get { return m_AdjustementModel; }
        }

        /// <summary>
        /// Biller calculator
        /// </summary>
        public LedgerCalculatorView CalculatorView
        {
            // Stays null until the calculator command has run once, and then holds the view from
            // its latest run.
            get { return m_CalculatorView; }
        }
       
        /// <summary>
        /// Calculator Command
        /// </summary>
        public ICommand CalculatorCommand
        {
            get
            {
                if (m_CalculatorCommand == null)
                {
                    m_CalculatorCommand = new NamedRelayCommand(string.Empty, ExecuteCalculatorCommand, CanExecuteCalculatorCommand);
                }
                return m_CalculatorCommand;
            }
        }

        #endregion properties

        #region command methods

        /// <summary>
        /// Executes the calculator commmand
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteCalculatorCommand(object parameter)
        {
            Matter matter = null;
            // With a matter id of zero the matter stays null, so the calculator starts without a
            // matter.
            if (m_MatterId != 0)
            {
                matter = Singleton<MatterCreator>.Instance.Create(m_MatterId, Context);
            }
            // Each run builds a new calculator view and stores it here, replacing the reference
            // kept from any earlier run.
            m_CalculatorView = new LedgerCalculatorView(matter, Context);
            m_CalculatorView.ShowDialog();
        }
        /// <summary>
        /// Determines if Calculator can be executed
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteCalculatorCommand(object parameter)
        {
            // The calculator is always available, whether or not a matter is set.
            return true;
        }

        #endregion command methods
    }
}
