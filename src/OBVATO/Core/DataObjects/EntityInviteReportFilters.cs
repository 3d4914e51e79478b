/*
 * Builds the filters for the entity-invite report. It has three fixed filters: relation type,
 * invitation start/end date range, and invitation status. After them come one classification
 * filter per classification tied to the Intervenor and IntervenorRelation classes. Initialize adds
 * every filter from GetAllFilters as a default, then calls the base initialization. CreateFilter
 * resolves keys in three ways: by fixed key, by the classification prefix, and otherwise by
 * falling back to the base. SyncFilters runs BTEntityInvite's sync before the base sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class EntityInviteReportFilters : FilterCollection
    {
        public const string c_RelationTypeKey = "relation_type";
        public const string c_StartEndTimeKey = "start_end_time";
        public const string c_InvitationStatusKey = "invitation_status";
        public const string c_EntityInviteFilterGroup = "entity_invite";
        /// <summary>
        /// Holds the class ids of Intervenor and IntervenorRelation. The array is filled once in
        /// the static constructor and shared by every instance for classification lookups.
        /// </summary>
        private static int[] m_ObjectClassIds;

        static EntityInviteReportFilters()
        {
            // The static constructor runs once before the type is first used, so ClassIds.Get is
            // called just twice for the whole type.
            m_ObjectClassIds = new int[]
            {
                ClassIds.Get(typeof(Intervenor)),
                ClassIds.Get(typeof(IntervenorRelation))
            };
        }

        #region public filters props

        public EntityInviteReportFilters(Context context)
            : base(context)
        {
        }

        #endregion

        #region overrides

        public override void Initialize(bool loadItems = true)
        {
            IEnumerable<IFilter> defaultFilters = GetDefaultFilters(loadItems);
            // GetDefaultFilters returns GetAllFilters, so every filter, including each
            // classification filter, becomes a default.
            if (defaultFilters != null && defaultFilters.Any())
            {
                AddRange(defaultFilters);
            }
            base.Initialize(loadItems);
        }

        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                case c_RelationTypeKey:
                    return CreateRelationTypeFilter(loadItems);
                case c_StartEndTimeKey:
                    return CreateStartEndTimeFilter();
                case c_InvitationStatusKey:
                    return CreateInvitationStatusFilter(loadItems);
                default:
                    // Any other key that starts with the inherited classification prefix gets its
                    // own classification filter. A key that matches neither a case nor the prefix
                    // breaks out of the switch and reaches the base.
                    if (key.StartsWith(c_ClassificationFilterPrefix))
                    {
                        return CreateClassificationFilter(key, loadItems);
                    }
                    break;
            }
            return base.CreateFilter(key, loadItems);
        }

        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            List<IFilter> result = new List<IFilter>();

            // AddIfNotNull skips a null filter, so a factory that returns null drops that filter
            // instead of adding an empty slot.
            result.AddIfNotNull(CreateRelationTypeFilter(loadItems));
            result.AddIfNotNull(CreateStartEndTimeFilter());
            // This call uses the method's default loadItems of true, so status items are filled
            // whatever loadItems was passed here.
            result.AddIfNotNull(CreateInvitationStatusFilter());
            IEnumerable<ClassificationFilter> classificationFilters = GetAllClassificationsFilter(loadItems);
            if (classificationFilters != null && classificationFilters.Any())
            {
                // Classification filters are appended after the three fixed filters. A null or
                // empty result adds nothing.
                result.AddRange(classificationFilters);
            }

            return result;
        }

        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }

        public override void SyncFilters(Context context, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            BTEntityInvite.SyncFilters(context, this, searchWords, additionalCriteria, syncWithSearchWordsOnly);
            base.SyncFilters(context, searchWords, additionalCriteria, syncWithSearchWordsOnly);
        }

        #endregion

        #region private method

        private IntArrayOVERLAPFilter CreateRelationTypeFilter(bool loadItems = true)
        {
            var result = new IntArrayOVERLAPFilter(
            CoreStrings.ActorTypeFilterNane, "relationtypes", IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationTypes)
            {
                AsAlias = EntityInviteReportAttributes.RelationsType,
                GroupKey = EntityInviteReportFilters.c_EntityInviteFilterGroup,
                GroupName = CoreStrings.EntityInviteFilterGroup
            };

            // The relation-type items are added in display order, with ids 2 and 3 first, then 0,
            // 1 and 4 through 10. Each id is the value matched against
            // IndexedMatterActorAttributes.RelationTypes.
            if (loadItems)
            {
                result.Add(new FilterItem(2, CoreStrings.IntervenorClassTypeName));
                result.Add(new FilterItem(3, CoreStrings.IntervenorRelationClassTypeName));
                result.Add(new FilterItem(0, CoreStrings.EmployeeClassTypeName));
                result.Add(new FilterItem(1, CoreStrings.ColleagueClassTypeName));
                result.Add(new FilterItem(4, CoreStrings.CorporationInfoClassTypeName));
                result.Add(new FilterItem(5, CoreStrings.AdministratorClassTypeName));
                result.Add(new FilterItem(6, CoreStrings.DirectorClassTypeName));
                result.Add(new FilterItem(7, CoreStrings.ShareholderClassTypeName));
                result.Add(new FilterItem(8, CoreStrings.AccountantClassTypeName));
                result.Add(new FilterItem(9, CoreStrings.AccountantFirmRelationTypeName));
                result.Add(new FilterItem(10, CoreStrings.IncorporatorClassTypeName));
            }
            return result;
        }

        private IFilter CreateStartEndTimeFilter()
        {
            return new MultiDateRangeFilter(
                CoreStrings.EntityInviteDateRange, c_StartEndTimeKey, MatterEntity.EntityInvite, LifetimeAttributes.Start, LifetimeAttributes.End)
            {
                GroupKey = EntityInviteReportFilters.c_EntityInviteFilterGroup,
                GroupName = CoreStrings.EntityInviteFilterGroup
            };
        }

        private IFilter CreateInvitationStatusFilter(bool loadItems = true)
        {
            // EnumFilter is typed on EntityInviteStatus. AsAlias ties the filter to the report's
            // InvitationStatus column, while the constructor names the EntityInvite entity
            // attribute.
            EnumFilter<EntityInviteStatus> result = new EnumFilter<EntityInviteStatus>(
                CoreStrings.EntityInviteStatus, c_InvitationStatusKey, MatterEntity.EntityInvite, EntityInviteAttributes.InvitationStatus)
            {
                AsAlias = EntityInviteReportAttributes.InvitationStatus,
                GroupKey = EntityInviteReportFilters.c_EntityInviteFilterGroup,
                GroupName = CoreStrings.EntityInviteFilterGroup
            };

            if (loadItems)
            {
                // Adds one item per EntityInviteStatus value, using the value cast to int as the
                // id and its enum description as the label. New enum values therefore show up
                // automatically.
                foreach (var status in Enum.GetValues(typeof(EntityInviteStatus)))
                {
                    result.Add(new FilterItem((int)status, ((EntityInviteStatus)status).GetEnumDescription()));
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a single classification filter for a prefixed key. It uses the MatterActor
        /// relation class-item and class-def attributes, the report aliases and m_ObjectClassIds.
        /// The prefix is passed both as the key prefix and as the group key.
        /// </summary>
        public ClassificationFilter CreateClassificationFilter(string key, bool loadItems = true)
        {
            return CreateClassifFilter(key, IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationClassItemIds,
                IndexedMatterActorAttributes.RelationClassDefIds, Context, loadItems,
                EntityInviteReportAttributes.RelationsClassItemIds, EntityInviteReportAttributes.RelationsClassDefIds, null, true,
                m_ObjectClassIds, c_ClassificationFilterPrefix, c_ClassificationFilterPrefix);
        }

        /// <summary>
        /// Produces a classification filter for every classification of the stored class ids, using
        /// the same attributes and aliases as CreateClassificationFilter.
        /// </summary>
        public IEnumerable<ClassificationFilter> GetAllClassificationsFilter(bool loadItems = false)
        {
            return BTFilter.CreateAllClassificationFilters(m_ObjectClassIds, IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationClassItemIds,
                 IndexedMatterActorAttributes.RelationClassDefIds, Context, loadItems,
                 EntityInviteReportAttributes.RelationsClassItemIds, EntityInviteReportAttributes.RelationsClassDefIds, null, true);
        }

        #endregion
    }
}
