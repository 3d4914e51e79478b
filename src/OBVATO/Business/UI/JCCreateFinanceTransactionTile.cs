/*
 * Tile for creating one kind of finance transaction. TransactionType chooses which tile control is
 * built. The command is assigned from outside, and the base view gets no container manager.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using System.Windows;
using System.Windows.Input;


namespace OBVATO.Business.UI
{
    public class JCCreateFinanceTransactionTile : JCCoreView, IJCTileItem, IJCExecutableItem
    {
        #region Constructors

        /// <summary>
        /// A null container manager is passed to the base, so this tile has no container of its
        /// own.
        /// </summary>
        public JCCreateFinanceTransactionTile(FinanceTransactionMainType transactType, Context context) : base(context, null)
        {
            this.TransactionType = transactType;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Changing this after construction changes which control the next TileControl read
        /// returns.
        /// </summary>
        public FinanceTransactionMainType TransactionType { get; set; }

        #endregion

        #region Commands

        /// <summary>
        /// Provides a command associated to the menu item.
        /// </summary>
        public ICommand DoCommand { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Provides the tile control to be displayed for the item.
        /// </summary>
        public FrameworkElement TileControl
        {
            get
            {
                // The getter builds a new control on every read; a type with no case below, such
                // as one added to the enum later, gets null.
                FrameworkElement tileControl = null;
                // Example: with TransactionType set to Depot, each read returns a new
                // JCDepositTileControl.
                switch (TransactionType)
                {
                    case FinanceTransactionMainType.Facturation:
                        tileControl = new JCFacturationTileControl();
                        break;
                    case FinanceTransactionMainType.Encaissement:
                        tileControl = new JCRecoveryTileControl();
                        break;
                    case FinanceTransactionMainType.Depot:
                        tileControl = new JCDepositTileControl();
                        break;
                    case FinanceTransactionMainType.Comptabilite:
                        tileControl = new JCAccountingTileControl();
                        break;
                    case FinanceTransactionMainType.Fournisseur:
                        tileControl = new JCSupplierTileControl();
                        break;
                    case FinanceTransactionMainType.Fidéicommis:
                        tileControl = new JCTrustTileControl();
                        break;
                    default:
                        break;
                }
                
                return tileControl;
            }

            // Assigned values are discarded; the control always comes from TransactionType.
            set
            {
          
            }
        }

        #endregion
    }
}
