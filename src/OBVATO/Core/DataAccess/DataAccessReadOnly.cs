using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

using Logger = OBVATO.Utilities.Logging.Logger;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// represents a data access layer for read-only entities. It provides the ability to query information of an entity
    /// and is free of any transaction which means it can operate on its own
    /// Read-only entities % all their attributes are read-only.
    /// Example of an read-only entity : transaction history, or audit logs that should never change
    /// </summary>
    public abstract class DataAccessReadOnly : IDataAccess
    {
        private Logger m_logger;

        /// <summary>
        /// Represents the storage. We use a database storage.
        /// </summary>
        private DbStorage m_storage;

        /// <summary>
        /// Mapping between attribute names and database columns
        /// Attributes _ColumnName.
        /// Like Attributes_Name is mapped to program_name
        /// </summary>
        private StorageAttributesMapper m_attributeMappings;

        /// <summary>
        /// Cache tablename and mappings for additional entities (required for joins)
        /// </summary>
        private Dictionary<Enum, Tuple<string, StorageAttributesMapper>> m_daMappers;

        /// <summary>
        /// Builds an instance of DataAccessReadOnly
        /// </summary>
        /// <param name="storage">underlying storage</param>
        /// <param name="aliasPrefix">The prefix used to build columns names for this DAO before projection</param>
        /// <param name="attributeType">the type of attribute enum.
        /// An instance of this class represents the mapping between attribute names and database columns
        /// Column names are based on the attributes : attr_colname. where colname is the attribute name in lower case
        /// </param>
        public DataAccessReadOnly(DbStorage storage, string aliasPrefix, Type attributeType)
        {
            m_storage = storage;
            m_attributeMappings = new StorageAttributesMapper();

            // Mappings are built before m_daMappers exists, so an override of ConstructMappings
            // called here must not touch the join cache.
            ConstructMappings(aliasPrefix, attributeType);

            m_daMappers = new Dictionary<Enum, Tuple<string, StorageAttributesMapper>>();
        }

        public JCAttributeCollection BuildAttributeCollection()
        {
             // Each call builds a new collection from the mapper, so callers never share one
             // instance.
             return m_attributeMappings.ConstructAttributeCollection();
        }

        protected void ConstructMappings(string prefix, Type attributeEnumType)
        {
            // GetValues and GetNames return members in the same order, so values and names line up
            // by index. Members that share a numeric value each get their own column name.
            Array values = Enum.GetValues(attributeEnumType);
            string[] names = Enum.GetNames(attributeEnumType);

            for (int index = 0; index < values.Length; index++)
            {
                Enum attribute = (Enum)values.GetValue(index);
               
                // Column is prefix, underscore, lower-cased member name: prefix "prg" with member
                // Name gives "prg_name". A null or empty prefix still leaves the leading
                // underscore.
                m_attributeMappings.AddMapping(attribute, prefix + "_" + names[index].ToLower());
            }
        }

        /// <summary>
        /// Builds AS ColumnReturn
        /// basically for SELECT
        /// </summary>
        /// <param name="attribute">the attribute you need to build an AS for</param>
        /// <returns>An sql text : AS colname </returns>
        public string As(Enum attribute)
        {
            // Leading space lets the result be appended straight after a select expression, e.g.
            // "x" + As(a) gives "x AS prg_name".
            return string.Format(" AS {0}", m_attributeMappings.Get(attribute));
        }

        /// <summary>
        /// Reads a Record based on the Entity AttributeMapping set up for this class.
        /// </summary>
        /// <param name="record">The record that needs to be read</param>
        /// <param name="attributeMappings">Representing the mappings to use to know where to look for attributes</param>
        /// <param name="attributes">The AttributeCollection where to write values in</param>
        internal virtual void ReadRecord(IDataRecord record, StorageAttributesMapper attributeMappings, JCAttributeCollection attributes)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "ReadRecord"))
            {
                // Fetched lazily on the first unmapped column so rows whose columns are all mapped
                // never add a Child entry.
                object childObjects = null;
                
                for (int ordinal = 0; ordinal < record.FieldCount; ordinal++)
                {
                    string columnName = record.GetName(ordinal);
                    object columnValue = record[ordinal];

                    // NULL columns are skipped entirely, so an attribute already in the collection
                    // keeps its old value instead of being cleared.
                    if(!DBNull.Value.Equals(columnValue))
                    {
                        if (attributeMappings.Contains(columnName))
                        {
                            // The value goes through ToAttribute so subclasses can convert the raw
                            // database type, e.g. an int into an enum.
                            attributes[attributeMappings.Get(columnName)] = ToAttribute(attributeMappings.Get(columnName), columnValue);
                        }
                        else
                        {
                            if(childObjects == null )
                            {
                                // Reuses a Child dictionary left by an earlier read of the same
                                // collection, so extra columns accumulate across rows rather than
                                // being replaced. It is cast to Dictionary below, so anything else
                                // stored under Child throws.
                                if(!attributes.TryGetValue(ExtraAttributes.Child, out childObjects))
                                {
                                    childObjects = new Dictionary<string, object>();
                                    attributes[ExtraAttributes.Child] = childObjects;
                                }
                            }

                            ((Dictionary<string, object>)childObjects)[columnName] = columnValue;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Executes a scalar query based on a QueryBuilder structure
        /// </summary>
        /// <param name="query">The QueryBuilder representing the query</param>
        /// <param name="value">the value returned by the query</param>
        /// <returns>The DataAccess result status</returns>
        public virtual Status ExecuteScalar(QueryBuilder query, out object value)
        {
            Status result = Status.Success;
            // Set before the try so the out parameter is null whenever the query throws.
            value = null;

            using (MethodLogger log = LoggerHelper.CreateMethodLogger(Log, "ExecuteScalar"))
            {
                try
                {
                    var watch = LoggerHelper.GetWatch(Log, Logger.Level.Verbose);
                    
                    using (DbCommand cmd = this.Storage.CreateCommand())
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = query.CommandText;
                        // ExecuteScalar yields the first column of the first row; an empty result
                        // gives null and a NULL cell gives DBNull.Value, which callers must tell
                        // apart.
                        value = cmd.ExecuteScalar();
                        
                        LoggerHelper.LogWatch(Log, watch, "ExecuteScalar() : {0} | " + cmd.CommandText, Logger.Level.Verbose);
                    }
                }
                catch(Exception e)
                {
                    log.Error("an exception occurred when trying to query data. {0}", e.Message);
                    // Exceptions are not rethrown; the failure reaches the caller only as the
                    // status mapped from the exception.
                    result = this.Storage.GetStatus(e);
                }
            }

            return result;
        }

        /// <summary>
        /// Most generic way to convert a database value to an attribute value.
        /// Default implementation doesn't do anything
        /// </summary>
        /// <param name="attribute">The attribute we set a value for (in case we need to know what attribute)</param>
        /// <param name="value">the database value</param>
        /// <returns>the attribute value</returns>
        public virtual object ToAttribute(Enum attribute, object value)
        {
            return value;
        }

        /// <summary>
        /// Reads an attribute and converts it to a database object
        /// </summary>
        /// <param name="attribute">the attribute to read</param>
        /// <param name="value">the value you need to convert</param>
        /// <returns>the converted value</returns>
        public object FromAttribute(Enum attribute, object value)
        {
            return value;
        }

        /// <summary>
        /// When you need to know the column associated to an attribute for this data access
        /// </summary>
        /// <param name="attribute">the attribute</param>
        /// <returns>The column name</returns>
        public string Column(Enum attribute)
        {
            return m_attributeMappings.Get(attribute);
        }

        /// <summary>
        /// When you need to know the column associated to an attribute for this data access and entity
        /// </summary>
        /// <param name="entity">the entity</param>
        /// <param name="attribute">the attribute</param>
        /// <returns>The column name with table name or alias</returns>
        public string Column(Enum entity, Enum attribute, bool fullName = true)
        {
            if (fullName)
            {
                // Full names delegate with a null alias, so the table name becomes the qualifier.
                return Column(null, entity, attribute);
            }

            // The table name and mapper for each entity are fetched from storage once and cached
            // for the life of this object. The dictionary is not locked, so concurrent first use
            // of an entity can race.
            if (!m_daMappers.ContainsKey(entity))
            {
                m_daMappers[entity] = new Tuple<string, StorageAttributesMapper>(m_storage.TableName(entity), m_storage.GetAttributesMapping(entity));
            }

            return this.m_daMappers[entity].Item2.Get(attribute);
        }

        public string Column(string alias, Enum entity, Enum attribute)
        {
            if (entity != null)
            {
                if (!m_daMappers.ContainsKey(entity))
                {
                    m_daMappers[entity] = new Tuple<string, StorageAttributesMapper>(m_storage.TableName(entity), m_storage.GetAttributesMapping(entity));
                }

                // An alias replaces the table name as qualifier: alias "t" gives "t.col", no alias
                // gives "tablename.col".
                return (string.IsNullOrEmpty(alias) ?  m_daMappers[entity].Item1 : alias ) + "." + m_daMappers[entity].Item2.Get(attribute);
            }
            else
            {
                // A null entity means this object's own mappings, qualified only when an alias is
                // given.
                return (string.IsNullOrEmpty(alias) ? "" : alias + ".") + Column(attribute);
            }
        }

        /// <summary>
        /// when you need to know the table for two entities that might span over two storages
        /// </summary>
        /// <param name="entity">the entity</param>
        /// <returns>the table name</returns>
        public string TableName(Enum entity)
        {
            // Always asks storage directly rather than the join cache.
            return m_storage.TableName(entity);
        }

        #region Properties
        public DbStorage Storage { get { return m_storage; } }

        protected StorageAttributesMapper AttributeMappings { get { return m_attributeMappings; } }
        #endregion

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    // Created on first use and kept for later calls.
                    m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DataAccessReadOnly");
                }

                return m_logger;
            }
        }
    }
}
