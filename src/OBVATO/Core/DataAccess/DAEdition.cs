using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an edition (what an entity is sold as).
    /// </summary>
    public class DAEdition : DataAccessBase
    {
        public DAEdition(DbStorage storage)
            : base(MultiEntitiesEnum.Edition, storage)
        {
        }

        /// <summary>
        /// True when another edition than the one of this id (0: none) has this name, whatever its
        /// case.
        /// </summary>
        public bool CheckNameExists(string name, int id)
        {
            QueryBuilder query = Storage.CreateQueryBuilder();
            query += "SELECT COUNT(*) FROM " + TableName;
            query += "WHERE " + ColumnName(TrackingAttributes.Deleted) + "=" + query.FormatParam(false, false);
            query += "AND lower(" + ColumnName(EditionAttributes.Name) + ")=lower(" + query.FormatParam(name, false) + ")";
            query += "AND " + ColumnName(StandardAttributes.Id) + "<>" + query.FormatParam(id, false);

            object count = null;
            DbStorageRef reference = Storage.NewReference();
            try
            {
                reference.Open();
                ExecuteScalar(query, out count);
                reference.Close();
            }
            catch (System.Exception ex)
            {
                reference.Close(ex);
            }
            return count.CastTo<long>() > 0;
        }
    }
}
