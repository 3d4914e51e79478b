using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Data;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Tree node of one folder on disk of a JALTETRO physical storage (or of a mapped shortcut). A
	/// node with no Parent is a root: the storage's base folder or the shortcut's folder. A new
	/// folder not yet created on disk has no path and no original name.
	/// </summary>
	public class JaltetroDirectoryView : JCBaseModel, ITreeviewItemModel
	{
		private JaltetroBrowserMode m_BrowserMode;
		private string m_DirectoryName;
		private string m_FullDirectoryPath;
		private long m_FileCount;

		private bool m_IsMatch = true;
		private bool m_IsExpanded;
		private bool m_IsSelected;
		private bool m_IsFilteredOut;
		private ITreeviewItemModel m_Parent;
		private ITreeviewRootModel m_Root;
		private IList<ITreeviewItemModel> m_Children;
		private ICollectionView m_ChildrenView;
		private string[] m_Filter;
		private JCFilters m_CustomFilters;

		public JaltetroDirectoryView(JaltetroPhysicalStorage storage, string fullDirectoryPath, JaltetroBrowserMode browserMode)
			: this(storage, fullDirectoryPath, null, browserMode)
		{
		}

		public JaltetroDirectoryView(JaltetroPhysicalStorage storage, string fullDirectoryPath, JaltetroDirectoryView parent, JaltetroBrowserMode browserMode)
		{
			Storage = storage;
			m_Parent = parent;
			m_FullDirectoryPath = fullDirectoryPath;
			OriginalFullDirectoryPath = fullDirectoryPath;
			ResetDirectoryName(browserMode);
		}

		public JaltetroPhysicalStorage Storage { get; private set; }

		/// <summary>
		/// The name shown and edited; it differs from OriginalDirectoryName until the rename is saved.
		/// </summary>
		public string DirectoryName
		{
			get { return m_DirectoryName; }
			set
			{
				if (m_DirectoryName != value)
				{
					m_DirectoryName = value;
					NotifyPropertyChanged("DirectoryName");
					NotifyPropertyChanged("IsDirty");
				}
			}
		}

		/// <summary>
		/// The name as it stands on disk (or in the shortcut); empty for a folder not yet created.
		/// </summary>
		public string OriginalDirectoryName { get; private set; }

		public string FullDirectoryPath
		{
			get { return m_FullDirectoryPath; }
			set
			{
				if (m_FullDirectoryPath != value)
				{
					m_FullDirectoryPath = value;
					NotifyPropertyChanged("FullDirectoryPath");
					NotifyPropertyChanged("IsDirty");
				}
			}
		}

		public string OriginalFullDirectoryPath { get; set; }

		/// <summary>
		/// Number of the files directly in this folder (sub-folders not counted).
		/// </summary>
		public long FileCount
		{
			get { return m_FileCount; }
			set
			{
				if (m_FileCount != value)
				{
					m_FileCount = value;
					NotifyPropertyChanged("FileCount");
				}
			}
		}

		public bool IsRoot
		{
			get { return Parent == null; }
		}

		/// <summary>
		/// A storage's own base folder keeps its name; a sub-folder or a shortcut may be renamed.
		/// </summary>
		public bool CanEditName
		{
			get { return !IsRoot || Storage.Mapping != null; }
		}

		public bool IsDirty
		{
			get { return DirectoryName != OriginalDirectoryName || FullDirectoryPath != OriginalFullDirectoryPath; }
		}

		/// <summary>
		/// Takes the name again from the storage and the path: a root shows the storage's name (the
		/// folder's own name when the browser shows the references of one object only), a sub-folder
		/// its folder name. The name becomes the original one, so the node is no longer dirty.
		/// </summary>
		public void ResetDirectoryName(JaltetroBrowserMode browserMode)
		{
			m_BrowserMode = browserMode;
			string name;
			if (string.IsNullOrEmpty(FullDirectoryPath))
				name = string.Empty;
			else if (IsRoot && (browserMode != JaltetroBrowserMode.SingleRef || Storage.Mapping != null) && !string.IsNullOrEmpty(Storage.Name))
				name = Storage.Name;
			else
				name = Path.GetFileName(FullDirectoryPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));

			OriginalDirectoryName = name;
			m_DirectoryName = null;
			DirectoryName = name;
		}

		public JaltetroBrowserMode BrowserMode
		{
			get { return m_BrowserMode; }
		}

		#region ITreeviewItemModel

		public bool IsSelected
		{
			get { return m_IsSelected; }
			set
			{
				if (m_IsSelected != value)
				{
					m_IsSelected = value;
					NotifyPropertyChanged("IsSelected");
				}
			}
		}

		public bool IsExpanded
		{
			get { return m_IsExpanded; }
			set
			{
				if (m_IsExpanded != value)
				{
					m_IsExpanded = value;
					NotifyPropertyChanged("IsExpanded");
				}
			}
		}

		public ITreeviewItemModel Parent
		{
			get { return m_Parent; }
			set
			{
				if (m_Parent != value)
				{
					m_Parent = value;
					NotifyPropertyChanged("Parent");
				}
			}
		}

		public ITreeviewRootModel Root
		{
			get { return m_Root; }
			set
			{
				if (m_Root != value)
				{
					m_Root = value;
					NotifyPropertyChanged("Root");
				}
			}
		}

		public IList<ITreeviewItemModel> Children
		{
			get
			{
				if (m_Children == null)
				{
					// Created on the UI thread: the tree is built by a worker thread.
					Singleton<JCUIDispatcher>.Instance.Current.Invoke(() =>
					{
						m_Children = new ThreadSafeObservableCollection<ITreeviewItemModel>();
					});
				}
				return m_Children;
			}
		}

		public ICollectionView ChildrenView
		{
			get
			{
				if (m_ChildrenView == null)
				{
					Singleton<JCUIDispatcher>.Instance.Current.Invoke(() =>
					{
						m_ChildrenView = CollectionViewSource.GetDefaultView(Children);
						m_ChildrenView.Filter = i => !((ITreeviewItemModel)i).IsFilteredOut;
						m_ChildrenView.SortDescriptions.Add(new SortDescription("DirectoryName", ListSortDirection.Ascending));
					});
				}
				return m_ChildrenView;
			}
		}

		public string SearchString
		{
			get { return DirectoryName; }
		}

		public bool IsMatch
		{
			get { return m_IsMatch; }
			set
			{
				if (m_IsMatch != value)
				{
					m_IsMatch = value;
					NotifyPropertyChanged("IsMatch");
				}
			}
		}

		public bool IsFilteredOut
		{
			get { return m_IsFilteredOut; }
			set { m_IsFilteredOut = value; }
		}

		public string[] Filter
		{
			get { return m_Filter; }
			set { m_Filter = value; }
		}

		public JCFilters CustomFilters
		{
			get { return m_CustomFilters; }
			set { m_CustomFilters = value; }
		}

		#endregion
	}
}
