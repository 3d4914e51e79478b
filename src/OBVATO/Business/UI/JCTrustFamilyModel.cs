/*
 * Handles the trust menu: trust deposits and withdrawals, the trust account list and the trust
 * general journal, each opened as a dialog. DoExecuteTransaction parses the command into a
 * FinanceTransactionMenuItem, runs the matching Do method and then always calls the base handler
 * for non-null input. Deposit and withdrawal build a TrustTransaction dated today, create its
 * view, clear its trackers and only then show the dialog. CanShowAccount and CanAdd depend on
 * whether the family has a matter and, for CanAdd, on whether that matter IsAlive now.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Windows;
using System.Linq;
using System.Collections.Generic;

namespace OBVATO.Business.UI
{
    public class JCTrustFamilyModel : JCBaseFamilyModel
    { 
        #region Constructors
        public JCTrustFamilyModel(Context context, FinancialSummaryModel summary, Matter matter = null) : base(context, summary, matter)
        {
            
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Creates a new JCTrustTileControl on each read, bound to this model.
        /// </summary>
        public FrameworkElement Control
        {
            get
            {
                FrameworkElement control = new JCTrustTileControl();
                control.DataContext = this;
                return control;
            }
        }
        /// <summary>
        /// True only for a family built without a matter.
        /// </summary>
        public bool CanShowAccount { get {return m_Matter == null; } }
        /// <summary>
        /// Example: with no matter it is true; with a matter, it is the result of IsAlive at the
        /// current local time.
        /// </summary>
        public bool CanAdd { get { return m_Matter == null || m_Matter.IsAlive(DateTime.Now); } }
        #endregion
        #region Protected Methods
        /// <summary>
        /// Null returns before the base call; other values must parse or Enum.Parse throws.
        /// </summary>
        protected override void DoExecuteTransaction(object parameter)
        {
            if (parameter == null)
            {
                return;
            }
            FinanceTransactionMenuItem selectedItem = (FinanceTransactionMenuItem)Enum.Parse(typeof(FinanceTransactionMenuItem), parameter.ToString());
            switch (selectedItem)
            {
                case FinanceTransactionMenuItem.AvanceRecue:
                    DoTrustDeposit();
                    break;
                case FinanceTransactionMenuItem.AvanceUtilise:
                    DoTrustWithdraw();
                    break;
                case FinanceTransactionMenuItem.FidComptes:
                    DoFideicommisAccount();
                    break;
                case FinanceTransactionMenuItem.JournalGeneralFid:
                    DoFideicommisJournalGeneral();
                    break;
                default:
                    break;
            }
            base.DoExecuteTransaction(parameter);
        }
        #endregion
        #region Private Methods 

        /// <summary>
        /// Loads only GL accounts in the Trust category, the set that DoLedger in the accounting
        /// family leaves out.
        /// </summary>
        private void DoFideicommisAccount()
        {
            GLAccountCollection glAccounts = new GLAccountCollection(Context);
            Criterion criterion = new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category, GLAccountCategory.Trust);
            glAccounts.Load(criterion, 0, 0);
            GLAccountCollectionView glAccountsView = new GLAccountCollectionView(glAccounts, Context, true, true);
            glAccountsView.ShowDialog();
        }
        /// <summary>
        /// Does nothing unless GetClientMatterIdIfNotSet returns true, which this method relies on
        /// before calling MatterIds.First().
        /// </summary>
        private void DoTrustDeposit()
        {
            if (GetClientMatterIdIfNotSet())
            {
                TrustTransaction trust = new TrustTransaction(Context);
                trust.TransType = SubLedgerTransactionType.TrustAdvance;
                trust.TransDate = DateTime.Today;
                trust.MatterRef = Singleton<MatterCreator>.Instance.Create(MatterIds.First(), Context);
                // Takes the first intervenor that holds a client role. The actor is left unset
                // when the matter has no such intervenor.
                var clientIntervenor = BTMatter.GetIntervenorFromMatterBySystemId(trust.MatterRef, IntervenorRoleSystemIds.ClientsRoleIds).FirstOrDefault();
                if (clientIntervenor != null)
                {
                    trust.ActorRef = clientIntervenor.Actor;
                }
                // The view is created before Tracker.Clear runs, the opposite order from the
                // supplier and recovery methods.
                TrustDepositEditView view = new TrustDepositEditView(new TrustDepositModel(trust), Context);
                trust.Tracker.Clear();
                if (trust.GLTransactionRef != null)
                {
                    trust.GLTransactionRef.Tracker.Clear();
                }
            
                view.ShowDialog();
            }
        }

        /// <summary>
        /// Unlike the deposit, no matter prompt is made: the first id is used only when MatterIds
        /// is non-null and non-empty, otherwise MatterId is left unset.
        /// </summary>
        private void DoTrustWithdraw()
        {
            TrustTransaction trust = new TrustTransaction(Context);
            trust.TransType = SubLedgerTransactionType.TrustWithdraw;
            trust.TransDate = DateTime.Today;
            if(MatterIds != null && MatterIds.Length > 0)
            {
                trust.MatterId = MatterIds.First();
            }
            TrustWithdrawModel model = new TrustWithdrawModel(trust);
            TrustWithdrawDetailItemModel detail = model.Details.FirstOrDefault();
            // Example: a first detail with a matter but FeeAllowed and SettlementAllowed both
            // false shows the message and returns with no view built; if either flag is true, or
            // there is no detail or no matter on it, the dialog opens.
            if(detail != null && detail.MatterRef != null && !detail.FeeAllowed && !detail.SettlementAllowed)
            {
                JCMsgBox.ShowInfo("Aucun montant en fidéicommis n'est disponible pour ce dossier", "");
                return;
            }
            TrustWithdrawEditView view = new TrustWithdrawEditView(model, Context);
            trust.Tracker.Clear();
            if (trust.GLTransactionRef != null)
            {
                trust.GLTransactionRef.Tracker.Clear();
            }
            view.ShowDialog();
        }

        /// <summary>
        /// Builds a one-criterion filter and opens the trust journal view on it, titled with
        /// BUIStrings.TrustGeneralBook.
        /// </summary>
        private void DoFideicommisJournalGeneral()
        {
            var criteria = new Criteria();
            IEnumerable<int> generalIds = new int[] { 601, 603, 602 };
            // Restricts the journal to GL transactions whose type is one of the trust types
            // (advance, withdrawal, deposit).
            criteria.Add(new Criterion(IndexedDataEntity.GLTransaction, IndexedGLTransactionAttributes.TransType, generalIds.ToArray(), Criterion.Operators.MemberOf), Criteria.LogicalOperartors.AND);
      
            // InitializeAsync is started before Title is set and before the dialog opens; its
            // result is not awaited here.
            IndexedTrustGLTransactionCollectionView trustGLtransactionsViews = new IndexedTrustGLTransactionCollectionView(criteria, Context, null, false);
            trustGLtransactionsViews.InitializeAsync();
            trustGLtransactionsViews.Title = BUIStrings.TrustGeneralBook;
            trustGLtransactionsViews.ShowDialog();

        }
        #endregion

    }

}
