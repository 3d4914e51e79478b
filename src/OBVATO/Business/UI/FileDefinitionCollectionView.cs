/*
 * Lists a FileDefinitionCollection in an editable grid and shows it in a modal window. ShowDialog
 * returns the result of that window.
 */
using System.Windows;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The definitions of the files published to clients (name, description, type of
	/// file, active or not), edited in the list and saved together.
	/// </summary>
	public class FileDefinitionCollectionView : JCBusinessObjectCollectionView<FileDefinition>
	{
		public FileDefinitionCollectionView(FileDefinitionCollection definitions, Context context)
			: base(definitions, true, context)
		{
			ModelUniqueTag = "FileDefinitionCollectionView";
		}

		public bool ShowDialog()
		{
			JCEmptyWindow window = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["PublishDocumentIcon"] as Style };
			// Set on every call, just before the window opens.
			ContainerManager.CanCloseParentWindow = true;
			return ContainerManager.ShowModal(window, BUIStrings.FileDefinitionTile, ControlView, this);
		}

		protected override void BuildColumnDefinitions()
		{
			// Name and Description are text columns; FileType offers the values of
			// PublishedFileType, and IsActive is a check box.
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtName, "Name", true) { Width = 200, IsSortable = true });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtDescription, "Description", true) { Width = 300, IsSortable = true });
			ColumnDefinitions.Add(new JCEnumColumnDefinition(UIStrings.TxtTypeGeneral, "FileType", typeof(PublishedFileType)) { Width = 150, IsSortable = true });
			ColumnDefinitions.Add(new JCBooleanColumnDefinition(UIStrings.FilterActive, "IsActive"));
			// Added after the data columns, so the remove command comes after them.
			AddRemoveItemCommand();
		}
	}
}
