using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// A table whose rows point to an owner by a class id and an object id (notes, metadata,
    /// documents...), given by the data access of its entity and the two attributes. The rows of
    /// an owner follow it when its class id (or id) changes, and go when it is deleted.
    /// </summary>
    public class DataClassIdUpdater
    {
        private readonly Func<DbStorage, DataAccessBase> m_createDataAccess;
        private readonly Enum m_entity;
        private readonly Enum m_classIdAttribute;
        private readonly Enum m_objectIdAttribute;

        public DataClassIdUpdater(Func<DbStorage, DataAccessBase> createDataAccess, Enum entity, Enum classIdAttribute, Enum objectIdAttribute)
        {
            m_createDataAccess = createDataAccess;
            m_entity = entity;
            m_classIdAttribute = classIdAttribute;
            m_objectIdAttribute = objectIdAttribute;
        }

        public Enum Entity
        {
            get { return m_entity; }
        }

        /// <summary>
        /// Moves the rows of the owner (oldClassId, objectId) to newClassId, and to newObjectId
        /// when one is given.
        /// </summary>
        public Status Update(DbStorage storage, int oldClassId, int newClassId, int objectId, int? newObjectId = null)
        {
            DataAccessBase dataAccess = m_createDataAccess(storage);
            QueryBuilder query = storage.CreateQueryBuilder();
            query += "UPDATE " + dataAccess.TableName;
            query += "SET " + dataAccess.ColumnName(m_classIdAttribute) + " = " + query.FormatParam(newClassId);
            if (newObjectId.HasValue)
                query += ", " + dataAccess.ColumnName(m_objectIdAttribute) + " = " + query.FormatParam(newObjectId.Value);
            query += WhereOwner(dataAccess, query, oldClassId, objectId);
            return dataAccess.ExecuteNonQuery(query);
        }

        /// <summary>
        /// Deletes the rows of the owner (classId, objectId).
        /// </summary>
        public Status Delete(DbStorage storage, int classId, int objectId)
        {
            DataAccessBase dataAccess = m_createDataAccess(storage);
            QueryBuilder query = storage.CreateQueryBuilder();
            query += "DELETE FROM " + dataAccess.TableName;
            query += WhereOwner(dataAccess, query, classId, objectId);
            return dataAccess.ExecuteNonQuery(query);
        }

        private string WhereOwner(DataAccessBase dataAccess, QueryBuilder query, int classId, int objectId)
        {
            return "WHERE " + dataAccess.ColumnName(m_classIdAttribute) + " = " + query.FormatParam(classId)
                + " AND " + dataAccess.ColumnName(m_objectIdAttribute) + " = " + query.FormatParam(objectId);
        }
    }
}
