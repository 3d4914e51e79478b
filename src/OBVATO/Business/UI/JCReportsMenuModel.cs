/*
 * Builds the report menu for a finance area: a tile list filtered by feature permissions, plus a
 * general report template view. With no matter ids it shows the main finance tiles, and with one
 * supplier matter it shows supplier tiles. Otherwise it shows client tiles, skipping the financial
 * ones for a single matter without financials, and it adds corporate book tiles when the single
 * matter is a corporate book. Matter type checks are computed from the ids and cached in nullable
 * fields, except the corporate book check, which reloads the matter on each read.
 */
using System.Collections.Generic;
using OBVATO.Business.Model.Ledger;
using OBVATO.Business.UI.Model.Ledger;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using OBVATO.Business.UI.Control;

namespace OBVATO.Business.UI
{
	public class JCReportsMenuModel : JCStandardMenuView
	{
		private ReportTemplateCollectionView m_View = null;
		/// <summary>
		/// Null means not yet computed; IsMainFinance and IsForSupplier fill these fields on first
		/// read.
		/// </summary>
		private bool? m_IsMainFinance = null;
		private bool? m_IsForSupplier = null;
		private JCCorporationInfoModel m_CorpoInfoModel = null;
		/// <summary>
		/// Loaded only when exactly one matter id is given. It stays null for several ids, which
		/// the financial skip check treats as not skippable.
		/// </summary>
		private Matter m_MatterRef;
		private int[] m_MatterIds = null;

		public JCReportsMenuModel(int[] matterIds, Context context, ContainerModel container)
			: base(BUIStrings.ReportMenuTitle, new JCIcon("PrintPreviewIcon"), context, container)
		{
			m_MatterIds = matterIds;

			if (m_MatterIds != null && m_MatterIds.Length == 1)
			{
				m_MatterRef = MatterCreator.Instance.Create(m_MatterIds[0], Context);
			}
		}

		protected override System.Windows.FrameworkElement GetDefaultControl()
		{

			// Each tile below is added only when the matching feature id grants read access, and
			// both non-main branches end with the same template menu control bound to this model.
			if (IsMainFinance)
			{
				return GetMainFinanceDefaultControl();
			}
			else
			{
				if (IsForSupplier)
				{
					if (PermissionManager.Instance.HasAccess(-1327, BTFeaturePermission.Actions.Read, Context))
						TilesViewItems.Add(new JCMatterSubLedgerTransactionMenuItem(m_MatterIds, IsForSupplier, Context, ContainerManager));

					if (PermissionManager.Instance.HasAccess(-1355, BTFeaturePermission.Actions.Read, Context))
						TilesViewItems.Add(new ARAgingReportMenuModel(true, m_MatterIds, Context, ContainerManager));
				}
				else
				{
					// Example: one matter without financials gives true, which hides the
					// sub-ledger and client aging tiles. Several matter ids leave m_MatterRef
					// null, so nothing is skipped.
					bool isSkipFinancialReport = m_MatterRef != null && !BTMatter.IsMatterWithFinancial(m_MatterRef);

					if (!isSkipFinancialReport && PermissionManager.Instance.HasAccess(-1327, BTFeaturePermission.Actions.Read, Context))
						TilesViewItems.Add(new JCMatterSubLedgerTransactionMenuItem(m_MatterIds, IsForSupplier, Context, ContainerManager));

					if (PermissionManager.Instance.HasAccess(-1324, BTFeaturePermission.Actions.Read, Context))
						TilesViewItems.Add(new TECMenuModel(m_MatterIds, Context, ContainerManager));

					if (!isSkipFinancialReport && PermissionManager.Instance.HasAccess(-1354, BTFeaturePermission.Actions.Read, Context))
						TilesViewItems.Add(new ARAgingReportMenuModel(false, m_MatterIds, Context, ContainerManager));

					if (PermissionManager.Instance.HasAccess(-1502, BTFeaturePermission.Actions.Read, Context))
						TilesViewItems.Add(new ARInvoicedActivityReportMenuModel(m_MatterIds, Context, ContainerManager));

					if (PermissionManager.Instance.HasAccess(-1502, BTFeaturePermission.Actions.Read, Context))
						TilesViewItems.Add(new ARRecordedActivityReportMenuModel(m_MatterIds, Context, ContainerManager));
				}

				if (IsCorporateBook)
				{
					// These four tiles are added without permission checks and share
					// CorpoInfoModel, which can be null.
					TilesViewItems.Add(new JCMinuteBookMenuItem(CorpoInfoModel, m_MatterRef, Context, ContainerManager));
					TilesViewItems.Add(new JCSharePerCategoryPerShareholderMenuItem(CorpoInfoModel, Context, ContainerManager));
					TilesViewItems.Add(new JCVotesPerCategoryPerShareholderMenuItem(CorpoInfoModel, Context, ContainerManager));
					TilesViewItems.Add(new JCValidCertificatesMenuItem(CorpoInfoModel, Context, ContainerManager));
				}

				System.Windows.FrameworkElement view = new JCReportTemplateMenuControl();
				view.DataContext = this;
				return view;
			}
		}

		public ReportTemplateCollectionView ReportCollectionView
		{
			get
			{
				if (m_View == null)
				{
					// Loaded once on first access and cached, so later reads return the same view.
					ReportTemplateCollection model = BTReportTemplate.LoadGeneralReports(Context, JCReportingHelper.AllowDesign);

					m_View = new ReportTemplateCollectionView(model, Context, m_MatterIds);
				}

				return m_View;
			}
		}

		public bool IsMainFinance
		{
			get
			{
				if (m_IsMainFinance == null)
				{
					// Example: an empty id array gives true and routes GetDefaultControl to the
					// main finance tiles.
					m_IsMainFinance = (m_MatterIds.Length == 0);
				}

				return m_IsMainFinance.GetValueOrDefault();
			}
		}

		public bool IsForSupplier
		{
			get
			{
				if (m_IsForSupplier == null)
				{
					if (m_MatterIds.Length == 0)// Main Finance
					{
						m_IsForSupplier = false;
					}

					// Example: ids {42}, where matter 42 is a supplier, give true; two or more
					// ids, or a missing matter, give false.
					if (m_MatterIds != null && m_MatterIds.Length == 1)
					{
						var matter = MatterCreator.Instance.Create(m_MatterIds[0], Context);

						m_IsForSupplier = matter != null && matter.MatterTypeSystemId == MatterTypeSystemIds.Supplier;
					}
					else
					{
						m_IsForSupplier = false;
					}
				}

				return m_IsForSupplier.GetValueOrDefault();
			}
		}

		public bool IsCorporateBook
		{
			get
			{
				// Not cached: each read loads the matter again, and CorpoInfoModel and
				// GetDefaultControl read this property several times.
				if (m_MatterIds != null && m_MatterIds.Length == 1)
				{
					var matter = MatterCreator.Instance.Create(m_MatterIds[0], Context);
					return matter != null && matter.MatterTypeSystemId == MatterTypeSystemIds.CorporateBook;
				}

				return false;
			}
		}

		public JCCorporationInfoModel CorpoInfoModel
		{
			get
			{
				if (IsCorporateBook && m_CorpoInfoModel == null)
				{
					var matter = MatterCreator.Instance.Create(m_MatterIds[0], Context);
					var client = BTIntervenor.GetClient(matter);
					// Returning without caching means the lookup runs again on the next read.
					if (client == null || client.Actor == null)
					{
						return null;
					}

					// The cast is reached only after IsCorporateBook has confirmed the matter
					// type.
					var corpInfo = BTCorpo.GetCorpoInfoFromActorId((matter as CorporateBookMatter).ForActorId, Context);
					if (corpInfo == null)
					{
						return null;
					}

					m_CorpoInfoModel = new JCCorporationInfoModel(corpInfo, null, true);
				}

				return m_CorpoInfoModel;
			}
		}

		private System.Windows.FrameworkElement GetMainFinanceDefaultControl()
		{
			// Main finance tiles use the same permission pattern, and the financial analysis tile
			// appears only here.
			if (PermissionManager.Instance.HasAccess(-1327, BTFeaturePermission.Actions.Read, Context))
				TilesViewItems.Add(new JCSubLedgerTransactionMenuItem(Context, ContainerManager));

			if (PermissionManager.Instance.HasAccess(-1324, BTFeaturePermission.Actions.Read, Context))
				TilesViewItems.Add(new TECMenuModel(null, Context, ContainerManager));

			if (PermissionManager.Instance.HasAccess(-1354, BTFeaturePermission.Actions.Read, Context))
				TilesViewItems.Add(new ARAgingReportMenuModel(false, m_MatterIds, Context, ContainerManager));

			if (PermissionManager.Instance.HasAccess(-1355, BTFeaturePermission.Actions.Read, Context))
				TilesViewItems.Add(new ARAgingReportMenuModel(true, m_MatterIds, Context, ContainerManager));

			if (PermissionManager.Instance.HasAccess(-1502, BTFeaturePermission.Actions.Read, Context))
				TilesViewItems.Add(new ARInvoicedActivityReportMenuModel(m_MatterIds, Context, ContainerManager));

			if (PermissionManager.Instance.HasAccess(-1502, BTFeaturePermission.Actions.Read, Context))
				TilesViewItems.Add(new ARRecordedActivityReportMenuModel(m_MatterIds, Context, ContainerManager));

			if (PermissionManager.Instance.HasAccess(-1511, BTFeaturePermission.Actions.Read, Context))
				TilesViewItems.Add(new FinancialAnalysisReportMenuModel(m_MatterIds, Context, ContainerManager));

			System.Windows.FrameworkElement control = new JCReportTemplateMenuControl();
			control.DataContext = this;

			return control;
		}


	}
}
