/*
 * Puts keyboard focus on the matter selection input once the header has loaded, but only when the
 * FocusMatterInput flag is set. The constructor hooks the Loaded handler. That handler starts a
 * short-lived thread whose only job is to queue the Focus call on the input's dispatcher at Input
 * priority, so the focus itself still happens on the UI thread.
 */
using Infragistics.Collections;
using Infragistics.Controls.Grids;
using OBVATO.Core.DataCollection;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Threading;
using System.Windows;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Header d'un summary
    /// </summary>
    public partial class FinancialSummaryHeaderControl : JCCoreControl
    {
        #region Dependency Properties
        // whether the matter input gets the focus when the control is loaded
        public static readonly DependencyProperty FocusMatterInputProperty =
        DependencyProperty.Register("FocusMatterInput", typeof(bool), typeof(JCCoreControl),
            new FrameworkPropertyMetadata() { });
        #endregion
        #region Properties
        public bool FocusMatterInput
        {
            get { return (bool)GetValue(FocusMatterInputProperty); }
            set { SetValue(FocusMatterInputProperty, value); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructeur
        /// </summary>
        public FinancialSummaryHeaderControl()
        {
            InitializeComponent();
            Loaded += FinancialSummaryHeaderControl_Loaded;
        }

        /// <summary>
        /// Control Loaded
        /// </summary>
        private void FinancialSummaryHeaderControl_Loaded(object sender, RoutedEventArgs e)
        {


            // The flag has no explicit default and so is false, which means a host must set it to
            // true for any focusing to happen.
            if (this.FocusMatterInput)
            {
                Thread t = new Thread(() =>
                {
                    // BeginInvoke returns at once, so the worker thread ends right after queueing.
                    // Focus runs later on the UI thread, after queued work of higher priority than
                    // Input.
                    PART_MatterSelection.Dispatcher.BeginInvoke(
                        new Action(() => { this.PART_MatterSelection.Focus(); }),
                        System.Windows.Threading.DispatcherPriority.Input);
                });
                t.Start();
            }
        }
        #endregion
    }
}
