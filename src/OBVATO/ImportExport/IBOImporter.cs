using OBVATO.Core.Filter;

namespace OBVATO.ImportExport
{
    /// <summary>
    /// An importer that copies business objects; its source can be narrowed by criteria.
    /// </summary>
    public interface IBOImporter
    {
        void AddCriteria(ICriteria criteria, Criteria.LogicalOperartors logicalOperator);
    }
}
