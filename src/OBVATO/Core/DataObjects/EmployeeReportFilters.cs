/*
 * Builds the filters of the employee report: bureau, confidential actor and profile. The bureau
 * filter exists only when the context has several bureaux. The confidential filter exists only
 * when the user has read access to the related feature. Either may therefore be missing, both from
 * the list and from CreateFilter, which returns null for their keys in those cases. Initialize
 * adds every available filter before the base initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class EmployeeReportFilters : FilterCollection
    {
        public const string c_InfoBureauKey = "infobureau";
        public const string c_RestrictedKey = "restricted";
        public const string c_RoleKey = "role";

        private static int[] m_ObjectClassIds = new[] { Classes.ClassIds.Get(typeof(Employee)) };

        public EmployeeReportFilters(Context context) : base(context) { }

        public override void Initialize(bool loadItems = true)
        {
            var filters = GetDefaultFilters(loadItems);
            if (filters != null && filters.Any())
            {
                AddRange(filters);
            }

            base.Initialize(loadItems);
        }

        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                case c_InfoBureauKey:
                    return CreateInfoBureauFilter(loadItems);
                case c_RestrictedKey:
                    return CreateIsRestrictedFilter(loadItems);
                case c_RoleKey:
                    return CreateRoleFilter(loadItems);
            }

            return base.CreateFilter(key, loadItems);
        }

        /// <summary>
        /// AddIfNotNull leaves out the bureau and confidential filters when their builders return
        /// null, so the list holds between one and three filters.
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var filters = new List<IFilter>();

            filters.AddIfNotNull(CreateInfoBureauFilter(loadItems));
            filters.AddIfNotNull(CreateIsRestrictedFilter(loadItems));
            filters.AddIfNotNull(CreateRoleFilter(loadItems));

            return filters;
        }

        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }

        /// <summary>
        /// With a single bureau there is nothing to choose, so no filter is returned.
        /// </summary>
        private IFilter CreateInfoBureauFilter(bool loadItems = true)
        {
            if (!BTInfoBureau.IsMultiBureau(Context))
            {
                return null;
            }

            var filter = new IntArrayINFilter(CoreStrings.BureauTitle, c_InfoBureauKey, BusinessEntity.Employee, EmployeeAttributes.InfoBureauId)
            {
                AsAlias = EmployeeReportAttributes.InfoBureauId
            };

            if (loadItems)
            {
                var bureaux = new InfoBureauCollection(Context);
                // Only the id and identifier are queried, since those are all a choice needs: the
                // bureau id as value and its identifier as label.
                bureaux.Query(new Enum[] { StandardAttributes.Id, InfoBureauAttributes.Identifiant });
                foreach (var bureau in bureaux)
                {
                    filter.Add(new FilterItem(bureau.Id, bureau.Identifiant));
                }
            }

            return filter;
        }

        /// <summary>
        /// Returns null unless the permission manager grants Read on feature -1106 for this
        /// context.
        /// </summary>
        private IFilter CreateIsRestrictedFilter(bool loadItems = true)
        {
            if (!Singleton<Core.BusinessTools.PermissionManager>.Instance.HasAccess(-1106, BTFeaturePermission.Actions.Read, Context))
            {
                return null;
            }

            // Reads IsRestricted from the indexed actor data. The value 0 is labelled yes and 1
            // no.
            BooleanArrayINFilter filter = new BooleanArrayINFilter(CoreStrings.TxtConfidentialActor, c_RestrictedKey, IndexedDataEntity.Actor, IndexedActorAttributes.IsRestricted)
            {
                AsAlias = EmployeeReportAttributes.ActorIsRestricted
            };

            if (loadItems)
            {
                filter.Add(new FilterItem(0, CoreStrings.TxtYes));
                filter.Add(new FilterItem(1, CoreStrings.TxtNo));
            }

            return filter;
        }

        /// <summary>
        /// Matches employees by their login's role links. The empty choice (-1) is added even when
        /// loadItems is false.
        /// </summary>
        private IFilter CreateRoleFilter(bool loadItems = true)
        {
            UserLoginRoleFilter filter = new UserLoginRoleFilter(
                CoreStrings.TxtProfiles,
                c_RoleKey,
                CoreLoginEntity.RoleLink,
                RoleLinkAttributes.UserLoginId)
            {
                AsAlias = EmployeeReportAttributes.UserLoginRolesIds
            };
            filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));

            if (loadItems)
            {
                RoleCollection roles = new RoleCollection(Context);
                roles.Load();

                foreach (Role role in roles)
                {
                    // A role with no name gives a choice with a null label instead of throwing.
                    filter.Add(new FilterItem(role.Id, role.Name?.Value));
                }
            }

            return filter;
        }
    }
}
