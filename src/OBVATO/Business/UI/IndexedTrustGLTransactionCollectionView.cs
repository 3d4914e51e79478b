/*
 * Shows a virtualized, indexed list of ledger transactions restricted by preset criteria. Opening
 * an entry either closes the container as a selection or opens that transaction's detail. The base
 * view drives construction, and this subclass supplies the preset criteria, the collection type
 * and a trimmed toolbar. Adding items is disabled, and opening requires a selected transaction.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.SQLHelpers;
using OBVATO.Core.DataObjects.SQLHelpers.Cache;
using OBVATO.Core.Filter;
using OBVATO.Core.Filter.SpecializedCriteria;
using OBVATO.Core.UI;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using System.Collections;
using System.Linq;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// IndexedTrustGLTransactionCollectionView is now using <code>VirtualizedIndexedGLTransactionCollection</code> for its <code>Collection</code> property
    /// </summary>
    public class IndexedTrustGLTransactionCollectionView : IndexedGLTransactionCollectionView
    {
        public IndexedTrustGLTransactionCollectionView(ICriteria preCriteria, Context context,
            JCContainerManager containerManager = null, bool closeOnSelect = false) :
            base(preCriteria, context, containerManager, closeOnSelect)
        {
            // Replaces the tag set by the base constructor with this type's own name.
            ModelUniqueTag = nameof(IndexedTrustGLTransactionCollectionView);
        }

        protected override void AppendToPresetCriteria(ICriteria preCriteria)
        {
            // The incoming criteria are passed to BTGL with its flag set to true. The result
            // replaces PresetCriteria rather than being merged into it.
            PresetCriteria = BTGL.GetGLTransactionPresetCriteria(preCriteria, true);
        }

        protected override void BuildToolBar()
        {
            base.BuildToolBar();
            // Removes the first right-hand item that the base toolbar built. This relies on
            // base.BuildToolBar running first and leaving at least one item.
            RightToolbarItems.RemoveAt(0);
        }

        protected override IList CreateCollection(Context context, ICriteria presetCriteria)
        {
            return new VirtualizedIndexedGLTransactionCollection(context, presetCriteria);
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            if (SelectedItems.Any())
            {
                // In picker mode, opening confirms the selection by closing the container with
                // true instead of opening anything.
                if (CloseOnSelect)
                {
                    ContainerManager.CloseContainer(true);
                }
                else
                {
                    var transactionID = GetSelectedId();
                    var transaction = Singleton<GLTransactionCreator>.Instance.Create(transactionID, Context);

                    // Trust deposits and NSF transactions are opened at their source through a
                    // transaction edit view's go-to-source command. Every other type shows the
                    // deposit report.
                    if (transaction.TransType == GLTransactionType.Trust_Deposit || transaction.TransType == GLTransactionType.AR_NSF)
                    {
                        GLTransactionEditView glTransactionEditView = new GLTransactionEditView(new TransactionModel(transaction), Context);
                        glTransactionEditView.GoToSourceCommand.Execute(null);
                    }
                    else
                    {
                        GLDepositModel glDepositModel = new GLDepositModel(transaction);
                        // A transaction with no postings is treated as canceled. An error is shown
                        // and no report opens.
                        if (transaction.Postings.Count == 0)
                        {
                            JCMsgBox.ShowError(ModelStrings.TxtTransactionCanceled, "");
                            return;
                        }
                        //ouvre le rapport du depot
                        JCReportingHelper.Show(new GLDepositReport(Context, transactionID), null);
                    }
                    
                }
            }
        }

        protected override bool CanExecuteOpenItem(object paramter)
        {
            // Open stays disabled until a transaction is selected.
            return GetSelectedTransaction() != null;
        }

        protected override bool CanExecuteAddItem(object parameter)
        {
            return false;
        }
    }
}
