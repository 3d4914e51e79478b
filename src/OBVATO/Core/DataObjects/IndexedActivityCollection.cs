/*
 * Builds the SQL used to load indexed activity rows and creates the data-access object and row
 * creator for them. The two query builders share one column mapping: columns from the matter, info
 * bureau and activity definition tables, and from two separately aliased joins of the
 * classification item table, are selected under IndexedActivityAttributes names, so each row reads
 * as flat activity data. Both builders take their FROM clause from DataAccessInstance and then add
 * the default WHERE through AddDefaultWhere, in that order. Rows are then turned into objects by
 * the shared IndexedActivityCreator instance.
 */
using System;
using System.Collections.Generic;

using OBVATO.Classes;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
    public class IndexedActivityCollection : IndexedObjectCollection<Activity>
    {
        /// <summary>
        /// The classification item table is read twice, once for the tax group type and once for
        /// the code type, so each read needs its own alias; passing these aliases to ColumnName
        /// tells the two SystemId columns apart.
        /// </summary>
        public const string c_TaxGroupClassificationAlias = "tax_group_classification";
        public const string c_CodeTypeClassificationAlias = "code_type_classification";

        /// <summary>
        /// Starts as null and is filled on first use by the Log property.
        /// </summary>
        Logger m_logger = null;

        /// <summary>
        /// Both arguments are optional and go unchanged to the base collection; no state of its own
        /// is set up here.
        /// </summary>
        public IndexedActivityCollection(Context context = null, string[] searchWords = null) : base(context, searchWords)
        {
            }

     

        /// <summary>
        /// Builds the full load query: every column of the activity table plus each joined column,
        /// renamed with AS to its IndexedActivityAttributes name. The SystemId column appears twice
        /// under different aliases (tax group and code type), which is why ColumnName gets the
        /// alias constant as a third argument.
        /// </summary>
        protected override QueryBuilder BuildDefaultLoadQuery()
        {
            // A fresh builder comes from the storage on each call, so no query text carries over
            // between loads.
            QueryBuilder query = Context.Storage.CreateQueryBuilder();

            query += "SELECT " + TableName() + ".*, " + ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.Number) + " AS " + ColumnName(IndexedActivityAttributes.MatterNumber) + ", " + ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.Description) + " AS " + ColumnName(IndexedActivityAttributes.MatterDescription) + ", " + ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.IsRestricted) + " AS " + ColumnName(IndexedActivityAttributes.MatterIsRestricted) + ", " + ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.Type) + " AS " + ColumnName(IndexedActivityAttributes.MatterType) + ", " + ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode) + " AS " + ColumnName(IndexedActivityAttributes.PricingMode) + ", " + ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId) + " AS " + ColumnName(IndexedActivityAttributes.InfoBureauId) + ", " + ColumnName(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant) + " AS " + ColumnName(IndexedActivityAttributes.InfoBureauIdentifiant) + ", " + ColumnName(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code) + " AS " + ColumnName(IndexedActivityAttributes.DefinitionCode) + ", " + ColumnName(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay) + " AS " + ColumnName(IndexedActivityAttributes.IsOutlay) + ", " + ColumnName(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable) + " AS " + ColumnName(IndexedActivityAttributes.IsFacturable) + ", " + ColumnName(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsLegalFees) + " AS " + ColumnName(IndexedActivityAttributes.IsLegalFee) + ", " + ColumnName(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.FeeLevelId) + " AS " + ColumnName(IndexedActivityAttributes.FeeLevel)  + ", " + ColumnName(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.TaxGroupTypeId) + " AS " + ColumnName(IndexedActivityAttributes.TaxGroupTypeId) + ", " + ColumnName(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId, c_TaxGroupClassificationAlias) + " AS " + ColumnName(IndexedActivityAttributes.TaxGroupTypeSystemId) + ", " + ColumnName(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.CodeType) + " AS " + ColumnName(IndexedActivityAttributes.CodeTypeId) + ", " + ColumnName(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId, c_CodeTypeClassificationAlias) + " AS " + ColumnName(IndexedActivityAttributes.CodeTypeSystemId) + ", " + ColumnName(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Color) + " AS " + ColumnName(IndexedActivityAttributes.CodeColor);

            // The query built so far is handed to BuildFromTableQuery, which returns the FROM text
            // that is appended after the SELECT list.
            query += "FROM " + DataAccessInstance.BuildFromTableQuery(query);

            // The default WHERE is added only after FROM, so the clauses come out in SQL order.
            AddDefaultWhere(query);

            return query;
        }

         /// <summary>
         /// Builds a query that selects only the requested attributes. Each derived activity
         /// attribute is swapped for its source column in a joined table and renamed back with AS,
         /// using the same mapping as BuildDefaultLoadQuery. Any other attribute is read straight
         /// from the activity table. For example, [StandardAttributes.Id,
         /// IndexedActivityAttributes.MatterNumber] gives the activity table's id column, a comma,
         /// then the matter table's number column AS the MatterNumber column.
         /// </summary>
         protected override QueryBuilder BuildDefaultQuery(IEnumerable<Enum> attributes)
        {
            QueryBuilder query = Context.Storage.CreateQueryBuilder();

            query += "SELECT ";

            // Puts a comma before every column except the first, so the list has no leading or
            // trailing separator.
            bool first = true;

            foreach (Enum attribute in attributes)
            {
                if (!first)
                {
                    query += ",";
                }
                else
                {
                    first = false;
                }

                // These branches must stay in step with the column list in BuildDefaultLoadQuery.
                // An attribute that gets a branch in only one of the two builders is read from a
                // different column depending on which query runs.
                if (attribute.Equals(IndexedActivityAttributes.MatterNumber))
                {
                    query += ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.Number) + " AS " + ColumnName(IndexedActivityAttributes.MatterNumber);
                }
                else if (attribute.Equals(IndexedActivityAttributes.MatterDescription))
                {
                    query += ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.Description) + " AS " + ColumnName(IndexedActivityAttributes.MatterDescription);
                }
                else if (attribute.Equals(IndexedActivityAttributes.MatterIsRestricted))
                {
                    query += ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.IsRestricted) + " AS " + ColumnName(IndexedActivityAttributes.MatterIsRestricted);
                }
                else if (attribute.Equals(IndexedActivityAttributes.MatterType))
                {
                    query += ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.Type) + " AS " + ColumnName(IndexedActivityAttributes.MatterType);
                }
                else if (attribute.Equals(IndexedActivityAttributes.PricingMode))
                {
                    query += ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode) + " AS " + ColumnName(IndexedActivityAttributes.PricingMode);
                }
                else if (attribute.Equals(IndexedActivityAttributes.InfoBureauId))
                {
                    query += ColumnName(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId) + " AS " + ColumnName(IndexedActivityAttributes.InfoBureauId);
                }
                else if (attribute.Equals(IndexedActivityAttributes.InfoBureauIdentifiant))
                {
                    query += ColumnName(BusinessEntity.InfoBureau, InfoBureauAttributes.Identifiant) + " AS " + ColumnName(IndexedActivityAttributes.InfoBureauIdentifiant);
                }
                else if (attribute.Equals(IndexedActivityAttributes.DefinitionCode))
                {
                    query += ColumnName(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code) + " AS " + ColumnName(IndexedActivityAttributes.DefinitionCode);
                }
                else if (attribute.Equals(IndexedActivityAttributes.IsOutlay))
                {
                    query += ColumnName(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsOutlay) + " AS " + ColumnName(IndexedActivityAttributes.IsOutlay);
                }
                else if (attribute.Equals(IndexedActivityAttributes.IsFacturable))
                {
                    query += ColumnName(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsFacturable) + " AS " + ColumnName(IndexedActivityAttributes.IsFacturable);
                }
                else if (attribute.Equals(IndexedActivityAttributes.IsLegalFee))
                {
                    query += ColumnName(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.IsLegalFees) + " AS " + ColumnName(IndexedActivityAttributes.IsLegalFee);
                }
                else if (attribute.Equals(IndexedActivityAttributes.FeeLevel))
                {
                    query += ColumnName(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.FeeLevelId) + " AS " + ColumnName(IndexedActivityAttributes.FeeLevel);
                }
                else if (attribute.Equals(IndexedActivityAttributes.TaxGroupTypeId))
                {
                    query += ColumnName(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.TaxGroupTypeId) + " AS " + ColumnName(IndexedActivityAttributes.TaxGroupTypeId);
                }
                else if (attribute.Equals(IndexedActivityAttributes.TaxGroupTypeSystemId))
                {
                    query += ColumnName(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId, c_TaxGroupClassificationAlias) + " AS " + ColumnName(IndexedActivityAttributes.TaxGroupTypeSystemId);
                }
                else if (attribute.Equals(IndexedActivityAttributes.CodeTypeId))
                {
                    query += ColumnName(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.CodeType) + " AS " + ColumnName(IndexedActivityAttributes.CodeTypeId);
                }
                else if (attribute.Equals(IndexedActivityAttributes.CodeTypeSystemId))
                {
                    query += ColumnName(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId, c_CodeTypeClassificationAlias) + " AS " + ColumnName(IndexedActivityAttributes.CodeTypeSystemId);
                }
                else if (attribute.Equals(IndexedActivityAttributes.CodeColor))
                {
                    query += ColumnName(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Color) + " AS " + ColumnName(IndexedActivityAttributes.CodeColor);
                }
                else
                {
                    // Any attribute not mapped above is taken to be a real column of the activity
                    // table itself.
                    query += ColumnName(TableName(), attribute);
                }
            }

            // FROM and WHERE are built the same way as in BuildDefaultLoadQuery.
            query += "FROM " + DataAccessInstance.BuildFromTableQuery(query);

            AddDefaultWhere(query);

            return query;
        }

         /// <summary>
         /// Returns the one shared IndexedActivityCreator rather than a new creator on each access.
         /// </summary>
         protected override IBusinessObjectCreator<IndexedObject<Activity>> InstanceCreator
         {
             get { return Singleton<IndexedActivityCreator>.Instance; }
         }

        /// <summary>
        /// Each call makes a new DAIndexedActivity tied to the current context's storage.
        /// </summary>
        internal override DataAccessBase CreateDAInstance()
        {
            return new DAIndexedActivity(Context.Storage);
        }

        #region Properties

        /// <summary>
        /// Creates the logger on first access and caches it in m_logger, so later calls reuse the
        /// same instance.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.IndexedActivityCollection");
                }
                return m_logger;
            }
        }

        #endregion Properties
    }
}
