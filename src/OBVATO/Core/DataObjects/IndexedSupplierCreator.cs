using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the search index entries of the suppliers: read by id (the id of the supplier), or
    /// around attributes already read.
    /// </summary>
    public class IndexedSupplierCreator : Singleton<IndexedSupplierCreator>, IBusinessObjectCreator<IndexedObject<SupplierBO>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedSupplier Create(int id, Context context)
        {
            IndexedSupplier result = new IndexedSupplier(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedSupplier Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedSupplier(attributes, context);
        }

        IndexedObject<SupplierBO> IBusinessObjectCreator<IndexedObject<SupplierBO>>.Create(int id, Context context)
        {
            return Create(id, context);
        }

        IndexedObject<SupplierBO> IBusinessObjectCreator<IndexedObject<SupplierBO>>.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
