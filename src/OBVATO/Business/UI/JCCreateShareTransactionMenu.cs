/*
 * Builds and shows a modal tile dialog for choosing which kind of share transaction to create for
 * one corporation, then records the transaction the user completes. The create button is bound to
 * DoCommand, which runs Do. Each call to Do rebuilds eight tiles, one per share operation, and
 * every tile gets the same corporation, Context and CSRHandler. All tile commands write into one
 * local newTransaction that their lambdas capture, and they close the container when creation
 * succeeds. CreatedObject takes that transaction only when ShowModal returns true.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Resources;
using System.Windows.Markup;
using System.Windows.Threading;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using JCBC = OBVATO.Core.BusinessConnect;
using BT = OBVATO.Core.BusinessTools;
using CORP = OBVATO.Core.Corporate.DataObjects;
using CLA = OBVATO.Core.BusinessTools.BTClassification;
using JCCUtil = OBVATO.Utilities;


namespace OBVATO.Business.UI
{
    public class JCCreateShareTransactionMenu : JCCreateMenu
    {
        #region Constructors
        /// <summary>
        /// Stores the corporation that every tile receives later, and enables CanCloseParentWindow
        /// on the container manager before any dialog is opened.
        /// </summary>
        public JCCreateShareTransactionMenu(CORP.CorporationInfo corporation, Context context)
            : base(context)
        {
            this.m_Corporation = corporation;
            this.DoCommand = new RelayCommand(x => Do(x));
            this.ContainerManager.CanCloseParentWindow = true;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Read when Do builds the tiles, so a new value only reaches the tiles built by the next
        /// call to Do.
        /// </summary>
        public ICSRHandler CSRHandler { get; set; }
        
        private CORP.CorporationInfo m_Corporation { get; set; }

        #endregion

        #region Methods

        private void Do(object parameter)
        {
            // Reset first so that a dialog closed without success leaves CreatedObject null
            // instead of holding an earlier result.
            this.CreatedObject = null;
            // One variable captured by every tile lambda below. Because it is passed as an out
            // argument, each CreateNewTransaction call overwrites it, even when the call returns
            // false.
            CORP.ShareTransaction newTransaction = null;
            
            // Cleared so that repeated calls do not pile up duplicate tiles.
            this.TilesViewItems.Clear();

            var emission = new JCCreateShareTransactionTile(CORP.ShareOperations.Emission, m_Corporation, Context) { CSRHandler = CSRHandler };
            // The "as ShareOperations?" cast gives null when the command parameter is not a
            // ShareOperations value. The container is closed only when the tile reports success.
            emission.DoCommand = new RelayCommand(x => { if (emission.CreateNewTransaction(x as CORP.ShareOperations?, out newTransaction)) { this.ContainerManager.CloseContainer(true); } });

            var transfert = new JCCreateShareTransactionTile(CORP.ShareOperations.Transfert, m_Corporation, Context) { CSRHandler = CSRHandler };
            transfert.DoCommand = new RelayCommand(x => { if (transfert.CreateNewTransaction(x as CORP.ShareOperations?, out newTransaction)) { this.ContainerManager.CloseContainer(true); } });
            // The batch and inverse batch commands exist only on the transfer tile. They neither
            // close the container nor touch newTransaction, so they never set CreatedObject.
            transfert.ExecuteBatch = new RelayCommand(x => { transfert.CreateBatchTransaction(x as CORP.ShareOperations?); });
            transfert.ExecuteBatchInversed = new RelayCommand(x => { transfert.CreateBatchInversedTransaction(x as CORP.ShareOperations?); });

            var conversion = new JCCreateShareTransactionTile(CORP.ShareOperations.Conversion, m_Corporation, Context) { CSRHandler = CSRHandler };
            conversion.DoCommand = new RelayCommand(x => { if (conversion.CreateNewTransaction(x as CORP.ShareOperations?, out newTransaction)) { this.ContainerManager.CloseContainer(true); } });

            var split = new JCCreateShareTransactionTile(CORP.ShareOperations.Split, m_Corporation, Context) { CSRHandler = CSRHandler };
            split.DoCommand = new RelayCommand(x => { if (split.CreateNewTransaction(x as CORP.ShareOperations?, out newTransaction)) { this.ContainerManager.CloseContainer(true); } });

            var purchase = new JCCreateShareTransactionTile(CORP.ShareOperations.Purchase, m_Corporation, Context) { CSRHandler = CSRHandler };
            purchase.DoCommand = new RelayCommand(x => { if (purchase.CreateNewTransaction(x as CORP.ShareOperations?, out newTransaction)) { this.ContainerManager.CloseContainer(true); } });

            var consolidation = new JCCreateShareTransactionTile(CORP.ShareOperations.Consolidation, m_Corporation, Context) { CSRHandler = CSRHandler };
            consolidation.DoCommand = new RelayCommand(x => { if (consolidation.CreateNewTransaction(x as CORP.ShareOperations?, out newTransaction)) { this.ContainerManager.CloseContainer(true); } });

            // The share capital tile is built with the Modification operation.
            var shareCapital = new JCCreateShareTransactionTile(CORP.ShareOperations.Modification, m_Corporation, Context) { CSRHandler = CSRHandler };
            shareCapital.DoCommand = new RelayCommand(x => { if (shareCapital.CreateNewTransaction(x as CORP.ShareOperations?, out newTransaction)) { this.ContainerManager.CloseContainer(true); } });

            var note = new JCCreateShareTransactionTile(CORP.ShareOperations.Note, m_Corporation, Context) { CSRHandler = CSRHandler };
            note.DoCommand = new RelayCommand(x => { if (note.CreateNewTransaction(x as CORP.ShareOperations?, out newTransaction)) { this.ContainerManager.CloseContainer(true); } });
            
            // Add tiles.
            this.TilesViewItems.Add(emission);
            // The order of these Add calls is the order in which the tiles are listed.
            this.TilesViewItems.Add(transfert);
            this.TilesViewItems.Add(conversion);
            this.TilesViewItems.Add(split);
            this.TilesViewItems.Add(purchase);
            this.TilesViewItems.Add(consolidation);
            this.TilesViewItems.Add(shareCapital);
            this.TilesViewItems.Add(note);

            // CreatedObject is assigned only after ShowModal returns, using whatever the last tile
            // command wrote into newTransaction.
            if (ContainerManager.ShowModal(new JCDialog(), UIStrings.ShareTransactionNewTransaction, ControlView, this))
                this.CreatedObject = newTransaction;
        }

        /// <summary>
        /// The binding has no Source, so DoCommand is resolved against the button's DataContext.
        /// </summary>
        protected override FrameworkElement GetCreateButtonControl()
        {
            FrameworkElement c = new JCButton();
            c.ToolTip = UIStrings.ToolTipCreateShareTransaction;
            c.SetBinding(JCButton.CommandProperty, new Binding("DoCommand"));
            c.Style = JCCoreControl.ResourceDictionary["AddButton"] as Style;
            return c;
        }

        /// <summary>
        /// The tiles control gets this menu as its DataContext, and this menu holds the tiles in
        /// TilesViewItems.
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            return new JCTemplateTilesControl { DataContext = this };
        }

        #endregion
    }
}
