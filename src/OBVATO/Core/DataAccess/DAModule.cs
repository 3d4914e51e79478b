using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the modules of the program (base.modules): one row a module, found by its
    /// name, whose modified_on tells when its settings last changed.
    /// </summary>
    internal class DAModule : DataAccessBase
    {
        public DAModule(DbStorage storage)
            : base(BaseEntity.Module, storage)
        {
        }

        /// <summary>
        /// The row of the module of that name; NotFound when there is none.
        /// </summary>
        public Status Load(string name, out JCAttributeCollection attributes)
        {
            JCAttributeCollection filter = new JCAttributeCollection();
            filter[ModuleAttributes.Name] = name;

            attributes = BuildAttributeCollection();
            return Load(filter, attributes);
        }

        /// <summary>
        /// When the settings of the module last changed (the modified_on of its row).
        /// </summary>
        public Status GetSettingsModifiedTime(int moduleId, out DateTime time)
        {
            time = DateTime.MinValue;

            QueryBuilder query = Storage.CreateQueryBuilder();
            query += "SELECT " + ColumnName(ModuleAttributes.SettingsModifiedOn) + " FROM " + TableName;
            query += "WHERE " + ColumnName(StandardAttributes.Id) + " = " + query.FormatParam(moduleId);

            object value;
            Status status = ExecuteScalar(query, out value);
            if (status != Status.Success)
                return status;
            if (value == null || value is DBNull)
                return Status.NotFound;

            time = Convert.ToDateTime(value);
            return Status.Success;
        }
    }
}
