/*
 * Keeps the search index entry of a share transaction in line with the transaction. SyncFrom reads
 * the debit and credit share accounts to find the holders on each side, their names and
 * categories, reads the issued certificate, derives the share count and the amount still due, adds
 * the searched texts and saves. A deleted transaction instead removes an entry that was saved.
 * Each property is a typed view of one value in the shared Attributes, read the same way whether
 * SyncFrom, a query result or a caller set it.
 */
using System;
using System.Linq;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entry of a share transaction (table indexed_data of
    /// IndexedDataEntity.ShareTransaction, same id): its corporation, date and operation, the
    /// holders it takes shares from (transferor) and gives shares to (assignee), the certificate
    /// issued, the categories, quantities and amounts, and the transaction it belongs to. The
    /// searched texts are the names of the holders, the certificate and the category.
    /// </summary>
    public class IndexedShareTransaction : IndexedObject<ShareTransaction>
    {
        /// <summary>
        /// Handed to every base constructor; it is 4 here where the planning and share category
        /// entries pass 2.
        /// </summary>
        private const int c_NumberOfPredeterminedColumns = 4;

        public IndexedShareTransaction(Context context = null)
            : this(0, context)
        {
        }

        public IndexedShareTransaction(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        public IndexedShareTransaction(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedShareTransaction(Context.Storage);
        }

        protected override IBusinessObjectCreator<ShareTransaction> InstanceCreator
        {
            get { return Singleton<ShareTransactionCreator>.Instance; }
        }

        /// <summary>
        /// Brings the entry in line with the transaction and saves it; a deleted transaction
        /// removes its entry.
        /// </summary>
        public override void SyncFrom(ShareTransaction transaction)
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
            CorporationId = transaction.CorporationId;
            Date = transaction.Date;
            Operation = transaction.Operation;

            // An account id of 0 means no account on that side, and the account is then not read.
            ShareAccount debit = transaction.DebitAccountId != 0 ? transaction.DebitAccount : null;
            ShareAccount credit = transaction.CreditAccountId != 0 ? transaction.CreditAccount : null;
            // The holder of the debit account is the transferor; no account or a holder id of 0
            // gives null.
            TransferorId = debit != null && debit.CorpoActorId != 0 ? debit.CorpoActorId : (int?)null;
            // Null when any link from account to actor is missing.
            TransferorName = debit?.CorpoActorRef?.Actor?.DisplayName;
            AssigneeId = credit != null && credit.CorpoActorId != 0 ? credit.CorpoActorId : (int?)null;
            AssigneeName = credit?.CorpoActorRef?.Actor?.DisplayName;
            // At most one category id per side, kept as an array of one, or null when the side or
            // its category is missing.
            ShareCategoryDebitIds = debit != null && debit.CategoryId != 0 ? new[] { debit.CategoryId } : null;
            ShareCategoryCreditIds = credit != null && credit.CategoryId != 0 ? new[] { credit.CategoryId } : null;
            // The credit side's category when there is a credit account, else the debit side's;
            // with neither, null.
            ShareCategoryName = (credit ?? debit)?.Category?.FullName;

            // Null when no certificate was issued.
            Certificat = transaction.CertificateIssued?.Number;
            CreditedQuantity = transaction.CreditedQuantity;
            DebitedQuantity = transaction.DebitedQuantity;
            // The larger of the two quantities: 100 credited and 0 debited give 100, 50 credited
            // and 80 debited give 80.
            NumberOfShares = Math.Max(transaction.CreditedQuantity, transaction.DebitedQuantity);
            // A null consideration is stored as 0.
            ConsiderationPerShare = transaction.ConsiderationPerShare.GetValueOrDefault();
            TotalAmount = transaction.TotalConsideration.GetValueOrDefault();
            TotalAmountPaid = transaction.TotalPaid;
            // Due is the total less what was paid, a null total counting as 0: a total of 1000
            // with 400 paid gives 600.
            TotalAmountDue = transaction.TotalConsideration.GetValueOrDefault() - transaction.TotalPaid;
            // 0 means no linked transaction and is stored as null.
            LinkedTransactionId = transaction.LinkedTransactionId != 0 ? transaction.LinkedTransactionId : (int?)null;

            // The texts are finalized after the last one is added and before Save.
            AddToSearchParts(TransferorName, true);
            AddToSearchParts(AssigneeName, true);
            AddToSearchParts(Certificat, true);
            AddToSearchParts(ShareCategoryName, true);
            FinalizeSearchParts();
            Save();
        }

        #region Properties

        public int CorporationId
        {
            get { return Attributes[IndexedShareTransactionAttributes.CorporationId].CastTo<int>(); }
            set { SetAttribute(IndexedShareTransactionAttributes.CorporationId, value); }
        }

        /// <summary>
        /// Null when the transaction has no date.
        /// </summary>
        public DateTime? Date
        {
            get { return Attributes[IndexedShareTransactionAttributes.Date].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedShareTransactionAttributes.Date, value); }
        }

        public ShareOperations Operation
        {
            get { return Attributes[IndexedShareTransactionAttributes.Operation].CastTo<ShareOperations>(); }
            set { SetAttribute(IndexedShareTransactionAttributes.Operation, value); }
        }

        /// <summary>
        /// The holder (CorpoActor) the shares are taken from.
        /// </summary>
        public int? TransferorId
        {
            get { return Attributes[IndexedShareTransactionAttributes.TransferorId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedShareTransactionAttributes.TransferorId, value); }
        }

        public string TransferorName
        {
            get { return Attributes[IndexedShareTransactionAttributes.TransferorName] as string; }
            set { SetAttribute(IndexedShareTransactionAttributes.TransferorName, value); }
        }

        /// <summary>
        /// The holder (CorpoActor) the shares are given to.
        /// </summary>
        public int? AssigneeId
        {
            get { return Attributes[IndexedShareTransactionAttributes.AssigneeId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedShareTransactionAttributes.AssigneeId, value); }
        }

        public string AssigneeName
        {
            get { return Attributes[IndexedShareTransactionAttributes.AssigneeName] as string; }
            set { SetAttribute(IndexedShareTransactionAttributes.AssigneeName, value); }
        }

        /// <summary>
        /// The number of the certificate issued.
        /// </summary>
        public string Certificat
        {
            get { return Attributes[IndexedShareTransactionAttributes.Certificat] as string; }
            set { SetAttribute(IndexedShareTransactionAttributes.Certificat, value); }
        }

        /// <summary>
        /// Holds at most one id, from the debit account's category; null when there is none.
        /// </summary>
        public int[] ShareCategoryDebitIds
        {
            get { return Attributes[IndexedShareTransactionAttributes.ShareCategoryDebitIds] as int[]; }
            set { SetAttribute(IndexedShareTransactionAttributes.ShareCategoryDebitIds, value); }
        }

        /// <summary>
        /// The same for the credit account's category.
        /// </summary>
        public int[] ShareCategoryCreditIds
        {
            get { return Attributes[IndexedShareTransactionAttributes.ShareCategoryCreditIds] as int[]; }
            set { SetAttribute(IndexedShareTransactionAttributes.ShareCategoryCreditIds, value); }
        }

        public string ShareCategoryName
        {
            get { return Attributes[IndexedShareTransactionAttributes.ShareCategoryName] as string; }
            set { SetAttribute(IndexedShareTransactionAttributes.ShareCategoryName, value); }
        }

        /// <summary>
        /// The larger of the credited and debited quantities, not their sum.
        /// </summary>
        public decimal NumberOfShares
        {
            get { return Attributes[IndexedShareTransactionAttributes.NumberOfShares].CastTo<decimal>(); }
            set { SetAttribute(IndexedShareTransactionAttributes.NumberOfShares, value); }
        }

        /// <summary>
        /// Taken unchanged from the transaction, unlike NumberOfShares.
        /// </summary>
        public decimal CreditedQuantity
        {
            get { return Attributes[IndexedShareTransactionAttributes.CreditedQuantity].CastTo<decimal>(); }
            set { SetAttribute(IndexedShareTransactionAttributes.CreditedQuantity, value); }
        }

        public decimal DebitedQuantity
        {
            get { return Attributes[IndexedShareTransactionAttributes.DebitedQuantity].CastTo<decimal>(); }
            set { SetAttribute(IndexedShareTransactionAttributes.DebitedQuantity, value); }
        }

        /// <summary>
        /// 0 when the transaction gives no consideration per share.
        /// </summary>
        public decimal ConsiderationPerShare
        {
            get { return Attributes[IndexedShareTransactionAttributes.ConsiderationPerShare].CastTo<decimal>(); }
            set { SetAttribute(IndexedShareTransactionAttributes.ConsiderationPerShare, value); }
        }

        /// <summary>
        /// 0 when the transaction gives no total.
        /// </summary>
        public decimal TotalAmount
        {
            get { return Attributes[IndexedShareTransactionAttributes.TotalAmount].CastTo<decimal>(); }
            set { SetAttribute(IndexedShareTransactionAttributes.TotalAmount, value); }
        }

        public decimal TotalAmountPaid
        {
            get { return Attributes[IndexedShareTransactionAttributes.TotalAmountPaid].CastTo<decimal>(); }
            set { SetAttribute(IndexedShareTransactionAttributes.TotalAmountPaid, value); }
        }

        /// <summary>
        /// The total less the amount paid, as SyncFrom computes it.
        /// </summary>
        public decimal TotalAmountDue
        {
            get { return Attributes[IndexedShareTransactionAttributes.TotalAmountDue].CastTo<decimal>(); }
            set { SetAttribute(IndexedShareTransactionAttributes.TotalAmountDue, value); }
        }

        /// <summary>
        /// The transaction this one belongs to (a multiple conversion...).
        /// </summary>
        public int? LinkedTransactionId
        {
            get { return Attributes[IndexedShareTransactionAttributes.LinkedTransactionId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedShareTransactionAttributes.LinkedTransactionId, value); }
        }

        /// <summary>
        /// The operation (ShareOperations value) of the child transactions of a multiple conversion.
        /// </summary>
        public int? LinkedTransactionOperation
        {
            // SyncFrom does not set it, so it holds what the entry's attributes were built or set
            // with.
            get { return Attributes[IndexedShareTransactionAttributes.LinkedTransactionOperation].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedShareTransactionAttributes.LinkedTransactionOperation, value); }
        }

        #endregion
    }
}
