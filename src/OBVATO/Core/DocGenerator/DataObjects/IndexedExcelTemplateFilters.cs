using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// Filters offered on the list of Excel templates (IndexedExcelTemplateCollectionView). No file
    /// names a filter of its own for the templates: the set holds the filters that the base
    /// FilterCollection builds and restores, and the list is narrowed by its search words.
    /// </summary>
    public class IndexedExcelTemplateFilters : FilterCollection
    {
        public IndexedExcelTemplateFilters(Context context) : base(context)
        {
        }
    }
}
