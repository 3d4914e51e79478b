/*
 * Keeps the search index row of a general ledger transaction in step with that transaction.
 * SyncFrom copies the number, reference, description, date and type, adds the three texts to the
 * search parts, finalizes them and saves. It deletes the row instead once the transaction is
 * deleted. Each property maps one IndexedGLTransactionAttributes column, and GLTransactionCreator
 * gives the base class its transactions.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entry of a general ledger transaction (table indexed_data.gl_transaction,
    /// same id): its number, reference, description, date and kind, which the journal lists
    /// read and search (the searched texts are the number, the reference and the description).
    /// </summary>
    public class IndexedGLTransaction : IndexedObject<GLTransaction>
    {
        private const int c_NumberOfPredeterminedColumns = 3;

        public IndexedGLTransaction(Context context = null)
            : this(0, context)
        {
        }

        public IndexedGLTransaction(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        public IndexedGLTransaction(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedGLTransaction(Context.Storage);
        }

        protected override IBusinessObjectCreator<GLTransaction> InstanceCreator
        {
            get { return Singleton<GLTransactionCreator>.Instance; }
        }

        /// <summary>
        /// Brings the entry in line with the transaction and saves it; a deleted transaction
        /// removes its entry.
        /// </summary>
        public override void SyncFrom(GLTransaction transaction)
        {
            // A deleted transaction only removes its entry and never rewrites it.
            if (transaction.IsDeleted)
            {
                // Nothing is deleted for a transaction without an id or for an entry that was
                // never stored.
                if (transaction.Id != 0 && !IsNew)
                    Delete();
                return;
            }

            Id = transaction.Id;
            Number = transaction.Number;
            Reference = transaction.Reference;
            Description = transaction.Description;
            TransDate = transaction.TransDate;
            TransType = transaction.TransType;

            // All three texts are added with true, in the order number, reference, description.
            // FinalizeSearchParts follows the last one and comes before Save, so the saved row
            // includes them.
            AddToSearchParts(Number, true);
            AddToSearchParts(Reference, true);
            AddToSearchParts(Description, true);
            FinalizeSearchParts();
            Save();
        }

        #region Properties

        public string Number
        {
            get { return Attributes[IndexedGLTransactionAttributes.Number] as string; }
            set { SetAttribute(IndexedGLTransactionAttributes.Number, value); }
        }

        public string Reference
        {
            get { return Attributes[IndexedGLTransactionAttributes.Reference] as string; }
            set { SetAttribute(IndexedGLTransactionAttributes.Reference, value); }
        }

        public string Description
        {
            get { return Attributes[IndexedGLTransactionAttributes.Description] as string; }
            set { SetAttribute(IndexedGLTransactionAttributes.Description, value); }
        }

        public DateTime? TransDate
        {
            get { return Attributes[IndexedGLTransactionAttributes.TransDate].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedGLTransactionAttributes.TransDate, value); }
        }

        public GLTransactionType TransType
        {
            get { return Attributes[IndexedGLTransactionAttributes.TransType].CastTo<GLTransactionType>(); }
            // The type is stored with SetAttribute, not SetNullableAttribute, because the
            // non-nullable enum always has a value.
            set { SetAttribute(IndexedGLTransactionAttributes.TransType, value); }
        }

        #endregion
    }
}
