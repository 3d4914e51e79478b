using System;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An actor taking part in a matter. Its roles (client, responsible lawyer, adverse
    /// party...) are items of the intervenor role classification, linked to it as its
    /// classifications; the first one is its Role.
    /// </summary>
    public class Intervenor : BusinessObject, IClassificableObject
    {
        private LazyBusinessObject<Matter> m_Matter;
        private LazyBusinessObject<Actor> m_Actor;
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;
        private LazyBusinessObjectCollection<IntervenorRelationCollection> m_Relations;
        private LazyBusinessObjectCollection<MetaDataCollection> m_MetaDataCollection;

        public Intervenor(Context context = null) : base(context)
        {
        }

        public Intervenor(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Intervenor(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Matter = new LazyBusinessObject<Matter>(Singleton<MatterCreator>.Instance, this, IntervenorAttributes.MatterId, false, Context);
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, IntervenorAttributes.ActorId, false, Context);
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
            m_Relations = CreateLazyDependency(Singleton<IntervenorRelationCollectionCreator>.Instance, IntervenorRelationAttributes.IntervenorId);
            m_MetaDataCollection = CreateLazyDependency(Singleton<MetaDataCollectionCreator>.Instance, MetaDataAttributes.ObjectId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIntervenor(Context.Storage);
        }

        public override string ToString()
        {
            return Actor?.DisplayName ?? string.Empty;
        }

        #region Roles

        /// <summary>
        /// True when one of the roles is the item of that system id (or a user item based on it).
        /// </summary>
        public bool HasRole(int roleSystemId)
        {
            return Classifications.Any(x => x.ClassificationItem != null
                && (x.ClassificationItem.SystemId == roleSystemId || (x.ClassificationItem.SystemId == 0 && x.ClassificationItem.BasedOnSystemId == roleSystemId)));
        }

        /// <summary>
        /// The main role.
        /// </summary>
        public ClassificationItem Role
        {
            get { return Classifications.FirstOrDefault()?.ClassificationItem; }
            set { RoleId = value?.Id ?? 0; }
        }

        /// <summary>
        /// The id of the main role; setting it replaces the main role.
        /// </summary>
        public int RoleId
        {
            get { return Classifications.FirstOrDefault()?.ClassificationItemId ?? 0; }
            set
            {
                ClassificationItemLink link = Classifications.FirstOrDefault();
                if (link == null)
                {
                    link = new ClassificationItemLink(Context) { ObjectClassId = ClassId, ObjectId = Id, Rank = 1 };
                    Classifications.Add(link);
                }
                link.ClassificationItemId = value;
                NotifyPropertyChanged(nameof(Role));
            }
        }

        /// <summary>
        /// The intervenor has a role (the rule of the intervenor rows' Role column).
        /// </summary>
        public void ValidateRole(ValidationResult result)
        {
            ValidationManager.ValidateIdNotEmpty(RoleId, CoreStrings.ErrIntervenorRoleEmpty, result);
        }

        /// <summary>
        /// The main role is a reference person role for the matter's type (ERC, ERD, client...).
        /// </summary>
        public bool IsReferencePersons
        {
            get
            {
                ClassificationItem role = Role;
                Matter matter = Matter;
                return role != null && BTIntervenor.IsIntervenorReferencePersonRole(role, matter?.MatterTypeSystemId, matter?.IsExternal ?? false);
            }
        }

        public Address GetIntervenorBillingAddress()
        {
            return BTIntervenor.GetIntervenorBillingAddress(this);
        }

        /// <summary>
        /// The e-mail the intervenor's invoices go to (BTIntervenor.GetIntervenorBillingEmail).
        /// </summary>
        public Email GetIntervenorBillingEmail()
        {
            return BTIntervenor.GetIntervenorBillingEmail(this);
        }

        #endregion

        #region Properties

        public int MatterId
        {
            get { return Convert.ToInt32(Attributes[IntervenorAttributes.MatterId]); }
            set
            {
                if (SetAttribute(IntervenorAttributes.MatterId, value))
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

        public int ActorId
        {
            get { return Convert.ToInt32(Attributes[IntervenorAttributes.ActorId]); }
            set
            {
                if (SetAttribute(IntervenorAttributes.ActorId, value))
                {
                    m_Actor.Reset();
                    NotifyPropertyChanged(nameof(Actor));
                }
            }
        }

        public Actor Actor
        {
            get { return m_Actor.Value; }
            set { SetObjectProperty(nameof(Actor), m_Actor, value); }
        }

        public bool IsAdverseParty
        {
            get { return Convert.ToBoolean(Attributes[IntervenorAttributes.IsAdverseParty]); }
            set { SetAttribute(IntervenorAttributes.IsAdverseParty, value); }
        }

        /// <summary>
        /// The intervenor's own number for the matter (the client's file number...).
        /// </summary>
        public string ReferenceNumber
        {
            get { return Attributes[IntervenorAttributes.ReferenceNumber] as string; }
            set { SetAttribute(IntervenorAttributes.ReferenceNumber, value); }
        }

        public ClassificationItemLinkCollection Classifications
        {
            get { return m_Classifications.Value; }
        }

        /// <summary>
        /// The actors related to the intervenor.
        /// </summary>
        public IntervenorRelationCollection Relations
        {
            get { return m_Relations.Value; }
        }

        public MetaDataCollection MetaDataCollection
        {
            get { return m_MetaDataCollection.Value; }
        }

        /// <summary>
        /// The meta data of the intervenor's billing (its share, address and email of billing).
        /// </summary>
        public MetaData IntervenorLedgerMetaData
        {
            get { return MetaDataCollection.FirstOrDefault(x => x.MetaDataObject is IntervenorLedgerBaseMetaData); }
        }

        #endregion

        /// <summary>
        /// Gives the classification links read at once for several intervenors (the collection's
        /// bulk load).
        /// </summary>
        internal void SetLoadedClassifications(ClassificationItemLinkCollection collection)
        {
            m_Classifications.Value = collection;
        }

        /// <summary>
        /// Gives the relations read at once for several intervenors (the collection's bulk load).
        /// </summary>
        internal void SetLoadedRelations(IntervenorRelationCollection collection)
        {
            m_Relations.Value = collection;
        }
    }
}
