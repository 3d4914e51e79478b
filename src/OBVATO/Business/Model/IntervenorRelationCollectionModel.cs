/*
 * Presents an IntervenorRelationCollection as a list of IntervenorRelationCollectionItemModel
 * wrappers, mapping each relation to its model and back. When the base collection asks for an
 * item's parent to be set, the relation is pointed at the Intervenor that owns the source
 * collection.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class IntervenorRelationCollectionModel : BusinessObjectCollectionModel<IntervenorRelationCollectionItemModel, IntervenorRelation>
    {
        #region Constructor

        public IntervenorRelationCollectionModel(IntervenorRelationCollection intervenorRelations)
            : base(intervenorRelations)
        {
            // Populates the wrappers once the base constructor has received the source collection.
            InitializeCollection();
        }

        #endregion
        
        #region Protected Methods

        protected override IntervenorRelationCollectionItemModel CreateItem(IntervenorRelation sourceItem)
        {
            return new IntervenorRelationCollectionItemModel(sourceItem);
        }

        protected override IntervenorRelation GetSourceItem(IntervenorRelationCollectionItemModel item)
        {
            return item.IntervenorRelation;
        }

        protected override void SetCollectionParent(IntervenorRelationCollectionItemModel item)
        {
            // Nothing is set when the source is not an IntervenorRelationCollection or its parent
            // is not an Intervenor.
            IntervenorRelationCollection intervenorRelationCollection = m_SourceCollection as IntervenorRelationCollection;
            if (intervenorRelationCollection != null)
            {
                Intervenor intervenor = intervenorRelationCollection.Parent as Intervenor;
                if (intervenor != null)
                {
                    IntervenorRelation rel = item.IntervenorRelation;
                    rel.Intervenor = intervenor;
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Le nom de la colleciton 
        /// </summary>
        public override string Name
        {
            get
            {
                // Localized name; IntervenorCollectionItemModel uses it in the heading of relation
                // error messages.
                return ModelStrings.IntervenorRelationCollectionModelName;
            }
        }

        #endregion
    }
}
