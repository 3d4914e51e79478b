using OBVATO.Core.UI;
using OBVATO.Utilities;
using AlvoBex.Client;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Web classification item links view.
	/// </summary>
	public class WebClassificationItemLinksView : WebVirtualCollectionView
	{
		/// <summary>
		/// Parent relation constructor.
		/// </summary>
		/// <param name="api">API instance.</param>
		/// <param name="objectClassId">Object class id.</param>
		/// <param name="itemLinks">Classification items links.</param>
		public WebClassificationItemLinksView(AlvoBexClient api, int objectClassId, ObservableItemCollection<ClassificationItemLinkViewModel> itemLinks)
			: base(api)
		{
			// A null link collection is replaced by an empty one, so the commands and
			// AvailableDefinitions can always cast and use Collection.
			this.Collection = itemLinks ?? new ObservableItemCollection<ClassificationItemLinkViewModel>();
			this.ObjectClassId = objectClassId;
		}

		/// <summary>
		///		Object class id.
		/// </summary>
		public int ObjectClassId { get; set; }

		/// <summary>
		///		Available dictionnary.
		/// </summary>
		private Dictionary<int, List<ClassificationItemViewModel>> m_ClassificationItemLists;

		/// <summary>
		///		Available definitions.
		/// </summary>
		private List<ClassificationDefViewModel> m_ClassificationDefs;

		private ICommand m_AddItemCommand;
		/// <summary>
		///		Add item command.
		/// </summary>
		public ICommand AddItemCommand
		{
			get
			{
				if (m_AddItemCommand == null)
				{
					m_AddItemCommand = new RelayCommand(x => ExecuteAddItem(x), x => CanExecuteAddItem(x));
				}
				return m_AddItemCommand;
			}
		}

		private ICommand m_RemoveItemCommand;
		/// <summary>
		///		Remove item command.
		/// </summary>
		public ICommand RemoveItemCommand
		{
			get
			{
				if (m_RemoveItemCommand == null)
				{
					m_RemoveItemCommand = new RelayCommand(x => ExecuteRemoveItem(x), x => CanExecuteRemoveItem(x));
				}
				return m_RemoveItemCommand;
			}
		}

		/// <summary>
		///		Gets the classification item dictionary.
		/// </summary>/
		public Dictionary<int, List<ClassificationItemViewModel>> ClassificationItemLists
		{
			get
			{
				if (m_ClassificationItemLists == null)
				{
					m_ClassificationItemLists = new Dictionary<int, List<ClassificationItemViewModel>>();
				}
				return m_ClassificationItemLists;
			}
		}

		/// <summary>
		///		Get the classification defs.
		/// </summary>
		public List<ClassificationDefViewModel> ClassificationDefs
		{
			get
			{
				// Definitions and their item lists are fetched once, on first access, and then
				// cached; a later change to ObjectClassId does not trigger a reload.
				if (m_ClassificationDefs == null)
				{
					// Load the definitions
					m_ClassificationDefs = LoadClassificationDefList();

					// Load each associated lists
					foreach (ClassificationDefViewModel def in m_ClassificationDefs)
					{
						// This must run before ExecuteAddItem uses ClassificationItemLists,
						// because a definition with no loaded list cannot have a link added.
						LoadClassificationList(def);
					}
				}
				return m_ClassificationDefs;
			}
		}


		/// <summary>
		///		Get the available classification def.
		/// </summary>
		public List<ClassificationDefViewModel> AvailableDefinitions
		{
			get
			{
				// A definition is listed only when no existing link already uses an item of that
				// definition, so each definition appears in at most one link.
				ObservableItemCollection<ClassificationItemLinkViewModel> itemLinks = this.Collection as ObservableItemCollection<ClassificationItemLinkViewModel>;
				if (itemLinks != null)
				{
					return ClassificationDefs.Where(x => !itemLinks.Any(y => y.ClassificationItem != null &&
										y.ClassificationItem.Definition != null &&
										x.Id == y.ClassificationItem.Definition.Id)).ToList();
				}

				return ClassificationDefs;
			}
		}

		/// <summary>
		///		Attach the collection.
		/// </summary>
		public override void AttachCollection()
		{
			base.AttachCollection();
			ICollectionView collectionView = CollectionViewSource.GetDefaultView(Collection);
			if (collectionView != null)
			{
				// Links are grouped by the id of their item's definition; links with no item or no
				// definition end up in a null group.
				collectionView.GroupDescriptions.Add(new PropertyGroupDescription("ClassificationItem.Definition.Id"));
			}
		}

		/// <summary>
		///		Detach the collection.
		/// </summary>
		public override void DetachCollection()
		{
			base.DetachCollection();
			ICollectionView collectionView = CollectionViewSource.GetDefaultView(Collection);
			if (collectionView != null)
			{
				collectionView.GroupDescriptions.Clear();
			}
		}

		/// <summary>
		///		Build the column definitions.
		/// </summary>
		protected override void BuildColumnDefinitions()
		{

		}

		/// <summary>
		///		Gets the default control instance.
		/// </summary>
		/// <returns>FrameworkElement instance.</returns>
		protected override FrameworkElement GetDefaultControl()
		{
			return null;
		}

		/// <summary>
		///		Load the classification defs.
		/// </summary>
		private List<ClassificationDefViewModel> LoadClassificationDefList()
		{
			IEnumerable<ClassificationDefViewModel> defs = ATClassification.GetClassificationDefs(this.API as AlvoBexClient, ObjectClassId);
			if (defs != null)
			{
				return defs.ToList();
			}
			else
			{
				return new List<ClassificationDefViewModel>();
			}
		}

		/// <summary>
		///		Load the classification lists.
		/// </summary>
		private void LoadClassificationList(ClassificationDefViewModel def)
		{
			// A null result leaves this definition out of the dictionary, so adding a link for it
			// later does nothing.
			IEnumerable<ClassificationItemViewModel> items = ATClassification.GetClassificationDefFlatItems(this.API as AlvoBexClient, def.Id);
			if (items != null)
			{
				foreach (ClassificationItemViewModel item in items)
				{
					// Each item is pointed back at its definition, because both the grouping and
					// the AvailableDefinitions filter read ClassificationItem.Definition.Id.
					item.Definition = def;
				}
				ClassificationItemLists[def.Id] = items.ToList();
			}
		}

		/// <summary>
		///		Execute add item.
		/// </summary>
		/// <param name="parameter">Parameter.</param>
		private void ExecuteAddItem(object parameter)
		{
			if (parameter is ClassificationDefViewModel)
			{
				ClassificationDefViewModel def = parameter as ClassificationDefViewModel;
				if (def != null)
				{
					List<ClassificationItemViewModel> items = null;
					if (ClassificationItemLists.TryGetValue(def.Id, out items))
					{
						// A new link starts on the first item of the definition's flat list; a
						// definition with an empty list adds nothing.
						ClassificationItemViewModel item = items.FirstOrDefault();
						if (item != null)
						{
							Collection.Add(new ClassificationItemLinkViewModel() { ClassificationItem = item });
						}
					}
				}
			}
			// The notification is raised even when nothing was added, so the list of offered
			// definitions is always recomputed after the command.
			NotifyPropertyChanged("AvailableDefinitions");
		}

		/// <summary>
		///		Determines if commad can be executed.
		/// </summary>
		/// <param name="parameter">Parameter.</param>
		/// <returns>True if can execute, false otherwise.</returns>
		private bool CanExecuteAddItem(object parameter)
		{
			return parameter != null;
		}

		/// <summary>
		///		Execute remove item.
		/// </summary>
		/// <param name="parameter">Parameter.</param>
		private void ExecuteRemoveItem(object parameter)
		{
			if (parameter is ClassificationItemLinkViewModel)
			{
				ClassificationItemLinkViewModel itemLink = parameter as ClassificationItemLinkViewModel;
				Collection.Remove(itemLink);
				NotifyPropertyChanged("AvailableDefinitions");
			}
		}

		/// <summary>
		///		Determines if commad can be executed.
		/// </summary>
		/// <param name="parameter">Parameter.</param>
		/// <returns>True if can execute, false otherwise.</returns>
		private bool CanExecuteRemoveItem(object parameter)
		{
			return parameter != null;
		}
	}
}
