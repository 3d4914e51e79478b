/*
 * Wraps a financial template whose definition is a SupplierPurchaseModelDef and exposes its fields
 * as properties that raise change notifications. The matter, the GL account, the taxes and the
 * postings are loaded lazily and cached, and each cache is cleared when the field it depends on
 * changes. Taxes come from the matter's tax group applied to the sum of the posting credits, and
 * Total adds those taxes to that sum. A template can be filled from a saved GL transaction, which
 * drops the postings the purchase itself generates. Save removes empty postings and copies the
 * starting date into the definition before the base save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Core.BusinessTools.Ledger;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The supplier purchase template (a purchase repeated from a financial template)
    /// </summary>
    public class SupplierPurchaseTemplateModel : TransactionTemplateModel
    {
        #region Constructors

        /// <summary>
        /// Wraps a financial template whose definition is a SupplierPurchaseModelDef; all persisted
        /// fields are read and written through that definition.
        /// </summary>
        public SupplierPurchaseTemplateModel(FinancialTemplate model)
            : base(model)
        {
            // Only a new template gets these defaults (a frequency of 1, a start of now, monthly);
            // a loaded template keeps its stored values.
            if (IsNew)
            {
                Frequencies = 1;
                StartingDate = DateTime.Now;

                PeriodicityType = PeriodictyType.Monthly;
            }

            // Copied once at construction; later changes on the financial template are not seen
            // here.
            AvailableInfoBureaux = model.AvailableInfoBureaux;
        }

        #endregion

        public IEnumerable<KeyValuePair<int, string>> AvailableInfoBureaux { get; set; }

        #region Properties

        /// <summary>
        /// Cached account for GLAccountId; the GLAccountId setter and DetachData reset it.
        /// </summary>
        private GLAccount m_GLAccount;
        private List<SubLedgerTransactionMode> m_TransModeAvailable;

        /// <summary>
        /// Built on first read of Postings and dropped by DetachData, so the next read wraps the
        /// definition's postings again.
        /// </summary>
        private PostingTemplateCollectionModel m_Postings;
        
        public int MatterId
        {
            get
            {
                return SupplierPurchaseTemplateMetaData.MatterId;
            }
            set
            {
                // Equal values return without notifying, so listeners see only real changes.
                if (SupplierPurchaseTemplateMetaData.MatterId != value)
                {
                    SupplierPurchaseTemplateMetaData.MatterId = value;
                    // Clearing the cached matter makes Matter reload for the new id; the taxes
                    // depend on the matter's tax group, so their cache is cleared as well.
                    m_Matter = null;
                    NotifyPropertyChanged("MatterId");
                    NotifyPropertyChanged("MatterNumber");
                    NotifyPropertyChanged("MatterDescription");

                    m_Taxes = null;
                    NotifyPropertyChanged("Taxes");                               
                }
            }
        }

        public string MatterNumber
        {
            get { return Matter != null ? Matter.Number : string.Empty; }
        }

        public string MatterDescription
        {
            get
            {
                if (Matter == null) return string.Empty;
                // When the matter has a client or supplier, that party's display name is put in
                // front, giving "Name - description"; otherwise only the sanitized description is
                // returned.
                var refe = BTIntervenor.GetClientOrSupplier(Matter);
                if (refe == null) return Matter.DescriptionSanitized;

                return refe.Actor.DisplayName + " - " + Matter.DescriptionSanitized;
            }
        }

        private Matter m_Matter;
        public Matter Matter
        {
            get
            {
                // Loaded once per id; an id of 0 leaves it null, and MatterNumber and
                // MatterDescription then return empty strings.
                if (m_Matter == null && MatterId != 0)
                {
                    m_Matter = MatterCreator.Instance.Create(MatterId, Context);
                }
                return m_Matter;
            }
        }

        public override string TransactionDescription
        {
            get
            {
                return SupplierPurchaseTemplateMetaData.Description;
            }
            set
            {
                if (SupplierPurchaseTemplateMetaData.Description != value)
                {
                    SupplierPurchaseTemplateMetaData.Description = value;
                    NotifyPropertyChanged("TransactionDescription");
                }
            }
        }

        public string GLAccountNumber
        {
            get { return GLAccount != null ? GLAccount.Number : string.Empty; }
        }

        public int? GLAccountId
        {
            get
            {
                return SupplierPurchaseTemplateMetaData.GLAccountId;
            }
            set
            {
                if (SupplierPurchaseTemplateMetaData.GLAccountId != value)
                {
                    SupplierPurchaseTemplateMetaData.GLAccountId = value;
                    m_GLAccount = null;
                    NotifyPropertyChanged("GLAccountId");
                    NotifyPropertyChanged("GLAccountNumber");
                }
            }
        }

        public GLAccount GLAccount
        {
            get
            {
                // Both null and 0 mean no account, and the property then stays null.
                if (m_GLAccount == null && GLAccountId.HasValue && GLAccountId.Value != 0)
                {
                    m_GLAccount = GLAccountCreator.Instance.Create(GLAccountId.Value, Context);
                }
                return m_GLAccount;
            }
        }

        public override int PeriodicityId
        {
            get { return SupplierPurchaseTemplateMetaData.PeriodicityId; }
            set
            {
                if (SupplierPurchaseTemplateMetaData.PeriodicityId != value)
                {
                    SupplierPurchaseTemplateMetaData.PeriodicityId = value;
                    NotifyPropertyChanged("PeriodicityId");
                }
            }
        }

        public SubLedgerTransactionMode TransMode
        {
            // The definition stores the mode as an int, so it is cast in both directions.
            get { return (SubLedgerTransactionMode)SupplierPurchaseTemplateMetaData.TransMode; }
            set
            {
                if (SupplierPurchaseTemplateMetaData.TransMode != (int)value)
                {
                    SupplierPurchaseTemplateMetaData.TransMode = (int)value;
                    NotifyPropertyChanged("TransMode");
                }
            }
        }

        public List<SubLedgerTransactionMode> TransModeAvailable
        {
            get
            {
                // Built on first read with four modes; Later is not among them, although
                // UpdateTemplate sets it when the source transaction is unpaid.
                if (m_TransModeAvailable == null)
                {
                    m_TransModeAvailable = new List<SubLedgerTransactionMode>();
                    m_TransModeAvailable.Add(SubLedgerTransactionMode.Check);
                    m_TransModeAvailable.Add(SubLedgerTransactionMode.Cash);
                    m_TransModeAvailable.Add(SubLedgerTransactionMode.CreditOther);
                    m_TransModeAvailable.Add(SubLedgerTransactionMode.DirectDeposit);
                }
                return m_TransModeAvailable;
            }
        }

        private List<KeyValuePair<string, decimal>> m_Taxes;
        public List<KeyValuePair<string, decimal>> Taxes
        {
            get
            {
                // Computed once, then kept until the matter changes or a posting is modified.
                if (m_Taxes == null)
                {
                    // When there is no tax group, the list is empty and Total equals the sum of
                    // the credits.
                    if (SupplierTaxGroup == null)
                    {
                        m_Taxes = new List<KeyValuePair<string, decimal>>();
                    }
                    else
                    {
                        // The tax base is the sum of the posting credits, taken at the starting
                        // date or at now when no date is set. For example, credits of 100 and 50
                        // give a base of 150. Each computed tax becomes a pair of the tax's name
                        // and its amount.
                        m_Taxes = SupplierTaxGroup.Compute(Postings.Sum(x => x.AsCredit), StartingDate.GetValueOrDefault(DateTime.Now)).Select(x => new KeyValuePair<string, decimal>(x.GetTax(Context).Name.Value, x.ComputedTax)).ToList();
                    }
                }
                return m_Taxes;
            }
        }

       

        public decimal? Total
        {
            // For example, credits of 150 with taxes of 7.50 and 14.96 give a total of 172.46.
            get { return Taxes.Sum(x => x.Value) + Postings.Sum(x => x.AsCredit); }
        }


        /// <summary>
        /// The posting amounts are percentages of the purchase amount given when the template is
        /// used (SupplierPurchaseModel.InitializeFromTemplate).
        /// </summary>
        public bool ManageByPercentage
        {
            get { return SupplierPurchaseTemplateMetaData.ManageByPercentage; }
            set
            {
                if (SupplierPurchaseTemplateMetaData.ManageByPercentage != value)
                {
                    SupplierPurchaseTemplateMetaData.ManageByPercentage = value;
                    NotifyPropertyChanged("ManageByPercentage");
                }
            }
        }

        public DateTime? LastTransactionDate
        {
            get
            {
                return SupplierPurchaseTemplateMetaData.LastTransactionDate;
            }
            set
            {
                if (SupplierPurchaseTemplateMetaData.LastTransactionDate != value)
                {
                    SupplierPurchaseTemplateMetaData.LastTransactionDate = value;

                    NotifyPropertyChanged("LastTransactionDate");
                }
            }
        }
        
        
        public override PostingTemplateCollectionModel Postings
        {
            get {
                if (m_Postings == null)
                {
                    // The handler refreshes Total and Taxes whenever an item changes; DetachData
                    // unsubscribes it.
                    m_Postings = new PostingTemplateCollectionModel( SupplierPurchaseTemplateMetaData.Postings, Context);
                    m_Postings.CollectionItemModified += new CollectionItemModifiedEventHandler(m_Postings_CollectionItemModified);
                }
                return m_Postings; 
            }
        }

        void m_Postings_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            // An edited posting changes the tax base, so the tax cache is dropped and recomputed
            // on the next read.
            NotifyPropertyChanged("Total");
            m_Taxes = null;
            NotifyPropertyChanged("Taxes");
        }

        #endregion

        public void ImportTemplateFromGLTransaction(GLTransaction transaction)
        {
            // Fills this template from the transaction, using the same steps as GenerateTemplate.
            UpdateTemplate(this, transaction);
        }


        /// <summary>
        /// Writes to the given model, but the lookups use this instance's Context. Postings are
        /// removed from the passed GL transaction itself, not from a copy.
        /// </summary>
        public void UpdateTemplate(SupplierPurchaseTemplateModel model, GLTransaction transaction)
        {
            model.TransactionDescription = transaction.Description;
            model.StartingDate = transaction.TransDate ?? DateTime.Now;

            SubLedgerTransaction trans = null;
            // Cleared first, so when the transaction has no sub-ledger source (RefObjectId 0) the
            // template ends up with no postings.
            model.Postings.Clear();

            if (transaction.RefObjectId == 0)
            {

            }
            else
            {
                // The source transaction supplies the account and the matter, and sets the mode to
                // Later when it is unpaid. Setting MatterId also clears the tax cache.
                trans = SubLedgerTransactionCreator.Instance.Create(transaction.RefObjectId, Context);
                if (trans != null)
                {
                    if (!trans.IsPaid)
                    {
                        model.TransMode = SubLedgerTransactionMode.Later;
                    }
                    model.GLAccountId = trans.MainAccountId;
                    model.MatterId = trans.MatterId;
                }

                // Postings on this system account are dropped whether or not a source transaction
                // was found.
                var system = BTGL.GetSystemAccount(Context, 200, null);

                // The change tracker is paused while postings are removed from the transaction,
                // then resumed.
                transaction.Tracker.Pause();
                // Iterates over a copy so that postings can be removed during the loop.
                foreach (var posting in transaction.Postings.ToList())
                {
                    if (system != null && posting.AccountId == system.Id)
                    {

                        transaction.Postings.Remove(posting);
                    }
                    else if (trans != null)
                    {
                        // The main account posting is dropped. For a supplier transaction,
                        // postings on any tax's paid account are dropped too, because the template
                        // takes its taxes from the matter's tax group.
                        if (posting.AccountId == trans.MainAccountId)
                        {
                            transaction.Postings.Remove(posting);
                        }
                        else if (trans is SupplierTransaction)
                        {
                            var entityTrans = (trans as SupplierTransaction);
                            if (entityTrans.Taxes != null)
                            {
                                var tax = entityTrans.Taxes.Taxes.FirstOrDefault(x => x.GetTax(Context) != null && x.GetTax(Context).PaidGLAccountId == posting.AccountId);
                                if (tax != null)
                                {
                                    transaction.Postings.Remove(posting);
                                }
                            }
                        }
                    }
                }
                transaction.Tracker.Resume();

                // The remaining postings become template items that keep their account, credit and
                // debit.
                foreach (GLPosting posting in transaction.Postings)
                {
                    model.Postings.Add(new PostingTemplateCollectionItemModel(new GLPostingMetaData { GLAccountId = posting.AccountId, Credit = posting.Credit, Debit = posting.Debit }, Context));
                }
            }
        }

        public static SupplierPurchaseTemplateModel GenerateTemplate(SupplierPurchaseModel purchase, string templateName, Context context)
        {
            // The template is new, so it gets the constructor defaults before UpdateTemplate
            // overwrites the description and the starting date.
            SupplierPurchaseTemplateModel template = new SupplierPurchaseTemplateModel(new FinancialTemplate(context) { Type = FinancialTemplateType.SupplierPurchase, Definition = new SupplierPurchaseModelDef() });
            template.NameString = templateName;
            template.DescriptionString = purchase.GLTransaction.Description;
            // This also removes postings from the purchase's own GL transaction.
            template.UpdateTemplate(template, purchase.GLTransaction);

            return template;
        }


        #region Others

        internal SupplierPurchaseModelDef SupplierPurchaseTemplateMetaData
        {
            get
            {
                // The definition must be a SupplierPurchaseModelDef; otherwise this is null and
                // every property that reads it fails.
                return FinancialTemplate.Definition as SupplierPurchaseModelDef;
            }
        }

        public override Status Save()
        {
            // Blank posting lines are removed first. The definition keeps the period start in its
            // own field, so StartingDate is copied into it here.
            Postings.ClearEmptyItems();

            SupplierPurchaseTemplateMetaData.PeriodicityStart = StartingDate;
            return base.Save();
        }

        protected override void DetachData()
        {
            base.DetachData();

            if (m_Postings != null)
            {
                // Unsubscribing stops the detached collection from reaching this model.
                m_Postings.CollectionItemModified -= new CollectionItemModifiedEventHandler(m_Postings_CollectionItemModified);
                m_Postings.DetachItemNotification();

                m_Postings = null;
            }

            m_GLAccount = null;
        }


        private TaxGroup SupplierTaxGroup
        {
            get
            {
                // Builds a new matter on every read instead of using the cached Matter.
                Matter matter = MatterId != 0 ? MatterCreator.Instance.Create(MatterId, Context) : null;
                return BTTax.GetTaxGroup(matter);
            }
        }
        #endregion
    }
}
