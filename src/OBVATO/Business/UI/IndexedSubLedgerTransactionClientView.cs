/*
 * Client-side list of indexed sub-ledger transactions. It gives matter-scoped use its own tag and
 * builds its preset criteria with the helper's last argument set to false, where the supplier view
 * passes true.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Ledger;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.Reporting;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.UI
{
	public class IndexedSubLedgerTransactionClientView : IndexedSubLedgerTransactionCollectionView
	{
		public IndexedSubLedgerTransactionClientView(
			ICriteria preCriteria, int[] matterIds, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
			: base(preCriteria, matterIds, context, containerManager, closeOnSelect)
		{
			this.ModelUniqueTag = "IndexedSubLedgerTransactionClientView";
			// A null or empty matter array keeps the plain tag. Any matters, even one, prefix it
			// with "Matter", so the matter-scoped and general forms get different tags.
			if (matterIds != null && matterIds.Length > 0)
			{
				this.ModelUniqueTag = "Matter" + this.ModelUniqueTag;
			}
		}

		protected override void InitializePresetCriteria()
		{
			PresetCriteria = BTSubLedgerTransaction.GetIndexedSubLedgerTransactionAdditionalCriteria(Context, m_MatterIds, false);
		}
	}
}
