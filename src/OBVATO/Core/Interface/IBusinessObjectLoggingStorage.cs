using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.Interface
{
    /// <summary>
    /// Interface to manage the business object logging
    /// </summary>
    public interface IBusinessObjectLoggingStorage
    {
        /// <summary>
        /// Add a business object logging (history)
        /// </summary>
        Status Add(BusinessObjectLogging BusinessObjectLogging);

        /// <summary>
        /// Add business object history in batch
        /// </summary>
        Status AddInBatch(IEnumerable<BusinessObjectLogging> businessObjectHistories, out string response);

        /// <summary>
        /// Get all the business object logging process status based on the criteria required
        /// </summary>
        /// <param name="sortDescriptor">sortDescriptor</param>
        /// <param name="offset">offset</param>
        /// <param name="limit">limit</param>
        IEnumerable<BusinessObjectLogging> Get(ICriteria criteria, SortDescriptor sortDescriptor = null, uint offset = 0, uint limit = 0);

        /// <summary>
        /// Get the query count
        /// </summary>
        /// <param name="criteria">ICriteria criteria</param>
        long QueryCount(ICriteria criteria);


        /// <summary>
        /// Sync the filter from the database
        /// </summary>
        void SyncFilters(ICriteria criteria, FilterCollection filters, SortDescriptor sortDescriptor = null, uint offset = 0, uint limit = 0);
    }
}
