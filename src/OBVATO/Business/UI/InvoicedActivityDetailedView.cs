/*
 * Sets up the detailed form of the invoiced-activity report view: the grid columns, the filter set
 * and the default sort, all over rows of RpInvoicedActivityDetailedModel. The base view gets the
 * collection, date range, container manager and report id. The overrides here fill its
 * ColumnDefinitions and CustomFilters lists, then add a sort once the collection view exists. Two
 * parts depend on context. The bureau column and bureau filter appear only when the context has
 * several bureaus, and the invoicable and invoiced filters appear only for one report system id.
 */
using System.Collections;

using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Reporting;
using OBVATO.Reporting.Model;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Each override relies on members inherited from InvoicedActivityBaseView, such as Context,
	/// ReportSystemId, ModelUniqueTag, ColumnDefinitions, CustomFilters and CollectionView.
	/// </summary>
	public class InvoicedActivityDetailedView : InvoicedActivityBaseView
	{
		public InvoicedActivityDetailedView(IList collection, DateRange reportRange, JCContainerManager containerManager, int reportId)
			: base(collection, reportRange, containerManager, reportId)
		{
			// Every column UniqueTag below is built from this value. For example, the matter
			// column gets "InvoicedActivityDetailedView.MatterNumber".
			ModelUniqueTag = nameof(InvoicedActivityDetailedView);
		}

		public override InvoicedActivityMainModel.InvoicedActivityViewType View => InvoicedActivityMainModel.InvoicedActivityViewType.Detailed;

		public override void AddViewColumns()
		{
			// This icon column binds to ActivityId, the same property as the number column after
			// it, but its converter turns each id into an icon. Its UniqueTag ends in ".Code"
			// rather than the property name, so the two columns that share ActivityId still get
			// different tags.
			ColumnDefinitions.Add(new JCIconColumnDefinition(BUIStrings.ActivityCodeMappingType, nameof(RpInvoicedActivityDetailedModel.ActivityId), new JCInvoicedActivityIconConverter(Context)) { IsReadOnly = true, UniqueTag = ModelUniqueTag + ".Code" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActivityNumber, nameof(RpInvoicedActivityDetailedModel.ActivityId)) { IsReadOnly = true, IsSortable = true, NameFunc = () => UIStrings.ActivityNumber, UniqueTag = ModelUniqueTag + "." + nameof(RpInvoicedActivityDetailedModel.ActivityId) });
			ColumnDefinitions.Add(new JCDateColumnDefinition(UIStrings.ActivityDate, nameof(RpInvoicedActivityDetailedModel.ActivityStartDate), Context) { IsReadOnly = true, IsSortable = true, NameFunc = () => UIStrings.ActivityDate, UniqueTag = ModelUniqueTag + "." + nameof(RpInvoicedActivityDetailedModel.ActivityStartDate) });

			// The bureau column goes between the date and matter columns only in multi-bureau
			// contexts, so the column order differs between single-bureau and multi-bureau setups.
			if (BTInfoBureau.IsMultiBureau(Context))
			{
				ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.BureauTitle, nameof(RpInvoicedActivityDetailedModel.InfoBureauIdentifiant)) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + "." + nameof(RpInvoicedActivityDetailedModel.InfoBureauIdentifiant) });
			}

			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtMatter, nameof(RpInvoicedActivityDetailedModel.MatterNumber), true) { IsReadOnly = true, IsSortable = true, NameFunc = () => UIStrings.TxtMatter, UniqueTag = ModelUniqueTag + "." + nameof(RpInvoicedActivityDetailedModel.MatterNumber) });
			ColumnDefinitions.Add(new JCDateColumnDefinition(BUIStrings.ActivityFacturedAt, nameof(RpInvoicedActivityDetailedModel.InvoiceActivityStartDate), Context) { IsReadOnly = true, IsSortable = true, NameFunc = () => BUIStrings.ActivityFacturedAt, UniqueTag = ModelUniqueTag + "." + nameof(RpInvoicedActivityDetailedModel.InvoiceActivityStartDate) });
			ColumnDefinitions.Add(new JCDateColumnDefinition(UIStrings.TECDate, nameof(RpInvoicedActivityDetailedModel.TECActivityDate), Context) { IsReadOnly = true, IsSortable = true, NameFunc = () => UIStrings.TECDate, UniqueTag = ModelUniqueTag + "." + nameof(RpInvoicedActivityDetailedModel.TECActivityDate) });
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ActivityTimeFeeCode, nameof(RpInvoicedActivityDetailedModel.FeeCode)) { IsReadOnly = true, IsSortable = true, NameFunc = () => BUIStrings.ActivityTimeFeeCode, UniqueTag = ModelUniqueTag + "." + nameof(RpInvoicedActivityDetailedModel.FeeCode) });
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(BUIStrings.ActivityTimeFee, nameof(RpInvoicedActivityDetailedModel.FeeRate)) { IsReadOnly = true, IsSortable = true, NameFunc = () => BUIStrings.ActivityTimeFee, UniqueTag = ModelUniqueTag + "." + nameof(RpInvoicedActivityDetailedModel.FeeRate) });
			// The definition text takes its colour from the row's Color property through
			// JCColorToBrushConverter. Color is bound by a name string, so renaming that property
			// is not caught at compile time.
			ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.Definitions, nameof(RpInvoicedActivityDetailedModel.ActivityCode)) { IsReadOnly = true, IsSortable = true, NameFunc = () => CoreStrings.Definitions, ForegroundBindingName = "Color", ForegroundConverter = new JCColorToBrushConverter(), UniqueTag = ModelUniqueTag + "." + nameof(RpInvoicedActivityDetailedModel.ActivityCode) });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActivityDescription, nameof(RpInvoicedActivityDetailedModel.ActivityDescription)) { IsReadOnly = true, IsSortable = true, NameFunc = () => UIStrings.ActivityDescription, UniqueTag = ModelUniqueTag + "." + nameof(RpInvoicedActivityDetailedModel.ActivityDescription) });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtClient, nameof(RpInvoicedActivityDetailedModel.ClientName), true) { IsReadOnly = true, IsSortable = true, NameFunc = () => UIStrings.TxtClient, UniqueTag = ModelUniqueTag + "." + nameof(RpInvoicedActivityDetailedModel.ClientName) });
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterDescriptionFull, nameof(RpInvoicedActivityDetailedModel.MatterDescription)) { IsReadOnly = true, IsSortable = true, NameFunc = () => BUIStrings.MatterDescriptionFull, UniqueTag = ModelUniqueTag + "." + nameof(RpInvoicedActivityDetailedModel.MatterDescription) });
		}

		public override void InitViewFilters()
		{
			// This runs first, so the filters added below come after whatever it sets up for the
			// model type, in the order written.
			InitializeCustomFilters(typeof(RpInvoicedActivityDetailedModel));
			if (BTInfoBureau.IsMultiBureau(Context))
			{
				// The first delegate gives the value each row is filtered on, here the numeric
				// InfoBureauId. The second gives the text shown for that value, here
				// InfoBureauIdentifiant.
				CustomFilters.Add(new JCDelegateFilter(CoreStrings.BureauTitle, x => ((RpInvoicedActivityDetailedModel)x).InfoBureauId, (x, y) => ((RpInvoicedActivityDetailedModel)x).InfoBureauIdentifiant));
			}
			CustomFilters.Add(new JCPropertyFilter { Property = typeof(RpInvoicedActivityDetailedModel).GetProperty(nameof(RpInvoicedActivityDetailedModel.EmployeName)), NameFunc = () => UIStrings.Employee });
			CustomFilters.Add(new JCDelegateFilter(UIStrings.TxtTypeGeneral, (x) => ((RpInvoicedActivityDetailedModel)x).MatterTypeId, (item, value) => ((RpInvoicedActivityDetailedModel)item).MatterType) { NameFunc = () => UIStrings.TxtTypeGeneral });
			CustomFilters.Add(new JCPropertyFilter { Property = typeof(RpInvoicedActivityDetailedModel).GetProperty(nameof(RpInvoicedActivityDetailedModel.ERDName)), NameFunc = () => CoreStrings.MatterRoleMatterResponsible });
			CustomFilters.Add(new JCPropertyFilter { Property = typeof(RpInvoicedActivityDetailedModel).GetProperty(nameof(RpInvoicedActivityDetailedModel.ERCName)), NameFunc = () => CoreStrings.MatterRoleClientResponsible });
			// Name is set to fixed text here instead of NameFunc, so this filter's label does not
			// come from the string resources like most of the others.
			CustomFilters.Add(new JCPropertyFilter { Name = "Code", Property = typeof(RpInvoicedActivityDetailedModel).GetProperty(nameof(RpInvoicedActivityDetailedModel.ActivityCode)) });
			CustomFilters.Add(new JCPropertyFilter { Property = typeof(RpInvoicedActivityDetailedModel).GetProperty(nameof(RpInvoicedActivityDetailedModel.PriceMode)), NameFunc = () => CoreStrings.Tarification });
			// The boolean is turned into the string "true" or "false" because the display delegate
			// compares the value as text. A row with IsOutlay set is labelled ActivityOutlay, and
			// every other row is labelled ActivityFee.
			CustomFilters.Add(new JCDelegateFilter(CoreStrings.ActivityOutlayOrFee, x => ((RpInvoicedActivityDetailedModel)x).IsOutlay ? "true" : "false", (item, value) => value == "true" ? CoreStrings.ActivityOutlay : CoreStrings.ActivityFee) { NameFunc = () => CoreStrings.ActivityOutlayOrFee });
			CustomFilters.Add(new JCDelegateFilter(CoreStrings.ActivityJudiciaryOrExtrajudiciary, x => ((RpInvoicedActivityDetailedModel)x).IsJudicial ? "true" : "false", (item, value) => value == "true" ? CoreStrings.ActivityJudiciary : CoreStrings.ActivityExtrajudiciary) { NameFunc = () => CoreStrings.ActivityJudiciaryOrExtrajudiciary });
			// The invoicable and invoiced yes/no filters are added only when ReportSystemId is
			// 239. For any other report that uses this view, they are left out.
			if (ReportSystemId == 239)
			{
				CustomFilters.Add(new JCDelegateFilter(CoreStrings.ActivityInvoicable, x => ((RpInvoicedActivityDetailedModel)x).IsFacturable ? "true" : "false", (item, value) => value == "true" ? CoreStrings.TxtYes : CoreStrings.TxtNo) { NameFunc = () => CoreStrings.ActivityInvoicable });
				CustomFilters.Add(new JCDelegateFilter(CoreStrings.ActivityInvoiced, x => ((RpInvoicedActivityDetailedModel)x).IsInvoiced ? "true" : "false", (item, value) => value == "true" ? CoreStrings.TxtYes : CoreStrings.TxtNo) { NameFunc = () => CoreStrings.ActivityInvoiced });
			}
			// The taxes filter is always added last and, like the code filter, uses the fixed Name
			// text rather than a NameFunc.
			CustomFilters.Add(new JCPropertyFilter { Name = "Taxes", Property = typeof(RpInvoicedActivityDetailedModel).GetProperty(nameof(RpInvoicedActivityDetailedModel.TaxGroup)) });
		}

		public override void AttachCollection()
		{
			// CollectionView is read only after the base has attached the collection. The default
			// sort is skipped if CollectionView is still null at that point.
			base.AttachCollection();
			if (CollectionView != null)
			{
				// Rows default to ascending matter number. The description is appended rather than
				// replacing the list, so any sort already present keeps priority over it.
				CollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription(nameof(RpInvoicedActivityDetailedModel.MatterNumber), System.ComponentModel.ListSortDirection.Ascending));
			}
		}
	}
}
