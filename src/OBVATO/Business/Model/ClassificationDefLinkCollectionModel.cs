/*
 * Wraps a ClassificationDefLinkCollection as a collection of ClassificationDefLinkModel.
 * CreateItem wraps each source link and GetSourceItem unwraps a model back to its link, which are
 * the two conversions the base class is given.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The classification definitions offered to one kind of object, as models.
    /// </summary>
    public class ClassificationDefLinkCollectionModel : BusinessObjectCollectionModel<ClassificationDefLinkModel, ClassificationDefLink>
    {
        public ClassificationDefLinkCollectionModel(ClassificationDefLinkCollection classificationDefLinks)
            : base(classificationDefLinks)
        {
            // Fills the collection at once, so it can be used as soon as it is constructed.
            InitializeCollection();
        }

        protected override ClassificationDefLinkModel CreateItem(ClassificationDefLink sourceItem)
        {
            return new ClassificationDefLinkModel(sourceItem);
        }

        protected override ClassificationDefLink GetSourceItem(ClassificationDefLinkModel item)
        {
            return item.ClassificationDefLink;
        }

        public override string Name
        {
            get { return ModelStrings.ClassificationItemLinkCollectionModelName; }
        }
    }
}
