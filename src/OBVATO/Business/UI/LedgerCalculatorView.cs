using System.Windows;

using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Business.UI.Control;
using OBVATO.Utilities;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Ledger biller calculator view
    /// </summary>
    public class LedgerCalculatorView : JCCoreView
    {
        #region Attributes
        
        /// <summary>
        /// Ledger calculator model
        /// </summary>
        private LedgerCalculatorModel m_Calculator;
       
        #endregion Attributes

        #region Constructors
       
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="matterRef"></param>
        /// <param name="context"></param>
        /// <param name="containerManager"></param>
        public LedgerCalculatorView(Matter matterRef = null, Context context = null, JCContainerManager containerManager = null)
            : base(null, null)
        {
            ModelUniqueTag = "CalculatorView";
            // Context and containerManager are not passed to the base view; the context is used
            // only by the calculator model.
            m_Calculator = new LedgerCalculatorModel(context, matterRef, null);
        }

        #endregion Constructors


        #region method

        /// <summary>
        /// Shows the window as non modal
        /// </summary>
        /// <returns></returns>
        public bool ShowDialog()
        {
            Title = BUIStrings.Calculator;

            // shoud be shown just once otherwise it could be antwhere on the windows screen-(it's allowed);
            string tempContainerKey = "CalculatorViewWnd";
            // The key always has a value, so the null-or-empty checks below always pass.
            JCCoreWindow window = null;

            if (!string.IsNullOrEmpty(tempContainerKey))
            {
                // The open window is stored in the current context under a fixed key, so only one
                // calculator exists per context.
                window = Singleton<Contexts>.Instance.CurrentContext[tempContainerKey] as JCEmptyWindow;
            }
            if (window == null)
            {
                window = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["CalculatorIcon"] as Style, SizeToContent = SizeToContent.WidthAndHeight };
                
                if (!string.IsNullOrEmpty(tempContainerKey))
                {
                    // The window is registered before it is shown so a second click finds it.
                    Singleton<Contexts>.Instance.CurrentContext[tempContainerKey] = window;
                }

                ContainerManager.ShowNonModal(window, Title, ControlView, this);
                // when the window is closed, ...
                window.Closed += (x, y) =>
                {
                    if (!string.IsNullOrEmpty(tempContainerKey))
                    {
                        // Clearing the key on close lets the next request create a new window.
                        Singleton<Contexts>.Instance.CurrentContext[tempContainerKey] = null;
                    }

                };
                return true;
            }
            else
            {
                // if window was minimized - we show it as normal.
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }
                window.Activate();
                // False means an existing window was brought forward and no new one was opened.
                return false;
            }
        }

        /// <summary>
        /// Shows a calculator for the matter and returns the view to keep for later matter
        /// changes: the new view when its window opened, else current, as an open calculator
        /// window is only brought forward.
        /// </summary>
        public static LedgerCalculatorView Show(Matter matterRef, Context context, LedgerCalculatorView current)
        {
            LedgerCalculatorView view = new LedgerCalculatorView(matterRef, context);
            return view.ShowDialog() ? view : current;
        }

        #endregion method

        #region Properties
        
        /// <summary>
        /// Calculator
        /// </summary>
        public LedgerCalculatorModel Calculator
        {
            get { return m_Calculator; }
        }

        /// <summary>
        /// Gets the default control
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new LedgerCalculatorControl();
            control.DataContext = this;
            return control;
        }

        #endregion Properties

    }
}
