/*
 * Builds query criteria for IdNumber reports and runs them, and manages IdNumber values and their
 * descriptors on business objects. Every report entry point (full load, id list, index list,
 * count) and SyncFilters passes its search words, filters and extra criteria through
 * BuildCriteria. BuildCriteria ANDs these together and returns null when none apply, so the report
 * receives null when nothing restricts it. The Add overloads resolve an IdNumberDescriptor from a
 * system id through the parent object's class id. They then append a new IdNumber only when no
 * entry with the same descriptor and value is already in the collection. Descriptor lookups go
 * through IdNumberDescriptorCollection.Get, and GetOrCreateIdNumberDescriptor evicts that class's
 * cache entry after saving a new descriptor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessTools
{
    public class BTIdNumber
    {
        #region Methods
        /// <summary>
        /// When attributes are given, only those are fetched through report.Query; otherwise the
        /// full report is loaded through report.Load. Offset and limit are passed through
        /// unchanged. On any status other than Success the caller gets null rather than the status.
        /// </summary>
        public static IdNumberReport GetIdNumberReport(Context context, SortDescriptor sortDescriptor = null,
                                                       string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null,
                                                       Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            IdNumberReport report = new IdNumberReport(context);
            Criteria criteria = BuildCriteria(context, searchWords, filters, additionalCriteria);
            report.SortDescriptor = sortDescriptor;

            Status status = Status.Success;
            if (attributes != null)
            {
                status = report.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = report.Load(criteria, offset, limit);
            }

            if (status != Status.Success)
            {
                report = null;
                return null;
            }

            return report;
        }

        /// <summary>
        /// The entity, idAttribute and alias arguments are handed to GetIds unchanged, together
        /// with the combined criteria. The sort descriptor is set on the report first.
        /// </summary>
        public static List<int> GetIdNumberReportIds(Context context, SortDescriptor sortDescriptor = null,
                                                        string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null,
                                                        Enum entity = null, Enum idAttribute = null, string alias = null)
        {
            IdNumberReport report = new IdNumberReport(context);
            Criteria criteria = BuildCriteria(context, searchWords, filters, additionalCriteria);
            report.SortDescriptor = sortDescriptor;

            return report.GetIds(entity, idAttribute, alias, criteria);
        }

        /// <summary>
        /// Passes both selectionCriteria and the combined report criteria to GetIndexes, so the
        /// selection is evaluated within the filtered, sorted report.
        /// </summary>
        public static List<int> GetIdNumberReportIndexes(Context context, ICriteria selectionCriteria,
                                                         SortDescriptor sortDescriptor = null,
                                                         string[] searchWords = null, FilterCollection filters = null,
                                                         ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
            IdNumberReport report = new IdNumberReport(context);
            Criteria criteria = BuildCriteria(context, searchWords, filters, additionalCriteria);
            report.SortDescriptor = sortDescriptor;
            return report.GetIndexes(selectionCriteria, criteria);
        }

        /// <summary>
        /// No sort descriptor is set here, because only a count is returned and no rows are loaded.
        /// </summary>
        public static long GetIdNumberReportCount(Context context, string[] searchWords = null,
                                                    FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            IdNumberReport report = new IdNumberReport(context);
            Criteria criteria = BuildCriteria(context, searchWords, filters, additionalCritria);
            
            return report.QueryCount(criteria);
        }

        /// <summary>
        /// Does nothing unless the permission manager says the context could have Read access to
        /// IdNumber. In that case the filters are left as they are.
        /// </summary>
        public static void SyncFilters(Context context, FilterCollection filters, 
                                        string[] searchWords = null, ICriteria additionalCriteria = null,
                                        bool syncWithSearchWordsOnly = true)
        {
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(IdNumber), (int)BTFeaturePermission.Actions.Read, context))
            {
                // The data access object takes the culture's two-letter language code, for example
                // "en" for the en-US culture.
                var dataAccess = new DAIdNumberReport(context.Storage, context.Culture.TwoLetterISOLanguageName);
                // With syncWithSearchWordsOnly (the default, true), the filters are left out of
                // the criteria. Each filter is then synced against data narrowed only by the
                // search words and the additional criteria. Passing false also applies the current
                // filters.
                ICriteria criteria = BuildCriteria(context, searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);

                BTFilter.SyncFilters(dataAccess, criteria, filters, context);
            }
        }

        /// <summary>
        /// ANDs up to three parts: an OR group of Like matches on IdNumber Value, one per non-blank
        /// search word; the filters converted with ToCriteria; and additionalCritria. For example,
        /// words ["AB", " ", "12"] give (Value Like "AB" OR Value Like "12"), with the blank word
        /// skipped.
        /// </summary>
        public static Criteria BuildCriteria(Context context, string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria mainCriteria = new Criteria();

            ///SEARCH WORD CRITERIA
            if (searchWords != null)
            {
                Criteria globalSearchCriteria = new Criteria();
                foreach (var searchWord in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    globalSearchCriteria.Add(new Criterion(BusinessEntity.IdNumber,
                        IdNumberAttributes.Value, 
                        searchWord, 
                        Criterion.Operators.Like),
                        Criteria.LogicalOperartors.Or);
                }

                // A non-null array that holds only blank words still adds an empty group at this
                // point.
                mainCriteria.Add(globalSearchCriteria, Criteria.LogicalOperartors.And);
            }
            
            ///FILTERS
            if (filters != null)
            {
                mainCriteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            ///ADDITIONAL CRITERIA
            if (additionalCritria != null)
            {
                mainCriteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            // Returning null instead of an empty Criteria is what every report method passes on
            // when nothing restricts the query.
            if (mainCriteria.IsEmpty)
            {
                return null;
            }

            return mainCriteria;
        }

        /// <summary>
        /// The descriptor is looked up by systemId among the descriptors of the collection parent's
        /// class. Returns false for an empty number, or when that class has no descriptor with this
        /// system id.
        /// </summary>
        public static bool Add(IdNumberCollection idNumbers, int systemId, string number,
                                    bool validate = false, DateTime? start = null, DateTime? end = null,
                                    ClassificationItem jurisdiction = null)
        {
            if (string.IsNullOrEmpty(number))
                return false;

            IdNumberDescriptor idDesc = GetIdNumberDescriptor(idNumbers.Parent, systemId);
            if (idDesc == null)
                return false;

            return Add(idNumbers, idDesc, number, validate, start, end, jurisdiction);
        }

        /// <summary>
        /// Returns true both when a new IdNumber is added and when an equal one already exists.
        /// Returns false for an empty number, a null descriptor, or failed validation when validate
        /// is set.
        /// </summary>
        public static bool Add(IdNumberCollection idNumbers, IdNumberDescriptor numberDesc, string number,
                                        bool validate = false, DateTime? start = null, DateTime? end = null,
                                        ClassificationItem jurisdiction = null)
        {
            if (string.IsNullOrEmpty(number)) return false;

            if (numberDesc == null) return false;

            // The duplicate check runs before any object is built, so an existing match is neither
            // validated nor given the new dates or jurisdiction.
            if (!IsIdNumberExist(idNumbers, numberDesc, number))
            {
                IdNumber id = new IdNumber(numberDesc, idNumbers.Context) {Value = number};
                // Start, End and JurisdictionRef are assigned only when supplied; otherwise the
                // new object keeps its own initial values.
                if (start.HasValue) id.Start = start;
                if (end.HasValue) id.End = end;
                if (jurisdiction != null) id.JurisdictionRef = jurisdiction;

                // Validation runs after all values are set, so it sees the dates and jurisdiction.
                // An invalid number is not added to the collection.
                if (validate && !id.IsValid(false)) return false;

                idNumbers.Add(id);
            }

            return true;
        }


        public static IdNumberDescriptor GetIdNumberDescriptor(BusinessObject parentObject, int systemId)
        {
            return GetIdNumberDescriptor(parentObject.ClassId, systemId, parentObject.Context);
        }

        /// <summary>
        /// Returns the first descriptor of the class whose SystemId equals systemId. Returns null
        /// when Get yields no collection or when nothing matches.
        /// </summary>
        public static IdNumberDescriptor GetIdNumberDescriptor(int classId, int systemId, Context context)
        {
            IdNumberDescriptorCollection idDescriptions = IdNumberDescriptorCollection.Get(classId, context);
            if (idDescriptions == null) return null;

            return idDescriptions.FirstOrDefault(x => x.SystemId == systemId);
        }

        /// <summary>
        /// Searches an already loaded collection. A non-zero systemId takes precedence and
        /// description is then ignored. With systemId 0, the first descriptor whose
        /// Description.ContainsValue(description, false) is true is returned. A null collection, or
        /// systemId 0 with an empty description, gives null.
        /// </summary>
        public static IdNumberDescriptor GetIdNumberDescriptor(IdNumberDescriptorCollection idNumberDescriptors, int systemId, string description)
        {
            IdNumberDescriptor result = null;
            if (idNumberDescriptors != null)
            {
                if (systemId != 0)
                {
                    result = idNumberDescriptors.FirstOrDefault(x => x.SystemId == systemId);
                }
                else if (!string.IsNullOrEmpty(description))
                {
                    result = idNumberDescriptors.FirstOrDefault(x => x.Description != null && x.Description.ContainsValue(description, false));
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the class's descriptor whose system description equals descriptions["sys"],
        /// ignoring case, and creates and saves one when none matches. The "sys" key must exist
        /// whenever the class has any descriptors, or the indexer throws KeyNotFoundException.
        /// </summary>
        public static IdNumberDescriptor GetOrCreateIdNumberDescriptor(int classId, Dictionary<string, string> descriptions, Context context)
        {
            IdNumberDescriptorCollection idDescriptions = IdNumberDescriptorCollection.Get(classId, context);
            if (idDescriptions == null) return null;

            var id = idDescriptions.FirstOrDefault(x => x.Description.IsEqualSystem(descriptions["sys"], StringComparison.InvariantCultureIgnoreCase));

            if (id == null)
            {
                id = new IdNumberDescriptor(context);
                id.ObjectClassId = classId;
                id.Description = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("id_number_type", descriptions, context);
                id.IsActive = true;
                // A created descriptor gets SystemId -1, so lookups by a positive system id never
                // return it.
                id.SystemId = -1;
                id.Save();
                // The class's cached descriptor list is evicted after saving, so the next Get for
                // this class reloads and includes the new descriptor.
                IdNumberDescriptorCollection.RemoveInCache(classId, context);                
            }
            return id;
        }

        /// <summary>
        /// Returns null for a null or empty selection, so no selection restriction is applied.
        /// Otherwise it builds an In criterion on Id, or NotIn when exclude is set; for example,
        /// [3, 7] with exclude gives Id NotIn (3, 7). With useReportAttributes, the criterion names
        /// only the field and not the IdNumber entity.
        /// </summary>
        public static ICriteria GetIdNumberSelectionCriteria(int[] selectedIds, bool exclude, bool useReportAttributes = false)
        {
            if (selectedIds == null || selectedIds.Length == 0)
                return null;

            if (useReportAttributes)
            {
                return new Criterion(field: StandardAttributes.Id, criteria: selectedIds, @operator: exclude ? Criterion.Operators.NotIn : Criterion.Operators.In);
            }
            else
            {
                return new Criterion(BusinessEntity.IdNumber, StandardAttributes.Id, selectedIds, exclude ? Criterion.Operators.NotIn : Criterion.Operators.In);
            }

        }
        #endregion

        #region - Private Methods-
       

        /// <summary>
        /// Linear scan over the collection. A match needs the same descriptor Id and a value equal
        /// under C# string ==, which is ordinal and case-sensitive, so "ab" and "AB" count as
        /// different numbers.
        /// </summary>
        private static bool IsIdNumberExist(IdNumberCollection idNumbers, IdNumberDescriptor numberDesc, string number)
        {
            foreach (var id in idNumbers)
            {
                if (id.Descriptor.Id == numberDesc.Id && id.Value == number)
                    return true;
            }

            return false;
        }
        #endregion
    }
}
