/*
 * Holds actors and can fill their child lists in bulk. Each Fetch method reads one kind of related
 * row for all the actors at once, keyed by their ids, then hands each actor a collection of its
 * own rows with the actor as parent. Notes, classification links, id numbers and properties belong
 * to objects of many classes, so their load also filters on the actors' class ids. The ids are
 * taken from the items present when a Fetch is called, so the collection must be filled first.
 */
using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Actors of every kind, each built as its type names.
    /// </summary>
    public class ActorCollection : BusinessObjectCollection<Actor>
    {
        public ActorCollection(Context context = null) : base(context)
        {
            // Persons and organizations share the data access of the actor tables.
            OverrideItemDataAccessInstance = true;
        }

        public ActorCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
            // Set in this constructor too, for the same reason as in the first one.
            OverrideItemDataAccessInstance = true;
        }

        protected override IBusinessObjectCreator<Actor> InstanceCreator
        {
            // The shared ActorCreator builds every item, whatever kind of actor it is.
            get { return Singleton<ActorCreator>.Instance; }
        }

        /// <summary>
        /// An actor read by a collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(Actor instance)
        {
        }

        #region Bulk load

        /// <summary>
        /// Reads the addresses of all the actors in one query and gives each its own.
        /// </summary>
        public void FetchAddresses()
        {
            // Load gets an empty target collection, the entity, the foreign key attribute and the
            // ids of all actors; the result holds the rows of every actor together.
            AddressCollection all = RelatedObjectsLoader.Load<AddressCollection, Address>(new AddressCollection(Context), BusinessEntity.Address, AddressAttributes.ActorId, this.Select(x => x.Id));
            // Assign is given the owner key (ActorId), a factory for each actor's own collection
            // with the actor as parent and no parent tracker, and the setter that hands that
            // collection to the actor.
            RelatedObjectsLoader.Assign(this, all, x => x.ActorId, x => new AddressCollection(x, AddressAttributes.ActorId, false, Context), (x, c) => x.SetLoadedAddresses(c));
        }

        public void FetchPhones()
        {
            // Same two steps as addresses: one load for all actors, then one collection per actor
            // keyed by ActorId.
            PhoneCollection all = RelatedObjectsLoader.Load<PhoneCollection, Phone>(new PhoneCollection(Context), BusinessEntity.Phone, PhoneAttributes.ActorId, this.Select(x => x.Id));
            RelatedObjectsLoader.Assign(this, all, x => x.ActorId, x => new PhoneCollection(x, PhoneAttributes.ActorId, false, Context), (x, c) => x.SetLoadedPhones(c));
        }

        public void FetchEmails()
        {
            // Emails follow the same load and assign steps, keyed by ActorId.
            EmailCollection all = RelatedObjectsLoader.Load<EmailCollection, Email>(new EmailCollection(Context), BusinessEntity.Email, EmailAttributes.ActorId, this.Select(x => x.Id));
            RelatedObjectsLoader.Assign(this, all, x => x.ActorId, x => new EmailCollection(x, EmailAttributes.ActorId, false, Context), (x, c) => x.SetLoadedEmails(c));
        }

        public void FetchContacts()
        {
            // Contacts are tied to their owner through ContactOfId, so both the load and the split
            // use that attribute rather than an ActorId.
            ContactCollection all = RelatedObjectsLoader.Load<ContactCollection, Contact>(new ContactCollection(Context), BusinessEntity.Contact, ContactAttributes.ContactOfId, this.Select(x => x.Id));
            RelatedObjectsLoader.Assign(this, all, x => x.ContactOfId, x => new ContactCollection(x, ContactAttributes.ContactOfId, false, Context), (x, c) => x.SetLoadedContacts(c));
        }

        public void FetchNotes()
        {
            // The trailing arguments also filter on ObjectClassId against the actors' class ids,
            // so a note is matched on both object id and object class; the null between them is
            // passed as it stands.
            NoteCollection all = RelatedObjectsLoader.Load<NoteCollection, Note>(new NoteCollection(Context), BusinessEntity.Note, NoteAttributes.ObjectId, this.Select(x => x.Id), null, NoteAttributes.ObjectClassId, this.Select(x => x.ClassId));
            RelatedObjectsLoader.Assign(this, all, x => x.ObjectId, x => new NoteCollection(x, NoteAttributes.ObjectId, false, Context), (x, c) => x.SetLoadedNotes(c));
        }

        public void FetchClassifications()
        {
            // Classification links are matched on object id and class id like notes, but are
            // loaded as a list entity rather than a business entity.
            ClassificationItemLinkCollection all = RelatedObjectsLoader.Load<ClassificationItemLinkCollection, ClassificationItemLink>(new ClassificationItemLinkCollection(Context), ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectId, this.Select(x => x.Id), null, ClassificationItemLinkAttributes.ObjectClassId, this.Select(x => x.ClassId));
            RelatedObjectsLoader.Assign(this, all, x => x.ObjectId, x => new ClassificationItemLinkCollection(x, ClassificationItemLinkAttributes.ObjectId, false, Context), (x, c) => x.SetLoadedClassifications(c));
        }

        public void FetchIdNumbers()
        {
            // Id numbers use the same object id and class id filter as notes.
            IdNumberCollection all = RelatedObjectsLoader.Load<IdNumberCollection, IdNumber>(new IdNumberCollection(Context), BusinessEntity.IdNumber, IdNumberAttributes.ObjectId, this.Select(x => x.Id), null, IdNumberAttributes.ObjectClassId, this.Select(x => x.ClassId));
            RelatedObjectsLoader.Assign(this, all, x => x.ObjectId, x => new IdNumberCollection(x, IdNumberAttributes.ObjectId, false, Context), (x, c) => x.SetLoadedIdNumbers(c));
        }

        public void FetchProperties()
        {
            // Properties are matched on object id and class id, then handed to each actor through
            // SetLoadedProperties.
            BusinessObjectPropertyCollection all = RelatedObjectsLoader.Load<BusinessObjectPropertyCollection, BusinessObjectProperty>(new BusinessObjectPropertyCollection(Context), BusinessEntity.BusinessObjectProperty, BusinessObjectPropertyAttributes.ObjectId, this.Select(x => x.Id), null, BusinessObjectPropertyAttributes.ObjectClassId, this.Select(x => x.ClassId));
            RelatedObjectsLoader.Assign(this, all, x => x.ObjectId, x => new BusinessObjectPropertyCollection(x, BusinessObjectPropertyAttributes.ObjectId, false, Context), (x, c) => x.SetLoadedProperties(c));
        }

        #endregion

        internal override DataAccessBase CreateDAInstance()
        {
            // The collection's own access is DAActor, the actor table access that the constructors
            // make every item share.
            return new DAActor(Context.Storage);
        }
    }
}
