/*
 * Holds one client-asset transaction as an attribute set, with the linked asset and the two actors
 * read lazily from ids stored in those attributes. Each id setter and its object property stay in
 * step: changing an id drops the cached object and announces the object property, so the next read
 * fetches the new object. The meta data collection is a dependent collection read on first use.
 * Reads and writes go through the data access object that GetDAInstance returns.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A move of a client's asset: its taking into the firm's possession or its remission, on a
    /// date, from an actor (or a name) to another, with the receipt's number and where the asset is
    /// kept. The receipt itself is kept in the transaction's meta data.
    /// </summary>
    public class ClientAssetTransaction : BusinessObject
    {
        /// <summary>
        /// Lazy holders of the linked objects. Each is bound to the attribute that stores the
        /// linked id, so the object is read only on first access.
        /// </summary>
        private LazyBusinessObject<ClientAsset> m_ClientAsset;
        private LazyBusinessObject<Actor> m_FromActor;
        private LazyBusinessObject<Actor> m_ToActor;
        private LazyBusinessObjectCollection<MetaDataCollection> m_MetaDataCollection;

        public ClientAssetTransaction(Context context = null) : base(context)
        {
        }

        public ClientAssetTransaction(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ClientAssetTransaction(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Both actor holders use the same creator; only the attribute that holds the id tells
            // the sender from the receiver.
            m_ClientAsset = new LazyBusinessObject<ClientAsset>(Singleton<ClientAssetCreator>.Instance, this, ClientAssetTransactionAttributes.ClientAssetId, false, Context);
            m_FromActor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, ClientAssetTransactionAttributes.FromActorId, false, Context);
            m_ToActor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, ClientAssetTransactionAttributes.ToActorId, false, Context);
            m_MetaDataCollection = CreateLazyDependency(Singleton<MetaDataCollectionCreator>.Instance, MetaDataAttributes.ObjectId);
        }

        /// <summary>
        /// Puts an actor that was already read into the holder, so FromActor returns it without
        /// another read.
        /// </summary>
        internal void SetLoadedFromActor(Actor actor)
        {
            m_FromActor.Value = actor;
        }

        internal void SetLoadedToActor(Actor actor)
        {
            m_ToActor.Value = actor;
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAClientAssetTransaction(Context.Storage);
        }

        public int ClientAssetId
        {
            // Convert.ToInt32 turns a missing (null) attribute into 0, so a transaction with no
            // asset yet reports id 0.
            get { return Convert.ToInt32(Attributes[ClientAssetTransactionAttributes.ClientAssetId]); }
            set
            {
                // The cached asset is dropped and ClientAsset announced only when SetAttribute
                // returns true, so setting the same id again keeps the loaded asset.
                if (SetAttribute(ClientAssetTransactionAttributes.ClientAssetId, value))
                {
                    m_ClientAsset.Reset();
                    NotifyPropertyChanged(nameof(ClientAsset));
                }
            }
        }

        public ClientAsset ClientAsset
        {
            get { return m_ClientAsset.Value; }
            set { SetObjectProperty(nameof(ClientAsset), m_ClientAsset, value); }
        }

        public DateTime? Date
        {
            // The as cast yields null both when no date is stored and when the stored value is not
            // a DateTime.
            get { return Attributes[ClientAssetTransactionAttributes.Date] as DateTime?; }
            set { SetNullableAttribute(ClientAssetTransactionAttributes.Date, value); }
        }

        public ClientAssetTransactionType Type
        {
            // The enum is stored as its int value, and a missing attribute reads as 0, so a fresh
            // transaction has the enum value 0 as its type.
            get { return (ClientAssetTransactionType)Convert.ToInt32(Attributes[ClientAssetTransactionAttributes.Type] ?? 0); }
            set { SetAttribute(ClientAssetTransactionAttributes.Type, (int)value); }
        }

        public int? FromActorId
        {
            // Null when no sending actor is stored.
            get { return Attributes[ClientAssetTransactionAttributes.FromActorId] as int?; }
            set
            {
                // Same rule as ClientAssetId, but nullable: clearing the id to null also drops the
                // cached actor and announces FromActor, if the value changed.
                if (SetNullableAttribute(ClientAssetTransactionAttributes.FromActorId, value))
                {
                    m_FromActor.Reset();
                    NotifyPropertyChanged(nameof(FromActor));
                }
            }
        }

        public Actor FromActor
        {
            get { return m_FromActor.Value; }
            set { SetObjectProperty(nameof(FromActor), m_FromActor, value); }
        }

        /// <summary>
        /// Who hands the asset over when it is no actor of the program.
        /// </summary>
        public string FromName
        {
            get { return Attributes[ClientAssetTransactionAttributes.FromName] as string; }
            set { SetAttribute(ClientAssetTransactionAttributes.FromName, value); }
        }

        public int? ToActorId
        {
            get { return Attributes[ClientAssetTransactionAttributes.ToActorId] as int?; }
            set
            {
                // Same rule as FromActorId: the cached receiver is dropped only on a real change.
                if (SetNullableAttribute(ClientAssetTransactionAttributes.ToActorId, value))
                {
                    m_ToActor.Reset();
                    NotifyPropertyChanged(nameof(ToActor));
                }
            }
        }

        public Actor ToActor
        {
            get { return m_ToActor.Value; }
            set { SetObjectProperty(nameof(ToActor), m_ToActor, value); }
        }

        public string ToName
        {
            get { return Attributes[ClientAssetTransactionAttributes.ToName] as string; }
            set { SetAttribute(ClientAssetTransactionAttributes.ToName, value); }
        }

        /// <summary>
        /// Where the asset is kept.
        /// </summary>
        public string AssetLocation
        {
            get { return Attributes[ClientAssetTransactionAttributes.AssetLocation] as string; }
            set { SetAttribute(ClientAssetTransactionAttributes.AssetLocation, value); }
        }

        public string ReceiptNumber
        {
            get { return Attributes[ClientAssetTransactionAttributes.ReceiptNumber] as string; }
            set { SetAttribute(ClientAssetTransactionAttributes.ReceiptNumber, value); }
        }

        public MetaDataCollection MetaDataCollection
        {
            // Read-only: the collection comes from its lazy dependency and cannot be replaced from
            // outside.
            get { return m_MetaDataCollection.Value; }
        }
    }
}
