/*
 * Defines the filters that are offered on the list of indexed content items. Initialize adds a
 * single enum filter over ContentType, bound to the ElemType column of the indexed content entity,
 * and then lets the base collection finish initializing.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.Resources;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// Filters offered on the list of content items: their kind.
    /// </summary>
    public class IndexedContentFilters : FilterCollection
    {
        public IndexedContentFilters(Context context) : base(context)
        {
        }

        public override void Initialize(bool loadItems = true)
        {
            // The filter is added before base.Initialize runs, and the same loadItems flag is
            // passed to both calls.
            Add(BTFilter.CreateEnumFilter<ContentType>(JCDocGeneratorStrings.DataTypeFilter, DocGeneratorIndexedEntity.Content, IndexedContentAttributes.ElemType, false, Context, loadItems));
            base.Initialize(loadItems);
        }
    }
}
