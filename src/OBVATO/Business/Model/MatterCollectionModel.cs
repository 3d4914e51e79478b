/*
 * Builds the rows of a MatterCollection as MatterCollectionItemModel items ordered by matter
 * number, and maps each row back to its Matter. The optional Context is handed to each created
 * item so that the row can check access. SetCollectionParent links an item's matter to the parent
 * matter of the source collection.
 */
using System.Linq;

using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Business.Model
{
    public class MatterCollectionModel : BusinessObjectCollectionModel<MatterCollectionItemModel, Matter>
    {
        #region Constructors

        public MatterCollectionModel(MatterCollection matters, Context context = null) : base(matters)
        {
            // Context is assigned before InitializeCollection so that CreateItem, which reads it,
            // does not build items with a null context during initialization.
            this.Context = context;
            InitializeCollection();
        }

        #endregion

        protected override void DoInitializeCollection()
        {
            // Matters are sorted by Number with the default string ordering, so the list does not
            // keep the source collection's order.
            foreach (var item in m_SourceCollection.OrderBy(x => x.Number))
            {
                var newItem = this.CreateItem(item);
                if (newItem != null)
                {
                    Add(newItem);
                }
            }
        }

        public Context Context { get; set; }

        #region overridden methods

        public override string Name
        {
            get { return ModelStrings.MatterCollectionModelName; }
        }

        protected override MatterCollectionItemModel CreateItem(Matter sourceItem)
        {
            return new MatterCollectionItemModel(sourceItem, this.Context);
        }

        protected override Matter GetSourceItem(MatterCollectionItemModel item)
        {
            return item.Matter;
        }

        protected override void SetCollectionParent(MatterCollectionItemModel item)
        {
            MatterCollection matterCollection = m_SourceCollection as MatterCollection;
            if (matterCollection != null)
            {
                // Nothing is changed when the source is not a MatterCollection or when its parent
                // is not a Matter.
                Matter parentMatter = matterCollection.Parent as Matter;
                if (parentMatter != null)
                {
                    Matter matter = item.Matter;
                    matter.Parent = parentMatter;
                }
            }
        }

        /// <summary>
        /// return matter parent of matterCollection
        /// </summary>
        /// <returns>matter parent of collection</returns>
        public Matter GetMatterParent() 
        {
            // Returns null both when the source is not a MatterCollection and when its parent is
            // not a Matter.
            MatterCollection matters = m_SourceCollection as MatterCollection;
            if (matters != null)
            {
                var parent = matters.Parent as Matter;
                if (parent != null)
                    return parent;
            }
            return null;
        }

        #endregion
    }
}
