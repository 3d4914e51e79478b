/*
 * Static helpers for matters. They map matter types to feature permission ids, filter type lists
 * by those permissions and by the matter quota, and find related records such as minute book
 * files, corporation info and closing activities. A type's identity comes from
 * GetMatterTypeSystemId, which falls back from SystemId to BasedOnSystemId, and
 * GetSystemMatterTypePermissionId, which maps a system id to a FeatureIds value. The list methods
 * then ask the PermissionManager singleton whether the context has Read or Write access to that
 * feature. Custom types, those with SystemId 0, take a separate path that looks up their
 * FeaturePermissionDefinition by class id and item id. No state is kept between calls: each method
 * builds its own Criteria and collections from the context it is given.
 */
namespace OBVATO.Core.BusinessTools
{
    using OBVATO.Classes;
    using OBVATO.Core.Corporate.DataObjects;
    using OBVATO.Core.DataAccess;
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.Filter;
    using OBVATO.Core.MetaData;
    using OBVATO.Core.Storage;
    using OBVATO.Utilities;
    using OBVATO.Utilities.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// container class providing various functions that have to do with Matters in general
    /// </summary>
    public partial class BTMatter
    {
        /// <summary>
        /// Return true if the given matter has a virtual minute book
        /// </summary>
        /// <param name="matter">the matter to test - may not be null</param>
        /// <returns>flag indicating the presence of a virtual minute book</returns>
        public static bool HasVirtualMinuteBookFile(Matter matter)
        {
            var file = new PublishedFile(matter.Context);
            // The file is matched on three columns at once. The link class id and object id tie it
            // to this matter's class and id, and the file type limits it to minute books.
            var minuteBookFilter = new Criteria();
            minuteBookFilter.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToClassId, matter.ClassId, Criterion.Operators.Equal));
            minuteBookFilter.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToObjectId, matter.Id, Criterion.Operators.Equal));
            minuteBookFilter.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.FileType, PublishedFileType.MinuteBook, Criterion.Operators.Equal));

            // A matching row is not enough: the file must also have a non-empty RemoteFileKey. A
            // row whose key is null or empty returns false, just like a failed load.
            return file.Load(minuteBookFilter) == ObjectStatus.Success && !string.IsNullOrEmpty(file.RemoteFileKey);
        }

        /// <summary>
        /// 得到虚拟簿的总数
        /// </summary>
        /// <param name="context">数据上下文</param>
        /// <param name="isActiveOnly">只查找虚拟簿没删除的</param>
        public static long GetVirtualMinuteBookCount(Context context, bool isActiveOnly)
        {
            // Only the file type is filtered, so the count covers minute books of every linked
            // object in the context, not just one matter.
            var minuteBookFilter = new Criteria();
            minuteBookFilter.Add(new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.FileType, PublishedFileType.MinuteBook, Criterion.Operators.Equal));

            var files = new PublishedFileCollection(context);
            // Active-only counting loads every minute book row and counts in memory those with a
            // non-empty RemoteFileKey, the same test HasVirtualMinuteBookFile uses. For example,
            // 10 rows of which 3 lack a key give 7.
            if (isActiveOnly)
            {
                files.Load(minuteBookFilter);
                return files.Count(x => !string.IsNullOrEmpty(x.RemoteFileKey));
            }

            // Otherwise the count comes from QueryCount without loading rows and includes rows
            // with an empty key, so the same 10 rows give 10.
            return files.QueryCount(minuteBookFilter);
        }

        /// <summary>
        /// gets CorporationInfo for the given CorporateBookMatter...
        /// </summary>
        /// <param name="corpoMatter">corpo matter</param>
        /// <returns>CorporationInfo for the given CorporateBookMatter</returns>
        public static CorporationInfo GetCorporationInfo(CorporateBookMatter corpoMatter)
        {
            // paging is only needed because same ActorId could be in mulitple rows in the db...
            var actorId = corpoMatter.ForActorId;
            var corpoInfoCollection = new CorporationInfoCollection(corpoMatter.Context)
            {
                SortDescriptor =
                {
                    { CorporateEntities.CorporationInfo, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default },
                }
            };
            // Sorting by Id ascending and loading page 0 with size 1 makes the choice
            // deterministic when several rows share the ActorId: the row with the lowest Id wins.
            corpoInfoCollection.Load(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, actorId, Criterion.Operators.Equal), 0, 1);

            // FirstOrDefault returns null when no row has this ActorId.
            return corpoInfoCollection.FirstOrDefault();
        }

        /// <summary>
        /// Gets the CorpporateBookMatter associated with the given CorporationInfo
        /// </summary>
        /// <param name="corpoInfo">the CorporationInfo - may not be null</param>
        /// <returns>the CorpporateBookMatter associated with the given CorporationInfo</returns>
        public static CorporateBookMatter GetMatterFromCorpoInfo(CorporationInfo corpoInfo)
        {
            var matterIndexCollection = new IndexedMatterCollection(corpoInfo.Context, null);
            // The lookup runs over the indexed matter data, matching the corporation's ActorId
            // against the index's CorpoActorId column.
            matterIndexCollection.Load(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.CorpoActorId, corpoInfo.ActorId, Criterion.Operators.Equal));

            if (matterIndexCollection.Count > 0)
            {
                // Only the first index entry is used and no sort is set, so with several matches
                // the one picked follows the load order. The 'as' cast yields null if the created
                // matter is not a CorporateBookMatter, so callers get null in that case as well as
                // when nothing is found.
                return Singleton<MatterCreator>.Instance.Create(matterIndexCollection.First().Id, corpoInfo.Context) as CorporateBookMatter;
            }

            return null;
        }

        /// <summary>
        /// Builds the list of matter types the context may use for the given action, which defaults
        /// to Read. Each item of the matter type classification, flattened recursively, is kept
        /// only if its effective system id is not in the excluded set and the context has access to
        /// its feature. Returns an empty list when the classification definition cannot be found.
        /// </summary>
        public static List<ClassificationItem> GetMatterTypeList(Context context, int actionId = BTFeaturePermission.Actions.Read)
        {
            var result = new List<ClassificationItem>();
            var matterTypeClassificationDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes);

            if (matterTypeClassificationDef != null)
            {
                // Items whose effective system id is in this set are never returned. Because 0 is
                // in the set, a type with no system id of its own, no BasedOnSystemId and no
                // parent system id is dropped too.
                int[] notAvailableArray = new int[] { 0, 9, 15, 18, 23, 17, 19, 24 };

                foreach (var matterType in matterTypeClassificationDef.Items.GetRecursiveList())
                {
                    //有些没有SystemId
                    int systemId = GetMatterTypeSystemId(matterType);
                    // A type without a system id takes its parent's. For example, an item with
                    // SystemId 0 and no BasedOnSystemId under a parent with SystemId 9 gets 9 and
                    // is excluded; under a parent with 5 it gets 5 and goes on to the permission
                    // check.
                    if (systemId == 0)//此处有点特殊
                    {
                        // The parent is used only when it is itself a ClassificationItem; any
                        // other parent leaves systemId at 0, which the next check excludes.
                        if (matterType.Parent != null && matterType.Parent is ClassificationItem)
                        {
                            systemId = GetMatterTypeSystemId(matterType.Parent as ClassificationItem);
                        }
                    }

                    if (!notAvailableArray.Contains(systemId))
                    {
                        // The feature id comes from the item itself, not from the inherited
                        // systemId. Items with their own SystemId map through the switch; the rest
                        // map through their FeaturePermissionDefinition. A feature id of 0 means
                        // no mapping, and the item is skipped without asking the
                        // PermissionManager.
                        int featureId = GetMatterTypePermissionId(matterType);
                        if (featureId != 0 && Singleton<PermissionManager>.Instance.HasAccess(featureId, actionId, context))
                        {
                            result.Add(matterType);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 得到状态列表
        /// </summary>
        /// <param name="context">上下文</param>
        /// <returns>全部状态列表</returns>
        public static List<ClassificationItem> GetMatterStatusList(Context context)
        {
            var result = new List<ClassificationItem>();
            var classificationdef = new ClassificationDef(context);
            var ret = classificationdef.Load(new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, ClassificationSystemIds.MatterStatus, Criterion.Operators.Equal));
            // If the status classification fails to load, an empty list is returned, so callers
            // can iterate without a null check.
            if (ret == ObjectStatus.Success)
            {
                result = classificationdef.Items.GetRecursiveList();
            }

            return result;
        }

        /// <summary>
        /// Resolves the feature permission id that guards a matter type. Types with a non-zero
        /// SystemId go through the fixed switch in GetSystemMatterTypePermissionId. Others look up
        /// the FeaturePermissionDefinition row keyed by the item's class id and id. BasedOnSystemId
        /// is not consulted here, so a type based on a built-in one still needs its own definition
        /// row. Returns 0 when no row loads, which GetMatterTypeList treats as not available.
        /// </summary>
        public static int GetMatterTypePermissionId(ClassificationItem matterType)
        {
            //有些没有SystemId
            if (matterType.SystemId != 0)
                return GetSystemMatterTypePermissionId(matterType.SystemId);

            var fpdFilter = new Criteria();
            fpdFilter.Add(new Criterion(CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.ObjectClassId, matterType.ClassId, Criterion.Operators.Equal));
            fpdFilter.Add(new Criterion(CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.ObjectId, matterType.Id, Criterion.Operators.Equal));
            var fPD = new FeaturePermissionDefinition(matterType.Context);
            if (fPD.Load(fpdFilter) == ObjectStatus.Success)
                return fPD.FeatureId;
            return 0;
        }

        /// <summary>
        /// Fixed mapping from a built-in matter type system id to its FeatureIds value. Ids 1 and
        /// 15 share MatterCivilFeature. Ids not listed, including 4 and 24, fall to the default and
        /// return 0. The add and conversion helpers call this with literal ids, so a new built-in
        /// type needs a case here before any of them can offer it.
        /// </summary>
        private static int GetSystemMatterTypePermissionId(int matterTypeSystemId)
        {
            switch (matterTypeSystemId)
            {
                case 13:
                    return FeatureIds.MatterAdministrativeFeature;
                case 6:
                    return FeatureIds.MatterBusinessDevFeature;
                case 5:
                    return FeatureIds.MatterBusinessLawFeature;
                case 1:
                case 15:
                    return FeatureIds.MatterCivilFeature;
                case 21:
                    return FeatureIds.MatterLaborFeature;
                case 22:
                    return FeatureIds.MatterJurisZoneFeature;
                case 10:
                    return FeatureIds.MatterCorporateBookFeature;
                case 3:
                    return FeatureIds.MatterCriminalFeature;
                case 12:
                    return FeatureIds.MatterDevFeature;
                case 2:
                    return FeatureIds.MatterFamilialFeature;
                case 9:
                    return FeatureIds.MatterIncorporationFeature;
                case 7:
                    return FeatureIds.MatterLegalOpinionFeature;
                case 11:
                    return FeatureIds.MatterManageMattersFeature;
                case 8:
                    return FeatureIds.MatterOtherFeature;
                case 14:
                    return FeatureIds.MatterSupplierFeature;
                case 16:
                    return FeatureIds.MatterFormDraftFeature;
                case 17:
                    return FeatureIds.MatterFormFeature;
                case 19:
                    return FeatureIds.MatterJurisMandatLawyer;
                case 18:
                    return FeatureIds.MatterEmployeeFeature;
                case 23:
                    return FeatureIds.MatterCreateFeature;
                case 20:
                    return FeatureIds.MatterGeneralInvoiceFeature;
                default:
                    return 0;
            }

        }

        /// <summary>
        /// Returns the system ids of built-in matter types the context may create. The list always
        /// starts with 0, even when nothing else is allowed. More ids are added only if the context
        /// has Write access to MatterCRUDFeature and the matter quota is not used up. Then
        /// supplierOnly limits the candidates to 14; otherwise the fixed ids below are offered in
        /// that order, each only with Write access to its own feature.
        /// </summary>
        public static IEnumerable<int> GetAvailableMatterTypeList(Context context, bool supplierOnly)
        {
            var permissionManager = Singleton<PermissionManager>.Instance;
            IList<int> tempList = new List<int>();

            tempList.Add(0);
            if (permissionManager.HasAccess(FeatureIds.MatterCRUDFeature, BTFeaturePermission.Actions.Write, context))
            {
                var matterCollection = new MatterCollection(context);
                long counter = matterCollection.QueryCount(null);
                int? totalCount = permissionManager.GetAllowedCount(FeatureIds.MatterCRUDFeature, context);
                // Quota check: a missing or negative allowed count means no limit; otherwise the
                // number of matters must be below it. With 50 allowed, 49 existing matters pass
                // and 50 do not. QueryCount(null) counts every matter in the context.
                if (!totalCount.HasValue || totalCount.Value < 0 || counter < totalCount.Value)
                {
                    if (supplierOnly)
                    {
                        AddMatterType(tempList, permissionManager, context, 14);
                    }
                    else
                    {
                        AddMatterType(tempList, permissionManager, context, 1);
                        AddMatterType(tempList, permissionManager, context, 10);
                        AddMatterType(tempList, permissionManager, context, 7);
                        AddMatterType(tempList, permissionManager, context, 8);
                        AddMatterType(tempList, permissionManager, context, 12);
                        AddMatterType(tempList, permissionManager, context, 14);
                        AddMatterType(tempList, permissionManager, context, 3);
                        AddMatterType(tempList, permissionManager, context, 2);
                        AddMatterType(tempList, permissionManager, context, 5);
                        AddMatterType(tempList, permissionManager, context, 16);
                        AddMatterType(tempList, permissionManager, context, 20);
                        AddMatterType(tempList, permissionManager, context, 21);
                        AddMatterType(tempList, permissionManager, context, 22);
                        AddMatterType(tempList, permissionManager, context, 13);
                        AddMatterType(tempList, permissionManager, context, 11);
                    }
                }
            }

            return tempList;
        }
        /// <summary>
        /// Tells whether one built-in matter type, given by system id, may be created. It runs the
        /// same CRUD Write and quota checks as GetAvailableMatterTypeList, then the per-type Write
        /// check through AddMatterType. No leading 0 is added here, so Any() is true only when the
        /// requested id itself was added.
        /// </summary>
        public static bool DoCanAddMatter(Context context, int typeSystemId)
        {
            var permissionManager = Singleton<PermissionManager>.Instance;
            IList<int> tempList = new List<int>();

            if (permissionManager.HasAccess(FeatureIds.MatterCRUDFeature, BTFeaturePermission.Actions.Write, context))
            {
                var matterCollection = new MatterCollection(context);
                long counter = matterCollection.QueryCount(null);
                int? totalCount = permissionManager.GetAllowedCount(FeatureIds.MatterCRUDFeature, context);
                if (!totalCount.HasValue || totalCount.Value < 0 || counter < totalCount.Value)
                {
                    AddMatterType(tempList, permissionManager, context, typeSystemId);
                }
            }

            return tempList.Any();
        }
        /// <summary>
        /// Same gate as GetAvailableMatterTypeList, but the entries after the leading 0 are
        /// classification item Ids of custom matter types, not system ids. The conversion methods
        /// use this list as an Id filter, so the leading 0 goes into that In clause as well.
        /// </summary>
        public static IEnumerable<int> GetCustomAvailableMatterTypeList(Context context, bool supplierOnly)
        {
            var permissionManager = Singleton<PermissionManager>.Instance;
            IList<int> tempList = new List<int>();

            tempList.Add(0);
            if (permissionManager.HasAccess(FeatureIds.MatterCRUDFeature, BTFeaturePermission.Actions.Write, context))
            {
                var matterCollection = new MatterCollection(context);
                long counter = matterCollection.QueryCount(null);
                int? totalCount = permissionManager.GetAllowedCount(FeatureIds.MatterCRUDFeature, context);
                if (!totalCount.HasValue || totalCount.Value < 0 || counter < totalCount.Value)
                {
                    AddCustomMatterType(tempList, permissionManager, context, supplierOnly);
                }
            }

            return tempList;
        }

        /// <summary>
        /// Adds the system id only when the context has Write access to the feature it maps to; an
        /// id with no mapping is checked against feature id 0.
        /// </summary>
        private static void AddMatterType(IList<int> list, PermissionManager permissionManager, Context context, int typeSystemId)
        {
            int featureId = GetSystemMatterTypePermissionId(typeSystemId);
            if (permissionManager.HasAccess(featureId, BTFeaturePermission.Actions.Write, context))
            {
                list.Add(typeSystemId);
            }
        }
        /// <summary>
        /// Collects custom matter types, those with SystemId 0, from the matter type classification
        /// loaded with the extra flag true, removing duplicates by Value.Id. Each one's
        /// FeaturePermissionDefinition is looked up by class id and item id, and also by whether
        /// its ParentFeatureId equals the feature mapped from system id 14. If the definition loads
        /// and the context has Write access to its FeatureId, the item's Id is appended.
        /// </summary>
        private static void AddCustomMatterType(IList<int> list, PermissionManager permissionManager, Context context, bool supplierOnly)
        {
            var matterTypeClassificationDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes, true);

            if (matterTypeClassificationDef != null)
            {
                var customMatterType = matterTypeClassificationDef.Items.GetRecursiveList().Where(x => x.SystemId == 0).DistinctBy(x => x.Value.Id);

                if (customMatterType != null && customMatterType.Any())
                {
                    // The feature for system id 14 is computed once, before the loop. With
                    // supplierOnly the definition's parent must equal it; otherwise it must
                    // differ. So a custom type whose definition loads falls into exactly one of
                    // the two lists.
                    var supplierType = GetSystemMatterTypePermissionId(14);
                    foreach (var item in customMatterType)
                    {
                        var permissionDefinition = new FeaturePermissionDefinition(context);

                        var criteria = new Criteria();
                        criteria.Add(new Criterion(CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.ObjectClassId, item.ClassId, Criterion.Operators.Equal));
                        criteria.Add(new Criterion(CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.ObjectId, item.Id, Criterion.Operators.Equal));

                        if (supplierOnly)
                        {
                            criteria.Add(new Criterion(CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.ParentFeatureId, supplierType, Criterion.Operators.Equal));
                        }
                        else
                        {
                            criteria.Add(new Criterion(CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.ParentFeatureId, supplierType, Criterion.Operators.NotEqual));
                        }

                        // Load fails when no definition row matches, including when the parent
                        // test rules it out; such items are skipped without notice.
                        if (permissionDefinition.Load(criteria) == ObjectStatus.Success)
                        {
                            if (permissionManager.HasAccess(permissionDefinition.FeatureId, BTFeaturePermission.Actions.Write, context))
                            {
                                list.Add(item.Id);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives the effective built-in system id of a matter type: its own SystemId when positive,
        /// else BasedOnSystemId when positive, else 0. For example, SystemId 0 with BasedOnSystemId
        /// 7 gives 7, and SystemId 0 with BasedOnSystemId null or 0 gives 0.
        /// </summary>
        public static int GetMatterTypeSystemId(ClassificationItem matterType)
        {
            if (matterType.SystemId > 0)
                return matterType.SystemId;
            if (matterType.BasedOnSystemId.GetValueOrDefault() > 0)
                return matterType.BasedOnSystemId.GetValueOrDefault();
            return 0;
        }

        /// <summary>
        /// Gets the matter types the given matter type may be converted to
        /// </summary>
        /// <param name="matterType">the current matter type</param>
        /// <returns>the matter types available for conversion</returns>
        public static List<ClassificationItem> GetConvertToTypes(ClassificationItem matterType)
        {
            var result = new List<ClassificationItem>();
            // A null matter type yields an empty list.
            if (matterType != null)
            {
                var context = matterType.Context;
                var items = new ClassificationItemCollection(matterType.Context) { LoadFlat = true };
                var filter = new Criteria();
                // Candidates must belong to the current type's classification definition and be
                // active and selectable.
                filter.Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.ClassificationDefId, matterType.ClassificationDefId, Criterion.Operators.Equal));
                filter.Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.IsActive, true, Criterion.Operators.Equal));
                filter.Add(new Criterion(ListEntity.ClassificationItem, HierarchicalAttributes.IsSelectable, true, Criterion.Operators.Equal));

                var systemIds = new List<int>();
                // Custom targets are the non-supplier custom types the context may create. The
                // quota check inside GetCustomAvailableMatterTypeList applies here too, so once
                // the quota is used up only the leading 0 remains.
                int[] customTypeIds = GetCustomAvailableMatterTypeList(context, false).ToArray();
                int systemId = GetMatterTypeSystemId(matterType);
                // The current type's own effective system id is always included, so the type
                // itself can appear in the result if it passes the other filters.
                systemIds.Add(systemId);

                // If the current type's effective system id is in this set, no built-in targets
                // are added, and only the type itself and custom types remain candidates. Other
                // types get each target below that the context has Write access to. Id 4 has no
                // case in the feature mapping, so it is checked against feature id 0.
                int[] notConvertibleArray = new int[] { 10, 18, 23, 17, 16, 19, 14, 11, 22, 20, 24 };
                if (!notConvertibleArray.Contains(systemId))
                {
                    var permissionManager = Singleton<PermissionManager>.Instance;
                    AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 4);
                    AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 5);
                    AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 1);
                    AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 3);
                    AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 2);
                    AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 21);
                    AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 7);
                    AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 8);
                    AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 13);
                }

                var typeFilter = new Criteria();
                // An item matches when its SystemId is one of the collected ids OR its Id is one
                // of the custom type ids; that pair is then ANDed with the earlier conditions. For
                // example, systemIds {5, 1} and customTypeIds {0, 42} match a built-in item with
                // SystemId 1 or a custom item with Id 42.
                typeFilter.Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId, systemIds.ToArray(), Criterion.Operators.In));
                typeFilter.Add(new Criterion(ListEntity.ClassificationItem, StandardAttributes.Id, customTypeIds, Criterion.Operators.In), Criteria.LogicalOperartors.Or);
                filter.Add(typeFilter, Criteria.LogicalOperartors.And);

                // Types returned by GetNotAllowedMatterType are removed by Id; the NotIn condition
                // is added only when that list is non-empty.
                var notAllowedTypes = GetNotAllowedMatterType(context);
                if (notAllowedTypes.Any())
                {
                    filter.Add(new Criterion(ListEntity.ClassificationItem, StandardAttributes.Id, notAllowedTypes.Select(x => x.Id).ToArray(), Criterion.Operators.NotIn));
                }

                items.Load(filter);
                result = items.ToList();
            }

            return result;
        }

        /// <summary>
        /// Gets the matter types a form may be converted to
        /// </summary>
        /// <param name="context">the context</param>
        /// <returns>the matter types available for conversion</returns>
        public static List<ClassificationItem> GetFormConvertToTypes(Context context)
        {
            var result = new List<ClassificationItem>();
            var matterTypeClassificationDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes);

            // When the matter type definition is missing, the empty list is returned.
            if (matterTypeClassificationDef != null)
            {
                var items = new ClassificationItemCollection(context);
                items.LoadFlat = true;
                var filter = new Criteria();
                // Unlike GetConvertToTypes, there is no source type and no IsSelectable condition,
                // and the target set is longer, adding 11 and 20 while dropping the
                // non-convertible check.
                filter.Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.ClassificationDefId, matterTypeClassificationDef.Id, Criterion.Operators.Equal));
                filter.Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.IsActive, true, Criterion.Operators.Equal));

                var systemIds = new List<int>();
                int[] customTypeIds = GetCustomAvailableMatterTypeList(context, false).ToArray();
                var permissionManager = Singleton<PermissionManager>.Instance;
                AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 4);
                AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 5);
                AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 1);
                AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 3);
                AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 2);
                AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 21);
                AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 7);
                AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 8);
                AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 11);
                AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 20);
                AddConvertMatterTypeSystemId(systemIds, permissionManager, context, 13);

                // When the context has Write access to none of the built-in targets, the custom
                // type ids are not used either, and the collection is turned into a list without
                // calling Load.
                if (systemIds.Any())
                {
                    var typeFilter = new Criteria();
                    typeFilter.Add(new Criterion(ListEntity.ClassificationItem, ClassificationItemAttributes.SystemId, systemIds.ToArray(), Criterion.Operators.In));
                    typeFilter.Add(new Criterion(ListEntity.ClassificationItem, StandardAttributes.Id, customTypeIds, Criterion.Operators.In), Criteria.LogicalOperartors.Or);
                    filter.Add(typeFilter, Criteria.LogicalOperartors.And);

                    var notAllowedTypes = GetNotAllowedMatterType(context);
                    if (notAllowedTypes.Any())
                    {
                        filter.Add(new Criterion(ListEntity.ClassificationItem, StandardAttributes.Id, notAllowedTypes.Select(x => x.Id).ToArray(), Criterion.Operators.NotIn));
                    }

                    items.Load(filter);
                }

                result = items.ToList();
            }

            return result;
        }

        /// <summary>
        /// Behaves the same as AddMatterType but takes a List&lt;int&gt;: the id is added only with
        /// Write access to its mapped feature.
        /// </summary>
        private static void AddConvertMatterTypeSystemId(List<int> list, PermissionManager permissionManager, Context context, int typeSystemId)
        {
            int featureId = GetSystemMatterTypePermissionId(typeSystemId);
            if (permissionManager.HasAccess(featureId, BTFeaturePermission.Actions.Write, context))
            {
                list.Add(typeSystemId);
            }
        }

        /// <summary>
        /// Gets the filing box description of the matter's closing activity
        /// </summary>
        /// <param name="matter">the matter</param>
        /// <returns>the filing box description, or an empty string</returns>
        public static string GetClosingDescription(Matter matter)
        {
            // An empty string covers both a matter with no closing activity and an activity
            // without FilingBoxMetaData.
            var closingActivity = GetMatterClosingActivity(matter);
            if (closingActivity != null)
            {
                var filingBox = closingActivity.MetaDataCollection.GetData<FilingBoxMetaData>();
                if (filingBox != null)
                {
                    return filingBox.GetFilingBoxDescription();
                }
            }

            return "";
        }

        /// <summary>
        /// Gets the latest closing activity of the given matter
        /// </summary>
        /// <param name="matter">the matter</param>
        /// <returns>the closing activity, or null</returns>
        public static Activity GetMatterClosingActivity(Matter matter)
        {
            // The closing activity definition is looked up with 2; if it is not found, the matter
            // is treated as having no closing activity.
            var closingDefinition = BTActivityDefinition.GetActivityDefinition(2, matter.Context);
            if (closingDefinition == null)
            {
                return null;
            }

            var activities = new ActivityCollection(matter.Context);
            var filter = new Criteria();
            filter.Add(new Criterion(EventEntity.Activity, ActivityAttributes.MatterId, matter.Id, Criterion.Operators.Equal));
            filter.Add(new Criterion(EventEntity.Activity, ActivityAttributes.DefinitionId, closingDefinition.Id, Criterion.Operators.Equal));
            // Sorting by Id descending and loading one row picks the matching activity with the
            // highest Id when the matter has several.
            activities.SortDescriptor.Add(EventEntity.Activity, StandardAttributes.Id, SortOrder.Descending, SortNullOptions.Default);
            activities.Load(filter, 0, 1);

            return activities.FirstOrDefault();
        }

        public static bool IsMatterTypeWithCourtNumber(Matter matter)
        {
            // GetMatterCourtNumber uses this to decide whether to read a court number at all; ids
            // 1 and 15, which share MatterCivilFeature, are both included.
            switch (matter.MatterTypeSystemId)
            {
                case 1:
                case 21:
                case 15:
                case 2:
                case 3:
                case 13:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 查看分类项是否存在此类型
        /// </summary>
        /// <param name="classId">分类项类id</param>
        /// <returns>是否Matter类型</returns>
        public static bool IsMatterClassId(int classId)
        {
            // Each ClassIds.Get is evaluated in turn and the chain stops at the first match; a
            // class id outside these six types returns false.
            return classId == ClassIds.Get(typeof(Matter)) ||
                classId == ClassIds.Get(typeof(CorporateBookMatter)) ||
                classId == ClassIds.Get(typeof(FormMatter)) ||
                classId == ClassIds.Get(typeof(EmployeeMatter)) ||
                classId == ClassIds.Get(typeof(DevMatter)) ||
                classId == ClassIds.Get(typeof(ClientMatter));
        }

        /// <summary>
        /// 根据事务id检查此事务是否具有阅读限制
        /// </summary>
        /// <param name="matterId">事务id</param>
        /// <param name="context">上下文件</param>
        /// <returns>是否具有阅读限制</returns>
        public static bool IsRestricted(int matterId, Context context)
        {
            // A new storage reference is opened before the DAMatter query and closed after it when
            // the query succeeds.
            DbStorageRef dbReader = context.Storage.NewReference();
            try
            {
                dbReader.Open(true);
                var da = new DAMatter(context.Storage);
                var isRestricted = da.IsRestricted(matterId);

                dbReader.Close();

                return isRestricted;
            }
            catch (Exception)
            {
                // Any exception is reported as restricted, so a failed lookup gives the same
                // answer as a restricted matter.
                return true;
            }


        }

        public static bool IsIndexRestricted(int matterId, Context context)
        {
            // Delegates to IsRestricted, so both give the same answer for the same matter,
            // including true on any exception.
            return IsRestricted(matterId, context);
        }

        public static string GetMatterCourtNumber(Matter matter)
        {
            // A court number is returned only when the type is one of those in
            // IsMatterTypeWithCourtNumber and the type metadata object implements
            // ICourtNumberMetaData; every other case yields string.Empty.
            if (IsMatterTypeWithCourtNumber(matter))
            {
                if (matter.MatterTypeMetaData != null &&
                    matter.MatterTypeMetaData.MetaDataObject != null &&
                    matter.MatterTypeMetaData.MetaDataObject is ICourtNumberMetaData)
                {
                    // CourtNumber is returned as it is, so a null stored there reaches the caller
                    // as null.
                    return (matter.MatterTypeMetaData.MetaDataObject as ICourtNumberMetaData).CourtNumber;
                }

                return string.Empty;
            }

            return string.Empty;
        }
    }
}
