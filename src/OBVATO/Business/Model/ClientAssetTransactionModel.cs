/*
 * Wraps one movement of a client asset, either Out or Return, with its date, location, receipt
 * number and its from and to parties. Each party is either an actor id or a free-text name.
 * InitializeActors fills empty parties according to direction: for Out the asset goes from the
 * matter's client to the current user, and for Return from the current user to the client.
 * Changing Type re-runs this step. Once CreateReceiptNumber assigns a number the transaction reads
 * as read-only, and GetReceipt builds a receipt model from the transaction's stored receipt
 * metadata or from new metadata.
 */
using System;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class ClientAssetTransactionModel : BusinessObjectModel
    {
        #region Fields
        /// <summary>
        /// Form flag held only on the model, never written to the transaction.
        /// </summary>
        bool m_IsGenerateREceiptChecked;
        /// <summary>
        /// Cached wrapper for the transaction's asset, cleared in DetachData.
        /// </summary>
        private ClientAssetModel m_ClientAsset;
        #endregion

        #region Constructors
        public ClientAssetTransactionModel(ClientAssetTransaction transaction)
            : base(transaction)
        {
        }
        #endregion

        #region Public Method
        /// <summary>
        /// Only a side with neither an actor id nor a free-text name is filled. For example,
        /// switching Type from Out to Return after both sides are set leaves them unchanged.
        /// </summary>
        public void InitializeActors()
        {
            if (ToActorId == 0 && string.IsNullOrEmpty(ToActorName))
            {
                if (Type == ClientAssetTransactionType.Out)
                {
                    // Outgoing asset is received by the current user.
                    ToActorId = Context.GetCurrentUserActorId();
                }
                else if (Type == ClientAssetTransactionType.Return && Transaction.ClientAsset != null)
                {
                    Matter matter = Transaction.ClientAsset.Matter;
                    if (matter != null)
                    {
                        // Returned asset goes back to the matter's client; if the client or its
                        // actor is missing, the side stays empty and ToActorId validation fails.
                        Intervenor intervenor = BTIntervenor.GetClient(matter);
                        if (intervenor != null && intervenor.Actor != null) ToActorId = intervenor.Actor.Id;
                    }
                }
            }

            if (FromActorId == 0 && string.IsNullOrEmpty(FromActorName))
            {
                if (Type == ClientAssetTransactionType.Return)
                {
                    // Returns are handed over by the current user.
                    FromActorId = Context.GetCurrentUserActorId();
                }
                else if (Type == ClientAssetTransactionType.Out && Transaction.ClientAsset != null)
                {
                    Matter matter = Transaction.ClientAsset.Matter;
                    if (matter != null)
                    {
                        Intervenor intervenor = BTIntervenor.GetClient(matter);
                        // Outgoing asset comes from the matter's client when one with an actor
                        // exists.
                        if (intervenor != null && intervenor.Actor != null) FromActorId = intervenor.Actor.Id;
                    }
                }                
            }
        }

        /// <summary>
        /// Draws the next value from the number expression named ClientAssetReceipt.
        /// </summary>
        public void CreateReceiptNumber()
        {
            
            NumberExpression numberExpression = BTNumberExpression.Get("ClientAssetReceipt", Context);
            // If no such expression exists, ReceiptNumber is left unchanged.
            if (numberExpression != null) ReceiptNumber = numberExpression.GetNextNumber();

            // Null refreshes every binding, including IsReadOnly, which depends on ReceiptNumber.
            NotifyPropertyChanged(null);
           
        }

        /// <summary>
        /// Returns a receipt model built on the transaction's ReceiptInfo metadata, creating that
        /// metadata if the transaction has none.
        /// </summary>
        public ReceiptModel GetReceipt()
        {
            ClientAssetTransactionReceiptModel retVal = null;

            MetaData metaData = Transaction.MetaDataCollection.GetMetaData<ReceiptInfo>();
            if (metaData == null)
            {
                // First receipt for this transaction: new ReceiptInfo metadata is linked to the
                // transaction before the receipt model is built on it.
                ReceiptInfo receiptInfo = new ReceiptInfo();
                metaData = new MetaData(Context)
                               {
                                   MetaDataObject = receiptInfo
                               };
                metaData.SyncWithRelatedObject(Transaction);

                retVal = new ClientAssetTransactionReceiptModel(Transaction, metaData, Context);
                retVal.SyncWithTransaction();
                // Comments are prefilled with the asset's description only on first creation;
                // existing receipts keep what was stored.
                retVal.Comments = Transaction.ClientAsset != null ? ClientAsset.Description : string.Empty;
                return retVal;
            }
            retVal = new ClientAssetTransactionReceiptModel(Transaction, metaData, Context);
            retVal.SyncWithTransaction();
            return retVal;
            
        }
        #endregion

        #region Properties

        /// <summary>
        /// Read-only once a receipt number exists, or when the fixed permission check denies
        /// access.
        /// </summary>
        public bool IsReadOnly => !string.IsNullOrEmpty(ReceiptNumber) || !PermissionManager.Instance.HasAccess(-1331, 2, Context);

        public string ToActorName
        {
            get
            {
                Actor actor = Transaction.ToActor;
                // Actor's display name when linked, otherwise the free-text name.
                return actor != null ? actor.DisplayName : Transaction.ToName;
            }
        }

        public int ToActorId
        {
            get
            {
                // A null actor id is reported as 0, which the rest of the model treats as "no
                // actor".
                return (Transaction.ToActorId != null) ? Convert.ToInt32(Transaction.ToActorId) : 0; 
            }
            set
            {
                if (Transaction.ToActorId != value)
                {
                    // A nonzero id replaces any free-text name so only one recipient is in effect.
                    // Zero only clears the id and keeps ToName.
                    if (value != 0)
                    {
                        Transaction.ToActorId = value;
                        Transaction.ToName = null;
                    }
                    else
                    {
                        Transaction.ToActorId = null;
                    }

                    this.NotifyPropertyChanged("ToActorId");
                    // ToActorName is derived from the id, so its binding must refresh as well.
                    this.NotifyPropertyChanged("ToActorName");
                }
            }
        }

        public string FromActorName
        {
            get
            {
                Actor actor = Transaction.FromActor;
                // Actor's display name when linked, otherwise the free-text sender name.
                return actor != null ? actor.DisplayName : Transaction.FromName;
            }
        }

        public int FromActorId
        {
            get
            {
                return (Transaction.FromActorId != null) ? Convert.ToInt32(Transaction.FromActorId) : 0;
            }
            set
            {
                if (Transaction.FromActorId != value)
                {
                    Transaction.FromActorId = value;
                    // As with ToActorId: a nonzero id clears FromName, and zero stores a null id.
                    if (value != 0)
                    {
                        Transaction.FromActorId = value;
                        Transaction.FromName = null;
                    }
                    else
                    {
                        Transaction.FromActorId = null;
                    }

                    this.NotifyPropertyChanged("FromActorId");
                    this.NotifyPropertyChanged("FromActorName");
                }
            }
        }

        public string AssetLocation
        {
            get
            {
                return Transaction.AssetLocation;
            }
            set
            {
                if (Transaction.AssetLocation != value)
                {
                    Transaction.AssetLocation = value;
                    this.NotifyPropertyChanged("AssetLocation");
                }
            }
        }

        public int ClientAssetId
        {
            get
            {
                return Transaction.ClientAssetId;
            }
            set
            {
                if (Transaction.ClientAssetId != value)
                {
                    Transaction.ClientAssetId = value;
                    this.NotifyPropertyChanged("ClientAssetId");
                }
            }
        }

        public ClientAssetModel ClientAsset
        {
            get
            {
                if (m_ClientAsset == null)
                {
                    // Wraps the transaction's asset on first read; reused until DetachData clears
                    // it.
                    m_ClientAsset = new ClientAssetModel(Transaction.ClientAsset);
                }

                return m_ClientAsset;
            }
        }

        public DateTime? Date
        {
            get 
            {
                return Transaction.Date; 
            }
            set
            {
                if (Transaction.Date != value)
                {
                    Transaction.Date = value;
                    this.NotifyPropertyChanged("Date");
                }
            }
        } 

        public string ReceiptNumber
        {
            get
            {
                return Transaction.ReceiptNumber;
            }
            set
            {
                if (Transaction.ReceiptNumber != value)
                {
                    Transaction.ReceiptNumber = value;
                    this.NotifyPropertyChanged("ReceiptNumber");
                }
            }
        }

        public ClientAssetTransactionType Type
        {
            get
            {
                return Transaction.Type;
            }
            set
            {
                if (Transaction.Type != value)
                {
                    Transaction.Type = value;
                    // Actors are re-derived before notifying, but only empty sides are filled, as
                    // InitializeActors requires.
                    InitializeActors();
                    this.NotifyPropertyChanged("Type");

                }
            }
        }

        public bool IsGenerateREceiptChecked
        {
            get
            {
                return m_IsGenerateREceiptChecked;
            }
            set
            {
                if (m_IsGenerateREceiptChecked != value)
                {
                    m_IsGenerateREceiptChecked = value;
                    this.NotifyPropertyChanged("IsGenerateREceiptChecked");
                }
            }
        }

		#endregion

        #region Internal Properties
        /// <summary>
        /// Null if the attached data is not a ClientAssetTransaction.
        /// </summary>
        internal ClientAssetTransaction Transaction => this.Data as ClientAssetTransaction;
        #endregion

        #region BusinessObjectModel Members

        protected override void AttachData()
        {
            base.AttachData();
            // Null raises a change for every property so all bindings reload from the new data.
            this.NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();
            m_ClientAsset = null;
        }

        protected override void InitializeValidationManager()
        {
            // Each rule runs under the property name it is registered for.
            ValidationManager.Register("Date", ValidateDate);
            ValidationManager.Register("FromActorId", ValidateFromActorId);
            ValidationManager.Register("ToActorId", ValidateToActorId);
        }

        private void ValidateDate(ValidationResult result)
        {
            if (!Date.HasValue)
            {
                result.ErrorMessage = "Date " + ModelStrings.IsMandatory;
            }
        }

        /// <summary>
        /// A transaction passes with either a linked sender actor or a free-text sender name.
        /// </summary>
        private void ValidateFromActorId(ValidationResult result)
        {
            if (String.IsNullOrEmpty(Transaction.FromName) && FromActorId==0)
            {
                result.ErrorMessage = ModelStrings.LedgerClientAssetTransactionFromActor+" "+ModelStrings.IsMandatory;
            }
        }
        
        private void ValidateToActorId(ValidationResult result)
        {
            // A free-text name counts as a recipient when no actor id is set.
            if (String.IsNullOrEmpty(Transaction.ToName) && ToActorId == 0)
            {
                result.ErrorMessage = ModelStrings.LedgerClientAssetTransactionToActor + " " + ModelStrings.IsMandatory;
            }
        }
        #endregion
    }
}
