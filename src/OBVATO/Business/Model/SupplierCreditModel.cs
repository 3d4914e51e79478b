/*
 * Models a supplier credit, which is a return on a supplier invoice, with or without a refund
 * payment, on top of a SupplierTransaction and its linked GLTransaction. The user edits credit
 * lines in Postings and the TPS and TVQ amounts, and the totals and taxes are cached in nullable
 * fields that posting events reset. AttachData strips the generated balancing and tax lines from
 * stored ledger postings so only user lines remain. Save then records tax details, and IsValid
 * rebuilds the ledger through AccountingFromTheInvoice before base saving, activity linking and
 * template advancing. Trackers are paused around internal edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Wraps a SupplierTransaction, reached through Transaction, and keeps derived totals, taxes
    /// and lazily built child models in fields that DetachData clears.
    /// </summary>
    public class SupplierCreditModel : BusinessObjectModel
    {
        /// <summary>
        /// System-account keys, not GL account ids: they are resolved per InfoBureau through
        /// BTGL.GetSystemAccount or passed to GLTransaction.ApplyAmount together with a bureau id.
        /// </summary>
        private const int SupplierPayableAccountId = 200;
        private const int SupplierCashDiscountAccountId = 102;

        private SupplierModel m_SupplierCard;
        private FinancialSummaryModel m_Summary;
        private Dictionary<int, string> m_Banks;
        private string m_CashAccount;
        private List<SubLedgerTransactionMode> m_TransModeAvailable;
        /// <summary>
        /// Nullable caches where null means "recompute on next read"; the posting event handlers
        /// set them back to null when amounts change.
        /// </summary>
        private decimal? m_TPSTaxAmount;
        private decimal? m_TVQTaxAmount;
        private decimal? m_TotalBeforeTax;
        private ActivityCollectionModel m_InvoicedActivities;
        private ActivityCollection m_Activities;
        private int? m_TemplateId;
        private Tax m_TPSTax;
        private Tax m_TVQTax;
        /// <summary>
        /// Cache of Data cast to SupplierTransaction, dropped in DetachData.
        /// </summary>
        private SupplierTransaction m_ClientTransaction;
        private GLTransaction m_GLTransaction;
        private PostingCollectionModel m_Postings;
        /// <summary>
        /// For new transactions this comes from the constructor argument; for stored ones it is
        /// inferred from TransMode. AccountingFromTheInvoice uses it to choose between a paid and
        /// an open balance.
        /// </summary>
        private bool m_IncludePayment;


        /// <summary>
        /// Taxes are initialized last because IntitializeTaxes reads TransMode, CanEditTransaction
        /// and the supplier's tax group, all of which depend on the transaction being set up.
        /// </summary>
        public SupplierCreditModel(SubLedgerTransaction transaction, bool includePayment = true) : base(transaction)
        {
            if (transaction.IsNew)
            {
                // Pausing the tracker keeps the default TransMode of a new transaction from
                // counting as a user edit.
                transaction.Tracker.Pause();
                m_IncludePayment = includePayment;

                if (!includePayment)
                    TransMode = SubLedgerTransactionMode.None;
                else
                    TransMode = SubLedgerTransactionMode.Refund;
                transaction.Tracker.Resume();
            }
            else
            {
                // A stored transaction counts as including a payment unless its mode is None.
                m_IncludePayment = TransMode != SubLedgerTransactionMode.None;
            }

            IntitializeTaxes();
        }

        public override bool IsDirty
        {
            get
            {
                // TPS and TVQ amounts live only in this model, so their setters flag
                // GLTransaction.IsDirty. Both that flag and the ledger tracker must be dirty for a
                // ledger-side change to count.
                return base.IsDirty || (GLTransaction != null && GLTransaction.IsDirty && GLTransaction.Tracker.IsDirty);
            }
        }

        /// <summary>
        /// Configuration taxes fournisseur
        /// </summary>
        public TaxGroup SupplierTaxGroup
        {
            get
            {
                if (SupplierCard == null || SupplierCard.TaxGroupClassificationSelected == null)
                    return null;

                // With no matter (MatterId 0), BTTax.GetTaxGroup receives a null matter and
                // resolves from the classification alone.
                Matter matter = MatterId != 0 ? Singleton<MatterCreator>.Instance.Create(MatterId, Context) : null;
                return BTTax.GetTaxGroup(matter, SupplierCard.TaxGroupClassificationId);
            }
        }

        /// <summary>
        /// Retourn sur facture fournisseur avec ou sans paiement
        /// </summary>
        public bool IsCreditAndPayment
        {
            get
            {
                // Before the first save only the constructor flag is known; afterwards the stored
                // transaction is inspected through BTLedgerSupplier.
                if (Transaction.IsNew)
                    return m_IncludePayment;

                return BTLedgerSupplier.IsTransactionAndPayment(Transaction);
            }
        }

        /// <summary>
        /// Le nom du fournisseur
        /// </summary>
        public String SupplierName
        {
            get
            {
                // Returns the supplier card's Number, or an empty string when no supplier card can
                // be built.
                return SupplierCard == null ? String.Empty : SupplierCard.Number;
            }
        }

        /// <summary>
        /// Composant de curité <see cref="SupplierModel"></see> concernant le fournisseur
        /// </summary>
        private SupplierModel SupplierCard
        {
            get
            {
                // Built from Transaction.ActorRef on first read; the MatterId setter nulls it so
                // the next read follows the new actor.
                if (m_SupplierCard == null)
                    m_SupplierCard = new SupplierModel(BTActor.GetSupplierBO(Transaction.ActorRef), Transaction.ActorRef);
                return m_SupplierCard;
            }
        }

        /// <summary>
        /// Composant de sécurité concernant le résumé financier du dossier
        /// </summary>
        public FinancialSummaryModel Summary
        {
            get
            {
                // Built once per matter and refreshed with supplier amounts; the MatterId setter
                // discards it.
                if (m_Summary == null)
                {
                    m_Summary = new MatterFinancialSummaryModel(Context, MatterId);
                    m_Summary.UpdateSupplierAmount();
                }
                return m_Summary;
            }
        }

        /// <summary>
        /// La bue en compte
        /// </summary>
        public DateTime? TransDate
        {
            get
            {
                return Transaction.TransDate;
            }
            set
            {
                if (Transaction.TransDate != value)
                {
                    Transaction.TransDate = value;
                    NotifyPropertyChanged("TransDate");
                }
            }
        }

        /// <summary>
        /// Numéro de facture fournisseur
        /// </summary>
        public string InvoiceNumber
        {
            get
            {
                return Transaction.Number;
            }
            set
            {
                if (Transaction.Number != value)
                {
                    Transaction.Number = value;
                    NotifyPropertyChanged("InvoiceNumber");
                }
            }
        }

        /// <summary>
        /// Description de la transaction
        /// </summary>
        public string Description
        {
            get
            {
                // The description is stored on the ledger transaction; without one, reads give an
                // empty string and writes are ignored.
                return GLTransaction == null ? string.Empty : GLTransaction.Description;
            }
            set
            {
                if (GLTransaction == null)
                    return;

                if (GLTransaction.Description != value)
                {
                    GLTransaction.Description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// User description of supplier invoice credit
        /// </summary>
        public string UserDescription
        {
            get
            {
                // Returns the text before the invoice-number delimiter, trimmed. For a Description
                // of "Parts / D 7" where the delimiter is "/ D", the result is "Parts".
                var description = Description;
                return !string.IsNullOrEmpty(description) ? description.Split(new string[] { UserDescriptionDelimeter }, StringSplitOptions.None).First().Trim() : string.Empty;
            }
            set
            {
                // The setter keeps the existing invoice-number suffix. With Description "A / D 7"
                // and value "B", the split gives ["A ", " 7"], the suffix becomes "/ D 7", and the
                // result is "B / D 7". With no suffix, the result is "B " with a trailing space.
                var invoiceNumberString = string.Empty;
                if (!string.IsNullOrEmpty(Description))
                {
                    var splited = Description.Split(new string[] { UserDescriptionDelimeter }, StringSplitOptions.None);
                    if (splited.Length > 1)
                    {
                        invoiceNumberString = UserDescriptionDelimeter + splited.Last();
                    }
                }
                Description = string.Format(@"{0} {1}", (string.IsNullOrEmpty(value) ? string.Empty : value), invoiceNumberString);
            }
        }

        /// <summary>
        /// Determine wether the description contains 'facture' or 'invoice number', preset descriptions for trans mode : SubLedgerTransMode.None case
        /// </summary>
        private string UserDescriptionDelimeter
        {
            get
            {
                // The delimiter is "/ " followed by the InvoiceNumber resource. The fr-FR text is
                // used when the Description contains it after position 0; otherwise, including a
                // match at the very start, the en-US text is used.
                string key = "InvoiceNumber", fr = "fr-FR", en = "en-US";
                var culture_fr = System.Globalization.CultureInfo.GetCultureInfo(fr);
                var invoiceNumber_fr = CoreStrings.ResourceManager.GetString(key, culture_fr);

                if (Description.IndexOf("/ " + invoiceNumber_fr) > 0)
                {
                    return "/ " + invoiceNumber_fr;
                }
                else
                {
                    return "/ " + CoreStrings.ResourceManager.GetString(key, System.Globalization.CultureInfo.GetCultureInfo(en));
                }
            }
        }



        /// <summary>
        /// Référence
        /// </summary>
        public string Reference
        {
            get
            {
                return GLTransaction == null ? string.Empty : GLTransaction.Reference;
            }
            set
            {
                if (GLTransaction == null)
                    return;

                if (GLTransaction.Reference != value)
                {
                    GLTransaction.Reference = value;
                    NotifyPropertyChanged("Reference");
                }
            }
        }

        /// <summary>
        /// La banque pour le paiement en fonction du type de transaction
        /// </summary>
        public int SelectedBank
        {
            // The chosen bank is the transaction's main account id.
            get
            { return Transaction.MainAccountId; }
            set
            {
                if (Transaction.MainAccountId != value)
                {
                    Transaction.MainAccountId = value;
                    NotifyPropertyChanged("SelectedBank");
                }
            }
        }

        /// <summary>
        /// Liste des bues gérer par le firme
        /// </summary>
        public Dictionary<int, string> Banks
        {
            get
            {
                if (m_Banks == null)
                {
                    // On first read the banks are loaded. For a credit with payment whose current
                    // main account is not one of them, the bank with the alphabetically first name
                    // is chosen while the tracker is paused, so the default does not dirty the
                    // transaction.
                    m_Banks = BTGL.GetBanks(Context, true);
                    if (IsCreditAndPayment && m_Banks.Any())
                    {
                        if (!m_Banks.Any(x => x.Key == SelectedBank))
                        {
                            Transaction.Tracker.Pause();
                            SelectedBank = m_Banks.OrderBy(x => x.Value).First().Key;
                            Transaction.Tracker.Resume();
                        }
                    }
                }

                return m_Banks;
            }
            set
            {
                // The setter replaces the cached list without raising a notification or
                // revalidating the selected bank.
                if (m_Banks != value)
                {
                    m_Banks = value;
                }
            }
        }
        public bool CanSelectBank
        {
            get
            {
                // Of the modes TransModeAvailable can offer, only CreditUsage enables bank
                // selection.
                return !(this.TransMode == SubLedgerTransactionMode.None || this.TransMode == SubLedgerTransactionMode.CashDiscount || this.TransMode == SubLedgerTransactionMode.Refund);
            }
        }

        /// <summary>
        /// Compte pour comptant
        /// </summary>
        public string CashAccount
        {
            get
            {
                if (String.IsNullOrEmpty(m_CashAccount))
                {
                    // Displays "Number Name" of the cash-discount system account for the matter's
                    // bureau, or "..." when none is configured. The value is recomputed only while
                    // the cache is empty.
                    GLAccount cashAccount = BTGL.GetSystemAccount(Context, SupplierCashDiscountAccountId, Transaction.MatterRef.InfoBureauId);
                    m_CashAccount = cashAccount == null ? "..." : String.Format("{0} {1}", cashAccount.Number, cashAccount.Name);
                }
                return m_CashAccount;
            }
            set
            {
                m_CashAccount = value;
                NotifyPropertyChanged("CashAccount");
            }
        }

        /// <summary>
        /// Comment la facture sera utilisée pour la comptabilité
        /// </summary>
        public SubLedgerTransactionMode TransMode
        {
            get { return Transaction.TransMode; }
            set
            {
                if (Transaction.TransMode != value)
                {
                    Transaction.TransMode = value;
                    NotifyPropertyChanged("TransMode");
                    // CanSelectBank is derived from the mode, so the UI is told it changed too.
                    NotifyPropertyChanged("CanSelectBank");
                }
            }
        }

        /// <summary>
        /// la liste des modes de transaction possible lors de l'ajout de la facture
        /// </summary>
        public List<SubLedgerTransactionMode> TransModeAvailable
        {
            get
            {
                if (m_TransModeAvailable == null)
                {
                    // Built once and never rebuilt, so it reflects IsCreditAndPayment at the time
                    // of first read.
                    m_TransModeAvailable = new List<SubLedgerTransactionMode>();
                    if (IsCreditAndPayment)
                    {
                        m_TransModeAvailable.Add(SubLedgerTransactionMode.Refund);
                        m_TransModeAvailable.Add(SubLedgerTransactionMode.CashDiscount);
                        m_TransModeAvailable.Add(SubLedgerTransactionMode.CreditUsage);
                    }
                    else
                    {
                        m_TransModeAvailable.Add(SubLedgerTransactionMode.None);
                    }
                }

                return m_TransModeAvailable;
            }
        }

        /// <summary>
        /// Dossier selectionner par l'usager
        /// </summary>
        public int MatterId
        {
            get { return Transaction.MatterId; }
            set
            {
                if (Transaction.MatterId != value)
                {
                    // Changing the matter drops the cached summary and supplier card, then looks
                    // up the matter's supplier. When one is found, its actor is set and the ledger
                    // postings are replaced with a single line on the supplier's GL account, if it
                    // has one, along with its payment reference. The ledger tracker is paused
                    // during this rebuild.
                    Transaction.MatterId = value;

                    m_Summary = null;
                    m_SupplierCard = null;
                    var supplier = BTIntervenor.GetClientOrSupplier(MatterRef);
                    if (supplier != null)
                    {
                        Transaction.ActorRef = supplier.Actor;
                        Transaction.GLTransactionRef.Tracker.Pause();
                        Transaction.GLTransactionRef.Postings.Clear();

                        var s = BTActor.GetSupplierBO(supplier.Actor, false);
                        if (s != null)
                        {
                            //One accounting line
                            if (s.GLAccountId.GetValueOrDefault() > 0)
                            {
                                var account = Singleton<GLAccountCreator>.Instance.Create(s.GLAccountId.GetValueOrDefault(), Context);
                                if (account != null)
                                {
                                    GLPosting posting = new GLPosting(Context);
                                    posting.AccountRef = account;
                                    posting.TransactionRef = Transaction.GLTransactionRef;

                                    Transaction.GLTransactionRef.Postings.Add(posting);
                                }
                            }
                            Transaction.GLTransactionRef.Reference = s.PaymentReference;
                        }
                        Transaction.GLTransactionRef.Tracker.Resume();
                    }
                    NotifyPropertyChanged("MatterId");
                    // A null property name tells listeners that every property changed, since the
                    // supplier, summary and postings all depend on the matter.
                    NotifyPropertyChanged(null);
                }
            }
        }

        /// <summary>
        /// La dossier en BO
        /// </summary>
        public Matter MatterRef
        {
            get { return Transaction.MatterRef; }
        }

        /// <summary>
        /// La liste des imputations de la facture
        /// </summary>
        public PostingCollectionModel Postings
        {
            get
            {
                if (m_Postings == null)
                {
                    // The wrapper is created with the ledger tracker paused and then hooked to
                    // both posting events. DetachData removes those handlers.
                    GLTransaction.Tracker.Pause();
                    m_Postings = new PostingCollectionModel(GLTransaction.Postings, GLTransaction.Id);
                    m_Postings.CollectionItemModified += new CollectionItemModifiedEventHandler(m_Postings_CollectionItemModified);
                    m_Postings.CollectionChanged += new NotifyCollectionChangedEventHandler(Postings_CollectionChanged);
                    GLTransaction.Tracker.Resume();
                }
                return m_Postings;
            }
        }

        /// <summary>
        /// La somme de la taxe canadienne
        /// </summary>
        public decimal? TPSTaxAmount
        {
            get
            {
                // The first read, or a read after a reset, computes the amount from the supplier's
                // tax group. After that, the cached value, including one typed by hand, is
                // returned.
                if (!m_TPSTaxAmount.HasValue)
                    this.m_TPSTaxAmount = CalculateTaxes();
                return m_TPSTaxAmount.Value;
            }
            set
            {
                if (m_TPSTaxAmount != value)
                {
                    m_TPSTaxAmount = value;
                    // Setting GLTransaction.IsDirty is what lets IsDirty notice a hand-edited tax.
                    GLTransaction.IsDirty = true;
                    NotifyPropertyChanged("TPSTaxAmount");
                    NotifyPropertyChanged("TotalWithTax");
                }
            }
        }

        /// <summary>
        /// La somme de la taxe québécoise
        /// </summary>
        public decimal? TVQTaxAmount
        {
            get
            {
                if (!m_TVQTaxAmount.HasValue)
                    this.m_TVQTaxAmount = CalculateTaxes(false);
                return m_TVQTaxAmount.Value;
            }
            set
            {
                if (m_TVQTaxAmount != value)
                {
                    m_TVQTaxAmount = value;
                    GLTransaction.IsDirty = true;
                    NotifyPropertyChanged("TVQTaxAmount");
                    NotifyPropertyChanged("TotalWithTax");
                }
            }
        }

        /// <summary>
        /// Le total de la facture incluant les taxes (TPS + TVQ)
        /// </summary>
        public decimal TotalWithTax
        {
            get
            {
                // Example: credits of 100, TPS of 5 and TVQ of 9.975 give 114.975.
                return TotalBeforeTax + TPSTaxAmount.Value + TVQTaxAmount.Value;
            }
        }

        /// <summary>
        /// Le total de la facture avant taxe (Somme des crédits)
        /// </summary>
        public decimal TotalBeforeTax
        {
            get
            {
                // The total is the sum of AsCredit over the user lines, cached until a posting
                // event resets it.
                if (!m_TotalBeforeTax.HasValue)
                    m_TotalBeforeTax = Postings.Sum(x => x.AsCredit);

                return m_TotalBeforeTax.Value;
            }
        }

        /// <summary>
        /// Travaille avec la taxe
        /// </summary>
        public bool AllowAnyTaxes
        {
            get { return AllowTPSTaxes || AllowTVQTaxes; }
        }

        /// <summary>
        /// Utilise les taxes
        /// </summary>
        public bool AllowTPSTaxes
        {
            // True when a TPS tax is configured or a nonzero TPS amount exists. Reading
            // TPSTaxAmount here may trigger CalculateTaxes.
            get { return TPSTax != null || TPSTaxAmount.GetValueOrDefault() != decimal.Zero; }
        }

        /// <summary>
        /// La system tax GST utiliser pour cette facture
        /// </summary>
        public Tax TPSTax
        {
            get { return m_TPSTax; }
        }

        /// <summary>
        /// Utilise les taxes
        /// </summary>
        public bool AllowTVQTaxes
        {
            get { return TVQTax != null || TVQTaxAmount.GetValueOrDefault() != decimal.Zero; }
        }

        /// <summary>
        /// La system tax QST utiliser pour cette facture
        /// </summary>
        public Tax TVQTax
        {
            get { return m_TVQTax; }
        }

        /// <summary>
        /// Retour du fournisseur
        /// </summary>
        public decimal CustomersReturn
        {
            // The supplier return equals the pre-tax credit total.
            get { return TotalBeforeTax; }
        }

        private void m_Postings_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            // Only amount changes reset the totals and both taxes; changes such as the account of
            // a line leave the caches as they are.
            if (e.PropertyName == "Debit" || e.PropertyName == "AsDebit" || e.PropertyName == "Credit" || e.PropertyName == "AsCredit")
            {
                m_TPSTaxAmount = null;
                m_TVQTaxAmount = null;
                m_TotalBeforeTax = null;
                NotifyPropertyChanged("TPSTaxAmount");
                NotifyPropertyChanged("TVQTaxAmount");
                NotifyPropertyChanged("TotalBeforeTax");
                NotifyPropertyChanged("TotalWithTax");
                NotifyPropertyChanged("CustomersReturn");
                NotifyPropertyChanged("UnallocatedValue");
            }
        }

        /// <summary>
        /// Avise les controles dépendant à la lignes de compte
        /// </summary>
        private void Postings_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Adding or removing a line that carries an amount resets the cached taxes; an empty
            // line (ClearEmptyItems on save) leaves taxes typed by hand.
            if (PostingCollectionModel.ChangesAmounts(e))
            {
                m_TPSTaxAmount = null;
                m_TVQTaxAmount = null;
            }
            // The pre-tax total is always reset when lines are added or removed, even when the
            // taxes are kept.
            m_TotalBeforeTax = null;
            NotifyPropertyChanged("TPSTaxAmount");
            NotifyPropertyChanged("TVQTaxAmount");
            NotifyPropertyChanged("TotalBeforeTax");
            NotifyPropertyChanged("TotalWithTax");
            NotifyPropertyChanged("CustomersReturn");
            NotifyPropertyChanged("UnallocatedValue");
        }

        public ActivityCollectionModel InvoicedActivities
        {
            get
            {
                if (m_InvoicedActivities == null)
                {
                    // The activities are kept in m_Activities so Save can link and store them.
                    // Stored ones are loaded by SrcTransId equal to this transaction's Id.
                    m_Activities = new ActivityCollection(Context);
                    if (!IsNew)
                    {
                        Criteria c = new Criteria();
                        c.Add(new Criterion(EventEntity.Activity, ActivityAttributes.SrcTransId, Id));
                        m_Activities.Load(c);
                        foreach (var activity in m_Activities)
                        {
                            // Save stores amounts as negative, so they are shown here as absolute
                            // values.
                            activity.Amount = Math.Abs(activity.Amount.GetValueOrDefault());
                        }
                    }
                    m_InvoicedActivities = new ActivityCollectionModel(m_Activities);
                    m_InvoicedActivities.CollectionItemModified += new CollectionItemModifiedEventHandler(m_InvoicedActivities_CollectionItemModified);
                    m_InvoicedActivities.CollectionChanged += new NotifyCollectionChangedEventHandler(m_InvoicedActivities_CollectionChanged);
                }
                return m_InvoicedActivities;
            }
        }

        private void m_InvoicedActivities_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("UnallocatedValue");
        }

        private void m_InvoicedActivities_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            NotifyPropertyChanged("UnallocatedValue");
        }

        public decimal UnallocatedValue
        {
            // Example: credit lines totalling 500 with activities of 300 leave 200 unallocated.
            get { return TotalBeforeTax - InvoicedActivities.TotalAmount; }
        }

        public GLTransaction GetTransaction()
        {
            return GLTransaction;
        }

        public SubLedgerTransaction GetSubLedgerTransaction()
        {
            return Transaction;
        }

        public string GLTransactionNumber
        {
            get { return GLTransaction != null ? GLTransaction.Number : string.Empty; }
        }

        public int? TemplateId
        {
            get { return m_TemplateId; }
            set
            {
                if (m_TemplateId != value)
                {
                    m_TemplateId = value;
                    NotifyPropertyChanged("TemplateId");
                }
            }
        }

        public bool IsTrust
        {
            get { return BTSubLedgerTransaction.IsTrustTransaction(Transaction); }
        }

        #region Implementation

        /// <summary>
        /// The template supplies the id, description and date, and in credit-and-payment mode also
        /// the mode. The postings are replaced with new lines copied from the template, with
        /// missing amounts and bureau taken as 0.
        /// </summary>
        public void InitializeFromTemplate(SupplierCreditTemplateModel templateModel)
        {
            TemplateId = templateModel.Id;
            Description = templateModel.TransactionDescription;
            TransDate = templateModel.StartingDate;
            if (IsCreditAndPayment)
            {
                // The mode is reset to the enum default first, so a template whose mode is None
                // leaves that default in place rather than the previous mode.
                TransMode = default(SubLedgerTransactionMode);
                if (templateModel.TransMode != SubLedgerTransactionMode.None)
                {
                    TransMode = templateModel.TransMode;
                }
            }
            Postings.Clear();
            foreach (PostingTemplateCollectionItemModel paramItem in templateModel.Postings)
            {
                PostingCollectionItemModel postingModel = new PostingCollectionItemModel(new GLPosting(Context)
                {
                    AccountId = paramItem.AccountId,
                    InfoBureauId = paramItem.InfoBureauId.GetValueOrDefault(),
                    Credit = paramItem.Credit.GetValueOrDefault(),
                    Debit = paramItem.Debit.GetValueOrDefault()
                });
                // Each add raises CollectionChanged, which resets the cached totals and taxes.
                Postings.Add(postingModel);
            }
        }

        protected override void AttachData()
        {
            base.AttachData();
            var payableSystemAccount = GetSupplierPayableSystemAccountId();
            var cashSystemAccount = GetSupplierCashSystemAccountId();
            // Only stored transactions carry generated lines, so only their ledger postings need
            // stripping. The handlers are detached so these removals raise no notifications and do
            // not reset the tax amounts recovered below.
            if (!IsNew && Transaction != null)
            {
                GLTransaction.Tracker.Pause();
                Postings.CollectionItemModified -= new CollectionItemModifiedEventHandler(m_Postings_CollectionItemModified);
                Postings.CollectionChanged -= new NotifyCollectionChangedEventHandler(Postings_CollectionChanged);
                PostingCollectionItemModel accountPosting = null;
                if (TransMode == SubLedgerTransactionMode.None)
                {
                    // The balancing line is looked up on the payable or cash system account when
                    // the mode is None, and on the selected bank otherwise.
                    accountPosting = Postings.FirstOrDefault(x => x.AccountId == payableSystemAccount.GetValueOrDefault(0) || x.AccountId == cashSystemAccount.GetValueOrDefault(0));
                }
                else
                {
                    accountPosting = Postings.FirstOrDefault(x => x.AccountId == SelectedBank);
                }

                // The condition simplifies to an account equal to SelectedBank, the payable system
                // account or the cash system account. A missing system account compares as 0.
                if (accountPosting != null && (!(accountPosting.AccountId != SelectedBank && accountPosting.AccountId != payableSystemAccount.GetValueOrDefault(0)) || accountPosting.AccountId == cashSystemAccount.GetValueOrDefault(0)))
                {
                    Postings.Remove(accountPosting);
                }

                if (Transaction.Taxes != null)
                {
                    // The loop iterates over a copy because it removes lines from Postings.
                    foreach (var posting in Postings.ToList())
                    {
                        // A line is treated as a tax line when some stored tax detail pays into
                        // its account and has a ComputedTax equal to its AsDebit.
                        TaxDetails taxPosting = Transaction.Taxes.Taxes.FirstOrDefault(x => x.GetTax(Context) != null && x.GetTax(Context).PaidGLAccountId == posting.AccountId && x.ComputedTax == posting.AsDebit);

                        if (taxPosting != null)
                        {
                            Postings.Remove(posting);
                            if (BTTax.IsGSTOrHST(taxPosting.GetTax(Context).SystemId))
                            {
                                // The recovered amount is Credit minus Debit. GST/HST details fill
                                // the TPS fields and every other tax fills the TVQ fields.
                                m_TPSTaxAmount = posting.Credit - posting.Debit;
                                m_TPSTax = taxPosting.GetTax(Context);
                            }
                            else
                            {
                                m_TVQTaxAmount = posting.Credit - posting.Debit;
                                m_TVQTax = taxPosting.GetTax(Context);
                            }
                        }
                    }
                }

                Postings.CollectionItemModified += new CollectionItemModifiedEventHandler(m_Postings_CollectionItemModified);
                Postings.CollectionChanged += new NotifyCollectionChangedEventHandler(Postings_CollectionChanged);
                GLTransaction.Tracker.Resume();
            }
            NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();
            // The cached transaction references and child models are cleared so they are rebuilt
            // from the next Data. Handlers are removed before the models are dropped.
            m_ClientTransaction = null;
            m_GLTransaction = null;
            if (m_Postings != null)
            {
                m_Postings.CollectionItemModified -= new CollectionItemModifiedEventHandler(m_Postings_CollectionItemModified);
                m_Postings.CollectionChanged -= new NotifyCollectionChangedEventHandler(Postings_CollectionChanged);
            }
            m_Postings = null;
            if (m_InvoicedActivities != null)
                m_InvoicedActivities.CollectionItemModified -= new CollectionItemModifiedEventHandler(m_InvoicedActivities_CollectionItemModified);
            m_InvoicedActivities = null;        
        }

        public override Status Save()
        {
            int nbCar = 1;
            // Empty lines are dropped first so they neither count in totals nor fail validation.
            // Their removal leaves typed taxes in place, as explained at
            // Postings_CollectionChanged.
            Postings.ClearEmptyItems();

            //Toutes les taxes doivent être sauvegarder même si ele ne sont appliqué
            SetTaxes();
            
            // IsValid also rebuilds the ledger postings, so everything after this point works on
            // the regenerated lines.
            if (!IsValid())
            {
                return Status.Invalid;
            }
            // AccountingFromTheInvoice clears the postings and applies the balancing debit line
            // first, so the first posting carries the main account.
            Transaction.MainAccountId = GLTransaction.Postings.First().AccountId;

            // The sub-ledger keeps only the user part of the description, without the
            // invoice-number suffix.
            Transaction.Description = UserDescription;
            Transaction.Reference = GLTransaction.Reference;
            // A change made only on the ledger side still marks Data dirty, so base.Save persists
            // it.
            if (GLTransaction.IsDirty)
                Data.Tracker.IsDirty = true;

            Status status = base.Save();

            // The activities are saved only after a successful base save, because they need the
            // new Data.Id. IsValid reads InvoicedActivities, which loads m_Activities.
            if (status == Status.Success && m_Activities != null)
            {
                ClassificationItem itemStatus = BTActivity.GetDefaultStatusClassification(Context, ActivityStatusIds.Done);
                foreach (Activity activity in m_Activities)
                {
                    activity.SrcTransId = Data.Id; //pour relier les comptabilisation de temps par dossier a la facture client
                    // Each activity gets quantity 1, a negative amount, and the Done status when
                    // that classification exists.
                    activity.Quantity = nbCar;
                    activity.Amount = -Math.Abs(activity.Amount.GetValueOrDefault()); //inverser pour dire que c'est une transaction de facturation
                    if (itemStatus != null)
                        activity.ActivityStateId = itemStatus.Id;
                }
                status = m_Activities.Save();
            }

            //Les informations concernant le template doit être sauvegarder dans le meme context que la création de la facture client
            if (status == Status.Success && TransDate.HasValue && TemplateId.GetValueOrDefault(0) != 0)
            {
                var template = Singleton<FinancialTemplateCreator>.Instance.Create(TemplateId.Value, Context);
                if (template != null)
                {
                    SupplierCreditTemplateModel model = new SupplierCreditTemplateModel(template);
                    model.LastTransactionDate = TransDate.Value;
                    // StartingDate is set to the transaction date before ComputeNextTime is
                    // called, and then replaced by its result.
                    model.StartingDate = model.LastTransactionDate;
                    model.StartingDate = model.ComputeNextTime();
                    model.Save();
                }
            }

            NotifyPropertyChanged(null);
            return status;
        }

        /// <summary>
        /// Runs the ledger rebuild with both trackers paused so rebuilding does not count as a user
        /// edit. A changed sub-ledger date is copied to the ledger before, so the ledger is saved
        /// with it.
        /// </summary>
        public override bool IsValid()
        {

            // The sub-ledger date is copied to the ledger before the rebuild, so the ledger lines
            // are validated and saved with it.
            if (GLTransaction.TransDate != Transaction.TransDate)
            {
                GLTransaction.TransDate = Transaction.TransDate;
            }
            GLTransaction.Tracker.Pause();
            Transaction.Tracker.Pause();

            AccountingFromTheInvoice();
            GLTransaction.Tracker.Resume();
            Transaction.Tracker.Resume();
            // All three checks run even after a failure, so each one records its own errors for
            // FillErrorMsg.
            bool result = base.IsValid();
            if (!Postings.IsValid())
            { result = false; }

            if (!InvoicedActivities.IsValid())
            { result = false; }

            return result;
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            // Bullet prefix placed before each collection error line.
            string p = "      • ";
            base.FillErrorMsg(errors, errorLevel);
            errors.Add(Postings.GetCollectionErrorMsg(Postings.Name, p, errorLevel));
            errors.Add(InvoicedActivities.GetCollectionErrorMsg(InvoicedActivities.Name, p, errorLevel));
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // The two business rules have no property name; the number and posting rules attach to
            // their properties.
            ValidationManager.RegisterBR("", "SystemAccounts", ValidateSystemAccounts);
            ValidationManager.RegisterBR("", "TaxSystemAccount", ValidateSupplierTaxSystemAccount);
            ValidationManager.Register("InvoiceNumber", ValidateNumber);
            ValidationManager.Register("Postings", ValidatePostings);
        }

        /// <summary>
        /// Validate the postings independently.
        /// A result message is returned only on failure.
        /// </summary>
        public void ValidatePostings(ValidationResult result)
        {
            // The payable system account is looked up without a bureau. Any user line on it fails,
            // because AccountingFromTheInvoice adds that line itself. Otherwise the ledger's own
            // posting validation runs.
            GLAccount payableAccount = BTGL.GetSystemAccount(Context, SupplierPayableAccountId, null);

            if (payableAccount != null &&
                                       Postings.Any(x => x.AccountId == payableAccount.Id))
                result.ErrorMessage = String.Format(ModelStrings.ErrAccountingPurchaseCAP, payableAccount.Number);

            else

                GLTransaction.ValidatePostings(result);
          
        }

        /// <summary>
        /// Indique si les comptes liés aux taxes du fournisseur sont valides ou non
        /// </summary>
        /// <param name="result"></param>
        private void ValidateTaxSystemAccount(ValidationResult result)
        {
            // The tax configuration is checked only for new transactions whose supplier has a tax
            // group.
            if (IsNew && SupplierCard != null && SupplierTaxGroup != null)
            {
                if (!SupplierTaxGroup.ConfigIsValid())
                {
                    result.ErrorMessage = ModelStrings.ErrNeedConfigSystemTaxAccount;
                }
            }
        }

        private void ValidateNumber(ValidationResult result)
        {
            Transaction.ValidateNumber(result);

            // The duplicate check runs only when the basic number check passed and the number is
            // new or changed. It searches the same matter, excluding this Id.
            if (!result.HasError && (IsNew || Transaction.HasAttributeChanged(SubLedgerTransactionAttributes.Number)))
            {
                if (BTLedgerSupplier.IsUsedInvoiceNumber(InvoiceNumber, MatterId, Id, Context))
                {
                    // A reused supplier invoice number is only a warning, so it does not block
                    // saving the way an error level would.
                    result.ErrorLevel = (int)ValidationErrorLevel.Warning;
                    result.ErrorMessage = ModelStrings.TxtSupplierInvoiceNumberIsUsed;
                }
            }
        }

        #endregion

        #region Internal Implementations

        internal SupplierTransaction Transaction
        {
            get
            {
                if (m_ClientTransaction == null)
                {
                    // The "as" cast yields null when Data is not a SupplierTransaction.
                    m_ClientTransaction = Data as SupplierTransaction;
                }
                return m_ClientTransaction;
            }
        }

        public bool CanEditTransaction
        {
            get
            {
                // New transactions are always editable; stored ones defer to
                // BTSubLedgerTransaction.
                return IsNew || BTSubLedgerTransaction.CanEditTransaction(Transaction);
            }
        }

        internal GLTransaction GLTransaction
        {
            get
            {
                if (m_GLTransaction == null)
                {
                    m_GLTransaction = Transaction.GLTransactionRef;
                }
                return m_GLTransaction;
            }
        }

        public bool IsCredit
        {
            get { return Transaction.TransType == SubLedgerTransactionType.Credit; }
        }

        /// <summary>
        /// Calcul les taxes TPS et TVQ
        /// </summary>
        /// <param name="isTPS"></param>
        /// <returns></returns>
        public decimal CalculateTaxes(bool isTPS = true, decimal? postingAmount = null)
        {
            if (TotalBeforeTax == decimal.Zero || SupplierCard == null || SupplierTaxGroup == null || SupplierTaxGroup.Type == null || SupplierTaxGroup.Type.SystemId == TaxGroupTypeId.NoTax || !(TransDate.HasValue))
                return decimal.Zero;


            var supplierTax = SupplierTaxGroup;
            IEnumerable<TaxDetails> taxAmountList = new List<TaxDetails>();
            if (postingAmount != null)
            {
                taxAmountList = supplierTax.Compute(postingAmount.Value, TransDate.Value);
            }
            else
            {
                taxAmountList = supplierTax.Compute(TotalBeforeTax, TransDate.Value);
            }


            TaxDetails firstTax = null;
            if (isTPS)
                firstTax = taxAmountList.FirstOrDefault(x => BTTax.IsGSTOrHST(x.GetTax(Context).SystemId));
            else
                firstTax = taxAmountList.FirstOrDefault(x => !(BTTax.IsGSTOrHST(x.GetTax(Context).SystemId)));

            if (firstTax == null)
                return decimal.Zero;

            return firstTax.ComputedTax.AsAmount();
        }

        private void AccountingFromTheInvoice()
        {
            // The ledger lines are regenerated from scratch on every validation, so earlier
            // generated lines never accumulate.
            GLTransaction.Postings.Clear();
            int accountingAccount = 0;
            // The mode picks the balancing account: None uses the payable system account, Refund
            // and CashDiscount use the cash-discount system account, and any other mode
            // (CreditUsage) uses the transaction's main account.
            if (TransMode == SubLedgerTransactionMode.None)
                accountingAccount = SupplierPayableAccountId;
            else if (TransMode == SubLedgerTransactionMode.Refund || TransMode == SubLedgerTransactionMode.CashDiscount)
                accountingAccount = SupplierCashDiscountAccountId;

            if (accountingAccount > 0)
                GLTransaction.ApplyAmount(accountingAccount, Transaction.MatterRef.InfoBureauId, TotalWithTax, GLBalanceKind.Debit, true, false);
            else
                GLTransaction.ApplyAmount(Transaction.MainAccountRef, TotalWithTax, GLBalanceKind.Debit, true, false);

            // Each nonzero user line becomes a credit that keeps its edited description, tax
            // metadata and, when it is set, its own bureau, which is applied to the line just
            // added, the last one.
            foreach (var posting in Postings.Where(x => x.AsCredit.AmountIsNotZero()))
            {
                GLPosting item = GLTransaction.ApplyAmount(posting.Posting.AccountRef, posting.AsCredit, GLBalanceKind.Credit, false, false);
                item.EditedAccountDescription = posting.AccountDescription;
                posting.SyncTaxMetaData(item);
                if (posting.InfoBureauId > 0)
                {
                    GLTransaction.Postings.Last().InfoBureauId = posting.InfoBureauId;
                }
            }

            // Tax lines are credited only when the tax has a paid account and a nonzero amount.
            if (m_TPSTax != null && m_TPSTax.PaidGLAccount != null && TPSTaxAmount.GetValueOrDefault().AmountIsNotZero())
                GLTransaction.ApplyAmount(m_TPSTax.PaidGLAccount, TPSTaxAmount.Value, GLBalanceKind.Credit, false, false);

            if (m_TVQTax != null && m_TVQTax.PaidGLAccount != null && TVQTaxAmount.GetValueOrDefault().AmountIsNotZero())
                GLTransaction.ApplyAmount(m_TVQTax.PaidGLAccount, TVQTaxAmount.Value, GLBalanceKind.Credit, false, false);

            // Example: credits of 100 plus TPS 5 and TVQ 10 give a 115 debit against 115 of
            // credits and TotalTransAmount -115. With a payment, TotalPayAmount is -115 and the
            // balance is 0; without one, the balance is -115.
            Transaction.TotalTransAmount = -TotalWithTax;
            if (m_IncludePayment)
            {
                Transaction.TotalPayAmount = -TotalWithTax;
                Transaction.Balance = 0;
            }
            else
                Transaction.Balance = -TotalWithTax;
        }

        private void SetTaxes()
        {
            TaxGroup supplierTax = SupplierTaxGroup;
            if (supplierTax != null && TransDate.HasValue)
            {
                // The details are computed for the negated total and then overwritten with the
                // negated TPS or TVQ amounts, so every detail stores the user's figures. A TPS of
                // 5 is stored as -5, and IntitializeTaxes negates it back to 5.
                var taxAmountList = supplierTax.Compute(-TotalBeforeTax, TransDate.Value);

                if (taxAmountList != null)
                {
                    foreach (var taxDetail in taxAmountList)
                    {
                        taxDetail.ComputedTax = BTTax.IsGSTOrHST(taxDetail.GetTax(Context).SystemId) ? -TPSTaxAmount.GetValueOrDefault() : -TVQTaxAmount.GetValueOrDefault();
                    }

                    Transaction.Taxes = new TaxDetailsList() { Taxes = taxAmountList.ToObservableItemCollection() };
                }
            }
        }

        /// <summary>
        /// Récupère les Taxes de la facture d'achat
        /// </summary>
        private void IntitializeTaxes()
        {
            this.m_TPSTax = null;
            this.m_TVQTax = null;

            // Credit-card ledger transactions skip every tax setup, including loading the stored
            // amounts.
            if (GLTransaction != null && GLTransaction.TransType == GLTransactionType.CreditCard)
                return;

            // A locked transaction takes its taxes from the stored details by TaxId. With no
            // stored details, it falls back to the NoTax tax as TVQ.
            if (!CanEditTransaction)
            {
                //Si les taxes sont dans la table et le bon compte n'a pas été modifier
                if (Transaction.Taxes != null && Transaction.Taxes.Taxes != null)
                {
                    TaxDetails taxPosting = Transaction.Taxes.Taxes.FirstOrDefault(x => BTTax.IsGSTOrHST(x.GetTax(Context).SystemId));
                    if (taxPosting != null)
                    {
                        if (taxPosting.TaxId != 0)
                        {  
                            m_TPSTax = Singleton<TaxCreator>.Instance.Create(taxPosting.TaxId, Context);
                        }
                    }
                    taxPosting = Transaction.Taxes.Taxes.FirstOrDefault(x => !(BTTax.IsGSTOrHST(x.GetTax(Context).SystemId)));

                    if (taxPosting != null)
                    {
                        if (taxPosting.TaxId != 0)
                        {
                            m_TVQTax = Singleton<TaxCreator>.Instance.Create(taxPosting.TaxId, Context);
                        }
                    }
                }
                else //si il n'y a pas de taxe dans la BD, on ajoute des taxes exemptées
                {
                    m_TVQTax = BTTax.GetBySystemId(TaxSystemId.NoTax, Context);
                    m_TPSTax = null;
                }
            }
            else if (SupplierCard != null && SupplierTaxGroup != null && SupplierTaxGroup.Type != null && SupplierTaxGroup.Type.SystemId != TaxGroupTypeId.NoTax)
            {
                var SupplierTax = SupplierTaxGroup;
                var taxPosting = SupplierTax.Taxes.FirstOrDefault(x => BTTax.IsGSTOrHST(x.Tax.SystemId));
                if (taxPosting != null)
                {
                    m_TPSTax = taxPosting.Tax;
                }

                taxPosting = SupplierTax.Taxes.FirstOrDefault(x => !BTTax.IsGSTOrHST(x.Tax.SystemId));
                if (taxPosting != null)
                {
                    m_TVQTax = taxPosting.Tax;
                }
            }
            if (!Transaction.IsNew)
            {
                // With no stored details the amount caches stay null, so the getters compute them.
                if (Transaction.Taxes == null || Transaction.Taxes.Taxes == null)
                    return;

                TaxDetails taxPosting = Transaction.Taxes.Taxes.FirstOrDefault(x => BTTax.IsGSTOrHST(x.GetTax(Context).SystemId));

                if (taxPosting != null)
                {
                    m_TPSTaxAmount = -taxPosting.ComputedTax;
                }
                else
                {
                    m_TPSTaxAmount = decimal.Zero;
                }

                taxPosting = Transaction.Taxes.Taxes.FirstOrDefault(x => !BTTax.IsGSTOrHST(x.GetTax(Context).SystemId));

                if (taxPosting != null)
                {
                    m_TVQTaxAmount = -taxPosting.ComputedTax;
                }
                else
                {
                    m_TVQTaxAmount = decimal.Zero;
                }
            }
        }

        /// <summary>
        /// Retourne le compte comptable système du fournisseur
        /// </summary>
        private int? GetSupplierPayableSystemAccountId()
        {
            GLAccount account = BTGL.GetSystemAccount(Context, SupplierPayableAccountId, Transaction.MatterRef.InfoBureauId);
            // Returns null when the matter's bureau has no such system account; AttachData then
            // compares against 0.
            return (account == null) ? default(int?) : account.Id;
        }

        /// <summary>
        /// Retourne le compte comptable système d'escompte au comptant du fournisseur
        /// </summary>
        private int? GetSupplierCashSystemAccountId()
        {
            GLAccount account = BTGL.GetSystemAccount(Context, SupplierCashDiscountAccountId, Transaction.MatterRef.InfoBureauId);
            return (account == null) ? default(int?) : account.Id;
        }

        private void ValidateSystemAccounts(ValidationResult result)
        {
            // Shares the payment model's system-account rule for credit transactions.
            PaymentModel.ValidateSystemAccountsRule(result, Context, SubLedgerTransactionType.Credit);
        }

        private void ValidateSupplierTaxSystemAccount(ValidationResult result)
        {
            ValidateTaxSystemAccount(result);
        }

        #endregion
    }
}
