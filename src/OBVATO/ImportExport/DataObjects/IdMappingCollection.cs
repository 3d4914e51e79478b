/*
 * Collection of IdMapping records, each pairing an object's internal class and id with an external
 * class and id. Two dictionaries let either pair be looked up without scanning the list. Items
 * enter through InsertItem and leave through RemoveItem, and both of these keep the dictionaries
 * in step with the list. Loading builds a SELECT over the mapping table, narrowed to one external
 * name when the first constructor was given one.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using OBVATO.Core.DataAccess;
using OBVATO.Core.DataBinding;
using OBVATO.Core.DataObjects;
using OBVATO.ImportExport.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;


namespace OBVATO.ImportExport.DataObjects
{
	public class IdMappingCollection : BusinessObjectCollection<IdMapping>
	{
        #region Constructors
        /// <summary>
        /// Only this constructor sets m_externalName. Collections built from a parent leave it
        /// null, so they load without the ExternalName filter.
        /// </summary>
        public IdMappingCollection(string externalName, Context context = null) :
            base(context)
        {
            m_externalName = externalName;
        }

        public IdMappingCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null) :
            base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }
        #endregion

        #region API
        /// <summary>
        /// Builds the key the same way as at insertion; for example, class 3 and id 42 give "3_42".
        /// Returns null when no mapping is indexed under that key.
        /// </summary>
        public IdMapping Get(int objectClassId, int objectId)
        {
            string key = ComputeKey(objectClassId, objectId);
            if(m_internalIdMappings.ContainsKey(key))
            {
                return m_internalIdMappings[key];
            }
            
            return null;
        }

        /// <summary>
        /// Uses the same {0}_{1} format, so external "3" and "42" also give "3_42". It searches
        /// only the external dictionary, so internal and external keys never meet.
        /// </summary>
        public IdMapping Get(string objectClassId, string objectId)
        {
            string key = ComputeKey(objectClassId, objectId);
            if(m_externalIdMappings.ContainsKey(key))
            {
                return m_externalIdMappings[key];
            }
            
            return null;
        }
        #endregion

        #region BusinessObjectCollection Implementation
        protected override QueryBuilder BuildDefaultLoadQuery()
        {
            QueryBuilder queryBuilder = Context.Storage.CreateQueryBuilder();
            queryBuilder += "SELECT *";
            queryBuilder += "FROM " + TableName();

            // A null, empty or whitespace name leaves out the WHERE clause, so every row of the
            // table is loaded.
            if (! String.IsNullOrWhiteSpace(m_externalName))
            {
                queryBuilder += "WHERE " + ColumnName(IdMappingAttributes.ExternalName) + " = " + queryBuilder.FormatParam(m_externalName, false);
            }

            return queryBuilder;
        }

        protected override void InitializeInstance(IdMapping instance)
        {
        }

        /// <summary>
        /// The base insert runs first. When two items share a key, the first stays indexed; the
        /// later one is still in the list, but Get never returns it.
        /// </summary>
        protected override void InsertItem(Int32 index, IdMapping item)
        {
            base.InsertItem(index, item);

            string key = ComputeKey(item.ObjectClassId, item.ObjectId);
            string extKey = ComputeKey(item.ExternalClassId, item.ExternalId);

            if(!m_internalIdMappings.ContainsKey(key))
                m_internalIdMappings.Add(key, item);    
            if(!m_externalIdMappings.ContainsKey(extKey))
                m_externalIdMappings.Add(extKey, item);    
        }

        /// <summary>
        /// The item is read before the base removal because afterwards the index points at a
        /// different item or at none. The key is dropped even when it was indexing an earlier item
        /// with the same key.
        /// </summary>
        protected override void RemoveItem(Int32 index)
        {
            IdMapping	idMap = this[index];
            
            m_internalIdMappings.Remove(ComputeKey(idMap.ObjectClassId, idMap.ObjectId));
            m_externalIdMappings.Remove(ComputeKey(idMap.ExternalClassId, idMap.ExternalId));
			
            base.RemoveItem(index);
        }
        #endregion
        
        #region BusinessObjectCollection overrides
        protected override IBusinessObjectCreator<IdMapping> InstanceCreator { get { return Singleton<IdMappingCreator>.Instance; } }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIdMapping(this.Context.Storage);
        }
        #endregion

        #region Private
        /// <summary>
        /// Joins the string forms of both values with an underscore. A null value formats as empty,
        /// so null and 5 give "_5".
        /// </summary>
        private string ComputeKey(object objectClassId, object objectId)
        {
            return string.Format("{0}_{1}", objectClassId, objectId);
        }
        #endregion
        
        #region Logging
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.ImportExport.DataObjects.IdMappingCollection");
                return m_logger;
            }
        }
        private Logger m_logger;

        private string m_externalName;
        /// <summary>
        /// Keyed by internal class id and object id.
        /// </summary>
        private Dictionary<string, IdMapping>   m_internalIdMappings = new Dictionary<string, IdMapping>();
        /// <summary>
        /// Keyed by external class id and external id.
        /// </summary>
        private Dictionary<string, IdMapping>   m_externalIdMappings = new Dictionary<string, IdMapping>();
        #endregion
    }
}
