using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An actor related to an intervenor of a matter (its lawyer, its representative...), with
    /// the relation's roles as its classifications.
    /// </summary>
    public class IntervenorRelation : BusinessObject, IClassificableObject
    {
        private LazyBusinessObject<Intervenor> m_Intervenor;
        private LazyBusinessObject<Actor> m_RelatedTo;
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;

        public IntervenorRelation(Context context = null) : base(context)
        {
        }

        public IntervenorRelation(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public IntervenorRelation(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Intervenor = new LazyBusinessObject<Intervenor>(Singleton<IntervenorCreator>.Instance, this, IntervenorRelationAttributes.IntervenorId, false, Context);
            m_RelatedTo = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, IntervenorRelationAttributes.RelatedToId, false, Context);
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIntervenorRelation(Context.Storage);
        }

        public int IntervenorId
        {
            get { return Convert.ToInt32(Attributes[IntervenorRelationAttributes.IntervenorId]); }
            set
            {
                if (SetAttribute(IntervenorRelationAttributes.IntervenorId, value))
                {
                    m_Intervenor.Reset();
                    NotifyPropertyChanged(nameof(Intervenor));
                }
            }
        }

        public Intervenor Intervenor
        {
            get { return m_Intervenor.Value; }
            set { SetObjectProperty(nameof(Intervenor), m_Intervenor, value); }
        }

        public int RelatedToId
        {
            get { return Convert.ToInt32(Attributes[IntervenorRelationAttributes.RelatedToId]); }
            set
            {
                if (SetAttribute(IntervenorRelationAttributes.RelatedToId, value))
                {
                    m_RelatedTo.Reset();
                    NotifyPropertyChanged(nameof(RelatedTo));
                }
            }
        }

        /// <summary>
        /// The actor related to the intervenor.
        /// </summary>
        public Actor RelatedTo
        {
            get { return m_RelatedTo.Value; }
            set { SetObjectProperty(nameof(RelatedTo), m_RelatedTo, value); }
        }

        public string ReferenceNumber
        {
            get { return Attributes[IntervenorRelationAttributes.ReferenceNumber] as string; }
            set { SetAttribute(IntervenorRelationAttributes.ReferenceNumber, value); }
        }

        public ClassificationItemLinkCollection Classifications
        {
            get { return m_Classifications.Value; }
        }

        /// <summary>
        /// The kind of the relation (the intervenor role it is linked to, kept as its
        /// classification).
        /// </summary>
        public ClassificationItem Relation
        {
            get { return Classifications.Where(x => !x.IsDeleted).Select(x => x.ClassificationItem).FirstOrDefault(); }
        }

        /// <summary>
        /// The id of the kind of the relation; giving another replaces the classification.
        /// </summary>
        public int RelationId
        {
            get { return Classifications.Where(x => !x.IsDeleted).Select(x => x.ClassificationItemId).FirstOrDefault(); }
            set
            {
                if (RelationId == value)
                    return;
                foreach (ClassificationItemLink link in Classifications.ToList())
                    Classifications.Remove(link);
                if (value != 0)
                    Classifications.Add(new ClassificationItemLink(Context) { ClassificationItemId = value, Rank = 1 });
                NotifyPropertyChanged(nameof(RelationId));
                NotifyPropertyChanged(nameof(Relation));
            }
        }

        /// <summary>
        /// The relation has its kind (the rule of the relation rows' Relation column).
        /// </summary>
        public void ValidateRelation(ValidationResult result)
        {
            ValidationManager.ValidateIdNotEmpty(RelationId, CoreStrings.ErrIntervenorRelationEmpty, result);
        }

        /// <summary>
        /// Gives the classification links read at once for several relations (the collection's
        /// bulk load).
        /// </summary>
        internal void SetLoadedClassifications(ClassificationItemLinkCollection collection)
        {
            m_Classifications.Value = collection;
        }
    }
}
