/*
 * Wraps one client asset record for data binding, exposing its matter, client name, asset type and
 * the transactions that move the asset. Child models for the type, the transaction list and the
 * latest transaction are built on first read and cached. DetachData clears those caches so they
 * are rebuilt for the next data object. Validation requires a type that resolves to a
 * classification item, and the model is valid only when its transaction collection is valid too.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class ClientAssetModel : BusinessObjectModel
    {
        /// <summary>
        /// Flattened list of every client-asset type item, built once by ClientAssetTypes and kept
        /// across data changes.
        /// </summary>
        private List<ClassificationItemModel> m_ClientAssetTypes;
        /// <summary>
        /// Cached model for the asset's type; reset to null whenever ClientAssetTypeId changes.
        /// </summary>
        private ClassificationItemModel m_ClientAssetType;
        private ClientAssetTransactionCollectionModel m_Transactions;
        private ClientAssetTransactionModel m_LastTransaction;

        public ClientAssetModel(ClientAsset asset)
            : base(asset)
        {
        }

        #region Fields
        #endregion

        #region Properties

        /// <summary>
        /// Client's display name, or an empty string when there is no matter, the matter has no
        /// client, or the client has no actor.
        /// </summary>
        public string ClientName
        {
            get
            {
                Matter matter = ClientAsset.Matter;
                if (matter != null)
                {
                    Intervenor client = BTIntervenor.GetClient(matter);
                    if (client != null && client.Actor != null) return client.Actor.DisplayName;
                }
                
                return string.Empty;
            }
        }

        public string MatterNumber
        {
            get
            {
                Matter matter = ClientAsset.Matter;
                return matter != null ? matter.Number : string.Empty;
            }
        }

        public string MatterDescription
        {
            get
            {
                Matter matter = ClientAsset.Matter;
                return matter != null ? matter.Description : string.Empty;
            }
        }

        public string Description
        {
            get
            {
                return ClientAsset.Description;
            }
            set
            {
                if (ClientAsset.Description != value)
                {
                    ClientAsset.Description = value;
                    this.NotifyPropertyChanged("Description");
                }
            }
        }


        /// <summary>
        /// Built on first read from ClientAsset.Type and cached; stays null while the data object
        /// has no type, so the next read tries again.
        /// </summary>
        public ClassificationItemModel ClientAssetType
        {
            get
            {
                if ((m_ClientAssetType == null) && (ClientAsset.Type != null))
                {
                    m_ClientAssetType = new ClassificationItemModel(ClientAsset.Type);
                }

                return m_ClientAssetType;
            }
        }

        public int? ClientAssetTypeId
        {
            get
            {
                return ClientAsset.TypeId;
            }
            set
            {
                if (ClientAsset.TypeId != value)
                {
                    ClientAsset.TypeId = value;
                    // Clearing the cached type model forces the next read of ClientAssetType to
                    // rebuild it from the new id; without this the old type would still show.
                    m_ClientAssetType = null;
                    this.NotifyPropertyChanged("ClientAssetTypeId");
                    // Both names are raised so bindings on the id and on the type model refresh
                    // together.
                    this.NotifyPropertyChanged("ClientAssetType");
                }
            }
        }

        public ClientAssetTransactionCollectionModel Transactions
        {
            get
            {
                if (m_Transactions == null)
                {
                    m_Transactions = new ClientAssetTransactionCollectionModel(ClientAsset.Transactions);
                }

                return m_Transactions;
            }
        }

        /// <summary>
        /// Newest transaction by Date, wrapped once and cached. It is null when the asset has no
        /// transactions yet.
        /// </summary>
        public ClientAssetTransactionModel LastTransaction
        {
            get
            {
                if (m_LastTransaction == null
                    && ClientAsset.Transactions.Count > 0)
                {
                    m_LastTransaction = new ClientAssetTransactionModel(ClientAsset.Transactions.OrderByDescending(x => x.Date).FirstOrDefault());
                }

                return m_LastTransaction;
            }
        }

        public int MatterId
        {
            get
            {
                return ClientAsset.MatterId;
            }
            set
            {
                if (ClientAsset.MatterId != value)
                {
                    ClientAsset.MatterId = value;
                }
            }
        }
        public Matter Matter
        {
            get
            {
                return ClientAsset.Matter;
            }
        }

        /// <summary>
        /// Falls back to 0 when the asset has no matter or the matter has no info bureau id.
        /// </summary>
        public int MatterInfoBureauId => ClientAsset.Matter?.InfoBureauId ?? 0;

        #endregion

        #region Public Methods

        #endregion

        #region Internal Properties

        public List<ClassificationItemModel> ClientAssetTypes
        {
            get
            {
                if (m_ClientAssetTypes == null)
                {
                    // GetRecursiveList flattens nested classification items into one list, so
                    // child types can be chosen alongside their parents.
                    ClassificationDef classificationDef = BTClassification.GetClassificationDef(Context, ClassificationSystemIds.ClientAssetType);
                    m_ClientAssetTypes = (from x in classificationDef.Items.GetRecursiveList()
                                          select new ClassificationItemModel(x)).ToList();
                }
                return m_ClientAssetTypes;
            }
        }
        /// <summary>
        /// Null if the attached data is not a ClientAsset.
        /// </summary>
        internal ClientAsset ClientAsset => this.Data as ClientAsset;

        #endregion

        #region BusinessObjectModel Members


        protected override void AttachData()
        {
            base.AttachData();
            // Passing null raises a change for every property, so all bindings re-read from the
            // newly attached data.
            this.NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();
            // Cached child models belong to the old data object and must not outlive it.
            m_ClientAssetType = null;
            m_Transactions = null;
            m_LastTransaction = null;
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            const string offset_message = "      • ";

            base.FillErrorMsg(errors, errorLevel);
            // Transaction errors are appended as one entry, each line prefixed with the indented
            // bullet so they nest under the asset's own messages.
            errors.Add(Transactions.GetCollectionErrorMsg(Transactions.Name, offset_message, errorLevel));
        }

        public override bool IsValid()
        {
            var retVal = base.IsValid();

            // Transactions are checked even when the base check already failed, so collection
            // errors are also evaluated.
            if (!Transactions.IsValid())
            {
                retVal = false;
            }

            return retVal;
        }
        
        
        protected override void InitializeValidationManager()
        {
            ValidationManager.Register("ClientAssetTypeId", ValidateClientAssetType);
        }

        /// <summary>
        /// Registered under ClientAssetTypeId but tests the derived model, so an id that does not
        /// resolve to a Type object also fails.
        /// </summary>
        private void ValidateClientAssetType(ValidationResult result)
        {
            if (ClientAssetType == null)
            {
                result.ErrorMessage = "Type " + ModelStrings.IsMandatory;
            }
        }
        #endregion
    }
}
