/*
 * Shows the folders of physical and mapped storages as a filterable tree and lets the user create,
 * rename, delete and map folders. CreateRoots builds one root for each storage whose path exists,
 * then fills it by recursing through CreateChildren, which also counts the files in each folder
 * and can reselect a path after a rebuild. Toolbar commands act on SelectedItem. New folders are
 * inserted as unsaved items and only written to disk by ExecuteSaveCommand, while a rename updates
 * stored document keys and the folder inside one storage transaction. Mappings are chosen through
 * a folder dialog and saved before the tree is rebuilt in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Conflict;
using OBVATO.Core.GoogleCalendar;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Incorporation;
using OBVATO.Core.ThirdParty.Microsoft;
using OBVATO.Core.TransferData;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Licensing;
using OBVATO.Utilities.Web;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Tree model whose roots are JaltetroDirectoryView nodes; it also supplies its own toolbar
	/// through IJCToolbarMenu.
	/// </summary>
	public class JaltetroDirectoryCollectionView : JCTreeviewModel, IJCToolbarMenu
	{
		/// <summary>
		/// The toolbar lists are built lazily on first read and then reused.
		/// </summary>
		private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
		private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
		private ObservableCollection<JaltetroPhysicalStorage> m_PhysicalStorages;
		/// <summary>
		/// Never null after construction, because the constructor substitutes an empty collection.
		/// </summary>
		private ObservableCollection<JaltetroPhysicalStorage> m_JaltetroMappedStorages;
		private ICommand m_AskStoragePathCommand;
		/// <summary>
		/// Passed to every directory view; in AUTO mode, adding a mapping skips the storage picker.
		/// </summary>
		private JaltetroBrowserMode m_BrowserMode;
		private ICommand m_CreateDefaultFoldersCommand;

		public JaltetroDirectoryCollectionView(ObservableCollection<JaltetroPhysicalStorage> physicalStorages, ObservableCollection<JaltetroPhysicalStorage> jaltetroMappedStorages, JaltetroBrowserMode browserMode)
		{
			// ExtraNewCommands is set only when the "GDMP" right is allowed and a non-null mapped
			// collection was passed; otherwise it stays null and the toolbar shows a plain add
			// button instead of a dropdown.
			m_BrowserMode = browserMode;
			m_PhysicalStorages = physicalStorages;
			m_JaltetroMappedStorages = jaltetroMappedStorages ?? new ObservableCollection<JaltetroPhysicalStorage>();

			JCFilter containsValueFilter = new JCDelegateFilter(BUIStrings.JaltetroDirectoryContainsFilesFilter,
				delegate (object x)
				{
					// FileCount holds only the folder's direct files, so a folder whose files all
					// sit in subfolders is labelled No.
					return x.CastTo<JaltetroDirectoryView>().FileCount != 0L ? UIStrings.BtnYes : UIStrings.BtnNo;
				});
			CustomFilters.Add(containsValueFilter);

			var lic = LicensingRights.IsAllowed("GDMP", false, Context);
			if (lic.Successful && jaltetroMappedStorages != null)
			{
				ExtraNewCommands = new ObservableCollection<NamedRelayCommand>();
				// Adding a subfolder needs a selected node that is not dirty; the mapping command
				// also runs with no selection, because a mapping does not hang under a tree node.
				ExtraNewCommands.Add(new NamedRelayCommand(BUIStrings.JaltetroDirectoryNewDirectoryName, x => ExecuteAddItemCommand("Directory"), x => SelectedItem != null && !SelectedItem.CastTo<JaltetroDirectoryView>().IsDirty));

				ExtraNewCommands.Add(new NamedRelayCommand(BUIStrings.JaltetroDirectoryNewShortcutName, x => ExecuteAddItemCommand("Map"),
					x => SelectedItem == null || !SelectedItem.CastTo<JaltetroDirectoryView>().IsDirty));
			}
		}

		/// <summary>
		/// Arbres à exposer
		/// </summary>
		public async void CreateRootsAsync()
		{
			// IsComputingFilter stays true while the rebuild runs; CreateDefaultFoldersCommand
			// cannot execute during that time.
			IsComputingFilter = true;
			// CreateRoots runs on a task-pool thread and clears and refills Roots from there.
			await System.Threading.Tasks.Task.Factory.StartNew(() => CreateRoots());
			IsComputingFilter = false;
		}

		private void CreateRoots()
		{
			// Roots is emptied first, so a storage whose folder no longer exists simply disappears
			// from the tree.
			Roots.Clear();
			foreach (JaltetroPhysicalStorage storage in PhysicalStorages)
			{
				if (Directory.Exists(storage.BasePath))
				{
					JaltetroDirectoryView model = new JaltetroDirectoryView(storage, storage.BasePath, m_BrowserMode);
					CreateChildren(model, null);
					Roots.Add(model);
				}
			}

			// Mapped storages are rooted at Mapping.Path, not at BasePath.
			foreach (JaltetroPhysicalStorage storage in JaltetroMappedStorages)
			{
				if (Directory.Exists(storage.Mapping.Path))
				{
					JaltetroDirectoryView model = new JaltetroDirectoryView(storage, storage.Mapping.Path, m_BrowserMode);
					CreateChildren(model, null);
					Roots.Add(model);
				}
			}

			// Reapplies the current filters, including the Yes/No file filter, to the rebuilt
			// tree.
			UpdateFilters();
		}

		/// <summary>
		/// Créer /afficher les enfants 
		/// </summary>
		private void CreateChildren(JaltetroDirectoryView item, string preSelectedPath)
		{
			// Rebuilds the subtree depth first from disk and gives each child its Root and direct
			// file count. A child that throws while being built is skipped together with its
			// subtree. When a node's FullDirectoryPath equals preSelectedPath, that node is
			// selected and its parent expanded, which is how a create or rename reselects the new
			// folder.
			item.Children.Clear();

			if (!string.IsNullOrEmpty(item.FullDirectoryPath) && Directory.Exists(item.FullDirectoryPath))
			{
				foreach (string dir in Directory.EnumerateDirectories(item.FullDirectoryPath))
				{
					try
					{
						JaltetroDirectoryView itemDir = new JaltetroDirectoryView(item.Storage, dir, item, m_BrowserMode);
						itemDir.Root = this;
						itemDir.FileCount = GetDirectoryFileCount(itemDir.Storage, itemDir.FullDirectoryPath);
						CreateChildren(itemDir, preSelectedPath);
						item.Children.Add(itemDir);
					}
					catch
					{

					}
				}
			}

			// Plain string equality, so preSelectedPath must match the enumerated path exactly,
			// including casing and separators.
			if (!string.IsNullOrEmpty(preSelectedPath) && item.FullDirectoryPath == preSelectedPath)
			{
				if (item.Parent != null)
				{
					item.Parent.IsExpanded = true;
				}
				item.IsSelected = true;
			}
		}

		/// <summary>
		/// Obtenir le compte de fichiers dans le répertoire
		/// </summary>
		private long GetDirectoryFileCount(JaltetroPhysicalStorage storage, string path, bool includeSubFolders = false)
		{
			// An empty or missing path counts 0. Example: a folder with 2 files and one subfolder
			// holding 3 gives 2 without includeSubFolders and 5 with it.
			long count = 0L;
			if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
			{
				foreach (string filePath in Directory.EnumerateFiles(path))
				{
					count++;
				}

				if (includeSubFolders)
				{
					foreach (string dirPath in Directory.EnumerateDirectories(path))
					{
						count += GetDirectoryFileCount(storage, dirPath, includeSubFolders);
					}
				}
			}
			
			return count;
		}

		/// <summary>
		/// Obtenir le compte de fichiers dans le répertoire et tous ses sous-répertoires
		/// </summary>
		private long GetAllSubDirectoriesFileCount(JaltetroDirectoryView model)
		{
			// Lets delete confirm that the whole subtree is empty, not just the folder itself.
			string path = model.FullDirectoryPath;
			return GetDirectoryFileCount(model.Storage, path, true);
		}

		public ObservableCollection<JaltetroPhysicalStorage> PhysicalStorages
		{
			get
			{
				return m_PhysicalStorages;
			}
			set
			{
				m_PhysicalStorages = value;
			}
		}

		public ObservableCollection<JaltetroPhysicalStorage> JaltetroMappedStorages
		{
			get
			{
				return m_JaltetroMappedStorages;
			}
		}

		public ObservableCollection<NamedRelayCommand> ExtraNewCommands { get; set; }

		public Style DeleteIcon
		{
			get
			{
				// Parentless nodes are roots, and deleting a root removes its mapping, so it shows
				// the unlink style.
				if (SelectedItem != null && SelectedItem.Parent == null)
					return JCCoreResource.Instance.Dictionary["UnLinkButton"] as Style;

				return JCCoreResource.Instance.Dictionary["DeleteButton"] as Style;
			}
		}

		public override System.Windows.FrameworkElement SelectedItemPreviewControl
		{
			get
			{
				// Created once and reused; FocusPreview searches this same instance.
				if (m_SelectedItemPreviewControl == null)
				{
					m_SelectedItemPreviewControl = new JaltetroDirectoryPreviewControl() { DataContext = this };
				}
				return m_SelectedItemPreviewControl;
			}
		}

		public ICommand CreateDefaultFoldersCommand
		{
			get
			{
				if (m_CreateDefaultFoldersCommand == null)
				{
					// Disabled while IsComputingFilter is set. Access is checked at level 3
					// against Singleton<Contexts>.Instance.CurrentContext rather than this model's
					// Context.
					m_CreateDefaultFoldersCommand = new RelayCommand(x => GenerateDefaultFoldersAsync(), x => !IsComputingFilter && Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.DocumentDirManagerFeature, 3, Singleton<Contexts>.Instance.CurrentContext));
				}
				return m_CreateDefaultFoldersCommand;
			}
		}

		public override void NotifyPropertyChanged(string propertyName)
		{
			base.NotifyPropertyChanged(propertyName);
			// DeleteIcon depends on SelectedItem, so its bindings are refreshed on every selection
			// change.
			if (propertyName == "SelectedItem")
			{
				NotifyPropertyChanged("DeleteIcon");
			}
		}

		#region IJCToolbarMenu

		public ObservableCollection<IJCExecutableItem> LeftToolbarItems
		{
			get
			{
				if (m_LeftToolbarItems == null)
				{
					m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
					m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["RefreshButton"] as Style, this.ClearFiltersCommand, UIStrings.ResetFilters));
				}

				return m_LeftToolbarItems;
			}
		}

		public ObservableCollection<IJCExecutableItem> RightToolbarItems
		{
			get
			{
				if (m_RightToolbarItems == null)
				{
					m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
					m_RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["ClosedMatterButton"] as Style, CreateDefaultFoldersCommand, BUIStrings.JaltetroCreateDefaultDirectories));

					// Nested reads of RightToolbarItems return the field assigned just above, so
					// the list is not rebuilt. The dropdown binds to AddItemCommand plus
					// ExtraNewCommands; without those, a single add button is used.
					if (ExtraNewCommands != null)
						RightToolbarItems.Add(new JCStandardToolbarItemModel(GetAddCommandButton()));
					else
						RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["AddButton"] as Style, new NamedRelayCommand(BUIStrings.JaltetroDirectoryNewDirectoryName, x => ExecuteAddItemCommand("Directory"), x => CanExecuteAddItemCommand("Directory")), BUIStrings.JaltetroDirectoryNewDirectoryName));

					RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["GotoFolderButton"] as Style, this.OpenItemCommand, BUIStrings.TxtGotoFolder));
					RightToolbarItems.Add(new JCStandardToolbarItemModel(GetDeleteButtonControl()));
				}

				return m_RightToolbarItems;
			}
		}

		#endregion

		protected override FrameworkElement GetDefaultControl()
		{
			FrameworkElement control = new JaltetroDirectoryCollectionControl();
			control.DataContext = this;
			return control;
		}

		protected override bool CanExecuteAddItemCommand(object parameter)
		{
			// Adding needs a selected directory node with no unsaved edits and access level 3.
			return SelectedItem != null
				&& SelectedItem is JaltetroDirectoryView
				&& !((JaltetroDirectoryView)SelectedItem).IsDirty
				&& Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.DocumentDirManagerFeature, 3, Context);
		}

		protected override void ExecuteAddItemCommand(object parameter)
		{
			// Any parameter other than "Map", including null, adds a subfolder under the
			// selection; "Map", or no selection at all, goes to the mapping flow.
			if (SelectedItem != null && (parameter == null || parameter.ToString() != "Map"))
			{
				JaltetroDirectoryView model = SelectedItem as JaltetroDirectoryView;
				// No path is given, so the node has no FullDirectoryPath yet; ExecuteSaveCommand's
				// empty-path branch is what creates the folder.
				JaltetroDirectoryView item = new JaltetroDirectoryView(model.Storage, null, model, m_BrowserMode){ Root = this };
				// The node is inserted first under its parent, the parent is expanded, and the
				// name box gets focus so the placeholder name can be typed over.
				SelectedItem.Children.Insert(0, item);
				SelectedItem.IsExpanded = true;
				item.DirectoryName = BUIStrings.JaltetroDirectoryNewDirectoryName;
				SelectedItem = item;
				item.IsSelected = true;

				FocusPreview();
			}
			else
			{
				// Both the "GDMP" and "JECS" rights are required; either refusal shows the same
				// warning and stops.
				if (!LicensingRights.IsAllowed("GDMP", false, Context).Successful)
				{
					JCMsgBox.ShowWarning(LicensingStrings.ServiceDisabledMsg, "");
					return;
				}

				if (!LicensingRights.IsAllowed("JECS", false, Context).Successful)
				{
					JCMsgBox.ShowWarning(LicensingStrings.ServiceDisabledMsg, "");
					return;
				}

				JaltetroPhysicalStorage selectedStorage = null;

				// In AUTO mode the first storage is used without a dialog; with no storages,
				// selectedStorage stays null and nothing happens.
				if (m_BrowserMode == JaltetroBrowserMode.AUTO)
				{
					selectedStorage = PhysicalStorages.FirstOrDefault();
				}
				else
				{
					StorageCollectionView chooseStoragePanel = new StorageCollectionView(PhysicalStorages, m_BrowserMode, this.Context, null, true);
					if (chooseStoragePanel.ShowDialog("Select storage"))
					{
						selectedStorage = chooseStoragePanel.SelectedItem as JaltetroPhysicalStorage;
					}

					chooseStoragePanel.DetachCollection();
					chooseStoragePanel = null;
				}

				if (selectedStorage != null)
				{
					System.Windows.Forms.FolderBrowserDialog browser = new System.Windows.Forms.FolderBrowserDialog();
					browser.ShowNewFolderButton = true;
					browser.Description = BUIStrings.JaltetroFolderBrowserDesc;
					if (browser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						string storageUncPath = browser.SelectedPath;
						// Paths starting with C:\, D:\ or E:\ are refused; any other path is
						// converted to a UNC path before it is stored.
						if (storageUncPath.IndexOf("C:\\") == 0 || storageUncPath.IndexOf("D:\\") == 0 || storageUncPath.IndexOf("E:\\") == 0)
						{
							JCMsgBox.ShowWarning(BUIStrings.InvalidSelectedPathShortcut, "");
							return;
						}

						storageUncPath = FileHelper.GetUNCPath(storageUncPath);
						DirectoryInfo info = new DirectoryInfo(storageUncPath);

						// The mapping is tied to the class and id of the selected storage's parent
						// object.
						JaltetroMapping mapping = new JaltetroMapping(Context) { ObjectClassId = selectedStorage.Parent.ClassId, ObjectId = selectedStorage.Parent.Id, Path = storageUncPath };

						// The storage is added and the tree rebuilt only after the mapping saves
						// with OK.
						if (mapping.Save() == Status.OK)
						{
							JaltetroMappedStorages.Add(new JaltetroPhysicalStorage(info.Name, selectedStorage.Parent, storageUncPath, mapping));
							CreateRootsAsync();
						}
					}
				}
			}
		}

		protected override bool CanExecuteDeleteItemCommand(object parameter)
		{
			JaltetroDirectoryView model = SelectedItem as JaltetroDirectoryView;
			if (model != null)
			{
				// Deletion requires no unsaved edits, not a root with a non-editable name, either
				// no direct files or a parentless node, and access level 4.
				return !model.IsDirty
					&& !(model.IsRoot && !model.CanEditName)
					&& (model.FileCount == 0L || model.Parent == null)
					&& Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.DocumentDirManagerFeature, 4, Context);
			}

			return false;
		}

		protected override void ExecuteDeleteItemCommand(object parameter)
		{
			JaltetroDirectoryView model = SelectedItem as JaltetroDirectoryView;
			// Nodes with a parent are deleted from disk; parentless nodes go to the else branch,
			// which removes the mapping instead.
			if (SelectedItem != null && SelectedItem.Parent != null && SelectedItem is JaltetroDirectoryView)
			{
				try
				{
					// Both checks must pass. For example, 0 direct files but 1 file in a subfolder
					// shows the subfolder error; only a fully empty subtree reaches the prompt and
					// the recursive delete.
					if (model.FileCount == 0L)
					{
						if (GetAllSubDirectoriesFileCount(model) == 0L)
						{
							if (JCMsgBox.ShowYesNo(BUIStrings.JaltetroDirectoryDeletePrompt, MessageBoxYesNoAction.DEFAULT_NO, "", MessageBoxImage.Question) == MessageBoxResult.Yes)
							{
								Directory.Delete(model.FullDirectoryPath, true);
								JaltetroDirectoryView parentItem = SelectedItem.Parent as JaltetroDirectoryView;
								// Rebuilds the parent, passing its own path so the parent becomes
								// the selection once the deleted node is gone.
								CreateChildren(parentItem, parentItem.FullDirectoryPath);
							}
						}
						else
						{
							JCMsgBox.ShowError(BUIStrings.JaltetroDirectoryFileInSubFoldersError);
						}
					}
					else
					{
						JCMsgBox.ShowError(BUIStrings.JaltetroDirectoryFileInFolderError);
					}
				}
				catch (Exception ex)
				{
					JCMsgBox.ShowError(ex.Message);
				}
			}
			else if (model != null)
			{
				// Only the mapping's Delete is called here, with no Directory.Delete. On OK the
				// storage leaves the mapped list and the tree is rebuilt.
				if (model.Storage.Mapping.Delete() == Status.OK)
				{
					JaltetroMappedStorages.Remove(model.Storage);
					CreateRootsAsync();
				}
			}
		}

		protected override bool CanExecuteOpenItemCommand(object parameter)
		{
			// Open is offered only for a child folder with no unsaved edits and at least one
			// direct file.
			return SelectedItem != null && SelectedItem.Parent != null && SelectedItem is JaltetroDirectoryView && !((JaltetroDirectoryView)SelectedItem).IsDirty && ((JaltetroDirectoryView)SelectedItem).FileCount != 0L;
		}

		protected override void ExecuteOpenItemCommand(object parameter)
		{
			if (CanExecuteOpenItemCommand(parameter))
			{
				// Opening does not navigate; it closes the hosting container, passing true.
				this.ContainerManager.CloseContainer(true);
			}
		}

		#region Edition du répertoire

		public ICommand SaveCommand
		{
			get
			{
				// A new RelayCommand is returned on every read.
				return new RelayCommand(x => ExecuteSaveCommand(), x => CanExecuteSaveCancelCommands());
			}
		}

		private void ExecuteSaveCommand()
		{
			if (SelectedItem != null)
			{
				JaltetroDirectoryView model = SelectedItem as JaltetroDirectoryView;
				// First the name change is handled: a mapped root only renames its mapping, while
				// any other node renames an existing folder or creates a new one. After that, a
				// changed root path and any dirty mapping are saved.
				if (model.DirectoryName != model.OriginalDirectoryName)
				{
					if (model.IsRoot && model.Storage.Mapping != null)
					{
						model.Storage.Mapping.Name = model.DirectoryName;
					}
					else
					{
						try
						{
							if (!string.IsNullOrEmpty(model.FullDirectoryPath))
							{
								if (Directory.Exists(model.FullDirectoryPath))
								{
									// The new path is a sibling in the same parent folder and is
									// capped at 260 characters, the same number shown in the error
									// text.
									string newFullDirectoryPath = Path.Combine(Directory.GetParent(model.FullDirectoryPath).FullName, model.DirectoryName);
									if (newFullDirectoryPath.Length <= 260)
									{
										if (!Directory.Exists(newFullDirectoryPath))
										{
											// Both paths are made relative to BasePath by dropping
											// BasePath plus one separator. Example: BasePath
											// \\srv\m1 and folder \\srv\m1\A\B renamed to C give
											// A\B and A\C.
											if (RenameDirectory(model.FullDirectoryPath.Substring(model.Storage.BasePath.Length + 1), newFullDirectoryPath.Substring(model.Storage.BasePath.Length + 1), model.Storage))
											{
												JaltetroDirectoryView parentItem = model.Parent as JaltetroDirectoryView;
												if (parentItem != null)
												{
													// Rebuilds the parent with the new path preselected,
													// so the renamed node stays selected.
													CreateChildren(parentItem, newFullDirectoryPath);
												}
												else
												{
													CreateRoots();
												}
											}
											else
											{
												JCMsgBox.ShowError(BUIStrings.JaltetroDirectoryNameChangeError);
												// Every failed case reverts the edit through
												// ExecuteCancelCommand.
												ExecuteCancelCommand();
											}
										}
										else
										{
											JCMsgBox.ShowError(BUIStrings.JaltetroDirectoryNameAlreadyExistError);
											ExecuteCancelCommand();
										}
									}
									else
									{
										JCMsgBox.ShowError(String.Format(BUIStrings.JaltetroPathTooLongError, 260));
										ExecuteCancelCommand();
									}
								}
							}
							else
							{
								// An empty FullDirectoryPath marks a node added by
								// ExecuteAddItemCommand. It is created under the parent's path, or
								// under BasePath when it has no parent.
								string fullDirectoryPath = Path.Combine(SelectedItem.Parent != null ? ((JaltetroDirectoryView)SelectedItem.Parent).FullDirectoryPath : model.Storage.BasePath, model.DirectoryName);
								if (!Directory.Exists(fullDirectoryPath))
								{
									Directory.CreateDirectory(fullDirectoryPath);
									JaltetroDirectoryView parentItem = model.Parent as JaltetroDirectoryView;
									if (parentItem != null)
									{
										CreateChildren(parentItem, fullDirectoryPath);
									}
									else
									{
										CreateRoots();
									}
								}
								else
								{
									JCMsgBox.ShowError(BUIStrings.JaltetroDirectoryNameAlreadyExistError);
									ExecuteCancelCommand();
								}
							}
						}
						catch (Exception ex)
						{
							JCMsgBox.ShowError(ex.Message);
							ExecuteCancelCommand();
						}
					}
				}

				// A root path picked through AskStoragePathCommand is copied into the mapping
				// here.
				if (model.FullDirectoryPath != model.OriginalFullDirectoryPath && model.IsRoot && model.Storage.Mapping != null)
				{
					model.Storage.Mapping.Path = model.FullDirectoryPath;
				}

				// Save is attempted only when the mapping is dirty. On OK, the storage base path,
				// the node's current and original paths, and its name are realigned to the mapping
				// before the children are reloaded.
				if (model.Storage.Mapping != null && model.Storage.Mapping.IsDirty && model.Storage.Mapping.Save() == Status.OK)
				{
					model.Storage.BasePath = model.Storage.Mapping.Path;
					model.FullDirectoryPath = model.Storage.BasePath;
					model.OriginalFullDirectoryPath = model.FullDirectoryPath;
					model.ResetDirectoryName(m_BrowserMode);

					CreateChildren(model, null);
				}
			}
		}

		public ICommand CancelCommand
		{
			get
			{
				return new RelayCommand(x => ExecuteCancelCommand(), x => CanExecuteSaveCancelCommands());
			}
		}

		private void ExecuteCancelCommand()
		{
			// An existing folder gets its name and path back. A new unsaved node has no original
			// name, so it is dropped by rebuilding its parent from disk, or the whole tree when it
			// has no parent.
			if (SelectedItem != null && SelectedItem is JaltetroDirectoryView)
			{
				JaltetroDirectoryView model = SelectedItem as JaltetroDirectoryView;
				if (!string.IsNullOrEmpty(model.OriginalDirectoryName))
				{
					model.DirectoryName = model.OriginalDirectoryName;
					model.FullDirectoryPath = model.OriginalFullDirectoryPath;
				}
				else
				{
					JaltetroDirectoryView parentItem = model.Parent as JaltetroDirectoryView;
					if (parentItem != null)
					{
						CreateChildren(parentItem, null);
					}
					else
					{
						CreateRootsAsync();
					}
				}
			}
		}

		private bool CanExecuteSaveCancelCommands()
		{
			// Save and Cancel are enabled only while the selected directory has unsaved edits and
			// the user has access level 2.
			return SelectedItem != null
				&& SelectedItem is JaltetroDirectoryView
				&& ((JaltetroDirectoryView)SelectedItem).IsDirty
				&& Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.DocumentDirManagerFeature, 2, Context);
		}

		/// <summary>
		/// Renommer un répertoire
		/// </summary>
		private bool RenameDirectory(string oldDirectory, string newDirectory, JaltetroPhysicalStorage storage)
		{
			// Loads the owner's non-deleted documents whose PhysicalKey starts with oldDirectory
			// and rewrites that prefix; for example, A\B\x.pdf becomes A\C\x.pdf.
			JaltetroDocCollection physicalDocs = null;
			if(storage != null)
			{
				physicalDocs = new JaltetroDocCollection(storage.Parent, StandardAttributes.None, false, Context);
				Criteria criteria = new Criteria();
				criteria.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.DeletedDate, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
				criteria.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.PhysicalKey, oldDirectory, Criterion.Operators.StartsLike), Criteria.LogicalOperartors.And);
				physicalDocs.Load(criteria, 0, 0);
				foreach (JaltetroDoc doc in physicalDocs)
				{
					doc.PhysicalKey = newDirectory + doc.PhysicalKey.Substring(oldDirectory.Length);
				}
			}
			// Inside one storage transaction, the documents are saved first and then the folder is
			// renamed. A failure at either step returns LOCKED, so the method returns false.
			return Context.Storage.Transaction(() =>
				{
					bool result = true;
					if (physicalDocs != null)
					{
						result = physicalDocs.Save() == Status.OK;
					}
					// The rename is skipped when the old and new relative paths are equal.
					if (result && newDirectory != oldDirectory && storage != null)
					{
						result = storage.RenameDirectory(oldDirectory, newDirectory);
					}
					if (!result)
					{
						return Status.LOCKED;
					}
					return Status.OK;
				}, false) == Status.OK;
		}
		#endregion

		#region Helpers

		private FrameworkElement GetAddCommandButton()
		{
			JCDropDownButton control = new JCDropDownButton();
			// These bindings resolve against this model through the DataContext set below.
			control.SetBinding(JCDropDownButton.CommandProperty, new Binding("AddItemCommand"));
			control.SetBinding(JCDropDownButton.CommandListProperty, new Binding("ExtraNewCommands"));
			control.SetValue(FrameworkElement.ToolTipProperty, UIStrings.CmdNewClassificationItem);
			control.SetResourceReference(JCDropDownButton.ButtonStyleProperty, "AddButton");
			control.SetResourceReference(JCDropDownButton.DropButtonStyleProperty, "DropDownButton");
			control.SetResourceReference(JCDropDownButton.BackgroundProperty, "ToolbarBackground");
			control.SetValue(JCDropDownButton.BorderThicknessProperty, new Thickness(0));
			control.DataContext = this;
			return control;
		}

		private FrameworkElement GetDeleteButtonControl()
		{
			JCButton control = new JCButton();
			// The style follows DeleteIcon, so the button switches between unlink and delete as
			// the selection changes.
			control.SetBinding(JCButton.StyleProperty, new Binding("DeleteIcon"));
			control.ToolTip = BUIStrings.DissociateShortcut;
			control.Command = this.DeleteItemCommand;
			control.DataContext = this;
			return control;
		}
		#endregion

		#region Gestion des répartoires par défaut

		private async void GenerateDefaultFoldersAsync()
		{
			IsComputingFilter = true;
			await System.Threading.Tasks.Task.Factory.StartNew(() => GenerateDefaultFolders());
			IsComputingFilter = false;
			// Asks WPF to re-evaluate CanExecute now that IsComputingFilter is false again, so the
			// create command becomes available.
			CommandManager.InvalidateRequerySuggested();
		}

		/// <summary>
		/// Créer les répertoires physiques par défaut
		/// </summary>
		private void GenerateDefaultFolders()
		{
			// Only storages whose parent is a Matter get default folders, chosen by its
			// MatterTypeId. An exception ends the loop with an error box, but the tree is still
			// rebuilt.
			if (m_PhysicalStorages != null)
			{
				try
				{
					foreach (JaltetroPhysicalStorage storage in m_PhysicalStorages)
					{
						Matter matter = storage.Parent as Matter;
						if (matter != null)
						{
							JaltetroHelper.CreateDefaultFolders(Context, storage.BasePath, matter.MatterTypeId);
						}
					}
				}
				catch (Exception ex)
				{
					JCMsgBox.ShowError(ex.Message);
				}
				CreateRoots();
			}
		}
		#endregion

		#region Focus du nom

		private void FocusPreview()
		{
			// Nothing happens if the preview has not been created yet; otherwise its first TextBox
			// is focused with its text selected.
			JaltetroDirectoryPreviewControl control = m_SelectedItemPreviewControl as JaltetroDirectoryPreviewControl;
			if (control != null)
			{
				TextBox txtBox = control.GetVisualChild<TextBox>();
				if (txtBox != null)
				{
					txtBox.Focus();
					txtBox.SelectAll();
				}
			}
		}
		#endregion

		#region Pour les drives, ajouter un mapping pour le repertoire physique

		public ICommand AskStoragePathCommand
		{
			get
			{
				if (m_AskStoragePathCommand == null)
				{
					// Has no CanExecute check, so the command is always enabled.
					m_AskStoragePathCommand = new RelayCommand(x => ExecuteAskStoragePathCommand());
				}
				return m_AskStoragePathCommand;
			}
		}

		private void ExecuteAskStoragePathCommand()
		{
			JaltetroDirectoryView model = SelectedItem as JaltetroDirectoryView;
			System.Windows.Forms.FolderBrowserDialog storageBrowser = new System.Windows.Forms.FolderBrowserDialog();
			storageBrowser.ShowNewFolderButton = true;
			// The dialog starts at the mapping's current path. The choice is only set on the node;
			// for a root, ExecuteSaveCommand later copies it into the mapping.
			storageBrowser.SelectedPath = model.Storage.Mapping.Path;
			storageBrowser.Description = "Selection d'un dossier représentant le répertoire mappé";
			if (storageBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				model.FullDirectoryPath = storageBrowser.SelectedPath;
			}
		}

		#endregion
	}
}
