/*
 * Builds a modal tile menu for starting finance transactions and sends each chosen tile to a
 * dialog that creates or browses one kind of ledger record. The constructor turns a bitmask of
 * main types into one flag per section. Do rebuilds the tiles from those flags and the user's
 * permissions, then shows the menu, whose control is bound to this object. A tile command passes a
 * menu item to ExecuteTransactionMenuItem, which runs one Do* action and then closes the
 * container. Most actions first fill m_MatterIds through one of three helpers, which prompt for
 * matters when none were supplied; many actions then store their outcome in CreatedObject.
 */
using System;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System.Linq;
using System.Windows;
using OBVATO.Business.UI.Model.Ledger;
using OBVATO.Business.UI.Views.Ledger;

namespace OBVATO.Business.UI
{
    /// <summary>Menu to create finance transactions.</summary>
    public class JCCreateFinanceTransactionMenu : JCCreateMenu
    {
        /// <summary>
        /// There is one flag per tile section. Each is set from the constructor's type bitmask and
        /// read by Do, which also requires a permission before it adds that section's tile.
        /// </summary>
        private bool m_FacturationSectionAvailable;
        private bool m_RecoverySectionAvailable;
        private bool m_DepositSectionAvailable;
        private bool m_TrustSectionAvailable;
        private bool m_SupplierSectionAvailable;
        private bool m_AccountingSectionAvailable;
        /// <summary>
        /// Cache for SupplierMatterTypeClassificationId. Null means not yet fetched, so a lookup
        /// that returns null is repeated on every read.
        /// </summary>
        private int? m_SupplierMatterTypeClassificationId;

        /// <summary>
        /// True when the constructor received at least one matter id. Those ids then survive each
        /// call to Do instead of being cleared.
        /// </summary>
        private bool m_IsFromMatter;
        /// <summary>
        /// Matter ids the actions work on, either preset by the constructor or filled by the
        /// Get*IfNotSet helpers. Actions that need a single matter read only the first element.
        /// </summary>
        private int[] m_MatterIds { get; set; }

        public JCCreateFinanceTransactionMenu(int[] matterIds, FinanceTransactionMainType type, Context context)
            : base(context)
        {
            m_MatterIds = matterIds;

            // Example: null or an empty array gives false, so Do clears m_MatterIds and every
            // matter-based action prompts; an array holding 42 gives true and no prompt happens.
            m_IsFromMatter = m_MatterIds != null && m_MatterIds.Length > 0;

            // DoCommand opens the menu; Do ignores the command parameter.
            DoCommand = new RelayCommand(x => Do(x));

            ContainerManager.CanCloseParentWindow = true;
            // Each flag is tested on its own with HasFlag, so a combined value such as Facturation
            // | Depot enables both sections. A flag set here can still be changed through the
            // bindings before Do runs.
            m_FacturationSectionAvailable = type.HasFlag(FinanceTransactionMainType.Facturation);
            m_RecoverySectionAvailable = type.HasFlag(FinanceTransactionMainType.Encaissement);
            m_DepositSectionAvailable = type.HasFlag(FinanceTransactionMainType.Depot);
            m_TrustSectionAvailable = type.HasFlag(FinanceTransactionMainType.Fidéicommis);
            m_SupplierSectionAvailable = type.HasFlag(FinanceTransactionMainType.Fournisseur);
            m_AccountingSectionAvailable = type.HasFlag(FinanceTransactionMainType.Comptabilite);
        }

        #region Bindings

        /// <summary>
        /// The section switches are exposed for binding. A new value only matters the next time Do
        /// rebuilds the tiles, because the setter stores it and does nothing else.
        /// </summary>
        public bool FacturationSectionAvailable
        {
            get { return m_FacturationSectionAvailable; }
            set
            {
                if (m_FacturationSectionAvailable != value)
                {
                    m_FacturationSectionAvailable = value;
                }
            }
        }

        public bool RecoverySectionAvailable
        {
            get { return m_RecoverySectionAvailable; }
            set
            {
                if (m_RecoverySectionAvailable != value)
                {
                    m_RecoverySectionAvailable = value;
                }
            }
        }

        public bool DepositSectionAvailable
        {
            get { return m_DepositSectionAvailable; }
            set
            {
                if (m_DepositSectionAvailable != value)
                {
                    m_DepositSectionAvailable = value;
                }
            }
        }

        public bool TrustSectionAvailable
        {
            get { return m_TrustSectionAvailable; }
            set
            {
                if (m_TrustSectionAvailable != value)
                {
                    m_TrustSectionAvailable = value;
                }
            }
        }

        public bool SupplierSectionAvailable
        {
            get { return m_SupplierSectionAvailable; }
            set
            {
                if (m_SupplierSectionAvailable != value)
                {
                    m_SupplierSectionAvailable = value;
                }
            }
        }

        public bool AccountingSectionAvailable
        {
            get { return m_AccountingSectionAvailable; }
            set
            {
                if (m_AccountingSectionAvailable != value)
                {
                    m_AccountingSectionAvailable = value;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the menu on each call. It resets the previous result and tiles, adds one tile
        /// for each section that is both enabled and permitted, and then shows the modal menu.
        /// TilesViewItems receives the tiles in this order, which differs from the flag order in
        /// the constructor: accounting comes before deposit.
        /// </summary>
        private void Do(object parameter)
        {
            // Cleared first so that a caller reading CreatedObject after this run never sees an
            // object from an earlier run when the user cancels or picks an action that stores
            // nothing.
            CreatedObject = null;
            TilesViewItems.Clear();
            // Matters picked in an earlier run are dropped, so only preset matters carry over.
            if (!m_IsFromMatter)
            {
                m_MatterIds = null;
            }

            // Facturation
            if (FacturationSectionAvailable && PermissionManager.Instance.HasAccess(-1334, 1, Context))
            {
                var pfacturation = new JCCreateFinanceTransactionTile(FinanceTransactionMainType.Facturation, Context);
                // Every tile shares the same handler. The command parameter is cast with 'as', so
                // anything that is not a FinanceTransactionMenuItem arrives as null and is
                // ignored.
                pfacturation.DoCommand = new RelayCommand(x => ExecuteTransactionMenuItem(x as FinanceTransactionMenuItem?));
                TilesViewItems.Add(pfacturation);
            }

            // Recouvrement
            if (RecoverySectionAvailable && PermissionManager.Instance.HasAccess(-1335, 1, Context))
            {
                var precouvrement = new JCCreateFinanceTransactionTile(FinanceTransactionMainType.Encaissement, Context);
                precouvrement.DoCommand = new RelayCommand(x => ExecuteTransactionMenuItem(x as FinanceTransactionMenuItem?));
                TilesViewItems.Add(precouvrement);
            }

            // Comptabilité
            if (AccountingSectionAvailable && PermissionManager.Instance.HasAccess(-1337, 1, Context))
            {
                var paccounting = new JCCreateFinanceTransactionTile(FinanceTransactionMainType.Comptabilite, Context);
                paccounting.DoCommand = new RelayCommand(x => ExecuteTransactionMenuItem(x as FinanceTransactionMenuItem?));
                TilesViewItems.Add(paccounting);
            }

            // Dépôt
            if (DepositSectionAvailable && PermissionManager.Instance.HasAccess(-1336, 1, Context))
            {
                var pdeposit = new JCCreateFinanceTransactionTile(FinanceTransactionMainType.Depot, Context);
                pdeposit.DoCommand = new RelayCommand(x => ExecuteTransactionMenuItem(x as FinanceTransactionMenuItem?));
                TilesViewItems.Add(pdeposit);
            }

            // Fidéicommis
            if (TrustSectionAvailable && PermissionManager.Instance.HasAccess(-1339, 1, Context))
            {
                var ptrust = new JCCreateFinanceTransactionTile(FinanceTransactionMainType.Fidéicommis, Context);
                ptrust.DoCommand = new RelayCommand(x => ExecuteTransactionMenuItem(x as FinanceTransactionMenuItem?));
                TilesViewItems.Add(ptrust);
            }

            // Fournisseur
            if (SupplierSectionAvailable && PermissionManager.Instance.HasAccess(-1338, 1, Context))
            {
                var psupplier = new JCCreateFinanceTransactionTile(FinanceTransactionMainType.Fournisseur, Context);
                psupplier.DoCommand = new RelayCommand(x => ExecuteTransactionMenuItem(x as FinanceTransactionMenuItem?));
                TilesViewItems.Add(psupplier);
            }

            // Shows ControlView in a modal dialog with this object as its model and a fixed
            // caption as the title.
            ContainerManager.ShowModal(new JCDialog(), "Nouvelle transaction financière", ControlView, this);
        }

        /// <summary>
        /// Gives the tile control this menu as its DataContext, so its bindings can reach
        /// TilesViewItems and the tiles that Do builds.
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            var tilesControl = new JCTemplateTilesControl
            {
                DataContext = this
            };
            return tilesControl;
        }

        /// <summary>Executes the transaction menu item.</summary>
        private void ExecuteTransactionMenuItem(FinanceTransactionMenuItem? type)
        {
            // A null item returns before CloseContainer, so the menu stays open. This happens when
            // the tile's parameter was missing or of another type.
            if (!type.HasValue)
            {
                return;
            }
            if (type.HasValue)
            {
                // Each item maps to one action. The two purchase items share DoSupplierPurchase
                // and differ only in its purchaseAndPayment argument. Any item not listed falls
                // through to the default warning.
                switch (type.Value)
                {
                        case FinanceTransactionMenuItem.Facture:
                            DoFacture();
                            break;
                        case FinanceTransactionMenuItem.CancelWIP:
                            DoCancelWIP();
                            break;
                        case FinanceTransactionMenuItem.PaiementClient:
                            DoClientPaiement();
                            break;
                        case FinanceTransactionMenuItem.GrandLivre:
                            DoLedger();
                            break;
                        case FinanceTransactionMenuItem.JournalGeneral:
                            DoGeneralBook();
                            break;
                        case FinanceTransactionMenuItem.Conciliation:
                            DoConciliation();
                            break;
                        case FinanceTransactionMenuItem.BordereauDepot:
                            DoDeposit();
                            break;
                        case FinanceTransactionMenuItem.AvanceRecue:
                            DoTrustDeposit();
                            break;
                        case FinanceTransactionMenuItem.AvanceUtilise:
                            DoTrustWithdraw();
                            break;
                        case FinanceTransactionMenuItem.FidComptes:
                            DoFideicommisAccount();
                            break;
                        case FinanceTransactionMenuItem.FournisseurAchat:
                            DoSupplierPurchase();
                            break;
                        case FinanceTransactionMenuItem.FournisseurAchatLater:
                            DoSupplierPurchase(false);
                            break;
                        case FinanceTransactionMenuItem.FournisseurDebours:
                            DoSupplierPayment();
                            break;
                        case FinanceTransactionMenuItem.EtatsComptes:
                            DoAccountStatement();
                            break;
                        case FinanceTransactionMenuItem.RadiationMauvaiseCreances:
                            DoRadiation();
                            break;
                        case FinanceTransactionMenuItem.ProvisionMauvaiseCreances:
                            DoProvision();
                            break;
                        case FinanceTransactionMenuItem.FacturationProvisoire:
                            DoFactureProvisoire();
                            break;
                        case FinanceTransactionMenuItem.NoteCredit:
                            DoCreditNote();
                            break;
                        case FinanceTransactionMenuItem.RemboursementClient:
                            DoClientRefund();
                            break;
                        case FinanceTransactionMenuItem.ChequeSansProvision:
                            DoNSFCheck();
                            break;
                        case FinanceTransactionMenuItem.Interets:
                            DoInterestInvoice();
                            break;
                        case FinanceTransactionMenuItem.ClientInvoiceAccounting:
                            DoClientInvoiceAccounting();
                            break;
                        case FinanceTransactionMenuItem.RapportRemiseTaxes:
                            DoTaxRebate();
                            break;
                        default:
                            DoUnimplementFunctionnality();
                            break;

                }
            }

            // Reached after every handled item, whether its dialog was confirmed, cancelled, or
            // never opened because no matter was chosen. Once a non-null item is picked, the menu
            // always closes.
            ContainerManager.CloseContainer(true);
        }

        /// <summary>
        /// Opens the invoice wizard over all resolved matters. CreatedObject takes whatever the
        /// wizard's ShowDialog returns.
        /// </summary>
        private void DoFacture()
        {
            if (GetMultipleMatterIdsIfNotSet())
            {
                var window = new ClientInvoiceWizardView(Context, m_MatterIds);
                CreatedObject = window.ShowDialog();
            }
        }

        /// <summary>
        /// Uses the same wizard as DoFacture, opened with its last argument set to true for this
        /// item.
        /// </summary>
        private void DoCancelWIP()
        {
            if (GetMultipleMatterIdsIfNotSet())
            {
                var window = new ClientInvoiceWizardView(Context, m_MatterIds, null, true);
                CreatedObject = window.ShowDialog();
            }
        }

        /// <summary>
        /// Builds an unsaved client payment for the resolved matter. It is kept as CreatedObject
        /// only when the view returns true.
        /// </summary>
        private void DoClientPaiement()
        {
            if (GetClientMatterIdIfNotSet())
            {
                var transaction = new ClientTransaction(Context);
                var matters = new MatterCollection(Context);
                // Loads the matters whose ids are in m_MatterIds. The first one becomes MatterRef,
                // which is null if none loads, and the whole set is passed to the view.
                matters.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, m_MatterIds,
                                           Criterion.Operators.InArray));
                transaction.MatterRef = matters.FirstOrDefault();
                transaction.TransType = SubLedgerTransactionType.Payment;
                // The clear comes after all default assignments. An assignment moved below this
                // line would be applied after the clear instead of before it.
                transaction.Tracker.Clear();

                var view = new ClientPaymentEditView(new ClientPaymentModel(transaction), matters.ToArray(), false, Context);

                if (view.ShowDialog())
                {
                    CreatedObject = transaction;
                }
            }
        }

        /// <summary>
        /// Lists every GL account outside the Equity category; DoFideicommisAccount shows the rest.
        /// Nothing is stored in CreatedObject.
        /// </summary>
        private void DoLedger()
        {
            var list = new GLAccountCollection(Context);
            var criteria = new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category,
                                     GLAccountCategory.Equity, Criterion.Operators.Different);
            list.Load(criteria);

            GLAccountCollectionView view = new GLAccountCollectionView(list, Context);
            view.ShowDialog();
        }

        /// <summary>
        /// Lists only Equity-category accounts, using the same view as DoLedger but with its extra
        /// flag set to true.
        /// </summary>
        private void DoFideicommisAccount()
        {
            var list = new GLAccountCollection(Context);
            var criteria = new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Category,
                                     GLAccountCategory.Equity, Criterion.Operators.Equal);
            list.Load(criteria);

            GLAccountCollectionView view = new GLAccountCollectionView(list, Context, true);
            view.ShowDialog();
        }

        /// <summary>
        /// Loads the conciliations with no criteria and opens them for browsing; no result is kept.
        /// </summary>
        private void DoConciliation()
        {
            GLConciliationCollection list = new GLConciliationCollection(Context);
            list.Load();
            GLConciliationCollectionView view = new GLConciliationCollectionView(list, Context);
            view.ShowDialog();
        }

        /// <summary>
        /// Opens the journal view with a null first argument. No matter or record is needed, and
        /// nothing is stored.
        /// </summary>
        private void DoGeneralBook()
        {
            IndexedGLTransactionCollectionView view = new IndexedGLTransactionCollectionView(null, Context);
            view.InitializeAsync();
            view.ShowDialog();
        }

        /// <summary>
        /// Deposit slips need no matter. The transaction is a GL deposit dated today, and it
        /// becomes CreatedObject only when the view returns true.
        /// </summary>
        private void DoDeposit()
        {
            var transaction = new GLTransaction(Context);
            transaction.TransType = GLTransactionType.GL_Deposit;
            transaction.TransDate = DateTime.Today;
            transaction.Tracker.Clear();

            var view = new GLDepositView(new GLDepositModel(transaction), Context);
            if (view.ShowDialog())
            {
                CreatedObject = transaction;
            }
        }

        /// <summary>
        /// Needs one client matter. It fills in the type, today's date, the matter and the matter's
        /// client before it opens the advance view.
        /// </summary>
        private void DoTrustDeposit()
        {
            if (GetClientMatterIdIfNotSet())
            {
                var transaction = new TrustTransaction(Context);
                transaction.TransType = SubLedgerTransactionType.TrustAdvance;
                transaction.TransDate = DateTime.Today;
                // MatterRef is built from the first id only. When m_MatterIds holds several ids,
                // the rest are ignored.
                transaction.MatterRef = MatterCreator.Instance.Create(m_MatterIds.First(), Context);
                // This takes the first client intervenor. A matter with no client intervenor shows
                // a warning and opens nothing. If there are several, the first one is used.
                var intervenors = BTMatter.GetIntervenorFromMatterBySystemId(transaction.MatterRef, IntervenorRoleSystemIds.ClientsRoleIds);
                if (intervenors.Count == 0)
                {
                    JCMsgBox.ShowWarning("Aucun client n'est associé à ce dossier.");
                    return;
                }
                transaction.ActorRef = intervenors.First().Actor;
                transaction.Tracker.Clear();

                var view = new TrustDepositEditView(new TrustDepositModel(transaction), Context);
                if (view.ShowDialog())
                {
                    CreatedObject = transaction;
                }
            }
        }

        /// <summary>
        /// Unlike an advance, a withdrawal asks for no matter and starts with no matter or client
        /// set on the transaction.
        /// </summary>
        private void DoTrustWithdraw()
        {
            var transaction = new TrustTransaction(Context);
            transaction.TransType = SubLedgerTransactionType.TrustWithdraw;
            transaction.TransDate = DateTime.Today;
            transaction.Tracker.Clear();

            var view = new TrustWithdrawEditView(new TrustWithdrawModel(transaction), Context);
            if (view.ShowDialog())
            {
                CreatedObject = transaction;
            }
        }

        /// <summary>
        /// purchaseAndPayment is true by default, which is the FournisseurAchat item, and false for
        /// FournisseurAchatLater. The same value goes both to BTLedgerSupplier and to the model.
        /// The dialog result is not kept, so CreatedObject stays null.
        /// </summary>
        private void DoSupplierPurchase(bool purchaseAndPayment = true)
        {
            if (GetSupplierMatterIdIfNotSet())
            {
                var transaction = BTLedgerSupplier.CreatePurchaseTransaction(
                    MatterCreator.Instance.Create(m_MatterIds.First(), Context), purchaseAndPayment);
                transaction.Tracker.Clear();

                var view = new SupplierPurchaseView(new SupplierPurchaseModel(transaction, purchaseAndPayment), Context);
                view.ShowDialog();
            }
        }

        /// <summary>
        /// Builds a supplier payment for the first resolved supplier matter. As with the purchase,
        /// the result is not stored.
        /// </summary>
        private void DoSupplierPayment()
        {
            if (GetSupplierMatterIdIfNotSet())
            {
                var transaction = BTLedgerSupplier.CreatePaymentTransaction(
                    MatterCreator.Instance.Create(m_MatterIds.First(), Context));
                transaction.Tracker.Clear();

                var view = new SupplierPaymentEditView(new SupplierPaymentModel(transaction), Context);
                view.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the statement wizard over all resolved matters; its ShowDialog result becomes
        /// CreatedObject.
        /// </summary>
        private void DoAccountStatement()
        {
            if (GetMultipleMatterIdsIfNotSet())
            {
                var window = new AccountStatementWizardView(Context, m_MatterIds);
                CreatedObject = window.ShowDialog();
            }
        }

        /// <summary>
        /// Builds a radiation entry with the same steps as a client payment, with type Radiation
        /// and its own view.
        /// </summary>
        private void DoRadiation()
        {
            if (GetClientMatterIdIfNotSet())
            {
                var transaction = new ClientTransaction(Context);
                var matters = new MatterCollection(Context);
                matters.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, m_MatterIds,
                                           Criterion.Operators.InArray));
                transaction.MatterRef = matters.FirstOrDefault();
                transaction.TransType = SubLedgerTransactionType.Radiation;
                transaction.Tracker.Clear();

                var view = new ClientRadiationEditView(new ClientRadiationModel(transaction), matters.ToArray(), false,
                                                       Context);
                if (view.ShowDialog())
                {
                    CreatedObject = transaction;
                }
            }
        }

        /// <summary>
        /// Builds a provision entry with the same steps as DoRadiation, using type Provision.
        /// </summary>
        private void DoProvision()
        {
            if (GetClientMatterIdIfNotSet())
            {
                var transaction = new ClientTransaction(Context);
                var matters = new MatterCollection(Context);
                matters.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, m_MatterIds,
                                           Criterion.Operators.InArray));
                transaction.MatterRef = matters.FirstOrDefault();
                transaction.TransType = SubLedgerTransactionType.Provision;
                transaction.Tracker.Clear();

                var view = new ProvisionEditView(new OBVATO.Business.Model.ProvisionModel(transaction), matters.ToArray(), false,
                                                 Context);
                if (view.ShowDialog())
                {
                    CreatedObject = transaction;
                }
            }
        }

        /// <summary>
        /// Opens the provisional invoice wizard; it uses the same matter rules and result handling
        /// as DoFacture.
        /// </summary>
        private void DoFactureProvisoire()
        {
            if (GetMultipleMatterIdsIfNotSet())
            {
                var window = new ClientProvisionalInvoiceWizardView(Context, m_MatterIds);
                CreatedObject = window.ShowDialog();
            }
        }

        /// <summary>
        /// Builds a credit note the way a payment is built, but also sets TransMode Later before
        /// the tracker is cleared.
        /// </summary>
        private void DoCreditNote()
        {
            if (GetClientMatterIdIfNotSet())
            {
                var transaction = new ClientTransaction(Context);
                var matters = new MatterCollection(Context);
                matters.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, m_MatterIds,
                                           Criterion.Operators.InArray));
                transaction.MatterRef = matters.FirstOrDefault();
                transaction.TransType = SubLedgerTransactionType.Credit;
                transaction.TransMode = SubLedgerTransactionMode.Later;
                transaction.Tracker.Clear();

                var view = new ClientCreditNoteEditView(new ClientCreditNoteModel(transaction), matters.ToArray(), false,
                                                        Context);
                if (view.ShowDialog())
                {
                    CreatedObject = transaction;
                }
            }
        }

        /// <summary>
        /// Builds a refund entry with the same steps as a payment, using type Refund.
        /// </summary>
        private void DoClientRefund()
        {
            if (GetClientMatterIdIfNotSet())
            {
                var transaction = new ClientTransaction(Context);
                var matters = new MatterCollection(Context);
                matters.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, m_MatterIds,
                                           Criterion.Operators.InArray));
                transaction.MatterRef = matters.FirstOrDefault();
                transaction.TransType = SubLedgerTransactionType.Refund;
                transaction.Tracker.Clear();

                var view = new ClientRefundEditView(new ClientRefundModel(transaction), matters.ToArray(), false,
                                                    Context);
                if (view.ShowDialog())
                {
                    CreatedObject = transaction;
                }
            }
        }

        /// <summary>
        /// Opens the NSF view only when the matter has exactly one client intervenor. With zero or
        /// several, the method returns without a message. DoTrustDeposit differs: it warns on zero
        /// and takes the first of several.
        /// </summary>
        private void DoNSFCheck()
        {
            if (GetClientMatterIdIfNotSet())
            {
                var transaction = new ClientTransaction(Context);
                // Uses only the first id, and builds the matter directly instead of loading it
                // through MatterCollection.
                transaction.MatterRef = MatterCreator.Instance.Create(m_MatterIds.First(), Context);

                var intervenors = BTMatter.GetIntervenorFromMatterBySystemId(transaction.MatterRef, IntervenorRoleSystemIds.ClientsRoleIds);
                if (intervenors.Count == 1)
                {
                    transaction.ActorRef = intervenors.First().Actor;
                    transaction.TransType = SubLedgerTransactionType.NSF;
                    transaction.Tracker.Clear();

                    var view = new NSFCheckView(new NSFCheckModel(transaction), Context);
                    view.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Follows the same one-client rule as DoNSFCheck, but finds the matter by loading it
        /// through MatterCollection. Nothing is stored in CreatedObject.
        /// </summary>
        private void DoInterestInvoice()
        {
            if (GetClientMatterIdIfNotSet())
            {
                var transaction = new ClientTransaction(Context);
                var matters = new MatterCollection(Context);
                matters.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, m_MatterIds,
                                           Criterion.Operators.InArray));
                transaction.MatterRef = matters.FirstOrDefault();

                var intervenors = BTMatter.GetIntervenorFromMatterBySystemId(transaction.MatterRef, IntervenorRoleSystemIds.ClientsRoleIds);
                if (intervenors.Count == 1)
                {
                    transaction.ActorRef = intervenors.First().Actor;
                    transaction.TransType = SubLedgerTransactionType.Interest;
                    transaction.Tracker.Clear();

                    var view = new InterestInvoiceEditView(new InterestInvoiceModel(transaction), false, Context);
                    // Sets this flag on the view's own container, matching what the constructor
                    // sets on this menu's container.
                    view.ContainerManager.CanCloseParentWindow = true;
                    view.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Builds a client invoice accounting entry with TransMode Later. The dialog result is not
        /// stored in CreatedObject.
        /// </summary>
        private void DoClientInvoiceAccounting()
        {
            if (GetClientMatterIdIfNotSet())
            {
                var transaction = new ClientTransaction(Context);
                var matters = new MatterCollection(Context);
                matters.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, m_MatterIds,
                                           Criterion.Operators.InArray));
                transaction.MatterRef = matters.FirstOrDefault();
                transaction.TransType = SubLedgerTransactionType.InvoiceAccounting;
                transaction.TransMode = SubLedgerTransactionMode.Later;
                transaction.Tracker.Clear();

                var view = new ClientInvoiceAccountingView(new ClientInvoiceAccountingModel(transaction), false, Context);
                view.ShowDialog();
            }
        }

        /// <summary>
        /// The tax rebate wizard needs no matter and stores no result.
        /// </summary>
        private void DoTaxRebate()
        {
            var window = new TaxRebateWizardView(Context);
            window.ShowDialog();
        }

        /// <summary>
        /// Fallback for items the switch does not list: it shows a warning and creates no
        /// transaction.
        /// </summary>
        private void DoUnimplementFunctionnality()
        {
            JCMsgBox.ShowWarning("Functionality to implement"); 
        }

        /// <summary>
        /// Used by the wizards that accept several matters. Preset ids of any count are kept;
        /// otherwise the user picks matters outside the supplier classification. It returns true
        /// only when at least one id results, so a cancelled pick leaves the action unopened.
        /// Example: preset ids 3 and 7 return true with no prompt.
        /// </summary>
        private bool GetMultipleMatterIdsIfNotSet()
        {
            if (m_MatterIds == null || m_MatterIds.Length == 0)
            {
                var matters = MatterHelper.SelectMatters(Context, new Criterion(IndexedDataEntity.Matter,
                                                    IndexedMatterAttributes.MatterTypeClassificationId, SupplierMatterTypeClassificationId,Criterion.Operators.Different));

                if (matters != null)
                {
                    m_MatterIds = matters.Select(x => x.Id).ToArray();
                }
            }

            return m_MatterIds != null && m_MatterIds.Length > 0;
        }

        /// <summary>
        /// Looks up the supplier classification id once through BTMatter and caches it. The three
        /// helpers use it to separate supplier matters, using Equal, from client matters, using
        /// Different.
        /// </summary>
        public int? SupplierMatterTypeClassificationId
        {
            get
            {
                if (!m_SupplierMatterTypeClassificationId.HasValue)
                {
                    m_SupplierMatterTypeClassificationId = BTMatter.GetSupplierTypeId(Context);
                }

                return m_SupplierMatterTypeClassificationId;
            }
        }

        /// <summary>Gets the supplier identifier if not set.</summary>
        protected bool GetSupplierMatterIdIfNotSet()
        {
            // Exactly one id is accepted as it is. Null, empty or several ids lead to a
            // single-matter prompt limited to the supplier classification.
            if (m_MatterIds != null && m_MatterIds.Length == 1)
            {
                return true;
            }

            var matter = MatterHelper.SelectMatter(Context, new Criterion(IndexedDataEntity.Matter,
                                                    IndexedMatterAttributes.MatterTypeClassificationId, SupplierMatterTypeClassificationId,Criterion.Operators.Equal));

            // A cancelled prompt leaves m_MatterIds unchanged, so the result depends on what it
            // already held. Null or empty gives false, while several preset ids give true and the
            // callers then take the first one.
            if (matter != null)
            {
                m_MatterIds = new[] { matter.Id };
            }

            return m_MatterIds != null && m_MatterIds.Length > 0;
        }

        /// <summary>Gets the client identifier if not set.</summary>
        protected bool GetClientMatterIdIfNotSet()
        {
            // Uses the same one-id rule as GetSupplierMatterIdIfNotSet, but this prompt excludes
            // supplier matters.
            if (m_MatterIds != null && m_MatterIds.Length == 1)
            {
                return true;
            }

            var matter = MatterHelper.SelectMatter(Context, new Criterion(IndexedDataEntity.Matter,
                                                    IndexedMatterAttributes.MatterTypeClassificationId, SupplierMatterTypeClassificationId,Criterion.Operators.Different));

            if (matter != null)
            {
                // When the chosen matter's parent has MatterTypeSystemId 20, the warning is shown
                // and the parent's id replaces the child's, so the action goes ahead on the
                // parent. Example: picking child 15 whose parent 9 has that type yields an array
                // holding 9.
                if (matter.Parent != null && matter.Parent.MatterTypeSystemId == 20)
                {
                    JCMsgBox.ShowWarning(ModelStrings.CantDoInvoiceInGeneralInvoiceChildrenMatter);
                    m_MatterIds = new[] { matter.ParentId };
                }
                else
                {
                    m_MatterIds = new[] { matter.Id };
                }
            }

            // As in the supplier helper, a cancelled prompt keeps the earlier ids, and the result
            // is true whenever any id remains.
            return m_MatterIds != null && m_MatterIds.Length > 0;
        }

        #endregion
    }
}
