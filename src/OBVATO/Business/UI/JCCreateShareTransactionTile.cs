using System;
using System.Windows;
using System.Windows.Input;

using System.ServiceModel;
using System.ServiceModel.Channels;


using System.Windows.Controls;
using OBVATO.Core.Types;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.Law.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities.Data;

using OBVATO.Core.BusinessTools;
using OBVATO.Utilities.Logging;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Core.ArchivingTools;

using OBVATO.Core.Users;
using OBVATO.Core.Licensing;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Model pour la creation de transaction de titres
    /// </summary>
    /// 



    public class JCCreateShareTransactionTile : OBVATO.Core.UI.JCCoreView, IJCTileItem, IJCExecutableItem
    {
        #region construction

        public JCCreateShareTransactionTile(ShareOperations operation, CorporationInfo corpo, Context context) :
            base( context)
        {
            this.Operation = operation;
            this.Corpo = corpo;
            
        }

        #endregion construction

        #region public properties

        


        public ICSRHandler CSRHandler { get; set; }

        /// <summary>
        /// Get or set l'operation de l'entreprise
        /// </summary>		
        public ShareOperations Operation { get; set; }

        /// <summary>
        /// Get or set l'entreprise
        /// </summary>		
        public CorporationInfo Corpo { get; set; }

        /// <summary>
        /// Get or set la commande main
        /// </summary>
        public ICommand DoCommand { get; set; }


        ICommand m_MainDoCommand; 
        /// <summary>
        /// Get or set a tileDoCommand null means we use DoCommand
        /// </summary>
        public ICommand MainDoCommand
        {
            get
            {
                // When no separate tile command has been set, the tile falls back to DoCommand, so
                // assigning null restores that fallback.
                return m_MainDoCommand ?? DoCommand;


            }
            set
            {
                m_MainDoCommand = value;
            }
        }


        



        #endregion public properties

        /// <summary>
        /// IJCTileItem content
        /// </summary>
        public FrameworkElement TileControl
        {
            get 
            {
                // A new control is built on every read, so callers should not expect the same
                // instance twice. Any operation not listed here, including ones added later to
                // ShareOperations, gets the note control.
                if (Operation == ShareOperations.Emission)
                {
                    return new JCNewEmissionTileControl();
                }
                else if (Operation == ShareOperations.Transfert)
                {
                    return new JCNewTransfertTileControl();
                }
                else if (Operation == ShareOperations.Conversion)
                {
                    return new JCNewConversionTileControl();
                }
                else if (Operation == ShareOperations.Split)
                {
                    return new JCNewSplitTileControl();
                }
                else if (Operation == ShareOperations.Purchase)
                {
                    return new JCNewPurchaseTileControl();
                }
                else if (Operation == ShareOperations.Consolidation)
                {
                    return new JCNewConsolidationTileControl();
                }
                else if (Operation == ShareOperations.Modification)
                {
                    return new JCNewShareCapitalTileControl();
                }
                else
                {
                    return new JCNewNoteTileControl();
                }
                
               
            }
            // Assignments are ignored; the control always follows Operation.
            set
            {
            }
        }

        /// <summary>
        /// Exécute la batch pour les générations transafert titre
        /// </summary>
        public ICommand ExecuteBatch { get; set; }

        /// <summary>
        /// Exécute la batch pour les générations transafert titre inversed
        /// </summary>
        public ICommand ExecuteBatchInversed { get; set; }

        /// <summary>
        /// Create a new transaction frm the parent operation
        /// </summary>
        /// <returns>True if a transaciton is craeted</returns>
        public bool CreateNewTransaction( ShareOperations? operation, out ShareTransaction newTransaction)
        {

            // The transaction is built from the tile's own Operation, not from the operation
            // argument; that argument is only passed on to the dialog.
            newTransaction = new ShareTransaction(this.Operation, this.Corpo, Context);
            JCShareTransactionModel m_Model = new JCShareTransactionModel(newTransaction, null);
            // The tile's handler is handed to the model so the dialog reuses it instead of
            // creating its own; if CSRHandler was never set, null is passed on.
            m_Model.CSRHandler=CSRHandler; // Necessary to intialize one because we don't want a new one
            // The result is the dialog's outcome; newTransaction is assigned even when this
            // returns false.
            bool result = m_Model.ShowDialog(operation);
            return result;
        }

        /// <summary>
        /// Create a new transaction frm the parent operation
        /// </summary>
        public bool CreateBatchTransaction(ShareOperations? operation)
        {
            // Corpo must be set before this is called, since its Id is read here.
            STMultiTransferView m_View = new STMultiTransferView(Corpo.Id, this.Context);
            return m_View.ShowDialog();

        }

        /// <summary>
        /// Create a new transaction frm the parent operation
        /// </summary>
        public bool CreateBatchInversedTransaction(ShareOperations? operation)
        {
            // Corpo must be set before this is called, since its Id is read here.
            STMultiTransferInversedView m_View = new STMultiTransferInversedView(Corpo.Id, this.Context);
            return m_View.ShowDialog();

        }

       

        
    }
}
