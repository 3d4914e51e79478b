/*
 * Turns core trust, asset and general ledger data objects into flat row objects for reports: held
 * client assets with their custody moves, trust journal pages with their detail lines, register
 * rows, and ledger account and income-statement shapes. Each row class copies its values in its
 * constructor and resolves names and accounts through cached creators. Nested pieces (matter,
 * transaction, detail) are kept in one property and shown again as prefixed pass-through
 * properties, so each row has a single level of fields. RpTrustJournal and RpTrustRegister both
 * combine an RpTrustTransaction and RpTrustDetails built from the same TrustTransaction.
 * Running-balance and total fields are never set here and stay zero until the caller assigns them
 * after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities.Extensions;
using OBVATO.DataContracts;
using System.IO;
using Newtonsoft.Json;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;

using Stimulsoft.Pdf;
using Stimulsoft.Pdf.Security;
using Stimulsoft.Report.Export;
using AWSoft.EPDF.Core.IO;
using Stimulsoft.Report.Components;
using System.Data;
using OBVATO.Utilities.DBDriver;

namespace OBVATO.Reporting
{
    // une transaction de fonds detenu en fiducie (client asset)
    public class RpTrustAsset
    {
        /// <summary>
        /// Works out custody status from the asset's transaction list. Each "latest" or "first"
        /// query sorts by Date, then by Id to break ties, so two moves on the same day are ordered
        /// by Id.
        /// </summary>
        public RpTrustAsset(OBVATO.Core.DataObjects.ClientAsset data)
        {
            AssetId = data.Id;
            Description = data.Description;
            ClassificationItem type = null;
            // TypeId is compared as a nullable, so a null, zero or negative type id skips the
            // lookup and AssetType becomes an empty string.
            if (data.TypeId > 0)
                type = OBVATO.Utilities.Singleton<ClassificationItemCachedCreator>.Instance.Create(data.TypeId.Value, data.Context);
            AssetType = type != null ? type.Value.ToString() : "";

            // base info
            Matter = RpMatterInfos.CreateWithCache(data.Matter);

            // transactions
            Details = (from x in data.Transactions
                       select new RpTrustAssetTransaction(x)).ToList();

            // on cherche la derniere transaction
            var lastTransaction = data.Transactions.OrderByDescending(x => x.Date).ThenByDescending(x => x.Id).FirstOrDefault();
            // The asset counts as held only when the most recent move of any type is a
            // TakingPossession. For example, a possession with Id 5 and a remission with Id 7 on
            // the same day give the remission as latest, so CurrentlyInCharge stays false. With no
            // transactions it also stays false and CurrentLocation stays null.
            if (lastTransaction != null)
            {
                if (lastTransaction.Type == ClientAssetTransactionType.TakingPossession)
                {
                    CurrentlyInCharge = true;
                    CurrentLocation = lastTransaction.AssetLocation;
                }
            }

            // LastReceiptDate
            lastTransaction = data.Transactions.Where(x => x.Type == ClientAssetTransactionType.TakingPossession).OrderByDescending(x => x.Date).ThenByDescending(x => x.Id).FirstOrDefault();
            if (lastTransaction != null) LastReceiptDate = lastTransaction.Date;

            // LastGiveDate
            lastTransaction = data.Transactions.Where(x => x.Type == ClientAssetTransactionType.RemissionOfPossesion).OrderByDescending(x => x.Date).ThenByDescending(x => x.Id).FirstOrDefault();
            if (lastTransaction != null) LastGiveDate = lastTransaction.Date;

            // FirstReceiptDate
            lastTransaction = data.Transactions.Where(x => x.Type == ClientAssetTransactionType.TakingPossession).OrderBy(x=>x.Date).ThenBy(x => x.Id).FirstOrDefault();
            if (lastTransaction != null) FirstReceiptDate = lastTransaction.Date;


        }
        public Int32 AssetId { get; set; }
        public string Description { get; set; }
        public string AssetType { get; set; }
        public bool CurrentlyInCharge { get; set; }
        public string CurrentLocation { get; set; }
        public DateTime? LastReceiptDate { get; set; }
        public DateTime? FirstReceiptDate { get; set; }
        public DateTime? LastGiveDate { get; set; }

        /// <summary>
        /// Neither date is assigned by the constructor; both stay null unless set after
        /// construction.
        /// </summary>
        public DateTime? LastInvoiceDate { get; set; }
        public DateTime? LastPaymentDate { get; set; }
        public RpMatterInfos Matter { get; set; }
        public Int32 MatterMatterId { get { return Matter.MatterId; } }
        public string MatterMatterNumber { get { return Matter.MatterNumber; } }
        public DateTime? MatterOpenDate { get { return Matter.OpenDate; } }
        public DateTime? MatterEndDate { get { return Matter.EndDate; } }
        public Int32 MatterClientId { get { return Matter.ClientId; } }
        public string MatterClientName { get { return Matter.ClientName; } }
        public string MatterClientNumber { get { return Matter.ClientNumber; } }
        public string MatterClientPhone { get { return Matter.ClientPhone; } }
        public Int32 MatterERDId { get { return Matter.ERDId; } }
        public string MatterERDName { get { return Matter.ERDName; } }
        public Int32 MatterERCId { get { return Matter.ERCId; } }
        public string MatterERCName { get { return Matter.ERCName; } }
        public string MatterMatterDescription { get { return Matter.MatterDescription; } }
        public string MatterMatterType { get { return Matter.MatterType; } }
        public string MatterPriceMode { get { return Matter.PriceMode; } }
        public Int32 MatterPriceModeSystemId { get { return Matter.PriceModeSystemId; } }
        public decimal MatterFlatRateAmount { get { return Matter.FlatRateAmount; } }
        public List<RpNoteRow> MatterNotes { get { return Matter.Notes; } }
        public string MatterMatterState { get { return Matter.MatterState; } }
        public Int32 MatterInfoBureauId { get { return Matter.InfoBureauId; } }
        public string MatterInfoBureauIdentifiant { get { return Matter.InfoBureauIdentifiant; } }
        /// <summary>
        /// Unlike the Matter* properties, this list is filled by the constructor and does not
        /// depend on Matter.
        /// </summary>
        public List<RpTrustAssetTransaction> Details { get; set; }
    }

    public class RpTrustAssetTransaction
    {
        /// <summary>
        /// Copies one custody move. A party with a positive actor id is named by the actor's
        /// DisplayName, falling back to the free-text name when the actor object is null. Otherwise
        /// only the free-text name is used.
        /// </summary>
        public RpTrustAssetTransaction(OBVATO.Core.DataObjects.ClientAssetTransaction data)
        {
            TransId = data.Id;
            TransDate = data.Date;
            Location = data.AssetLocation;
            if (data.FromActorId > 0)
                From = GetName(data.FromActor, data.FromName);
            else
                From = data.FromName;
            if (data.ToActorId > 0)
                To = GetName(data.ToActor, data.ToName);
            else
                To = data.ToName;
            ReceiptNumber = data.ReceiptNumber;
            // Operation holds the enum's description text, not its numeric value.
            Operation = data.Type.GetEnumDescription();
        }
        public Int32 TransId { get; set; }
        public DateTime? TransDate { get; set; }
        public string Location { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string ReceiptNumber { get; set; }
        public string Operation { get; set; }
        /// <summary>
        /// Prefers the linked actor's display name and returns the supplied free-text name only
        /// when no actor object is loaded.
        /// </summary>
        string GetName(OBVATO.Core.DataObjects.Actor actor, string defaultName)
        {
            if (actor != null)
                return actor.DisplayName;
            return defaultName;
        }
    }

    // une page de journal de fiducie
    public class RpTrustJournal
    {
        /// <summary>
        /// Totals one journal page. The main transaction is always the first detail. With
        /// includeChild, the sub-ledger transactions whose MainTransactionId equals data.Id are
        /// loaded, and only those that are TrustTransaction instances are added after it.
        /// </summary>
        public RpTrustJournal(OBVATO.Core.DataObjects.TrustTransaction data, Boolean includeChild)
        {
            Transaction = new RpTrustTransaction(data);
            Details = new List<RpTrustDetails>();

            // The false argument makes the detail look up its matter by MatterId and Context
            // instead of using the transaction's MatterRef.
            Details.Add(new RpTrustDetails(data,false));

            if (includeChild)
            {
                var col = new OBVATO.Core.DataObjects.SubLedgerTransactionCollection(data.Context);
                col.Load(new OBVATO.Core.Filter.Criterion(OBVATO.Core.DataObjects.LedgerEntity.TrustTransaction, OBVATO.Core.DataObjects.TrustTransactionAttributes.MainTransactionId, data.Id));
                foreach (var x in col.OfType<OBVATO.Core.DataObjects.TrustTransaction>())
                {
                    Details.Add(new RpTrustDetails(x,false));
                }
            }


            // The details are summed and the sign of the sum is dropped. For totals 100 and 50 the
            // sum is 150: a TrustAdvance sets Debit and Normalized to 150, and any other type sets
            // Credit to 150 and Normalized to -150. Totals -100 and 30 sum to -70, which still
            // becomes 70.
            if (data.TransType == OBVATO.Core.DataObjects.SubLedgerTransactionType.TrustAdvance)
            {
                Debit = Math.Abs(Details.Sum(x => x.Total));
                Normalized = Debit;
            }
            else
            {
                Credit = Math.Abs(Details.Sum(x => x.Total));
                Normalized = -Credit;
            }
        }

        /// <summary>
        /// Internal, so it is not among the public properties. The Transaction* getters below
        /// expose its values instead.
        /// </summary>
        internal RpTrustTransaction Transaction { get; set; }
        public Int32 TransactionTransId { get { return Transaction.TransId; } }
        public string TransactionTransNumber { get { return Transaction.TransNumber; } }
        public string TransactionCheckNumber { get { return Transaction.CheckNumber; } }
        public string TransactionTransType { get { return Transaction.TransType; } }
        public DateTime TransactionTransDate { get { return Transaction.TransDate; } }
        public string TransactionTransRef { get { return Transaction.TransRef; } }
        public string TransactionTransDescription { get { return Transaction.TransDescription; } }
        public Int32 TransactionAccountId { get { return Transaction.AccountId; } }
        public string TransactionAccountNumber { get { return Transaction.AccountNumber; } }
        public string TransactionAccountName { get { return Transaction.AccountName; } }
        public bool TransactionAccountIsInactive { get { return Transaction.AccountIsInactive; } }
        public bool TransactionAccountMaskIfBalanceIsZero { get { return Transaction.AccountMaskIfBalanceIsZero; } }
        public List<RpTrustDetails> Details { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public decimal Normalized { get; set; }
        /// <summary>
        /// Not computed here; it stays 0 unless the caller fills it in after ordering the pages.
        /// </summary>
        public decimal NormalizedAccount_SumRunning { get; set; }

    }

    // une transaction de fonds detenu en fiducie
    public class RpTrustTransaction
    {
        public RpTrustTransaction(OBVATO.Core.DataObjects.TrustTransaction data)
        {
            LoadData(data);
        }
        public Int32 TransId { get; set; }
        public string TransNumber { get; set; }
        public string TransType { get; set; }
        public DateTime TransDate { get; set; }
        public string TransRef { get; set; }
        public string TransDescription { get; set; }
        public Int32 AccountId { get; set; }
        public string AccountNumber { get; set; }
        public string AccountName { get; set; }
        public bool AccountIsInactive { get; set; }
        public bool AccountMaskIfBalanceIsZero { get; set; }
        public Int32 TransTypeId { get; set; }
        public string TransMode { get; set; }
        public string Giver { get; set; }
        public string Reveiver { get; set; }
        public string User { get; set; }
        public string ReceiptNo { get; set; }
        public string ReceiptReason { get; set; }
        public string CheckNumber { get; set; }

        /// <summary>
        /// Copies display fields from the transaction. A null TransDate becomes DateTime.MinValue
        /// through GetValueOrDefault, and CheckNumber is null when there is no check.
        /// </summary>
        void LoadData(OBVATO.Core.DataObjects.TrustTransaction data)
        {
            TransId = data.Id;
            TransNumber = data.Number;
            TransType = data.TransType.GetEnumDescription();
            TransDate = data.TransDate.GetValueOrDefault();
            TransRef = data.Reference;
            TransDescription = data.Description;
            TransMode= data.TransModeString;
            TransTypeId = (Int32)data.TransType;
            CheckNumber= data.Check?.Number;
            // compte
            var account = OBVATO.Utilities.Singleton<GLAccountCachedCreator>.Instance.Create(data.MainAccountId, data.Context);
            if (account != null)
            {
                AccountId = account.Id;
                AccountNumber = account.Number;
                AccountName = account.Name.ToString();
                AccountIsInactive = account.IsInactive;
                AccountMaskIfBalanceIsZero = account.MaskIfBalanceIsZero;
            }
            var receipt = data.Receipt;
            // Giver, Reveiver, User, ReceiptNo and ReceiptReason are set only inside this block,
            // so a transaction with no receipt leaves all of them null.
            if (receipt != null)
            {
                ReceiptNo = receipt.Number;
                
                //info au recette
                    string emitted = receipt.EmittedBy;
                    // Starts from the receipt's free-text emitter and replaces it with the actor's
                    // display name only when the id is positive and the actor is found.
                    if (receipt.EmittedById > 0)
                    {
                        var actor = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.ActorCachedCreator>.Instance.Create(receipt.EmittedById, data.Context);
                        if (actor != null)
                            emitted = actor.DisplayName;
                    }

                    string client = receipt.ReceiptTo;
                // The administrator is the display name of the actor linked to the matter's info
                // bureau. When the matter has no info bureau, the master info bureau is used. This
                // reads data.MatterRef, so the matter reference must be loaded.
                var infoBureau = data.MatterRef.InfoBureauRef;
                if (infoBureau == null)
                    infoBureau = OBVATO.Core.BusinessTools.BTInfoBureau.GetMasterInfoBureau(data.Context);
                string administrator = infoBureau.ActorRef.DisplayName;
                // A TrustAdvance runs from the client (the receipt's ReceiptTo) to the
                // administrator; every other type runs the other way. User is the emitter in both
                // cases.
                if (data.TransType == OBVATO.Core.DataObjects.SubLedgerTransactionType.TrustAdvance)
                {
                    Giver = client;
                    Reveiver = administrator;
                    User = emitted;
                }
                else
                {
                    Giver = administrator;
                    User = emitted;
                    Reveiver = client;
                }

                ReceiptReason = receipt.Reason;
             }
        }
    }

    // un detail de transaction
    public class RpTrustDetails
    {
        /// <summary>
        /// The useTransMatter flag picks the matter source: true reuses the loaded MatterRef
        /// object, false (the default) looks the matter up by MatterId and Context.
        /// </summary>
        public RpTrustDetails(OBVATO.Core.DataObjects.TrustTransaction data, Boolean useTransMatter = false)
        {
            if (useTransMatter)
            {
                Matter = RpMatterInfos.CreateWithCache(data.MatterRef);
            }
            else
            {
                Matter = RpMatterInfos.CreateWithCache(data.MatterId, data.Context);
            }
            Fee = data.MntFee;
            Settlement = data.MntSettlement;
            // Net amount of the line. For example, TotalTransAmount 500 and TotalPayAmount 200
            // give Total 300. RpTrustJournal sums this value across its details.
            Total = data.TotalTransAmount - data.TotalPayAmount;
        }
        /// <summary>
        /// Internal, like Transaction in RpTrustJournal. RpTrustRegister also reads it through
        /// Detail.Matter.
        /// </summary>
        internal RpMatterInfos Matter { get; set; }
        public Int32 MatterMatterId { get { return Matter.MatterId; } }
        public string MatterMatterNumber { get { return Matter.MatterNumber; } }
        public DateTime? MatterOpenDate { get { return Matter.OpenDate; } }
        public DateTime? MatterEndDate { get { return Matter.EndDate; } }
        public Int32 MatterClientId { get { return Matter.ClientId; } }
        public string MatterClientName { get { return Matter.ClientName; } }
        public string MatterClientNumber { get { return Matter.ClientNumber; } }
        public string MatterClientPhone { get { return Matter.ClientPhone; } }
        public Int32 MatterERDId { get { return Matter.ERDId; } }
        public string MatterERDName { get { return Matter.ERDName; } }
        public Int32 MatterERCId { get { return Matter.ERCId; } }
        public string MatterERCName { get { return Matter.ERCName; } }
        public string MatterMatterDescription { get { return Matter.MatterDescription; } }
        public string MatterMatterType { get { return Matter.MatterType; } }
        public string MatterPriceMode { get { return Matter.PriceMode; } }
        public Int32 MatterPriceModeSystemId { get { return Matter.PriceModeSystemId; } }
        public decimal MatterFlatRateAmount { get { return Matter.FlatRateAmount; } }
        public string MatterMatterState { get { return Matter.MatterState; } }
        public Int32 MatterInfoBureauId { get { return Matter.InfoBureauId; } }
        public string MatterInfoBureauIdentifiant { get { return Matter.InfoBureauIdentifiant; } }

        public decimal Fee { get; set; }
        public decimal Settlement { get; set; }
        public decimal Total { get; set; }
    }
    
    // un detail de transaction + champs additionnels
    public class RpTrustRegister
    {
        /// <summary>
        /// Builds the detail and the transaction view from the same transaction. The detail uses
        /// useTransMatter true, so the matter comes from MatterRef, unlike RpTrustJournal, which
        /// looks it up by id.
        /// </summary>
        public RpTrustRegister(OBVATO.Core.DataObjects.TrustTransaction data)
        {
            Detail = new RpTrustDetails(data, useTransMatter: true);
            Transaction = new RpTrustTransaction(data);
        }
        /// <summary>
        /// This field and the three below are not set by the constructor; they stay 0 unless
        /// assigned after construction.
        /// </summary>
        public decimal AccountTotal { get; set; }

        public decimal TrustTotal { get; set; }

        public decimal AccountRunningBalance { get; set; }

        public decimal MatterAccountRunningBalance { get; set; }

        internal RpTrustDetails Detail { get; set; }
        public Int32 DetailMatterMatterId { get { return Detail.Matter.MatterId; } }
        public string DetailMatterMatterNumber { get { return Detail.Matter.MatterNumber; } }
        public DateTime? DetailMatterOpenDate { get { return Detail.Matter.OpenDate; } }
        public DateTime? DetailMatterEndDate { get { return Detail.Matter.EndDate; } }
        public Int32 DetailMatterClientId { get { return Detail.Matter.ClientId; } }
        public string DetailMatterClientName { get { return Detail.Matter.ClientName; } }
        public string DetailMatterClientNumber { get { return Detail.Matter.ClientNumber; } }
        public string DetailMatterClientPhone { get { return Detail.Matter.ClientPhone; } }
        public Int32 DetailMatterERDId { get { return Detail.Matter.ERDId; } }
        public string DetailMatterERDName { get { return Detail.Matter.ERDName; } }
        public Int32 DetailMatterERCId { get { return Detail.Matter.ERCId; } }
        public string DetailMatterERCName { get { return Detail.Matter.ERCName; } }
        public string DetailMatterMatterDescription { get { return Detail.Matter.MatterDescription; } }
        public string DetailMatterMatterType { get { return Detail.Matter.MatterType; } }
        public string DetailMatterPriceMode { get { return Detail.Matter.PriceMode; } }
        public Int32 DetailMatterPriceModeSystemId { get { return Detail.Matter.PriceModeSystemId; } }
        public decimal DetailMatterFlatRateAmount { get { return Detail.Matter.FlatRateAmount; } }
        public string DetailMatterMatterState { get { return Detail.Matter.MatterState; } }
        public decimal DetailFee { get { return Detail.Fee; } }
        public decimal DetailSettlement { get { return Detail.Settlement; } }
        public decimal DetailTotal { get { return Detail.Total; } }
        internal RpTrustTransaction Transaction { get; set; }
        public Int32 TransactionTransId { get { return Transaction.TransId; } }
        public string TransactionTransNumber { get { return Transaction.TransNumber; } }
        public string TransactionCheckNumber { get { return Transaction.CheckNumber; } }
        public string TransactionTransType { get { return Transaction.TransType; } }
        public DateTime TransactionTransDate { get { return Transaction.TransDate; } }
        public string TransactionTransRef { get { return Transaction.TransRef; } }
        public string TransactionTransDescription { get { return Transaction.TransDescription; } }
        public Int32 TransactionAccountId { get { return Transaction.AccountId; } }
        public string TransactionAccountNumber { get { return Transaction.AccountNumber; } }
        public string TransactionAccountName { get { return Transaction.AccountName; } }
        public bool TransactionAccountIsInactive { get { return Transaction.AccountIsInactive; } }
        /// <summary>
        /// The only pass-through with a setter. Assigning it writes into the Transaction object
        /// shared by this row.
        /// </summary>
        public bool TransactionAccountMaskIfBalanceIsZero { get { return Transaction.AccountMaskIfBalanceIsZero; } set { Transaction.AccountMaskIfBalanceIsZero = value; } }
        public string TransactionTransMode { get { return Transaction.TransMode; } }
        public Int32 TransactionTransTypeId { get { return Transaction.TransTypeId; } }
        public string TransactionGiver { get { return Transaction.Giver; } }
        public string TransactionReveiver { get { return Transaction.Reveiver; } }
        public string TransactionUser { get { return Transaction.User; } }
        public string TransactionReceiptNo { get { return Transaction.ReceiptNo; } }
        public string TransactionReceiptReason { get { return Transaction.ReceiptReason; } }

    }

    // Grand Livre - Etat des résultats
    public class RpEarningStatement
    {
        /// <summary>
        /// Both lists start empty, so callers can add grouped accounts without checking for null.
        /// </summary>
        public RpEarningStatement()
        {
            Revenue = new List<RpGLAccountGrouped>();
            Expense = new List<RpGLAccountGrouped>();

        }

        public List<RpGLAccountGrouped> Revenue { get; set; }

        public List<RpGLAccountGrouped> Expense { get; set; }

        public string NetIncomeName { get; set; }

    }

    // Grand Livre - Rapport comparatif d'états de résultat
    public class RpEarningStatementComparative
    {
        /// <summary>
        /// Both lists start empty, as in RpEarningStatement. The four date properties below are
        /// never set here and stay null unless the caller assigns them.
        /// </summary>
        public RpEarningStatementComparative()
        {
            Revenue = new List<RpGLAccountGroupedComparative>();
            Expense = new List<RpGLAccountGroupedComparative>();
        }

        public List<RpGLAccountGroupedComparative> Revenue { get; set; }

        public List<RpGLAccountGroupedComparative> Expense { get; set; }

        public string NetIncomeName { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime? StartComparativeDate { get; set; }

        public DateTime? EndComparativeDate { get; set; }
    }

    // Grand livre - Compte
    public class RpGLAccount
    {
        /// <summary>
        /// A null data object leaves every property at its default. Otherwise the signed
        /// balanceDebit is split into one side only, so Debit and Credit are never both non-zero
        /// here.
        /// </summary>
        public RpGLAccount(OBVATO.Core.DataObjects.GLAccount data, decimal balanceDebit)
        {
            if (data!=null)
            {
                Id = data.Id;
                Number = data.Number;
                Name = data.Name.Value;
                CategoryId = (Int32)data.Category;
                Category = data.Category.GetEnumDescription();
                // SubCategory stays null when the account has no defined subcategory.
                if (data.SubCategory != GLAccountSubCategory.NotDefined) SubCategory = data.SubCategory.GetEnumDescription();
                IsInactive = data.IsInactive;
                // Amounts that pass AmountIsPositive(true) go to Debit unchanged. Any other amount
                // goes to Credit as its absolute value, so -250 gives Credit 250 and Debit 0.
                if (balanceDebit.AmountIsPositive(true))
                    Debit = balanceDebit;
                else
                    Credit = Math.Abs(balanceDebit);
                NormalBalanceIsDebit = OBVATO.Core.BusinessTools.Ledger.BTGL.GetAccountBalanceKind(data) == OBVATO.Core.DataObjects.GLBalanceKind.Debit;
                // GroupFlat stays null for an account with no group.
                if (data.Group != null) GroupFlat = data.Group.PathValue;
                // An inactive account is always flagged for masking, even when its own
                // MaskIfBalanceIsZero is false.
                MaskIfBalanceIsZero = data.MaskIfBalanceIsZero || data.IsInactive;
            }
        }
        public Int32 Id { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public Int32 CategoryId { get; set; }
        public string SubCategory { get; set; }
        public bool IsInactive { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public bool NormalBalanceIsDebit { get; set; }
        public bool MaskIfBalanceIsZero { get; set; }
        /// <summary>
        /// Computed on every read from NormalBalanceIsDebit, Debit and Credit through BTGL, so any
        /// later change to those properties shows up here.
        /// </summary>
        public decimal Normalized { get { return OBVATO.Core.BusinessTools.Ledger.BTGL.GetNormalizedAmount(this.NormalBalanceIsDebit ? OBVATO.Core.DataObjects.GLBalanceKind.Debit : OBVATO.Core.DataObjects.GLBalanceKind.Credit, this.Debit, this.Credit); } }
        public string GroupFlat { get; set; }
    }
}
