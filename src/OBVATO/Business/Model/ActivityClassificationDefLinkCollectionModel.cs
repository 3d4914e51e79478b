/*
 * Builds a list of classification definition link models from the source collection. It keeps
 * every link whose definition belongs to a system other than activity status. The base class
 * supplies the source collection, item creation and adding.
 */
using OBVATO.Core.DataObjects;

using OBVATO.Classes;

namespace OBVATO.Business.Model
{
    public class ActivityClassificationDefLinkCollectionModel : ClassificationDefLinkCollectionModel
    {
        public ActivityClassificationDefLinkCollectionModel(ClassificationDefLinkCollection classificationDefLinks)
            :base(classificationDefLinks)
        {
        }

        protected override void DoInitializeCollection()
        {
            foreach (ClassificationDefLink classificationDefLink in m_SourceCollection)
            {
                // Exclude from the collection all the classification definition link about an activity status
                if (classificationDefLink.Definition.SystemId != ClassificationSystemIds.ActivityStatus)
                {
                    Add(CreateItem(classificationDefLink));
                }
            }
        }
    }
}
