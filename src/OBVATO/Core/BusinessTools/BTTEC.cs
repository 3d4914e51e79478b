/*
 * Builds query criteria for TEC aging reports and TEC reports, and runs count, id-list and load
 * queries with them. Search words, a filter collection and extra criteria are merged into one
 * Criteria by BuildAgingReportCriteria or BuildTECReportCriteria, which the query methods then
 * hand to a new TECAgingReport or TECReport entity. The sync methods pick a data-access report
 * object, attach permission restrictions from GetTECRestriction, and pass it with the criteria to
 * BTFilter.SyncFilters. GetTECRestriction joins matter-actor authorization, matter-type, bureau
 * and employee restrictions into one criteria, and GetTECGrouping replaces matter ids with their
 * parent matters where those exist.
 */
using OBVATO.Classes;
using OBVATO.Core.Select;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using OBVATO.Core.Services;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Has no fields, so no state is kept between calls; each method builds its own entity or
    /// data-access object from the passed context, and the methods can be called in any order.
    /// </summary>
    public static class BTTEC
    {
        /// <summary>
        /// Reads the aging intervals from the ledger module of the context, and returns null when
        /// the context has no ledger module, so callers must check for null.
        /// </summary>
        public static List<System.Tuple<int, int>> GetIntervals(Context context)
        {
            LedgerModule lm = LedgerModule.GetLedgerModule(context);
            return lm != null ? lm.GetTECAgingIntervals() : null;
        }

        /// <summary>
        /// Returns the ten report attributes Aging_0 to Aging_9 in ascending order, so position i
        /// in the list holds Aging_i.
        /// </summary>
        public static List<TECAgingReportAttributes> GetIntervalEnumList()
        {
            return new List<TECAgingReportAttributes>() {
                TECAgingReportAttributes.Aging_0, TECAgingReportAttributes.Aging_1, TECAgingReportAttributes.Aging_2,
                TECAgingReportAttributes.Aging_3, TECAgingReportAttributes.Aging_4, TECAgingReportAttributes.Aging_5,
                TECAgingReportAttributes.Aging_6, TECAgingReportAttributes.Aging_7, TECAgingReportAttributes.Aging_8,
                TECAgingReportAttributes.Aging_9
            };
        }

        /// <summary>
        /// Same ten positions as GetIntervalEnumList, but with the aggregate attribute type, so
        /// index i in both lists names the same bucket.
        /// </summary>
        public static List<TECAgingAggregateAttributes> GetIntervalAggregateEnumList()
        {
            return new List<TECAgingAggregateAttributes>() {
                TECAgingAggregateAttributes.Aging_0, TECAgingAggregateAttributes.Aging_1, TECAgingAggregateAttributes.Aging_2,
                TECAgingAggregateAttributes.Aging_3, TECAgingAggregateAttributes.Aging_4, TECAgingAggregateAttributes.Aging_5,
                TECAgingAggregateAttributes.Aging_6, TECAgingAggregateAttributes.Aging_7, TECAgingAggregateAttributes.Aging_8,
                TECAgingAggregateAttributes.Aging_9
            };
        }

        /// <summary>
        /// Counts aging report rows for the given type and limit date. Unlike GetTECAgingIds, this
        /// method keeps the Employee type as given, so its search words use the Employee rule
        /// (employee name only).
        /// </summary>
        public static long GetTECAgingReportCount(TECAgingReportType type, DateTime? maxTECDate, Context context, string[] searchWords = null, Filter.FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            TECAgingReport entity = new TECAgingReport(context);
            entity.ReportType = type;
            entity.LimitDate = maxTECDate;
            Criteria criteria = BuildAgingReportCriteria(type, searchWords, filters, additionalCritria);

            return entity.QueryCount(criteria);
        }

        /// <summary>
        /// Returns ids from the aging report in the order set by sortDescriptor. When litteral is
        /// given, it selects ids with that literal and ignores entity and idAttribute.
        /// </summary>
        public static List<int> GetTECAgingIds(TECAgingReportType type, DateTime? maxTECDate, Context context, Enum entity, Enum idAttribute, string alias = null, SortDescriptor sortDescriptor = null, string[] searchWords = null, Filter.FilterCollection filters = null, Filter.ICriteria additionalCriteria = null, Litteral litteral = null)
        {
            // Employee is turned into EmployeeMatter before the criteria are built, so both the
            // report query and the search words follow the EmployeeMatter rules (matter number,
            // description, client name and employee name).
            if (type == TECAgingReportType.Employee)
            {
                type = TECAgingReportType.EmployeeMatter;
            }

            TECAgingReport report = new TECAgingReport(context)
            {
                ReportType = type,
                LimitDate = maxTECDate
            };

            Criteria criteria = BuildAgingReportCriteria(type, searchWords, filters, additionalCriteria);

            report.SortDescriptor = sortDescriptor;
            // The litteral overload takes priority; entity and idAttribute are only used when
            // litteral is null.
            return litteral != null ? report.GetIds(litteral, alias, criteria, true) : report.GetIds(entity, idAttribute, alias, criteria, true);            
        }

        /// <summary>
        /// Loads one page of the aging report. The uint limit and offset are cast to int before
        /// being passed on. Returns null instead of the entity when the query or load does not
        /// report Success.
        /// </summary>
        public static TECAgingReport GetTECAgingReport(TECAgingReportType type, DateTime? maxTECDate, Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, Filter.FilterCollection filters = null, Filter.ICriteria additionalCriteria = null, Enum[] attributes = null, uint limit = 0, uint offset = 0)
        {
            TECAgingReport entity = new TECAgingReport(context);
            entity.ReportType = type;
            entity.LimitDate = maxTECDate;
            Criteria criteria = BuildAgingReportCriteria(type, searchWords, filters, additionalCriteria);

            entity.SortDescriptor = sortDescriptor;
            Status status = Status.Success;
            // With an attribute list only those attributes are queried; without one the entity
            // does a full Load with the same criteria and paging.
            if (attributes != null)
            {
                status = entity.Query(attributes, criteria, (int)offset, (int)limit);
            }
            else
            {
                status = entity.Load(criteria, (int)offset, (int)limit);
            }

            // A failed status gives null, so callers cannot tell a failed load apart from other
            // null results and must check before use.
            if (status != Status.Success)
            {
                entity = null;
            }

            return entity;
        }

        /// <summary>
        /// Prepares the data-access report that matches the aging report type and lets
        /// BTFilter.SyncFilters align the filter collection with it under the current permissions,
        /// limit date and criteria.
        /// </summary>
        public static void SyncAgingReportFilters(TECAgingReportType type, DateTime? tecDate, Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            DATECAgingBaseReport ecBaseReport = null;
            // Looks up the classification item for the canceled activity status, so the report can
            // be given its id.
            ClassificationItem canceledActivityState = BTClassification.GetClassificationItemBySystemId(ActivityStatusIds.Canceled, ClassificationSystemIds.ActivityStatus, context);

            switch (type)
            {
                case TECAgingReportType.Client:
                    ecBaseReport = new DATECAgingByClientReport(context.Storage);
                    break;
                case TECAgingReportType.ERC:
                    ecBaseReport = new DATECAgingByERCReport(context.Storage);
                    break;
                case TECAgingReportType.ERD:
                    ecBaseReport = new DATECAgingByERDReport(context.Storage);
                    break;
                case TECAgingReportType.Employee:
                    ecBaseReport = new DATECAgingByEmployeeReport(context.Storage);
                    break;
                case TECAgingReportType.EmployeeCode:
                    ecBaseReport = new DATECAgingByEmployeeCodeReport(context.Storage);
                    break;
                case TECAgingReportType.EmployeeMatter:
                    ecBaseReport = new DATECAgingByEmployeeMatterReport(context.Storage);
                    break;
                // Matter and any type not listed above use the matter report, which also gets the
                // two-letter language of the context culture.
                default:
                    ecBaseReport = new DATECAgingByMatterReport(context.Storage);
                    ((DATECAgingByMatterReport)ecBaseReport).Language = context.Culture.TwoLetterISOLanguageName;
                    break;
            }

            ecBaseReport.RestrictionCriteria = GetTECRestriction(context, ecBaseReport);
            // When no canceled status item is found, the id falls back to 0.
            ecBaseReport.CanceledActivityStateId = canceledActivityState?.Id ?? 0;
            ecBaseReport.LimitDate = tecDate;
            // By default the filter collection is left out of the criteria, so the criteria passed
            // to SyncFilters hold only the search words and the additional criteria, while the
            // filters go in as a separate argument.
            Criteria criteria = BuildAgingReportCriteria(type, searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
            BTFilter.SyncFilters(ecBaseReport, criteria, filters, context);
        }

        /// <summary>
        /// Merges search words, filters and extra criteria into one Criteria for an aging report of
        /// the given type, and returns null when all three add nothing.
        /// </summary>
        public static Criteria BuildAgingReportCriteria(TECAgingReportType type, string[] searchWords, Filter.FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria criteria = new Criteria();
            if(searchWords != null)
            {
                // Null, empty and whitespace-only words are skipped, so an array with only blank
                // words adds no search terms.
                foreach(string item in searchWords.Where(x => !String.IsNullOrWhiteSpace(x)))
                {
                    Criteria temporalCriteria = new Criteria();
                    // Each word gets its own group: the first term is added with And and the rest
                    // with Or, so matching any one field is enough. The alias names which joined
                    // actor is searched. For EmployeeCode no case matches, so that word's group
                    // stays empty.
                    switch (type)
                    {
                        case TECAgingReportType.Matter:
                            temporalCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, item, Filter.Criterion.Operators.Like), Filter.Criteria.LogicalOperartors.And);
                            temporalCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, item, Filter.Criterion.Operators.Like), Filter.Criteria.LogicalOperartors.Or);
                            temporalCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, item, Filter.Criterion.Operators.Like, "client_actor"), Filter.Criteria.LogicalOperartors.Or);
                            break;
                        case TECAgingReportType.Client:
                            temporalCriteria.Add(new Criterion(IndexedDataEntity.Client, IndexedClientAttributes.Number, item, Filter.Criterion.Operators.Like), Filter.Criteria.LogicalOperartors.And);
                            temporalCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, item, Filter.Criterion.Operators.Like, "client_actor"), Filter.Criteria.LogicalOperartors.Or);
                            break;
                        case TECAgingReportType.ERC:
                            temporalCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, item, Filter.Criterion.Operators.Like, "erc_actor"), Filter.Criteria.LogicalOperartors.And);
                            break;
                        case TECAgingReportType.ERD:
                            temporalCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, item, Filter.Criterion.Operators.Like, "erd_actor"), Filter.Criteria.LogicalOperartors.And);
                            break;
                        case TECAgingReportType.Employee:
                            temporalCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, item, Filter.Criterion.Operators.Like, "tea"), Filter.Criteria.LogicalOperartors.And);
                            break;
                        case TECAgingReportType.EmployeeMatter:
                            temporalCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, item, Filter.Criterion.Operators.Like), Filter.Criteria.LogicalOperartors.And);
                            temporalCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, item, Filter.Criterion.Operators.Like), Filter.Criteria.LogicalOperartors.Or);
                            temporalCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, item, Filter.Criterion.Operators.Like, "client_actor"), Filter.Criteria.LogicalOperartors.Or);
                            temporalCriteria.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, item, Filter.Criterion.Operators.Like, "tea"), Filter.Criteria.LogicalOperartors.Or);
                            break;
                    }
                    // Word groups are ANDed, so every word must match somewhere. For Matter with
                    // words "ab" and "12" this gives (number, description or client name like
                    // "ab") and (the same for "12").
                    criteria.Add(temporalCriteria, Filter.Criteria.LogicalOperartors.And);
                }
            }
                        
            if (filters != null)
            {
                criteria.Add(filters.ToCriteria(), Filter.Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            // An empty result becomes null rather than an empty Criteria.
            return !criteria.IsEmpty ? criteria : null;
        }

        /// <summary>
        /// Builds criteria from the rows the user selected, either to keep them or, with exclude
        /// set, to drop them. Matter ids and actor ids are read as pairs when both arrays are
        /// non-null and the same length; otherwise each list is handled on its own.
        /// </summary>
        public static Criteria GetTECAgingSelectionCriteria(TECAgingReportType type, int[] selectedActorIds, int[] selectedMatterIds, bool exclude, Context context, int reportSystemId)
        {
            Criteria criteria = new Criteria();
            // Paired mode: matter i goes with actor i. For Client, a report system id outside the
            // listed three, matters [10, 11] and actors [3, 4] give (matter 10 and client actor 3)
            // or (matter 11 and client actor 4). Two empty arrays also enter this branch, and the
            // loop then adds nothing.
            if(selectedMatterIds != null && selectedActorIds != null && selectedMatterIds.Length == selectedActorIds.Length)
            {
                for (int i = 0; i < selectedMatterIds.Length; i++)
                {
                    int matterId = selectedMatterIds[i];
                    int actorId = selectedActorIds[i];
                    Criteria tempCriteria = new Criteria();

                    tempCriteria.Add(new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id, matterId, exclude ? Criterion.Operators.NotEqual : Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                    switch (type)
                    {
                        case TECAgingReportType.Client:
                            // For the three listed report system ids, the client id is compared on
                            // the matter's ClientActorId column; otherwise it is compared on the
                            // id of the joined client actor.
                            if (reportSystemId == 256 || reportSystemId == 1041 || reportSystemId == 1050)
                            {
                                tempCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, actorId, exclude ? Criterion.Operators.NotEqual : Criterion.Operators.Equal), exclude ? Criteria.LogicalOperartors.Or : Criteria.LogicalOperartors.And);
                            }
                            else
                            {
                                tempCriteria.Add(new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, actorId, exclude ? Criterion.Operators.NotEqual : Criterion.Operators.Equal, "client_actor"), exclude ? Criteria.LogicalOperartors.Or : Criteria.LogicalOperartors.And);
                            }
                            break;
                        case TECAgingReportType.Employee:
                        case TECAgingReportType.EmployeeMatter:
                        case TECAgingReportType.EmployeeCode:
                            // The employee id lives in an expression that the employee aging
                            // report writes into a query builder. The comparison and a formatted
                            // parameter for the actor id are then added, and the text becomes a
                            // literal criterion.
                            DATECAgingByEmployeeReport empMatterReport = new DATECAgingByEmployeeReport(context.Storage);
                            QueryBuilder qb = context.Storage.CreateQueryBuilder();
                            empMatterReport.AppendEmployeeId(qb, null);
                            qb += (exclude ? " != " : " = ") + qb.FormatParam(actorId);
                            // A trailing semicolon is removed so the fragment can sit inside a
                            // larger condition.
                            Litteral empMatterReportEmployeeIdRestiction = new Litteral(qb.CommandText.TrimEnd(new char[] { ';' }));
                            tempCriteria.Add(new Criterion(null, null, empMatterReportEmployeeIdRestiction, Criterion.Operators.Literal), exclude ? Criteria.LogicalOperartors.Or : Criteria.LogicalOperartors.And);
                            break;
                        case TECAgingReportType.ERC:
                            if (reportSystemId == 256 || reportSystemId == 1041 || reportSystemId == 1050)
                            {
                                tempCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, actorId, exclude ? Criterion.Operators.NotEqual : Criterion.Operators.Equal), exclude ? Criteria.LogicalOperartors.Or : Criteria.LogicalOperartors.And);
                            }
                            else
                            {
                                tempCriteria.Add(new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, actorId, exclude ? Criterion.Operators.NotEqual : Criterion.Operators.Equal, "erc_actor"), exclude ? Criteria.LogicalOperartors.Or : Criteria.LogicalOperartors.And);
                            }
                            break;
                        case TECAgingReportType.ERD:
                            tempCriteria.Add(new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, actorId, exclude ? Criterion.Operators.NotEqual : Criterion.Operators.Equal, "erd_actor"), exclude ? Criteria.LogicalOperartors.Or : Criteria.LogicalOperartors.And);
                            break;
                    }
                    // Included pairs are ORed together, so a row matches if it equals any selected
                    // pair. Excluded pairs are ANDed, so a row must differ from every pair. Inside
                    // each pair the criteria are ANDed when including. In exclude mode both parts
                    // use NotEqual and are ORed, so only the exact pair is dropped.
                    criteria.Add(tempCriteria, exclude ? Criteria.LogicalOperartors.And : Criteria.LogicalOperartors.Or);
                }
            }
            else
            {
                // Unpaired mode, used when either array is null or the lengths differ: matter ids
                // and actor ids each become one In or NotIn criterion, and the two are ANDed.
                // Matters [10] with actors [3, 4] give matter in (10) and actor in (3, 4).
                if(selectedMatterIds != null && selectedMatterIds.Length > 0)
                {
                    criteria.Add(new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id, selectedMatterIds, exclude ? Criterion.Operators.NotIn : Criterion.Operators.In), Criteria.LogicalOperartors.And);
                }
                

                // For Matter, or any type with no case below, the actor ids are ignored and only
                // the matter criterion applies.
                if (selectedActorIds != null && selectedActorIds.Length > 0)
                {
                    switch (type)
                    {
                        case TECAgingReportType.Client:
                            if (reportSystemId == 256 || reportSystemId == 1041 || reportSystemId == 1050)
                            {
                                criteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, selectedActorIds, exclude ? Criterion.Operators.NotIn : Criterion.Operators.In), Criteria.LogicalOperartors.And);
                            }
                            else
                            {
                                criteria.Add(new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, selectedActorIds, exclude ? Criterion.Operators.NotIn : Criterion.Operators.In, "client_actor"), Criteria.LogicalOperartors.And);
                            }
                            break;
                        case TECAgingReportType.Employee:
                        case TECAgingReportType.EmployeeMatter:
                        case TECAgingReportType.EmployeeCode:
                            DATECAgingByEmployeeReport empMatterReport = new DATECAgingByEmployeeReport(context.Storage);
                            QueryBuilder qb = context.Storage.CreateQueryBuilder();
                            empMatterReport.AppendEmployeeId(qb, null);
                            // The whole actor id array is formatted as one list parameter for IN
                            // or NOT IN after the employee id expression.
                            qb += " " + (exclude ? "NOT IN" : "IN") + " " + qb.FormatParam(selectedActorIds, true);
                            Litteral empMatterReportEmployeeIdRestiction = new Litteral(qb.CommandText.TrimEnd(new char[] { ';' }));
                            criteria.Add(new Criterion(null, null, empMatterReportEmployeeIdRestiction, Criterion.Operators.Literal), Criteria.LogicalOperartors.And);
                            break;
                        case TECAgingReportType.ERC:
                            if (reportSystemId == 256 || reportSystemId == 1041 || reportSystemId == 1050)
                            {
                                criteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, selectedActorIds, exclude ? Criterion.Operators.NotIn : Criterion.Operators.In), Criteria.LogicalOperartors.And);
                            }
                            else
                            {
                                criteria.Add(new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, selectedActorIds, exclude ? Criterion.Operators.NotIn : Criterion.Operators.In, "erc_actor"), Criteria.LogicalOperartors.And);
                            }
                            break;
                        case TECAgingReportType.ERD:
                            criteria.Add(new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, selectedActorIds, exclude ? Criterion.Operators.NotIn : Criterion.Operators.In, "erd_actor"), Criteria.LogicalOperartors.And);
                            break;
                    }
                }
            }
            // Unlike the Build methods, this returns an empty Criteria instead of null when
            // nothing is selected.
            return criteria;
        }

        /// <summary>
        /// Loads one page of the TEC report, using the same search, filter and extra criteria merge
        /// as the id and count methods. Returns null when the query or load does not report
        /// Success.
        /// </summary>
        public static TECReport GetTECReportList(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, Filter.FilterCollection filters = null, Filter.ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            TECReport entity = new TECReport(context);
            Criteria criteria = BuildTECReportCriteria(searchWords, filters, additionalCriteria);

            entity.SortDescriptor = sortDescriptor;
            Status status = Status.Success;
            if (attributes != null)
            {
                status = entity.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = entity.Load(criteria, offset, limit);
            }

            if (status != Status.Success)
            {
                entity = null;
            }

            return entity;
        }

        /// <summary>
        /// Returns activity ids from the TEC report in the order set by sortDescriptor, reading the
        /// given idAttribute.
        /// </summary>
        public static List<int> GetTECReportIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, Filter.FilterCollection filters = null, Filter.ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
            TECReport entity = new TECReport(context);
            Criteria criteria = BuildTECReportCriteria(searchWords, filters, additionalCriteria);

            entity.SortDescriptor = sortDescriptor;
            return entity.GetIds(IndexedDataEntity.Activity, idAttribute, null, criteria, false, null);
        }

        /// <summary>
        /// Counts TEC report rows that match the same merged criteria used by the list and id
        /// methods.
        /// </summary>
        public static long GetTECReportCount(Context context, string[] searchWords = null, Filter.FilterCollection filters = null, Filter.ICriteria additionalCritria = null)
        {
            TECReport entity = new TECReport(context);
            Criteria criteria = BuildTECReportCriteria(searchWords, filters, additionalCritria);

            return entity.QueryCount(criteria);
        }

        /// <summary>
        /// MatterIds is assigned before Initialize(true) is called on the new filter object.
        /// </summary>
        public static TECReportFilters CreateTECReportFilters(Context context, int[] matterIds)
        {
            TECReportFilters filters = new TECReportFilters(context);
            filters.MatterIds = matterIds;
            filters.Initialize(true);
            return filters;
        }

        public static void SyncTECReportFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // Does nothing unless the permission manager reports that the user could have read
            // access to activities; in that case the filters are left unchanged.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(Activity), BTFeaturePermission.Actions.Read, context))
            {
                DATECReport report = new DATECReport(context.Storage);
                // As in the aging sync, the filter collection only joins the criteria when
                // syncWithSearchWordsOnly is false. No restriction criteria are set on this report
                // object.
                ICriteria criteria = BuildTECReportCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
                BTFilter.SyncFilters(report, criteria, filters, context);
            }
        }
                
        /// <summary>
        /// Merges search words, filters and extra criteria for the TEC report, and returns null
        /// when nothing was added.
        /// </summary>
        public static Criteria BuildTECReportCriteria(string[] searchWords, Filter.FilterCollection filters, Filter.ICriteria additionalCritria)
        {
            Criteria criteria = new Criteria();
            if(searchWords != null)
            {
                foreach (string item in searchWords.Where(x => !String.IsNullOrWhiteSpace(x)))
                {
                    Criteria temporalCriteria = new Criteria();
                    // Each non-blank word matches the activity search string by similarity, or the
                    // matter number or activity definition code by Like; word groups are then
                    // ANDed.
                    temporalCriteria.Add(new Criterion(IndexedDataEntity.Activity, StandardIndexedAttributes.SearchString, item, Filter.Criterion.Operators.Similar), Filter.Criteria.LogicalOperartors.And);
                    temporalCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, item, Filter.Criterion.Operators.Like), Filter.Criteria.LogicalOperartors.Or);
                    temporalCriteria.Add(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, item, Filter.Criterion.Operators.Like), Filter.Criteria.LogicalOperartors.Or);
                    criteria.Add(temporalCriteria, Filter.Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                criteria.Add(filters.ToCriteria(), Filter.Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            return !criteria.IsEmpty ? criteria : null; 
        }
        
        /// <summary>
        /// Builds a criteria for activities that count as not invoiced: either no invoice id, or,
        /// when a date is given, a sub-ledger transaction dated after that day.
        /// </summary>
        public static Criteria GetNotInvoicedCriteria(DateTime? atDate)
        {
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, null, Criterion.Operators.IsNull), Filter.Criteria.LogicalOperartors.And);
            if(atDate.HasValue)
            {
                // The time is dropped and one day added, so for any time on day D the test is
                // transaction date on or after midnight of day D+1, and a transaction on day D
                // itself does not count.
                criteria.Add(new Criterion(IndexedDataEntity.SubLedgerTransaction, IndexedSubLedgerTransactionAttributes.Date, atDate.Value.Date.AddDays(1), Criterion.Operators.GreaterThanOrEqual), Criteria.LogicalOperartors.Or);
            }

            return criteria;
        }

        

        /// <summary>
        /// Picks the data-access object that matches the aging report type and returns its
        /// permission restriction criteria.
        /// </summary>
        public static ICriteria GetTECRestriction(Context context, TECAgingReportType? type = null)
        {
            DataAccessCollector ecBaseReport = null;
            if (type.HasValue)
            {
                switch (type)
                {
                    case TECAgingReportType.Client:
                        ecBaseReport = new DATECAgingByClientReport(context.Storage);
                        break;
                    case TECAgingReportType.ERC:
                        ecBaseReport = new DATECAgingByERCReport(context.Storage);
                        break;
                    case TECAgingReportType.ERD:
                        ecBaseReport = new DATECAgingByERDReport(context.Storage);
                        break;
                    case TECAgingReportType.Employee:
                        ecBaseReport = new DATECAgingByEmployeeReport(context.Storage);
                        break;
                    case TECAgingReportType.EmployeeCode:
                        ecBaseReport = new DATECAgingByEmployeeCodeReport(context.Storage);
                        break;
                    case TECAgingReportType.EmployeeMatter:
                        ecBaseReport = new DATECAgingByEmployeeMatterReport(context.Storage);
                        break;
                    default:
                        ecBaseReport = new DATECAgingByMatterReport(context.Storage);
                        ((DATECAgingByMatterReport)ecBaseReport).Language = context.Culture.TwoLetterISOLanguageName;
                        break;
                }
            }
            else
            {
                // Without a type, the plain TEC report object is used, which also brings in the
                // employee restriction below.
                ecBaseReport = new DATECReport(context.Storage);
            }

            return GetTECRestriction(context, ecBaseReport);
        }

        /// <summary>
        /// Returns null for a null data-access object. Otherwise it joins up to four parts, each
        /// built against the columns of this object.
        /// </summary>
        internal static ICriteria GetTECRestriction(Context context, DataAccessCollector dataAccess)
        {
            if (dataAccess == null)
            {
                return null;
            }

            ICriteria crit = null;
            // Matter authorization uses this collector's matter id and IsRestricted columns, so
            // the criteria refer to the same query the collector builds.
            crit = Singleton<PermissionManager>.Instance.AppendAuthorizedMatterActor(crit, dataAccess.Column(IndexedDataEntity.Matter, StandardAttributes.Id), dataAccess.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.IsRestricted), context);

            ICriteria matterTypeCriterion = null;
            var notAllowdTypes = BTMatter.GetNotAllowedMatterType(context);
            // The matter-type part is only added when some types are not allowed; it requires the
            // matter's type restriction ids not to overlap those type ids.
            if (notAllowdTypes.Any())
            {
                matterTypeCriterion = new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterTypeRestrictionIds, notAllowdTypes.Select(x => x.Id).ToArray(), Criterion.Operators.NotOverlaps);
            }

            Criteria bureauIdCriteria = Singleton<PermissionManager>.Instance.GetBureauIdsRestriction(context, IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId);
            ICriteria timeRestriction = null;
            RestrictionLevel restrictionLevel = context.GetCurrentRestrictionStats();
            // The employee restriction is only added when the current restriction level is not
            // Full, and only for the employee aging report or the TEC report; the is checks also
            // accept types derived from them.
            if (restrictionLevel != RestrictionLevel.Full)
            {
                if (dataAccess is DATECAgingByEmployeeReport || dataAccess is DATECReport)
                {
                    IEnumerable<int> actorIds = Singleton<PermissionManager>.Instance.GetActorIdsFromRestriction(restrictionLevel, context);

                    if (dataAccess is DATECAgingByEmployeeReport)
                    {
                        timeRestriction = ((DATECAgingByEmployeeReport)dataAccess).GetAllowedEmployeeCriteria(actorIds);
                    }
                    else
                    {
                        timeRestriction = ((DATECReport)dataAccess).GetAllowedEmployeeCriteria(actorIds);
                    }
                }
            }

            // Parts that stayed null are passed to JoinCriteria as null entries.
            return BTCriteria.JoinCriteria(new ICriteria[] { crit, matterTypeCriterion, bureauIdCriteria, timeRestriction });
        }

        /// <summary>
        /// Turns matter ids into groups: each matter in a parent-child family is replaced by the
        /// family's parent, and matters outside any family are kept as given.
        /// </summary>
        public static IEnumerable<int> GetTECGrouping(IEnumerable<int> matterIds, Context context)
        {
            List<int> groupedMatters = new List<int>();
            // Null or empty input returns a new empty list, never null.
            if(matterIds == null || !matterIds.Any())
            {
                return groupedMatters;
            }

            Criteria criteria = new Criteria();
            MatterCollection groupedMatterCollection = new MatterCollection(context);
            criteria = new Criteria();
            // Selects the matters themselves and their direct children, so parent ids are found
            // both above and below the input matters.
            criteria.Add(new Criterion(MatterEntity.Matter, StandardAttributes.Id, matterIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(MatterEntity.Matter, MatterAttributes.ParentId, matterIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.Or);
            // A parent id of 0 means no parent and is dropped.
            IEnumerable<int> parentMatterIds = groupedMatterCollection.GetIds(MatterAttributes.ParentId, criteria).Where(x => x != 0);
            if (parentMatterIds.Any())
            {
                groupedMatters.AddRange(parentMatterIds);
                criteria = new Criteria();
                criteria.Add(new Criterion(MatterEntity.Matter, MatterAttributes.ParentId, parentMatterIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                List<int> childMatters = groupedMatterCollection.GetIds(StandardAttributes.Id, criteria);
                // Input matters that are one of these parents, or a child of one, are covered by
                // their parent id and are not added again.
                HashSet<int> parentOrChild = new HashSet<int>(parentMatterIds.Union(childMatters));
                // Matters [5, 9], where 5 has parent 2 (children 5 and 6) and 9 has no parent or
                // children, give parents [2], parentOrChild {2, 5, 6} and the result [2, 9].
                groupedMatters.AddRange(matterIds.Where(x => !parentOrChild.Contains(x)));
            }
            else
            {
                groupedMatters.AddRange(matterIds);
            }
            
            return groupedMatters;
        }
    }
}
