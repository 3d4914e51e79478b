/*
 * Builds the set of filters for the supplier list: person type on the supplier person alias, an
 * optional confidential-person filter and supplier classifications. Base initialization then runs
 * with the same loadItems flag.
 */
using System;
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using Localization = OBVATO.Core.CoreStrings;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
	public class IndexedSupplierFilters : FilterCollection
	{
		public IndexedSupplierFilters(Context context) : base(context)
		{
		}

		public override void Initialize(bool loadItems = true)
		{
			// The type filter reads the person type column, and AsAlias and TableAlias then aim it
			// at the supplier person join.
			var ActorTypeFilter = BTFilter.CreateEnumFilter<ActorType>(Localization.ActorTypeFilterNane, IndexedDataEntity.Actor, IndexedActorAttributes.Type, false, Context, loadItems);
			ActorTypeFilter.AsAlias = IndexedSupplierAttributes.ActorType;
			ActorTypeFilter.TableAlias = "supplier_actor";
			Add(ActorTypeFilter);

			var isRestrictedFilter = CreateIsRestrictedFilter(loadItems);
			if (isRestrictedFilter != null) Add(isRestrictedFilter);

			AddClassificationsFilter(new [] { ClassIds.Get(typeof(SupplierBO)) }, IndexedDataEntity.Supplier, IndexedSupplierAttributes.ClassificationItemIds, IndexedSupplierAttributes.ClassificationDefIds, loadItems);

			base.Initialize(loadItems);
		}

		
		private BooleanArrayINFilter CreateIsRestrictedFilter(bool loadItems = true)
		{
			// The filter is offered only with read rights on the confidential-person security id;
			// otherwise null is returned and Initialize skips it.
			if (!Singleton<PermissionManager>.Instance.HasAccess((int)SecuritySystemIds.ConfidentialActor, (int)AccessRights.Read, Context))
				return null;

			var filter = new BooleanArrayINFilter(Localization.TxtConfidentialActor, "isrestricted", IndexedDataEntity.Actor, IndexedActorAttributes.IsRestricted);
			filter.AsAlias = IndexedSupplierAttributes.ActorIsRestricted;
			// This alias must match the supplier collection's person alias so the filter tests the
			// joined supplier person.
			filter.TableAlias = "supplier_actor";

			if (loadItems)
			{
				// Item ids 0 and 1 are labelled Yes and No, and they are added only when loadItems
				// is true.
				filter.Add(new FilterItem(0, Localization.TxtYes, false));
				filter.Add(new FilterItem(1, Localization.TxtNo, false));
			}

			return filter;
		}
	}
}
