using System.Collections.ObjectModel;
using System.Windows;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// List of the physical storages (the folders of the objects shown) to choose one from, for
	/// instance the storage under which a shortcut folder is added.
	/// </summary>
	public class StorageCollectionView : JCCollectionView
	{
		private readonly JaltetroBrowserMode m_BrowserMode;

		public StorageCollectionView(ObservableCollection<JaltetroPhysicalStorage> storages, JaltetroBrowserMode browserMode, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
			: base(storages, context, containerManager, closeOnSelect)
		{
			m_BrowserMode = browserMode;
			CanAddItems = false;
			CanRemoveItems = false;
			AllowSelectionMultiple = false;
		}

		public JaltetroBrowserMode BrowserMode
		{
			get { return m_BrowserMode; }
		}

		/// <summary>
		/// Shows the list in a modal window; true when the user chose a storage.
		/// </summary>
		public bool ShowDialog(string title)
		{
			Title = title;
			JCEmptyWindow window = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["GedIcon"] as Style };
			return ContainerManager.ShowModal(window, Title, ControlView, this) && SelectedItem != null;
		}

		public override ObservableCollection<IJCExecutableItem> RightToolbarItems
		{
			get
			{
				if (m_RightToolbarItems == null)
				{
					m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
					m_RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ToolbarOkIconButton"] as Style, OpenItemCommand, UIStrings.TxtAcceptSelect));
				}
				return m_RightToolbarItems;
			}
		}

		protected override void BuildColumnDefinitions()
		{
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtName, "Name") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = "StorageCollectionView.Name" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ExistingFilePromptDirectory, "BasePath") { Width = 400, IsReadOnly = true, IsSortable = true, UniqueTag = "StorageCollectionView.BasePath" });
		}
	}
}
