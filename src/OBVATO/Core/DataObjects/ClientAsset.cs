/*
 * Describes a client's asset held for a matter, with an optional type taken from classification
 * items and a lazily loaded collection of its transactions. The matter and type ids each feed a
 * lazy reference resolved through their creator singletons. Changing an id resets its reference
 * and raises a change notice for the object property. The transactions come from a dependent
 * collection keyed by this asset's id, and loaders that already hold the matter or the
 * transactions can hand them in through the internal setters.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An asset of a client that the firm holds for a matter (a document, a valuable...), of a
    /// type (an item of the asset types), with the transactions of its taking and remission.
    /// </summary>
    public class ClientAsset : BusinessObject
    {
        private LazyBusinessObject<Matter> m_Matter;
        private LazyBusinessObject<ClassificationItem> m_Type;
        /// <summary>
        /// Exposed read-only through Transactions; SetLoadedTransactions can fill it directly.
        /// </summary>
        private LazyBusinessObjectCollection<ClientAssetTransactionCollection> m_Transactions;

        public ClientAsset(Context context = null) : base(context)
        {
        }

        public ClientAsset(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ClientAsset(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Matter = new LazyBusinessObject<Matter>(Singleton<MatterCreator>.Instance, this, ClientAssetAttributes.MatterId, false, Context);
            m_Type = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, ClientAssetAttributes.TypeId, false, Context);
            // The dependency collection selects the transactions whose ClientAssetId matches this
            // asset.
            m_Transactions = CreateLazyDependency(Singleton<ClientAssetTransactionCollectionCreator>.Instance, ClientAssetTransactionAttributes.ClientAssetId);
        }

        internal void SetLoadedMatter(Matter value)
        {
            // Writes the lazy holder directly instead of going through SetObjectProperty. MatterId
            // is not set here, so it must already match the given matter.
            m_Matter.Value = value;
        }

        internal void SetLoadedTransactions(ClientAssetTransactionCollection value)
        {
            m_Transactions.Value = value;
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAClientAsset(Context.Storage);
        }

        public override string ToString()
        {
            return Description ?? string.Empty;
        }

        public int MatterId
        {
            get { return Convert.ToInt32(Attributes[ClientAssetAttributes.MatterId]); }
            set
            {
                if (SetAttribute(ClientAssetAttributes.MatterId, value))
                {
                    m_Matter.Reset();
                    NotifyPropertyChanged(nameof(Matter));
                }
            }
        }

        public Matter Matter
        {
            get { return m_Matter.Value; }
            set { SetObjectProperty(nameof(Matter), m_Matter, value); }
        }

        public int? TypeId
        {
            // The as int? cast gives null both for a missing type and for a value that is not a
            // boxed int.
            get { return Attributes[ClientAssetAttributes.TypeId] as int?; }
            set
            {
                // SetNullableAttribute lets null clear the type. The reset and the notice follow
                // only a reported change.
                if (SetNullableAttribute(ClientAssetAttributes.TypeId, value))
                {
                    m_Type.Reset();
                    NotifyPropertyChanged(nameof(Type));
                }
            }
        }

        public ClassificationItem Type
        {
            get { return m_Type.Value; }
            set { SetObjectProperty(nameof(Type), m_Type, value); }
        }

        public string Description
        {
            get { return Attributes[ClientAssetAttributes.Description] as string; }
            set { SetAttribute(ClientAssetAttributes.Description, value); }
        }

        public ClientAssetTransactionCollection Transactions
        {
            get { return m_Transactions.Value; }
        }
    }
}
