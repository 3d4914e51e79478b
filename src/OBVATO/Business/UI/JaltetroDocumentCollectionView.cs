using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The documents of one or several objects (a matter, an actor, an activity...): the files of
	/// each object's folder on disk, of the shortcut folders mapped to it, and the documents linked
	/// to it in the database (wall). Each storage fills the list in the background once the view is
	/// shown; opening or deleting a document goes through its storage.
	/// </summary>
	public class JaltetroDocumentCollectionView : JCCollectionView
	{
		private readonly object m_DocumentsLock = new object();
		private readonly List<BusinessObject> m_BusinessObjects;
		private List<IJaltetroStorage> m_Storages;
		private ObservableCollection<NamedRelayCommand> m_ContextMenuCommands;
		private ICommand m_AcceptSelectionCommand;

		public JaltetroDocumentCollectionView(BusinessObject businessObject, Context context, JCContainerManager containerManager = null)
			: this(businessObject != null ? new[] { businessObject } : new BusinessObject[0], context, containerManager)
		{
		}

		public JaltetroDocumentCollectionView(MatterCollection matters, Context context, JCContainerManager containerManager = null)
			: this(matters != null ? matters.Cast<BusinessObject>() : new BusinessObject[0], context, containerManager)
		{
		}

		private JaltetroDocumentCollectionView(IEnumerable<BusinessObject> businessObjects, Context context, JCContainerManager containerManager)
			: base(new ThreadSafeObservableCollection<JaltetroDocumentView>(), context, containerManager)
		{
			m_BusinessObjects = businessObjects.Where(x => x != null).ToList();
			CanAddItems = false;
			AllowSelectionMultiple = true;
			FillContextMenuCommands();
		}

		/// <summary>
		/// True when the object has a document: a file in its folder or a document linked to it.
		/// </summary>
		public static bool HasDocuments(BusinessObject businessObject)
		{
			if (businessObject == null || businessObject.IsNew)
				return false;

			string path = new JCJaltetroPathBuilder(businessObject.Context).GetBusinessObjectPath(businessObject);
			if (!string.IsNullOrEmpty(path) && Directory.Exists(path)
				&& new JaltetroPhysicalStorage(new DirectoryInfo(path).Name, businessObject, path).HasDocuments())
				return true;

			JaltetroDocCollection docs = new JaltetroDocCollection(businessObject, StandardAttributes.None, false, businessObject.Context);
			docs.Load(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.IsVirtual, true, Criterion.Operators.Equal));
			return docs.Count > 0;
		}

		/// <summary>
		/// The storages of the objects: each object's folder when it exists, the shortcut folders
		/// mapped to it, and its linked documents.
		/// </summary>
		public IList<IJaltetroStorage> Storages
		{
			get
			{
				if (m_Storages == null)
				{
					m_Storages = new List<IJaltetroStorage>();
					JCJaltetroPathBuilder pathBuilder = new JCJaltetroPathBuilder(Context);
					foreach (BusinessObject bo in m_BusinessObjects)
					{
						string path = pathBuilder.GetBusinessObjectPath(bo);
						if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
							m_Storages.Add(new JaltetroPhysicalStorage(new DirectoryInfo(path).Name, bo, path));

						JaltetroMappingCollection mappings = new JaltetroMappingCollection(Context);
						Criteria criteria = new Criteria();
						criteria.Add(new Criterion(JaltetroEntity.JaltetroMapping, JaltetroMappingAttributes.ObjectClassId, bo.ClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
						criteria.Add(new Criterion(JaltetroEntity.JaltetroMapping, JaltetroMappingAttributes.ObjectId, bo.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
						mappings.Load(criteria);
						foreach (JaltetroMapping mapping in mappings)
						{
							if (!string.IsNullOrEmpty(mapping.Path) && Directory.Exists(mapping.Path))
								m_Storages.Add(new JaltetroPhysicalStorage(new DirectoryInfo(mapping.Path).Name, bo, mapping.Path, mapping));
						}

						m_Storages.Add(new JaltetroWallStorage(bo.ToString(), bo));
					}
				}
				return m_Storages;
			}
		}

		public IList<JaltetroDocumentView> Documents
		{
			get { return Collection as IList<JaltetroDocumentView>; }
		}

		public IEnumerable<JaltetroDocumentView> SelectedDocuments
		{
			get { return SelectedItems.OfType<JaltetroDocumentView>(); }
		}

		#region Collection

		/// <summary>
		/// Each storage adds its documents to the list in the background.
		/// </summary>
		public override void AttachCollection()
		{
			bool wasAttached = CollectionIsAttached;
			base.AttachCollection();
			if (!wasAttached && Documents != null)
			{
				foreach (IJaltetroStorage storage in Storages)
					storage.AttachDocumentsCollection(Context, Documents, m_DocumentsLock, null);
			}
		}

		/// <summary>
		/// The storages let go of the list, which is emptied.
		/// </summary>
		public override void DetachCollection()
		{
			base.DetachCollection();
			if (Documents != null)
			{
				lock (m_DocumentsLock)
				{
					Documents.Clear();
				}
			}
		}

		#endregion

		#region Columns

		protected override void BuildColumnDefinitions()
		{
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.DocumentsFileName, "FileName") { Width = 300, IsReadOnly = true, IsSortable = true, UniqueTag = "JaltetroDocumentCollectionView.FileName", AlwaysVisible = true });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ExistingFilePromptDirectory, "Folder") { Width = 200, IsReadOnly = true, IsSortable = true, UniqueTag = "JaltetroDocumentCollectionView.Folder" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.DocumentsType, "FileType") { Width = 120, IsReadOnly = true, IsSortable = true, UniqueTag = "JaltetroDocumentCollectionView.Type" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.DocumentsDateModified, "FileDate") { Width = 130, IsReadOnly = true, IsSortable = true, UniqueTag = "JaltetroDocumentCollectionView.Date" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.DocumentsUserDefinedDate, "Data.UserDefinedDate") { Width = 130, IsReadOnly = true, IsSortable = true, UniqueTag = "JaltetroDocumentCollectionView.UserDefinedDate" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.DocumentsSize, "FileSize") { Width = 90, IsReadOnly = true, IsSortable = true, UniqueTag = "JaltetroDocumentCollectionView.Size" });
		}

		#endregion

		#region Commands

		/// <summary>
		/// The commands of the documents' context menu.
		/// </summary>
		public ObservableCollection<NamedRelayCommand> ContextMenuCommands
		{
			get
			{
				if (m_ContextMenuCommands == null)
					m_ContextMenuCommands = new ObservableCollection<NamedRelayCommand>();
				return m_ContextMenuCommands;
			}
		}

		/// <summary>
		/// Open and delete.
		/// </summary>
		protected virtual void FillContextMenuCommands()
		{
			ContextMenuCommands.Clear();
			ContextMenuCommands.Add(new NamedRelayCommand(BUIStrings.TxtOpen, x => ExecuteOpenItem(x), x => CanExecuteOpenItem(x)));
			ContextMenuCommands.Add(new NamedRelayCommand(UIStrings.ToolTipDelete, x => ExecuteDeleteItem(x), x => CanExecuteDeleteItem(x)));
		}

		/// <summary>
		/// Accepts the documents selected: the dialog closes with a positive result.
		/// </summary>
		public ICommand AcceptSelectionCommand
		{
			get
			{
				if (m_AcceptSelectionCommand == null)
					m_AcceptSelectionCommand = new RelayCommand(x => ContainerManager.CloseContainer(true), x => SelectedItem != null);
				return m_AcceptSelectionCommand;
			}
		}

		/// <summary>
		/// Opens each selected document with its storage (the file with its program).
		/// </summary>
		protected override void ExecuteOpenItem(object parameter)
		{
			foreach (JaltetroDocumentView document in SelectedDocuments.ToList())
			{
				if (document.JaltetroStorage != null)
					document.JaltetroStorage.Open(document);
			}
		}

		protected override bool CanExecuteDeleteItem(object parameter)
		{
			return SelectedDocuments.Any(x => x.JaltetroStorage != null);
		}

		/// <summary>
		/// After confirmation, each selected document is deleted by its storage and leaves the list.
		/// </summary>
		protected override void ExecuteDeleteItem(object parameter)
		{
			List<JaltetroDocumentView> documents = SelectedDocuments.Where(x => x.JaltetroStorage != null).ToList();
			if (documents.Count == 0)
				return;
			if (JCMsgBox.ShowYesNo(UIStrings.TxtDeleteConfirm, MessageBoxYesNoAction.Delete) != MessageBoxResult.Yes)
				return;

			foreach (JaltetroDocumentView document in documents)
			{
				if (document.JaltetroStorage.Delete(document))
				{
					lock (m_DocumentsLock)
					{
						Documents.Remove(document);
					}
				}
				else
				{
					JCMsgBox.ShowError(string.Format(BUIStrings.ErrFileDelete, document.FileName));
				}
			}
		}

		#endregion

		#region Preview

		/// <summary>
		/// The selected document's file and record, editable.
		/// </summary>
		public override FrameworkElement SelectedItemPreviewControl
		{
			get
			{
				if (SelectedItem is JaltetroDocumentView)
				{
					if (m_SelectedItemPreviewControl == null)
						m_SelectedItemPreviewControl = new JaltetroDocumentControl();
					m_SelectedItemPreviewControl.DataContext = this;
					return m_SelectedItemPreviewControl;
				}
				return null;
			}
		}

		#endregion
	}
}
