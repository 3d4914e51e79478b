/*
 * Stores audit log entries in one OpenSearch index per entity and reads them back through the
 * OpenSearch SQL endpoint. Writes turn each entry into its model with ToModel and send it either
 * as a single document or inside a bulk body. Reads build SQL text from criteria trees and sort
 * descriptors, using m_AttributeMappings to turn attributes into document field names, then
 * deserialize the JSON hits into entries. SyncFilters runs one CSV query per filter to collect the
 * distinct values present. Every operation targets the index from GetIndexName, which depends on
 * the entity context given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OBVATO.Core.Filter;
using OBVATO.OpenSearchWrapper;
using OBVATO.Core.DataObjects;
using System.Configuration;
using OBVATO.Core.Interface;
using OBVATO.Core.Types;
using OBVATO.Core.DataAccess;
using System.Data;
using Newtonsoft.Json;
using System.IO;
using System.Globalization;
using OBVATO.Utilities;


namespace OBVATO.Core.Types
{
    public class PGBusinessObjectLoggingStorage : IBusinessObjectLoggingStorage
    {
        /// <summary>
        /// Prefix of every index name; see GetIndexName.
        /// </summary>
        private const string c_IndexPrefix = "bol-";

        /// <summary>
        /// Maps filter and sort attributes to the field names written by
        /// BusinessObjectLoggingModel. An attribute missing here makes the dictionary indexer throw
        /// KeyNotFoundException in ToQuery, in the sort clause and in AddFilterColumn.
        /// ActionTimestamp maps to TimestampUTC, so date criteria are converted to UTC before
        /// comparison.
        /// </summary>
        static readonly Dictionary<Enum, string> m_AttributeMappings = new Dictionary<Enum, string>
        {
            {StandardAttributes.Id, "RefId"},
            {BusinessObjectLoggingAttributes.ObjectClassId, "ObjectClassId"},
            {BusinessObjectLoggingAttributes.ObjectClassLabel, "ObjectClassLabel"},
            {BusinessObjectLoggingAttributes.ObjectId, "ObjectId"},
            {BusinessObjectLoggingAttributes.ObjectLabel, "ObjectLabel"},
            {BusinessObjectLoggingAttributes.ActionId, "ActionId"},
            {BusinessObjectLoggingAttributes.ActionLabel, "ActionLabel"},
            {BusinessObjectLoggingAttributes.ActionTimestamp, "TimestampUTC"},
            {BusinessObjectLoggingAttributes.UserName, "UserName"},
            {BusinessObjectLoggingAttributes.ParentObjectClassId, "ParentObjectClassId"},
            {BusinessObjectLoggingAttributes.ParentObjectClassLabel, "ParentObjectClassLabel"},
            {BusinessObjectLoggingAttributes.ParentObjectId, "ParentObjectId"},
            {BusinessObjectLoggingAttributes.ParentObjectLabel, "ParentObjectLabel"}
        };

        private Context m_EntityContext;
        private OpenSearchWrapper.OpenSearchWrapper m_OpenSearchWrapper;

        /// <summary>
        /// The OpenSearch endpoint comes from the AuditOpenSearchDomainUrl app setting, and the
        /// entity context fixes the index name for this instance.
        /// </summary>
        public PGBusinessObjectLoggingStorage(Context entityContext)
        {
            var element = ConfigurationManager.AppSettings["AuditOpenSearchDomainUrl"];
            m_OpenSearchWrapper = new OpenSearchWrapper.OpenSearchWrapper(element);
            m_EntityContext = entityContext;
        }

        public Status Add(BusinessObjectLogging businessObjectLogging)
        {
            Status status = Status.Success;
            // Details are written unless the core module of the entry's context asks for audit
            // sync without details.
            var addDetails = !CoreModule.GetCoreModule(businessObjectLogging.Context).GetAuditSyncNoDetails();
            var businessObjectLogModel = businessObjectLogging.ToModel(addDetails);

            // A false result from the wrapper is reported as UnknownError; no exception is raised
            // here.
            if (!m_OpenSearchWrapper.AddDocument<BusinessObjectLoggingModel>(GetIndexName(), businessObjectLogModel))
            {
                status = Status.UnknownError;
            }
            return status;
        }

        /// <summary>
        /// Builds a bulk request body of two lines per entry, an index action and the document, and
        /// sends it in one call; response receives the wrapper's reply text.
        /// </summary>
        public Status AddInBatch(IEnumerable<BusinessObjectLogging> businessObjectHistories, out string response)
        {
            Status status = Status.Success;

            StringBuilder bullkArrayUpdate = new StringBuilder();
            bool? addDetails = null;

            foreach (var businessObjectHistory in businessObjectHistories)
            {
                // The detail switch is read once, from the first entry's context, and applied to
                // the whole batch.
                if (!addDetails.HasValue)
                {
                    addDetails = !CoreModule.GetCoreModule(businessObjectHistory.Context).GetAuditSyncNoDetails();
                }


                // The entry Id becomes the document _id, so resending an entry replaces its
                // earlier document instead of adding a copy. For Id 42 and entity key "Main" the
                // line reads { "index" : { "_index": "bol-main" , "_id" : "42" } }.
                var metaData = "{ \"index\" : { \"_index\":  \"" + GetIndexName() + "\"  , \"_id\" : \"" + businessObjectHistory.Id.ToString() + "\" } }";


                bullkArrayUpdate.AppendLine(metaData);
                bullkArrayUpdate.AppendLine(JsonConvert.SerializeObject(businessObjectHistory.ToModel(addDetails.Value)));

            }
            // Adds a blank line after the last document line. With no entries the body is only
            // this newline, and it is still sent.
            bullkArrayUpdate.AppendLine();
            if (!m_OpenSearchWrapper.AddDocuments(bullkArrayUpdate.ToString(), out response))
            {
                status = Status.UnknownError;
            }
            return status;
        }

        /// <summary>
        /// Builds "SELECT * FROM index", then an optional WHERE, ORDER BY and LIMIT. Returns null,
        /// not an empty sequence, when the wrapper gives back no text.
        /// </summary>
        public IEnumerable<BusinessObjectLogging> Get(ICriteria criteria, SortDescriptor sortDescriptor = null, uint offset = 0U, uint limit = 0U)
        {
            QueryBuilder queryBuilder = new OpenSearchQueryBuilder();

            queryBuilder += "SELECT * FROM " + GetIndexName();

            if (criteria != null)
            {
                queryBuilder += " WHERE ";
                queryBuilder += ToQuery(criteria);
            }
            if (sortDescriptor != null)
            {
                queryBuilder += ToQuery(sortDescriptor);
            }

            // offset is used only with a positive limit: offset 20 and limit 10 append " LIMIT 20,
            // 10", while limit 0 sends no LIMIT clause at all.
            if (limit > 0U)
            {
                queryBuilder += string.Format(" LIMIT {0}, {1}", offset, limit);
            }

            var result = m_OpenSearchWrapper.ProcessSQLQuery(queryBuilder.CommandText, "json");
            if (string.IsNullOrWhiteSpace(result))
            {
                return null;
            }

            return JSONToBusinessObjectLogging(result);
        }

        /// <summary>
        /// Uses the same WHERE logic as Get but reads the total hit count from the aggregation
        /// response. Blank text or a null deserialization result counts as 0.
        /// </summary>
        public long QueryCount(ICriteria criteria)
        {
            QueryBuilder queryBuilder = new OpenSearchQueryBuilder();

            queryBuilder += "SELECT count(*) FROM " + GetIndexName();

            if (criteria != null)
            {
                queryBuilder += " WHERE ";
                queryBuilder += ToQuery(criteria);
            }

            var result = m_OpenSearchWrapper.ProcessSQLQuery(queryBuilder.CommandText, "json");
            if (string.IsNullOrWhiteSpace(result))
            {
                return 0;
            }
            var counterstring = Newtonsoft.Json.JsonConvert.DeserializeObject<SQLAggregationResponseData>(result);
            if (counterstring == null)
            {
                return 0;
            }
            return counterstring.hits.total.value;
        }

        /// <summary>
        /// Each filter gets a distinct-values query under the same criteria. Filters with no query
        /// (date ranges, no attribute) or a blank reply are left untouched. Otherwise the first CSV
        /// column values are wrapped in one attribute collection keyed by the filter's attribute
        /// and passed to SetHasMatches.
        /// </summary>
        public void SyncFilters(ICriteria criteria, FilterCollection filters, SortDescriptor sortDescriptor = null, uint offset = 0U, uint limit = 0U)
        {
            foreach (IFilter filter in filters)
            {
                var csvQuery = BuildQueryForSyncFilters(criteria, filter, sortDescriptor, offset, limit);
                if (csvQuery == null)
                {
                    continue;
                }
                var result = m_OpenSearchWrapper.ProcessSQLQuery(csvQuery.CommandText, "csv");
                if (string.IsNullOrWhiteSpace(result))
                {
                    continue;
                }
                var Attributes = GetAttributeFromCSV(result);
                var lst = new List<JCAttributeCollection>();
                var atts = new JCAttributeCollection();
                atts.Add(filter.Attribute, Attributes);
                lst.Add(atts);
                filter.SetHasMatches(lst);
            }
        }

        /// <summary>
        /// OpenSearch accepts only lowercase index names, so the name is lowercased: entity key
        /// "Main" gives "bol-main".
        /// </summary>
        private string GetIndexName()
        {
            return (c_IndexPrefix + this.m_EntityContext.GetEntityKey()).ToLower();
        }

        private string ToQuery(ICriteria criteria)
        {
            // A single Criterion is rendered directly; anything else is treated as a Criteria
            // group.
            var criterion = criteria as Criterion;
            if (criterion != null)
            {
                return ToQuery(criterion);
            }
            else
            {
                return ToQuery(criteria as Criteria);
            }
        }

        private string ToQuery(Criterion criterion)
        {
            QueryBuilder queryBuilder = new OpenSearchQueryBuilder();
            StringBuilder stringBuilder = new StringBuilder();

            // A literal criterion contributes only its formatted value, with no attribute or
            // operator.
            if (criterion.Operator == Criterion.Operators.Literal)
            {
                return queryBuilder.FormatParam(criterion.Value);
            }
            var attributeMapping = m_AttributeMappings[criterion.Attribute];
            string value;
            // Null tests take no operand, so an empty value is passed to the operator.
            if (criterion.Operator == Criterion.Operators.IsNull || criterion.Operator == Criterion.Operators.IsNotNull)
            {
                value = "";
            }
            else if (criterion.Operator == Criterion.Operators.Like || criterion.Operator == Criterion.Operators.NotLike || criterion.Operator == Criterion.Operators.Similar)
            {
                // Like, NotLike and Similar match anywhere in the field, so value "smith" becomes
                // the parameter "%smith%". StartsLike and EndsLike below put the wildcard on one
                // side only.
                value = queryBuilder.FormatParam("%" + criterion.Value.ToString() + "%");
            }
            else if (criterion.Operator == Criterion.Operators.StartsLike)
            {
                value = queryBuilder.FormatParam(criterion.Value.ToString() + "%");
            }
            else if (criterion.Operator == Criterion.Operators.EndsLike)
            {
                value = queryBuilder.FormatParam("%" + criterion.Value.ToString());
            }
            else if (criterion.Operator == Criterion.Operators.In || criterion.Operator == Criterion.Operators.NotIn)
            {
                value = queryBuilder.FormatParam(criterion.Value, true);
            }
            else if (criterion.Value is DateTime)
            {
                // Only operators not handled above reach this branch. The value goes through text
                // with seconds precision, which drops milliseconds, and is treated as local
                // wall-clock time and converted to UTC to match TimestampUTC. It is then quoted in
                // ISO form with a Z suffix: 14:30:15.750 local at UTC+1 becomes ...T13:30:15.000Z.
                DateTime.TryParseExact(DateTime.Parse(criterion.Value.ToString()).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture), "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var localTime);
                var utc = TimeZoneInfo.ConvertTimeToUtc(localTime, TimeZoneInfo.Local);

                value = "'" + utc.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'", CultureInfo.InvariantCulture) + "'";
            }
            else
            {
                value = queryBuilder.FormatParam(criterion.Value);
            }

            stringBuilder.Append(queryBuilder.Operator(criterion.Operator, attributeMapping, value));


            // The bitwise expression is followed by an equality against the same value.
            if (criterion.Operator == Criterion.Operators.BitwiseEqual)
            {
                stringBuilder.Append(" ");
                stringBuilder.Append(queryBuilder.Operator(Criterion.Operators.Equal));
                stringBuilder.Append(" ");
                stringBuilder.Append(queryBuilder.FormatParam(criterion.Value));
            }

            return stringBuilder.ToString();
        }

        private string ToQuery(Criteria criteria)
        {
            QueryBuilder queryBuilder = new OpenSearchQueryBuilder();
            StringBuilder stringBuilder = new StringBuilder();


            // Each criterion after the first is preceded by its own logical operator from Item2;
            // the first one's operator is never written. Nested groups are wrapped in parentheses
            // to keep their grouping, so A, then B joined by or, then a group of C and D joined by
            // and, renders as A or B and (C and D).
            for (int i = 0; i < criteria.Criterions.Count; i++)
            {
                if (i > 0)
                {
                    stringBuilder.Append(" ");
                    stringBuilder.Append(queryBuilder.Operator(criteria.Criterions[i].Item2));
                    stringBuilder.Append(" ");
                }

                if(criteria.Criterions[i].Item1 is Criteria)
                {
                    stringBuilder.Append("(");

                }

                stringBuilder.Append(ToQuery(criteria.Criterions[i].Item1));

                if (criteria.Criterions[i].Item1 is Criteria)
                {
                    stringBuilder.Append(")");

                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Produces "ORDER BY field1 ASC, field2 DESC" from each entry's attribute (Item2) and
        /// order (Item3).
        /// </summary>
        private string ToQuery(SortDescriptor sortDescriptor)
        {
           StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("ORDER BY" );
            for (int i = 0; i < sortDescriptor.Count; i++)
            {
                if (i > 0)
                {
                    stringBuilder.Append(",");
                }

                stringBuilder.Append(" " + m_AttributeMappings[sortDescriptor[i].Item2]);
                stringBuilder.Append(" "+ GetOrder(sortDescriptor[i].Item3));

            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Any order other than Asc sorts descending.
        /// </summary>
        private string GetOrder(OBVATO.Core.DataObjects.SortOrder order)
        {
            if (order == DataObjects.SortOrder.Asc)
            {
                return "ASC";
            }
            return "DESC";
         }

        /// <summary>
        /// Walks hits.hits null-safely and skips null hits, so a reply without hits yields an empty
        /// list.
        /// </summary>
        private IEnumerable<OBVATO.Core.DataObjects.BusinessObjectLogging> JSONToBusinessObjectLogging(string result)
        {
            List<OBVATO.Core.DataObjects.BusinessObjectLogging> businessObjectLogging = new List<OBVATO.Core.DataObjects.BusinessObjectLogging>();
            var deserializedResult = Newtonsoft.Json.JsonConvert.DeserializeObject<SQLResponseBOLData>(result);
            if (deserializedResult?.hits?.hits != null)
            {
                foreach (var hit in deserializedResult.hits.hits)
                {
                    if (hit != null)
                    {
                        businessObjectLogging.Add(ToBusinessObjectLoggingModel(hit));
                    }
                }
            }
                      
            return businessObjectLogging;
        }

        /// <summary>
        /// Collects the first column of every non-empty CSV row until the reader returns null; any
        /// further columns are ignored.
        /// </summary>
        private string[] GetAttributeFromCSV(string result)
        {
            var AttsList = new List<string>();
            
            using (var stream = new MemoryStream(UTF8Encoding.UTF8.GetBytes(result)))
            using (var csv = new CsvReader(stream, true, Encoding.UTF8, ','))
            {
                CsvRow row = null;
                do
                {
                    row = csv.ReadRow();
                    if (row != null && row.Count > 0)
                    {
                        AttsList.Add(row[0]);
                    }

                } while (row != null);
            }

            return AttsList.ToArray();
        }
        /// <summary>
        /// A hit without _source yields an entry carrying only the context. The stored TimestampUTC
        /// is turned back into local time, mirroring ToModel; ToLocalTime treats a value of
        /// unspecified kind as UTC. ActionLabel and ParentObjectClassLabel in the document are not
        /// copied onto the entry.
        /// </summary>
        private BusinessObjectLogging ToBusinessObjectLoggingModel(SQLResponseBOLData.Hit boldata)
        {
            var data = boldata._source;

            var businessObjectHistory = new BusinessObjectLogging(this.m_EntityContext);

            if (data != null)
            {
                businessObjectHistory.Id = data.RefId;
                businessObjectHistory.ObjectClassId = data.ObjectClassId;
                businessObjectHistory.ObjectClassLabel = data.ObjectClassLabel;
                businessObjectHistory.ObjectId = data.ObjectId;
                businessObjectHistory.ObjectLabel = data.ObjectLabel;
                businessObjectHistory.Action = (LoggingActions)data.ActionId;
                
                businessObjectHistory.ActionTimestamp = data.TimestampUTC.ToLocalTime();

                businessObjectHistory.ParentObjectClassId = data.ParentObjectClassId;
                businessObjectHistory.ParentObjectId = data.ParentObjectId;
                businessObjectHistory.ParentObjectLabel = data.ParentObjectLabel;

                businessObjectHistory.UserName = data.UserName;

                if (data.Details != null)
                {
                    foreach (var detail in data.Details)
                    {
                        if (detail != null)
                        {
                            businessObjectHistory.Detail.Add(ToBusinessObjectLoggingDetailModel(detail));
                        }
                    }
                }
            }

            return businessObjectHistory;
        }

        /// <summary>
        /// Copies a stored detail back field for field; the action integer is cast to
        /// LoggingActions without a range check.
        /// </summary>
        private BusinessObjectLoggingDetail ToBusinessObjectLoggingDetailModel(SQLResponseBOLData.Detail detail)
        {
            var businessObjectLoggingDetail = new BusinessObjectLoggingDetail(this.m_EntityContext);

            if (detail != null)
            {
                businessObjectLoggingDetail.Id = detail.RefId;
                businessObjectLoggingDetail.ObjectClassId = detail.ObjectClassId;
                businessObjectLoggingDetail.ObjectClassLabel = detail.ObjectClassLabel;
                businessObjectLoggingDetail.ObjectId = detail.ObjectId;
                businessObjectLoggingDetail.PropertyId = detail.PropertyId;
                businessObjectLoggingDetail.PropertyName = detail.PropertyName;
                businessObjectLoggingDetail.Action = (LoggingActions)detail.ActionId;
                businessObjectLoggingDetail.ActionLabel = detail.ActionLabel;
                businessObjectLoggingDetail.OldValue = detail.OldValue;
                businessObjectLoggingDetail.NewValue = detail.NewValue;
            }

            return businessObjectLoggingDetail;
        }

        /// <summary>
        /// Appends one SELECT column for a filter and records its key (the alias, else the
        /// attribute) in attributesAdded. A key already recorded is skipped, and a comma precedes
        /// every column after the first.
        /// </summary>
        private void AddFilterColumn(QueryBuilder queryBuilder, IFilter filter, Enum entity, Enum attribute, HashSet<Enum> attributesAdded, Enum asAlias = null, string tableAlias = null, bool isEmptyFilterAttribute = false)
        {
            if (attributesAdded.Contains(asAlias ?? attribute))
            {
                return;
            }

            if (attributesAdded.Count > 0)
            {
                queryBuilder += ",";
            }

            string attributeMapping = "";
            string asName = (asAlias ?? attribute).ToString();
            // A MultiFilter's literal attribute text replaces the mapped field name and bypasses
            // m_AttributeMappings.
            if (filter is MultiFilter && (filter as MultiFilter).AttributeLitteral != null)
            {
                attributeMapping = (filter as MultiFilter).AttributeLitteral.ToString(); 
            }
            else
            {
                attributeMapping = m_AttributeMappings[attribute]; 
            }


            // Integer-array overlap filters select an aggregated array instead of a DISTINCT
            // column. The empty-item column joins each array into a ';'-separated string. The
            // other column concatenates all arrays, replacing a missing array by one holding NULL,
            // and removes duplicates.
            if (filter is IntArrayOVERLAPFilter || filter is IntArrayOVERLAPTreeViewFilter)
            {
                if (isEmptyFilterAttribute)
                {
                    queryBuilder += "Array_agg(DISTINCT array_to_string(" + attributeMapping + ", ';')) :: Text[]  AS " + asName;
                }
                else
                {
                    queryBuilder += "Array_distinct(array_cat_agg(DISTINCT COALESCE(" + attributeMapping + ", ARRAY[NULL::integer]))) :: Text[]  AS " + asName;
                }
            }
            else
            {
                queryBuilder += "DISTINCT " + attributeMapping;
            }

            attributesAdded.Add(asAlias ?? attribute);
        }

        /// <summary>
        /// Returns null for date-range filters and for filters without an attribute; SyncFilters
        /// skips those.
        /// </summary>
        private QueryBuilder BuildQueryForSyncFilters(ICriteria criteria, IFilter filter, SortDescriptor sortDescriptor = null, uint offset = 0U, uint limit = 0U)
        {
            if (filter is DateRangeFilter || filter is MultiDateRangeFilter || filter.Attribute == null)
            {
                return null;
            }

            HashSet<Enum> attributesAdded = new HashSet<Enum>();

            QueryBuilder queryBuilder = new OpenSearchQueryBuilder();

            queryBuilder += "SELECT ";

            AddFilterColumn(queryBuilder, filter, filter.Entity, filter.Attribute, attributesAdded, filter.AsAlias, filter.TableAlias);


            if (filter is MultiFilter)
            {
                // A MultiFilter that allows an empty item adds a second column for
                // AttributeOnEmpty. If its alias resolves to the same key as the first column,
                // AddFilterColumn skips it.
                if (((MultiFilter)filter).AllowEmptyItem && ((MultiFilter)filter).AttributeOnEmpty != null)
                {
                    AddFilterColumn(queryBuilder, filter, filter.Entity, ((MultiFilter)filter).AttributeOnEmpty, attributesAdded, ((MultiFilter)filter).AsAliasOnEmpty ?? filter.AsAlias, filter.TableAlias, true);

                }
            }

            queryBuilder += "FROM " + GetIndexName();

            // Unlike Get and QueryCount, an empty criteria object adds no WHERE clause here.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += " WHERE ";
                queryBuilder += ToQuery(criteria);
            }


            if (sortDescriptor != null)
            {
                queryBuilder += ToQuery(sortDescriptor);
            }

            if (limit > 0U)
            {
                queryBuilder += string.Format(" LIMIT {0}, {1}", offset, limit);
            }

            return queryBuilder;
        }
    }
}
