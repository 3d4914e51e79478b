/*
 * Report data goes in either as a whole DataTable or as an object under a table name.
 */
using System.Data;
using System.Security.Policy;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.Interface
{
    public interface IReportDBService
    {
        void Add(DataTable dataTable);

        void Add(string tableName, object data);

        void CompleteReport();
    }
}
