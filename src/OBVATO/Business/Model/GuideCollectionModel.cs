using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Class that encapsulates a collection of guides.
    /// </summary>
    public class GuideCollectionModel : BusinessObjectCollectionModel<GuideCollectionItemModel, Guide>
    {
        #region constructor

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="guides">Guide collection</param>
        public GuideCollectionModel(GuideCollection guides) : base(guides)
        {
            // Builds the item models from the source guides during construction, so the collection
            // is populated as soon as it exists.
            InitializeCollection();
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Factory method for creating collection items.
        /// </summary>
        /// <param name="sourceItem">Guide source</param>
        /// <returns></returns>
        protected override GuideCollectionItemModel CreateItem(Guide sourceItem)
        {
            // Each source guide gets its own item model. The item resolves its document lazily, so
            // creating items does no document lookup.
            return new GuideCollectionItemModel(sourceItem);
        }

        /// <summary>
        /// Retrieve the source item from the given item.
        /// </summary>
        /// <param name="item">Item</param>
        /// <returns></returns>
        protected override Guide GetSourceItem(GuideCollectionItemModel item)
        {
            // Maps an item back to its source guide. This is null when the item's data is not a
            // Guide.
            return item.Guide;
        }
        #endregion

        #region public properties

        /// <summary>
        /// Name of this collection item.
        /// </summary>
        public override string Name
        {
            get { return ModelStrings.GuideCollectionModelName; }
        }

        #endregion
    }
}
