using System.Collections.Generic;
using System.Linq;
using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The matters of a trust withdrawal: one row a matter, with the trust balance available for
	/// fees and for settlement and the amounts withdrawn, which the user edits. TrustWithdrawEditView
	/// adds the rows (its matter picker); here they are only removed, while the header may change.
	/// </summary>
	public class TrustWithdrawDetailsCollectionView : BusinessObjectCollectionView
	{
		public TrustWithdrawDetailsCollectionView(TrustWithdrawDetailCollectionModel details, Context context = null, JCContainerManager containerManager = null)
			: base(details, context, containerManager)
		{
			ModelUniqueTag = "TrustWithdrawDetailsCollectionView";
			CanAddItems = false;
			IsFooterVisible = true;
		}

		/// <summary>
		/// Whether rows may be removed (the withdrawal's header can still be edited).
		/// </summary>
		public bool CanRemove
		{
			get { return CanRemoveItems; }
			set { CanRemoveItems = value; }
		}

		/// <summary>
		/// The rows of the withdrawal.
		/// </summary>
		public IEnumerable<TrustWithdrawDetailItemModel> Details
		{
			get
			{
				TrustWithdrawDetailCollectionModel details = Collection as TrustWithdrawDetailCollectionModel;
				return details != null ? details.ToList() : new List<TrustWithdrawDetailItemModel>();
			}
		}

		/// <summary>
		/// The fees withdrawn, shown in the footer.
		/// </summary>
		public decimal FeeAmount
		{
			get { return Details.Sum(x => x.FeeAmount); }
		}

		/// <summary>
		/// The settlements withdrawn, shown in the footer.
		/// </summary>
		public decimal SettlementAmount
		{
			get { return Details.Sum(x => x.SettlementAmount); }
		}

		protected override void OnCollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
		{
			base.OnCollectionItemModified(sender, e);
			NotifyPropertyChanged("FeeAmount");
			NotifyPropertyChanged("SettlementAmount");
		}

		protected override void BuildColumnDefinitions()
		{
			ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_MatterNumber, "MatterNumber") { Width = 120, IsReadOnly = true, IsSortable = true });
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(ColumnStrings.Col_TrustBalance, "FeeAvailable") { IsReadOnly = true, HorizontalAlignment = HorizontalAlignment.Right, StringFormat = "N2" });
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(ColumnStrings.Col_Fee, "FeeAmount") { IsReadOnly = false, HorizontalAlignment = HorizontalAlignment.Right, StringFormat = "N2", FooterBindingName = "FeeAmount", FooterStringFormat = "N2" });
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(ColumnStrings.Col_SettlementAmount, "SettlementAmount") { IsReadOnly = false, HorizontalAlignment = HorizontalAlignment.Right, StringFormat = "N2", FooterBindingName = "SettlementAmount", FooterStringFormat = "N2" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Comments, "Comments") { Width = 250, IsReadOnly = false });
		}
	}
}
