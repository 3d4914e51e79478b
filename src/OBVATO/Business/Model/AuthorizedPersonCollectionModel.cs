/*
 * Adapts an AuthorizedMatterActorCollection to the generic collection model. It tells the base how
 * to wrap each actor in an item model, how to get the actor back from an item, and how to tie an
 * item's actor to the matter that owns the source collection. The items are set up in the
 * constructor, after the base has received the source collection.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class AuthorizedPersonCollectionModel : BusinessObjectCollectionModel<AuthorizedPersonCollectionItemModel, AuthorizedMatterActor>
    {
        #region Constructor

        public AuthorizedPersonCollectionModel(AuthorizedMatterActorCollection authorizedPeople) : base(authorizedPeople)
        {
            // Runs after the base constructor has stored the source collection, which the item
            // setup needs.
            InitializeCollection();
        }

        #endregion Constructor

        #region Properties

        public override string Name
        {
            get
            {
                return ModelStrings.ReferencePersonCollectionModelName;
            }
        }

        #endregion Properties

        #region Protected Methods

        protected override AuthorizedPersonCollectionItemModel CreateItem(AuthorizedMatterActor sourceItem)
        {
            return new AuthorizedPersonCollectionItemModel(sourceItem);
        }

        /// <summary>
        /// Returns the cached cast of the item's data, so the actor handed back is the one the item
        /// wraps.
        /// </summary>
        protected override AuthorizedMatterActor GetSourceItem(AuthorizedPersonCollectionItemModel item)
        {
            return item.AuthorizedPerson;
        }

        /// <summary>
        /// The item's actor gets a matter only when the source collection's parent is a Matter.
        /// With any other parent, or a source of another type, the actor is left unchanged.
        /// </summary>
        protected override void SetCollectionParent(AuthorizedPersonCollectionItemModel item)
        {
            AuthorizedMatterActorCollection sourceCollection = m_SourceCollection as AuthorizedMatterActorCollection;
            if (sourceCollection != null)
            {
                Matter matter = sourceCollection.Parent as Matter;
                if (matter != null)
                {
                    AuthorizedMatterActor authorizedPerson = item.AuthorizedPerson;
                    authorizedPerson.Matter = matter;
                }
            }
        }

        #endregion Protected Methods
    }
}
