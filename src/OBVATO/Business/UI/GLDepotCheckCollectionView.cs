using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The payments deposited in the bank (cheques and cash) among which a returned (NSF) cheque is
	/// chosen. The rows come from the deposit's model, so none is added or removed here.
	/// </summary>
	public class GLDepotCheckCollectionView : BusinessObjectCollectionView
	{
		public GLDepotCheckCollectionView(GLDepotCheckCollectionModel payments, Context context = null, JCContainerManager containerManager = null)
			: base(payments, context, containerManager)
		{
			ModelUniqueTag = "GLDepotCheckCollectionView";
			CanAddItems = false;
			CanRemoveItems = false;
			AllowSelectionMultiple = false;
		}

		/// <summary>
		/// Shows the payments in a modal window; true when one was chosen.
		/// </summary>
		public bool ShowDialog()
		{
			JCEmptyWindow window = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ComptabiliteIcon"] as Style };
			ContainerManager.CanCloseParentWindow = true;
			return ContainerManager.ShowModal(window, BUIStrings.TxtColPayment, ControlView, this) && SelectedItem != null;
		}

		protected override object GetId(object item)
		{
			GLDepotCheckCollectionItemModel payment = item as GLDepotCheckCollectionItemModel;
			return payment != null ? payment.Sequence : 0;
		}

		protected override void BuildColumnDefinitions()
		{
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtNumber, "Sequence", true) { Width = 80, IsReadOnly = true, IsSortable = true });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtDate, "TransDate") { Width = 100, IsReadOnly = true, IsSortable = true, Converter = new JCDateConverter() });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtReference, "Reference", true) { Width = 150, IsReadOnly = true, IsSortable = true });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtDescription, "Description", true) { Width = 250, IsReadOnly = true, IsSortable = true });
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtColPaymentMode, "Mode") { Width = 100, IsReadOnly = true, IsSortable = true });
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(BUIStrings.TxtColPayment, "Amount") { IsReadOnly = true, IsSortable = true, StringFormat = "N2", HorizontalAlignment = HorizontalAlignment.Right });
		}
	}
}
