using System;
using System.Collections;
using System.Linq;
using System.Windows;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The general ledger's transactions (trust transactions left out; the trust book is
	/// IndexedTrustGLTransactionCollectionView): a list to browse, opening a transaction in its
	/// editor, or, with CloseOnSelect, a picker returning the transaction chosen.
	/// </summary>
	public class IndexedGLTransactionCollectionView : JCIndexedObjectCollectionView<IndexedObject<GLTransaction>>
	{
		public IndexedGLTransactionCollectionView(ICriteria preCriteria, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
			: base(preCriteria, context, containerManager, closeOnSelect)
		{
			ModelUniqueTag = "IndexedGLTransactionCollectionView";
			AllowSelectionMultiple = false;
			AppendToPresetCriteria(preCriteria);
		}

		/// <summary>
		/// The list's own restriction added to the caller's: here, the transactions that are not of
		/// the trust book.
		/// </summary>
		protected virtual void AppendToPresetCriteria(ICriteria preCriteria)
		{
			PresetCriteria = BTGL.GetGLTransactionPresetCriteria(preCriteria, false);
		}

		/// <summary>
		/// Modal when picking (true when a transaction was chosen); otherwise a window of its own.
		/// </summary>
		public bool ShowDialog()
		{
			JCEmptyWindow window = new JCEmptyWindow();
			window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ComptabiliteIcon"] as Style;
			window.WindowState = WindowState.Maximized;
			string title = string.IsNullOrEmpty(Title) ? BUIStrings.TxtTransactionMenu : Title;
			if (CloseOnSelect)
			{
				bool result = ContainerManager.ShowModal(window, title, ControlView, this);
				DetachCollection();
				return result;
			}

			ContainerManager.ShowNonModal(window, title, ControlView, this);
			window.Closed += new EventHandler((x, y) => Collection = null);
			return true;
		}

		/// <summary>
		/// The transaction selected, or null.
		/// </summary>
		public GLTransaction GetSelectedTransaction()
		{
			int id = GetSelectedId();
			return id > 0 ? Singleton<GLTransactionCreator>.Instance.Create(id, Context) : null;
		}

		protected override IList CreateCollection(Context context, ICriteria presetCriteria)
		{
			return new VirtualizedIndexedGLTransactionCollection(context, presetCriteria);
		}

		protected override FilterCollection CreateFilters(Context context)
		{
			return BTGL.CreateFilters(context);
		}

		/// <summary>
		/// Picking closes the window; browsing opens the transaction in its editor.
		/// </summary>
		protected override void ExecuteOpenItem(object parameter)
		{
			if (SelectedItems.Any())
			{
				if (CloseOnSelect)
					ContainerManager.CloseContainer(true);
				else
					LedgerHelper.EditGLTransaction(GetSelectedId(), Context);
			}
		}

		protected override void BuildColumnDefinitions()
		{
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtNumber, "Data.Number") { Width = 100, IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedGLTransactionCollectionView.Number", AlwaysVisible = true });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtDate, "Data.TransDate") { Width = 100, IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedGLTransactionCollectionView.Date" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtTypeGeneral, "Data.TransType") { Width = 150, IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedGLTransactionCollectionView.Type" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtReference, "Data.Reference") { Width = 150, IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedGLTransactionCollectionView.Reference" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtDescription, "Data.Description") { Width = 300, IsReadOnly = true, IsSortable = true, UniqueTag = "IndexedGLTransactionCollectionView.Description" });
		}
	}
}
