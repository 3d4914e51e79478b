/*
 * Builds the list of input codes for one output activity code by filtering a shared
 * ActivityCodeMappingItemCollection down to the entries whose target is that code. Every item
 * model receives a reference to the whole shared collection. Items added through this model are
 * given the owning mapping's id and the target code, so they match the same filter.
 */
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core;
using OBVATO.Core.Filter;
using OBVATO.Business.Model;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class InputActivityCodeCollectionModel : BusinessObjectCollectionModel<InputActivityCodeCollectionItemModel, ActivityCodeMappingItem>
    {
        private ActivityCode m_ActivityCode;

        #region constructor
        /// <summary>
        /// Creates the collection of input codes mapped to the specified activity code.
        /// </summary>
        /// <param name="activityCode">The activity code.</param>
        /// <param name="activityCodeMappingItems">The activity code mapping items.</param>
        public InputActivityCodeCollectionModel(ActivityCode activityCode, ActivityCodeMappingItemCollection activityCodeMappingItems)
            : base(activityCodeMappingItems)
        {
            // Must be set before InitializeCollection, because the filter in
            // DoInitializeCollection reads it.
            m_ActivityCode = activityCode;
            InitializeCollection();
        } 
        #endregion

        /// <summary>
        /// Initialize the model collection
        /// </summary>
        protected override void DoInitializeCollection()
        {
            // A saved target, with a nonzero TargetCodeId, is matched by id; otherwise the
            // TargetCode reference is compared. For example, an entry with TargetCodeId 0 is kept
            // only if its TargetCode is this very ActivityCode object.
            foreach (ActivityCodeMappingItem currentItem in m_SourceCollection.Where(x => x.TargetCodeId != 0 ? x.TargetCodeId == m_ActivityCode.Id : x.TargetCode == m_ActivityCode))
            {
                InputActivityCodeCollectionItemModel currentModel = CreateItem(currentItem);
                if (currentModel != null)
                {
                    this.Add(currentModel);
                }
            }
        }

        protected override InputActivityCodeCollectionItemModel CreateItem(ActivityCodeMappingItem sourceItem)
        {
            // Each item model gets the whole shared collection, not only the filtered entries.
            return new InputActivityCodeCollectionItemModel(sourceItem) { ActivityCodeMappingItems = ActivityCodeMappingItems };
        }

        /// <summary>
        /// Returns the source item of the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        protected override ActivityCodeMappingItem GetSourceItem(InputActivityCodeCollectionItemModel item)
        {
            return item.ActivityCodeMappingItem;
        }

        public override string Name
        {
            get
            {
                return ModelStrings.InputActivityCodeTitle;
            }
        }

        protected ActivityCodeMappingItemCollection ActivityCodeMappingItems
        {
            get { return m_SourceCollection as ActivityCodeMappingItemCollection; }
        }

        protected override void SetCollectionParent(InputActivityCodeCollectionItemModel itemModel)
        {
            ActivityCodeMappingItemCollection activityCodeMappingItems = ActivityCodeMappingItems;
            if (activityCodeMappingItems != null)
            {
                itemModel.ActivityCodeMappingItems = ActivityCodeMappingItems;
                // Only when the shared collection has a Parent does a new item get that parent's
                // id and this output code as its target.
                if (activityCodeMappingItems.Parent != null)
                {
                    ActivityCodeMappingItem activityCodeMappingItem = itemModel.ActivityCodeMappingItem;
                    activityCodeMappingItem.ActivityCodeMappingId = activityCodeMappingItems.Parent.Id;
                    activityCodeMappingItem.TargetCode = m_ActivityCode;
                }
            }
        }
    }
}
