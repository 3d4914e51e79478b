/*
 * Keeps the search index entry of a sub-ledger transaction in line with the transaction. SyncFrom
 * copies the transaction's own fields and lets SetAmounts spread its amount over the columns of
 * its kind. It then takes matter, pricing mode, classification and actor values from the matter
 * and actor, adds the searched texts and saves. A deleted transaction instead removes an entry
 * that was saved. SetAmounts clears every amount column before it fills any, so it can run again
 * on a filled entry.
 */
using System;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entry of a sub-ledger transaction (table indexed_data.subledger_transaction,
    /// same id): what the client and supplier transaction lists, their totals and the financial
    /// summary read. The amount of the transaction is put in the column of its kind:
    /// Billing (billing kinds: invoice, credit, interest, radiation, purchase...), Cashing (payment
    /// kinds: payment, refund, NSF, adjustment...), Provision (provision), ThrustDeposit and
    /// ThrustWithdrawal (trust advance and withdrawal, with ThrustBalance the deposit less the
    /// withdrawal); Balance is the balance of the transaction (trust transactions have none).
    /// The searched texts are the number, the reference and the description.
    /// </summary>
    public class IndexedSubLedgerTransaction : IndexedObject<SubLedgerTransaction>
    {
        private const int c_NumberOfPredeterminedColumns = 3;

        public IndexedSubLedgerTransaction(Context context = null)
            : this(0, context)
        {
        }

        public IndexedSubLedgerTransaction(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        public IndexedSubLedgerTransaction(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedSubLedgerTransaction(Context.Storage);
        }

        protected override IBusinessObjectCreator<SubLedgerTransaction> InstanceCreator
        {
            get { return Singleton<SubLedgerTransactionCreator>.Instance; }
        }

        /// <summary>
        /// Brings the entry in line with the transaction and saves it; a deleted transaction
        /// removes its entry.
        /// </summary>
        public override void SyncFrom(SubLedgerTransaction transaction)
        {
            if (transaction.IsDeleted)
            {
                // Id 0 means the transaction was never stored and IsNew means the entry was never
                // saved; either way there is no row to delete, and nothing is written for a
                // deleted transaction.
                if (transaction.Id != 0 && !IsNew)
                    Delete();
                return;
            }

            // The entry takes the transaction's id as its own key.
            Id = transaction.Id;
            MatterId = transaction.MatterId;
            ActorId = transaction.ActorId;
            Date = transaction.TransDate;
            Number = transaction.Number;
            Reference = transaction.Reference;
            Description = transaction.Description;
            Type = transaction.TransType;
            PaymentMode = transaction.TransMode;
            IsPaid = transaction.IsPaid;
            // A check number only when the transaction has a check; otherwise null, and also null
            // when Check is null.
            CheckNumber = transaction.HasCheck ? transaction.Check?.Number : null;

            // SetAmounts works from the transaction alone and sets no value the other steps set,
            // so its place among these steps does not change the result.
            SetAmounts(transaction);

            // MatterId 0 means no matter, and the matter is then not read; the matter values below
            // become null or false.
            Matter matter = transaction.MatterId != 0 ? transaction.MatterRef : null;
            MatterNumber = matter?.Number;
            MatterType = matter?.MatterTypeId;
            MatterIsRestricted = matter != null && matter.IsRestricted;
            InfoBureauId = matter?.InfoBureauId;
            InfoBureauIdentifiant = matter?.InfoBureauRef?.Identifiant;
            // The transaction's own pricing mode wins, else the matter's: null and 2 give 2, 1 and
            // 2 give 1; with no matter and none on the transaction, null.
            PricingModeSystemId = transaction.PricingModeSystemId ?? matter?.PricingModeSystemId;
            // Classifications come from the matter, not the transaction; without a matter both
            // arrays are null.
            ClassificationDefIds = matter != null ? IndexedDataUtility.AddClassificationDefIds(matter.Classifications) : null;
            ClassificationItemIds = matter != null ? IndexedDataUtility.AddClassificationItemIds(matter.Classifications) : null;

            // The actor is read only for an id that is set and not 0; otherwise ActorName is null.
            Actor actor = transaction.ActorId.HasValue && transaction.ActorId.Value != 0 ? transaction.ActorRef : null;
            ActorName = actor?.FullName;

            // The texts are finalized after the last one is added and before Save.
            AddToSearchParts(Number, true);
            AddToSearchParts(Reference, true);
            AddToSearchParts(Description, true);
            FinalizeSearchParts();
            Save();
        }

        /// <summary>
        /// Puts the amount of the transaction in the columns of its kind (see the class).
        /// </summary>
        public void SetAmounts(SubLedgerTransaction transaction)
        {
            // The type decides the column: trust kinds first, then Provision, then payment kinds,
            // and billing for the rest.
            SubLedgerTransactionType type = transaction.TransType;
            bool isTrust = BTSubLedgerTransaction.IsTrustTransaction(type);
            // The amount is used only for trust kinds, and only by its size.
            decimal amount = BTSubLedgerTransaction.GetTransactionAmountValue(transaction);

            // Every amount column is cleared first, so an entry whose transaction changed kind
            // keeps no amount from the former kind; only the columns of the current kind are
            // filled below.
            Billing = null;
            Cashing = null;
            Provision = null;
            ThrustDeposit = null;
            ThrustWithdrawal = null;
            ThrustBalance = null;
            // Trust transactions carry no balance; every other kind keeps the transaction's own.
            Balance = isTrust ? (decimal?)null : transaction.Balance;

            if (isTrust)
            {
                // The sign of the amount is ignored: an advance of 250 or -250 gives ThrustDeposit
                // 250 and ThrustBalance 250.
                if (type == SubLedgerTransactionType.TrustAdvance)
                {
                    ThrustDeposit = Math.Abs(amount);
                    ThrustBalance = Math.Abs(amount);
                }
                else
                {
                    // Every other trust kind counts as a withdrawal: 250 or -250 gives
                    // ThrustWithdrawal 250 and ThrustBalance -250, so summing ThrustBalance gives
                    // deposits less withdrawals.
                    ThrustWithdrawal = Math.Abs(amount);
                    ThrustBalance = -Math.Abs(amount);
                }
            }
            else if (type == SubLedgerTransactionType.Provision)
            {
                // Provision takes TotalTransAmount as it is, not the amount found above.
                Provision = transaction.TotalTransAmount;
            }
            else if (BTSubLedgerTransaction.TransactionTypeIsPayment(type))
            {
                // Payment kinds take TotalPayAmount rather than TotalTransAmount.
                Cashing = transaction.TotalPayAmount;
            }
            else
            {
                // Any kind that is neither trust, provision nor payment falls here and is billed.
                Billing = transaction.TotalTransAmount;
            }
        }

        #region Properties

        public int? MatterId
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.MatterId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedSubLedgerTransactionAttributes.MatterId, value); }
        }

        public int? ActorId
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.ActorId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedSubLedgerTransactionAttributes.ActorId, value); }
        }

        public DateTime? Date
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.Date].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedSubLedgerTransactionAttributes.Date, value); }
        }

        public string Number
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.Number] as string; }
            set { SetAttribute(IndexedSubLedgerTransactionAttributes.Number, value); }
        }

        public SubLedgerTransactionType Type
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.Type].CastTo<SubLedgerTransactionType>(); }
            set { SetAttribute(IndexedSubLedgerTransactionAttributes.Type, value); }
        }

        public SubLedgerTransactionMode PaymentMode
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.PaymentMode].CastTo<SubLedgerTransactionMode>(); }
            set { SetAttribute(IndexedSubLedgerTransactionAttributes.PaymentMode, value); }
        }

        /// <summary>
        /// Set only for billing kinds; null for every other kind.
        /// </summary>
        public decimal? Billing
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.Billing].CastTo<decimal?>(); }
            set { SetNullableAttribute(IndexedSubLedgerTransactionAttributes.Billing, value); }
        }

        /// <summary>
        /// Set only for payment kinds.
        /// </summary>
        public decimal? Cashing
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.Cashing].CastTo<decimal?>(); }
            set { SetNullableAttribute(IndexedSubLedgerTransactionAttributes.Cashing, value); }
        }

        /// <summary>
        /// Null for trust transactions.
        /// </summary>
        public decimal? Balance
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.Balance].CastTo<decimal?>(); }
            set { SetNullableAttribute(IndexedSubLedgerTransactionAttributes.Balance, value); }
        }

        /// <summary>
        /// Set only for the Provision kind.
        /// </summary>
        public decimal? Provision
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.Provision].CastTo<decimal?>(); }
            set { SetNullableAttribute(IndexedSubLedgerTransactionAttributes.Provision, value); }
        }

        /// <summary>
        /// Positive amount of a trust advance; null otherwise.
        /// </summary>
        public decimal? ThrustDeposit
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.ThrustDeposit].CastTo<decimal?>(); }
            set { SetNullableAttribute(IndexedSubLedgerTransactionAttributes.ThrustDeposit, value); }
        }

        /// <summary>
        /// Positive amount of any other trust transaction; null otherwise.
        /// </summary>
        public decimal? ThrustWithdrawal
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.ThrustWithdrawal].CastTo<decimal?>(); }
            set { SetNullableAttribute(IndexedSubLedgerTransactionAttributes.ThrustWithdrawal, value); }
        }

        /// <summary>
        /// Signed: the deposit as is, the withdrawal negated; null for non-trust kinds.
        /// </summary>
        public decimal? ThrustBalance
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.ThrustBalance].CastTo<decimal?>(); }
            set { SetNullableAttribute(IndexedSubLedgerTransactionAttributes.ThrustBalance, value); }
        }

        public bool IsPaid
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.IsPaid].CastTo<bool>(); }
            set { SetAttribute(IndexedSubLedgerTransactionAttributes.IsPaid, value); }
        }

        public string Reference
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.Reference] as string; }
            set { SetAttribute(IndexedSubLedgerTransactionAttributes.Reference, value); }
        }

        /// <summary>
        /// Null without a check.
        /// </summary>
        public string CheckNumber
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.CheckNumber] as string; }
            set { SetAttribute(IndexedSubLedgerTransactionAttributes.CheckNumber, value); }
        }

        public string MatterNumber
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.MatterNumber] as string; }
            set { SetAttribute(IndexedSubLedgerTransactionAttributes.MatterNumber, value); }
        }

        /// <summary>
        /// The matter's type id; null without a matter.
        /// </summary>
        public int? MatterType
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.MatterType].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedSubLedgerTransactionAttributes.MatterType, value); }
        }

        /// <summary>
        /// False without a matter.
        /// </summary>
        public bool MatterIsRestricted
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.MatterIsRestricted].CastTo<bool>(); }
            set { SetAttribute(IndexedSubLedgerTransactionAttributes.MatterIsRestricted, value); }
        }

        /// <summary>
        /// The actor's full name; null without an actor or for ActorId 0.
        /// </summary>
        public string ActorName
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.ActorName] as string; }
            set { SetAttribute(IndexedSubLedgerTransactionAttributes.ActorName, value); }
        }

        public int? InfoBureauId
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.InfoBureauId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedSubLedgerTransactionAttributes.InfoBureauId, value); }
        }

        public string InfoBureauIdentifiant
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.InfoBureauIdentifiant] as string; }
            set { SetAttribute(IndexedSubLedgerTransactionAttributes.InfoBureauIdentifiant, value); }
        }

        /// <summary>
        /// The transaction's own pricing mode, else its matter's.
        /// </summary>
        public int? PricingModeSystemId
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.PricingModeSystemId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedSubLedgerTransactionAttributes.PricingModeSystemId, value); }
        }

        /// <summary>
        /// From the matter's classifications; null without a matter.
        /// </summary>
        public int[] ClassificationItemIds
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.ClassificationItemIds].CastTo<int[]>(); }
            set { SetAttribute(IndexedSubLedgerTransactionAttributes.ClassificationItemIds, value); }
        }

        public int[] ClassificationDefIds
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.ClassificationDefIds].CastTo<int[]>(); }
            set { SetAttribute(IndexedSubLedgerTransactionAttributes.ClassificationDefIds, value); }
        }

        /// <summary>
        /// Not a column of the index (no mapping): kept in the entry only while it lives.
        /// </summary>
        public string Description
        {
            get { return Attributes[IndexedSubLedgerTransactionAttributes.Description] as string; }
            set { SetAttribute(IndexedSubLedgerTransactionAttributes.Description, value); }
        }

        #endregion
    }
}
