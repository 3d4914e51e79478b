/*
 * Builds the set of filters offered for the client list: person type, tax group, confidential
 * person, having no matter, and client classifications. Each filter is told which table or alias
 * and which column it tests, matching the aliases used by the client collection's queries. When
 * loadItems is false, the filters are still added but the lists filled here stay empty. The
 * confidential filter is added only when the user has the matching permission.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using Localization = OBVATO.Core.CoreStrings;

namespace OBVATO.Core.DataObjects
{
	public class IndexedClientFilters : FilterCollection
	{
		public IndexedClientFilters(Context context) : base(context)
		{
		}

		/// <summary>
		/// All filters are added first, and then base.Initialize runs with the same loadItems flag.
		/// </summary>
		public override void Initialize(bool loadItems = true)
		{
			var ActorTypeFilter = BTFilter.CreateEnumFilter<ActorType>(Localization.ActorTypeFilterNane, IndexedDataEntity.Actor, IndexedActorAttributes.Type, false, Context, loadItems);
			// AsAlias and TableAlias aim the filter at the client person join rather than at the
			// plain person table.
			ActorTypeFilter.AsAlias = IndexedClientAttributes.ActorType;
			ActorTypeFilter.TableAlias = "client_actor";
			Add(ActorTypeFilter);

			var taxFilter = new IntArrayINFilter("Taxes", "tax", IndexedDataEntity.Client, IndexedClientAttributes.TaxId, true);
			if (loadItems)
			{
				// Tax choices are read from the tax-group classification system, and only when
				// items are being loaded.
				PopulateSystemClassDefFilter(taxFilter, ClassificationSystemIds.TaxGroupTypes, Context, false);
			}
			Add(taxFilter);

			var isRestrictedFilter = CreateIsRestrictedFilter(loadItems);
			if (isRestrictedFilter != null) Add(isRestrictedFilter);

			var noMatterFilter = CreateNoMatterFilter(loadItems);
			if (noMatterFilter != null) Add(noMatterFilter);

			AddClassificationsFilter(new [] { ClassIds.Get(typeof(ClientBO)) }, IndexedDataEntity.Client, IndexedClientAttributes.ClassificationItemIds, IndexedClientAttributes.ClassificationDefIds, loadItems);

			base.Initialize(loadItems);
		}

		
		private BooleanArrayINFilter CreateIsRestrictedFilter(bool loadItems = true)
		{
			// Returns null, so Initialize adds nothing, when the user lacks read access to the
			// restricted-person feature.
			if (!Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.SeeRestrictedPerson, BTFeaturePermission.Actions.Read, Context))
				return null;

			var filter = new BooleanArrayINFilter(Localization.TxtConfidentialActor, "isrestricted", IndexedDataEntity.Actor, IndexedActorAttributes.IsRestricted);
			filter.AsAlias = IndexedClientAttributes.ActorIsRestricted;
			filter.TableAlias = "client_actor";

			if (loadItems)
			{
				// Item ids 0 and 1 carry the Yes and No labels.
				filter.Add(new FilterItem(0, Localization.TxtYes, false));
				filter.Add(new FilterItem(1, Localization.TxtNo, false));
			}

			return filter;
		}

		private BooleanArrayINFilter CreateNoMatterFilter(bool loadItems = true)
		{
			// This filter has no table column. Its value is the expression built by the data
			// access object's existing-matter query.
			var query = Context.Storage.CreateQueryBuilder();
			var dacollection = new DAIndexedClient(Context.Storage);

			dacollection.BuildHasExistingMatterQuery(query, null);

			var filter = new BooleanArrayINFilter(Localization.TxtNoMatter, "noMatterFilter", null, IndexedClientAttributes.NoMatter);
			// All trailing semicolons are trimmed so the query text can sit inside a larger
			// statement as an expression.
			filter.AttributeLitteral = new Litteral(query.CommandText.TrimEnd(new char[]{';'}));
			// The expression's result is named after the no-matter attribute column, so the filter
			// can refer to it.
			filter.AttributeLitteralAlias = dacollection.ColumnName(IndexedClientAttributes.NoMatter);

			if (loadItems)
			{
				filter.Add(new FilterItem(0, Localization.TxtYes, false));
				filter.Add(new FilterItem(1, Localization.TxtNo, false));
			}

			return filter;
		}
	}
}
