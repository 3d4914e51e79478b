/*
 * Supplier-side list of indexed sub-ledger transactions. The constructor gives matter-scoped use
 * its own tag, and the preset criteria come from the same helper as the client view but with the
 * supplier flag set. Which columns appear depends on how many matters are in scope, and a
 * permission check decides whether the totals footer is shown. Sending to a report collects either
 * the selected rows or every row and picks one of two report builders from the command parameter.
 * It then sets a subtitle describing that selection or the active filter before showing the
 * report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.Reporting;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Builder;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.UI
{
	public class IndexedSubLedgerTransactionSupplierView : IndexedSubLedgerTransactionCollectionView
	{
		public IndexedSubLedgerTransactionSupplierView(
			ICriteria preCriteria, int[] matterIds, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
			: base(preCriteria, matterIds, context, containerManager, closeOnSelect)
		{
			this.ModelUniqueTag = "IndexedSubLedgerTransactionSupplierView";
			if (matterIds != null && matterIds.Length > 0)
			{
				this.ModelUniqueTag = "Matter" + this.ModelUniqueTag;
			}
		}

		protected override void InitializePresetCriteria()
		{
			PresetCriteria = BTSubLedgerTransaction.GetIndexedSubLedgerTransactionAdditionalCriteria(Context, m_MatterIds, true);
		}

		#region UI

		protected override void BuildColumnDefinitions()
		{
			// Exactly one matter checks permission -1347, while null, empty or several matters
			// check -1346. The result switches the footer row, with its three amount totals, on or
			// off.
			var permisionID = m_MatterIds != null && m_MatterIds.Length == 1 
				? -1347
				: -1346;
			IsFooterVisible = PermissionManager.Instance.HasAccess(permisionID, (int)JCEnumOperation.Access, Context);
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtId, "Data.Id")
															{ IsReadOnly = true, IsSortable = true });

			// Bureau, matter and supplier columns are added only when matters are unscoped (null)
			// or more than one. With exactly one matter, or an empty array (Length 0), these
			// columns are skipped.
			if (m_MatterIds == null || m_MatterIds.Length > 1)
			{
				// The bureau column appears only when the context spans several bureaus.
				if (BTInfoBureau.IsMultiBureau(Context))
				{
					ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.BureauTitle, "Data.InfoBureauIdentifiant")
						{ IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".InfoBureauIdentifiant" });
				}

				ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtMatter, "Data.MatterNumber")
																{ IsReadOnly = true, IsSortable = true, Width = 100, UniqueTag = ModelUniqueTag + ".MatterNumber" });
				ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtSupplier, "Data.ActorName")
																{ IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".ActorName" });
			}
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtDate, "Data.Date")
															{ IsReadOnly = true, IsSortable = true, Width = 100, UniqueTag = ModelUniqueTag + ".Date", Converter = new JCDateConverter() });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtNumber, "Data.Number")
															{ IsReadOnly = true, IsSortable = true, Width = 100, UniqueTag = ModelUniqueTag + ".Number" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtReference, "Data.Reference")
															{ IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Reference" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtTypeGeneral, "Data.Type")
															{ IsReadOnly = true, IsSortable = true, Converter = new JCEnumConverter(), UniqueTag = ModelUniqueTag + ".Type" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtColPaymentMode, "Data.PaymentMode")
															{ IsReadOnly = true, IsSortable = true, Converter = new JCEnumConverter(), UniqueTag = ModelUniqueTag + ".PaymentMode" });
			// The three amount columns bind their footers to sums on the aggregate object and
			// format both cells and footers with two decimals, right-aligned.
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.FacturationClientTitle, "Data.Billing")
			{
				IsReadOnly = true,
				IsSortable = true,
				StringFormat = "N2",
				HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
				FooterBindingName = "IndexedSubLedgerTransactionAggregate.SumBillable",
				FooterStringFormat = "N2",
				UniqueTag = ModelUniqueTag + ".Billing"
			});
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtColPayment, "Data.Cashing")
			{
				IsReadOnly = true,
				IsSortable = true,
				StringFormat = "N2",
				HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
				FooterBindingName = "IndexedSubLedgerTransactionAggregate.SumCashing",
				FooterStringFormat = "N2",
				UniqueTag = ModelUniqueTag + ".Cashing"
			});
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtColBalance, "Data.Balance")
			{
				IsReadOnly = true,
				IsSortable = true,
				StringFormat = "N2",
				HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
				FooterBindingName = "IndexedSubLedgerTransactionAggregate.SumBalance",
				FooterStringFormat = "N2",
				UniqueTag = ModelUniqueTag + ".Balance"
			});
		}

		#endregion

		#region Methods

		protected override void ExecuteSendToReportCommand(object parameter)
		{
			IEnumerable<int> ids = null;
			// With any row selected, only the selected ids go into the report; with no selection,
			// the ids come from GetAllIds.
			if (SelectedItems.Any())
			{
				ids = GetSelectedIds();
			}
			else
			{
				ids = GetAllIds();
			}

			IReportBuilder reportBuilder;
			// Only a boxed int equal to 235 selects the accounting report. Any other parameter,
			// including null or a non-int, gets the journal detail report.
			if (parameter is int && parameter.CastTo<int>() == 235)
			{
				reportBuilder = new APAcountingReport(Context, ids);
			}
			else
			{
				reportBuilder = new APJournalDetailReport(Context, ids);
			}

			// The subtitle is built while the UI culture matches the report's language code, so
			// the localized texts it uses are in the report's language.
			using (Utilities.OverrideCurrentUICulture tempCulture =
				new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Context, reportBuilder.LanguageCode)))
			{
				if (SelectedItems.Any())
				{
					reportBuilder.SubTitle = ModelStrings.TxtFilterSelectedActivity;
				}
				else
				{
					reportBuilder.SubTitle =
						Reporting.UI.JCReportingHelper.GetFilterSubTitle(ShowFilterActive, Filter, ReCreateFilters(Context));
				}
			}

			JCBusinessReportingHelper.ShowReport(reportBuilder);
		}

		#endregion
	}
}
