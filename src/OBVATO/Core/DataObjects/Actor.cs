using System;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Core.Utils;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A person (PhysicalActor) or an organization (MoralActor): its addresses, phones, emails,
    /// contacts, notes, classifications and meta data come with it. FullName keeps the display
    /// name in the actor row, for the searches.
    /// </summary>
    public abstract class Actor : LifetimeBusinessObject, IClassificableObject
    {
        private LazyBusinessObjectCollection<AddressCollection> m_Addresses;
        private LazyBusinessObjectCollection<PhoneCollection> m_Phones;
        private LazyBusinessObjectCollection<EmailCollection> m_Emails;
        private LazyBusinessObjectCollection<ContactCollection> m_Contacts;
        private LazyBusinessObjectCollection<NoteCollection> m_Notes;
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;
        private LazyBusinessObjectCollection<IdNumberCollection> m_IdNumbers;
        private LazyBusinessObjectCollection<MetaDataCollection> m_MetaData;
        private LazyBusinessObjectCollection<AuthorizedActorCollection> m_AuthorizedActors;

        protected Actor(Context context = null) : base(context)
        {
        }

        protected Actor(int internalId, Context context = null) : base(internalId, context)
        {
        }

        protected Actor(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Addresses = CreateLazyDependency(Singleton<AddressCollectionCreator>.Instance, AddressAttributes.ActorId);
            m_Phones = CreateLazyDependency(Singleton<PhoneCollectionCreator>.Instance, PhoneAttributes.ActorId);
            m_Emails = CreateLazyDependency(Singleton<EmailCollectionCreator>.Instance, EmailAttributes.ActorId);
            m_Contacts = CreateLazyDependency(Singleton<ContactCollectionCreator>.Instance, ContactAttributes.ContactOfId);
            m_Notes = CreateLazyDependency(Singleton<NoteCollectionCreator>.Instance, NoteAttributes.ObjectId);
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
            m_IdNumbers = CreateLazyDependency(Singleton<IdNumberCollectionCreator>.Instance, IdNumberAttributes.ObjectId);
            m_MetaData = CreateLazyDependency(Singleton<MetaDataCollectionCreator>.Instance, MetaDataAttributes.ObjectId);
            m_AuthorizedActors = CreateLazyDependency(Singleton<AuthorizedActorCollectionCreator>.Instance, AuthorizedActorAttributes.TargetActorId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAActor(Context.Storage);
        }

        /// <summary>
        /// The name shown for the actor.
        /// </summary>
        public abstract string DisplayName { get; }

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// The display name is written in the actor row with the rest. The actor lists and the
        /// conflict searches read the search index (indexed_data.actor): its entry follows each
        /// save and delete.
        /// </summary>
        public override Status DoSave()
        {
            if (!IsDeleted && FullName != DisplayName)
                FullName = DisplayName;
            Status saved = base.DoSave();
            if (saved == Status.Success && !IsDeleted)
                SyncIndex();
            return saved;
        }

        public override Status DoDelete()
        {
            Status status = base.DoDelete();
            if (status == Status.Success)
                SyncIndex();
            return status;
        }

        /// <summary>
        /// Brings the search index entry of the actor in line with it (removes it once deleted).
        /// </summary>
        internal void SyncIndex()
        {
            new IndexSynchro<Actor>(Context, Singleton<ActorCreator>.Instance, Singleton<IndexedActorCreator>.Instance).Sync(this);
        }

        #region Related objects

        /// <summary>
        /// The client record of the actor (created when asked and missing).
        /// </summary>
        public ClientBO GetClientBO(bool createIfNotExists = false)
        {
            return BTActor.GetClientBO(this, createIfNotExists);
        }

        /// <summary>
        /// The supplier record of the actor (created when asked and missing).
        /// </summary>
        public SupplierBO GetSupplierBO(bool createIfNotExists = false)
        {
            return BTActor.GetSupplierBO(this, createIfNotExists);
        }

        /// <summary>
        /// The employee record of the actor (created when asked and missing).
        /// </summary>
        public Employee GetEmployee(Context context, bool createNew = true)
        {
            return BTEmployee.GetEmployee(this, context ?? Context, createNew);
        }

        public bool IsSupplier()
        {
            return BTActor.IsSupplier(this);
        }

        /// <summary>
        /// The initials of the actor.
        /// </summary>
        public string GetInitial()
        {
            return BTActor.GetInitial(this);
        }

        #endregion

        #region Properties

        public ActorType Type
        {
            get { return (ActorType)Convert.ToInt32(Attributes[ActorAttributes.Type]); }
            set { SetAttribute(ActorAttributes.Type, value); }
        }

        /// <summary>
        /// The language in which the actor is written to.
        /// </summary>
        public JCLanguage Language
        {
            get
            {
                object value = Attributes[ActorAttributes.Language];
                if (value is string)
                    return new JCLanguage((string)value);
                return value as JCLanguage;
            }
            set { SetAttribute(ActorAttributes.Language, value); }
        }

        /// <summary>
        /// The display name as last saved.
        /// </summary>
        public string FullName
        {
            get { return Attributes[ActorAttributes.FullName] as string; }
            private set { SetAttribute(ActorAttributes.FullName, value); }
        }

        public AddressCollection Addresses
        {
            get { return m_Addresses.Value; }
        }

        public PhoneCollection Phones
        {
            get { return m_Phones.Value; }
        }

        public EmailCollection Emails
        {
            get { return m_Emails.Value; }
        }

        /// <summary>
        /// The actors who are contacts of this one.
        /// </summary>
        public ContactCollection Contacts
        {
            get { return m_Contacts.Value; }
        }

        public NoteCollection Notes
        {
            get { return m_Notes.Value; }
        }

        public ClassificationItemLinkCollection Classifications
        {
            get { return m_Classifications.Value; }
        }

        public IdNumberCollection IdNumbers
        {
            get { return m_IdNumbers.Value; }
        }

        /// <summary>
        /// The access list of the actor when it is restricted: the users let in or kept out
        /// (AuthorizedActor, this actor being the target).
        /// </summary>
        public AuthorizedActorCollection AuthorizedActors
        {
            get { return m_AuthorizedActors.Value; }
        }

        public MetaDataCollection MetaData
        {
            get { return m_MetaData.Value; }
        }

        #endregion

        /// <summary>
        /// Gives the addresses read at once for several objects (the collection's bulk load).
        /// </summary>
        internal void SetLoadedAddresses(AddressCollection collection)
        {
            m_Addresses.Value = collection;
        }

        /// <summary>
        /// Gives the phones read at once for several objects (the collection's bulk load).
        /// </summary>
        internal void SetLoadedPhones(PhoneCollection collection)
        {
            m_Phones.Value = collection;
        }

        /// <summary>
        /// Gives the emails read at once for several objects (the collection's bulk load).
        /// </summary>
        internal void SetLoadedEmails(EmailCollection collection)
        {
            m_Emails.Value = collection;
        }

        /// <summary>
        /// Gives the contacts read at once for several objects (the collection's bulk load).
        /// </summary>
        internal void SetLoadedContacts(ContactCollection collection)
        {
            m_Contacts.Value = collection;
        }

        /// <summary>
        /// Gives the notes read at once for several objects (the collection's bulk load).
        /// </summary>
        internal void SetLoadedNotes(NoteCollection collection)
        {
            m_Notes.Value = collection;
        }

        /// <summary>
        /// Gives the classification links read at once for several objects (the collection's bulk load).
        /// </summary>
        internal void SetLoadedClassifications(ClassificationItemLinkCollection collection)
        {
            m_Classifications.Value = collection;
        }

        /// <summary>
        /// Gives the id numbers read at once for several objects (the collection's bulk load).
        /// </summary>
        internal void SetLoadedIdNumbers(IdNumberCollection collection)
        {
            m_IdNumbers.Value = collection;
        }
    }
}
