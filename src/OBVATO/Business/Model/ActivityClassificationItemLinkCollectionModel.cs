/*
 * Builds the classification item link models for an activity, leaving out links whose item is
 * defined under the activity status system. It pairs them with a definition link collection that
 * applies the same filter.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Classes;

namespace OBVATO.Business.Model
{
    public class ActivityClassificationItemLinkCollectionModel : ClassificationItemLinkCollectionModel
    {
        public ActivityClassificationItemLinkCollectionModel(ClassificationItemLinkCollection classificationItemLinks)
            :base(classificationItemLinks)
        {}

        protected override void DoInitializeCollection()
        {
            foreach (ClassificationItemLink classificationItemLink in m_SourceCollection)
            {
                // Exclude from the collection all the classification item link about an activity status
                if (classificationItemLink.ClassificationItem.Definition.SystemId != ClassificationSystemIds.ActivityStatus)
                {
                    Add(CreateItem(classificationItemLink));
                }
            }
        }

        /// <summary>
        /// Wrapping the definition links in the activity-specific model keeps activity status
        /// definitions out of the definition list too, matching the items kept above.
        /// </summary>
        protected override ClassificationDefLinkCollectionModel DoGetDefLinkCollection()
        {
            return new ActivityClassificationDefLinkCollectionModel(ClassificationItemLinks.DefLinkCollection);
        }
    }
}
