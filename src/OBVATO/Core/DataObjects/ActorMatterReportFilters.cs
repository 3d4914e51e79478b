/*
 * Builds the filter set for the actor–matter report. It adds a relation-type filter and then a
 * classifications filter limited to three class ids, and only after both runs the base
 * collection's initialization. When loadItems is false, the relation-type filter is still added
 * but has no choices.
 */
using OBVATO.Classes;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataObjects
{
	public class ActorMatterReportFilters : FilterCollection
	{
		public ActorMatterReportFilters(Context context)
			: base(context)
		{
		}

		public override void Initialize(bool loadItems = true)
		{
			// Filters are added in this order: first relation types, then classifications, then
			// the base initialization.
			AddRelationTypeFilter(loadItems);

			AddClassificationsFilter(new[] { ClassIds.Get(typeof(Intervenor)), ClassIds.Get(typeof(IntervenorRelation)), ClassIds.Get(typeof(Colleague)) },
				null, ActorMatterReportAttributes.RelationsClassItemIds, ActorMatterReportAttributes.RelationsClassDefIds, loadItems);

			// The base initialization runs last, so it sees both report filters already in the
			// collection.
			base.Initialize(loadItems);
		}

		private void AddRelationTypeFilter(bool loadItems)
		{
			// The filter is bound to the RelationsType attribute, which report items expose as an
			// int array.
			var relationTypeFilter = new IntArrayOVERLAPFilter(CoreStrings.IntervenorTypes, "relationtypes", null, ActorMatterReportAttributes.RelationsType);

			if (loadItems)
			{
				// Each choice pairs the integer value of a StandardClassTypes member with its
				// display string, giving eleven choices in the order shown.
				relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.Intervenor, CoreStrings.IntervenorClassTypeName));
				relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.IntervenorRelation, CoreStrings.IntervenorRelationClassTypeName));
				relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.Employee, CoreStrings.EmployeeClassTypeName));
				relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.Colleague, CoreStrings.ColleagueClassTypeName));
				relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.CorporationInfo, CoreStrings.CorporationInfoClassTypeName));
				relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.Administrator, CoreStrings.AdministratorClassTypeName));
				relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.Director, CoreStrings.DirectorClassTypeName));
				relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.Shareholder, CoreStrings.ShareholderClassTypeName));
				relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.Accountant, CoreStrings.AccountantClassTypeName));
				relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.AccountantFirmRelation, CoreStrings.AccountantFirmRelationTypeName));
				relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.Incorporator, CoreStrings.IncorporatorClassTypeName));
			}

			Add(relationTypeFilter);
		}
	}
}
