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
	/// The invoices a payment (or refund, credit note...) is applied to: one row an invoice, with its
	/// balance and the amount applied to it, which the user edits. The rows come from the payment's
	/// model, so none is added or removed here.
	/// </summary>
	public class ClientAppliedDetailCollectionView : BusinessObjectCollectionView
	{
		public ClientAppliedDetailCollectionView(ClientAppliedDetailCollectionModel details, Context context = null, JCContainerManager containerManager = null)
			: base(details, context, containerManager)
		{
			CanAddItems = false;
			CanRemoveItems = false;
			IsFooterVisible = true;
		}

		/// <summary>
		/// The rows of the payment's applied amounts.
		/// </summary>
		public IEnumerable<ClientAppliedDetailCollectionItemModel> Details
		{
			get
			{
				ClientAppliedDetailCollectionModel details = Collection as ClientAppliedDetailCollectionModel;
				return details != null ? details.ToList() : new List<ClientAppliedDetailCollectionItemModel>();
			}
		}

		/// <summary>
		/// The total applied, shown in the footer.
		/// </summary>
		public decimal AppliedAmount
		{
			get { return Details.Sum(x => x.AppliedAmount); }
		}

		protected override void OnCollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
		{
			base.OnCollectionItemModified(sender, e);
			NotifyPropertyChanged("AppliedAmount");
		}

		protected override string GetCollectionErrorMsg(int errorLvl = 0)
		{
			ClientAppliedDetailCollectionModel details = Collection as ClientAppliedDetailCollectionModel;
			return details != null ? details.GetCollectionErrorMsg("  • ", errorLvl) : null;
		}

		protected override void BuildColumnDefinitions()
		{
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtNumber, "TransNumber") { Width = 100, IsReadOnly = true, IsSortable = true });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtMatter, "MatterNumber") { Width = 100, IsReadOnly = true, IsSortable = true });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtDate, "TransDate") { Width = 100, IsReadOnly = true, IsSortable = true, Converter = new JCDateConverter() });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtDescription, "AppliedDescription") { Width = 200, IsReadOnly = true });
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(BUIStrings.TxtColBalance, "TransBalance") { IsReadOnly = true, HorizontalAlignment = HorizontalAlignment.Right, StringFormat = "N2" });
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(BUIStrings.TxtColPayment, "AppliedAmount") { IsReadOnly = false, HorizontalAlignment = HorizontalAlignment.Right, StringFormat = "N2", FooterBindingName = "AppliedAmount", FooterStringFormat = "N2" });
		}
	}
}
