/*
 * Edit model for a product made of product items, where each item can hold option items of its
 * own. CurrentItem follows the current position of the product's item view, and the delete and
 * add-option commands act on it. CurrentData is the item whose prices are shown. The add commands
 * move the view onto the new entry, so later option commands target it. Other commands open a
 * price-list overlay, or step cyclically through all loaded products while there are no unsaved
 * edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Input;

using OBVATO.Core.UI;
using OBVATO.InHouse.UI;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.CRM.DataObjects;
using System.Windows;

namespace OBVATO.CRM.UI
{
	internal class JCProductModel : JCBusinessObjectModel<Product>
	{
		#region Private fields
		/// <summary>
		/// Item whose prices are displayed; it is set separately from the view's current item.
		/// </summary>
		private ProductItem m_CurrentData;
		private ObservableCollection<ActivityDefinition> m_Interventions;
		private RelayCommand m_DeleteItemCommand;
		private RelayCommand m_DeleteOptionCommand;
		private RelayCommand m_AddItemCommand;
		private RelayCommand m_AddOptionCommand;
		private RelayCommand m_EditPriceCommand;
		private ICommand m_AddProductCommand;
		private ICommand m_ChangeProductCommand;

		#endregion //Private fields

		#region Constructor
		public JCProductModel(Product data)
			: base(data.Context, data, true, null)
		{
		}

		protected override FrameworkElement GetDefaultControl()
		{
			return new JCProductControl() { DataContext = this };
		}

		/// <summary>
		/// Returns false and creates nothing; new products come from AddProductCommand instead.
		/// </summary>
		protected override bool ExecuteCreateNew(object parameter)
		{
			return false;
		}

		public override void DetachData()
		{
			base.DetachData();
			// Clearing CurrentData drops the displayed item along with the detached product.
			this.CurrentData = null;
		}

		

		#endregion //Constructor

		#region Properties
		public ProductItem CurrentData
		{
			get { return m_CurrentData; }
			set
			{
				if (m_CurrentData != value)
				{
					m_CurrentData = value;
					this.NotifyPropertyChanged("CurrentData");
					if (m_CurrentData != null)
					{
						// Clearing first keeps sort descriptions from piling up each time a new
						// item is selected.
						m_CurrentData.ProductItemPrices.CurrentView.SortDescriptions.Clear();
						m_CurrentData.ProductItemPrices.CurrentView.SortDescriptions.Add(new SortDescription("PriceEnumType", ListSortDirection.Ascending));
					}
				}
			}
		}

		/// <summary>
		/// Null when the item view has no current item or that item is not a ProductItem.
		/// </summary>
		private ProductItem CurrentItem
		{
			get { return this.Data.ProductItems.CurrentView.CurrentItem as ProductItem; }
		}



		public ObservableCollection<ActivityDefinition> Interventions
		{
			get
			{
				// Loaded only once, on first read, and ordered by Code; the setter can replace the
				// list.
				if (m_Interventions == null)
				{
					ActivityDefinitionCollection interventions = new ActivityDefinitionCollection(null);
					interventions.Load();
					m_Interventions = new ObservableCollection<ActivityDefinition>(interventions.OrderBy(x => x.Code));
				}
				return m_Interventions;
			}
			set { m_Interventions = value; }
		}

		public ICommand DeleteItemCommand
		{
			get
			{
				if (m_DeleteItemCommand == null)
				{
					m_DeleteItemCommand = new RelayCommand(
						p =>
						{
							this.Data.ProductItems.Remove(p as ProductItem);
						},
						p => this.CurrentItem != null && this.CurrentItem.IsNew
						);
				}
				return m_DeleteItemCommand;
			}
		}


		public ICommand DeleteOptionCommand
		{
			get
			{
				if (m_DeleteOptionCommand == null)
				{
					m_DeleteOptionCommand = new RelayCommand(
						p =>
						{
							this.CurrentItem.ProductItems.Remove(p as ProductItem);
							// When the last option goes, the display falls back to the parent
							// item.
							if (this.CurrentItem.ProductItems.Count == 0) this.CurrentData = this.CurrentItem;
						},
						p => this.CurrentItem != null && this.CurrentItem.ProductItems.CurrentItem != null && this.CurrentItem.ProductItems.CurrentItem.IsNew
						);
				}
				return m_DeleteOptionCommand;
			}
		}

		public ICommand AddItemCommand
		{
			get
			{
				if (m_AddItemCommand == null)
				{
					m_AddItemCommand = new RelayCommand(
						p =>
						{
							ProductItem item = new ProductItem(this.Data, null);
							this.Data.ProductItems.Add(item);
							this.Data.ProductItems.CurrentView.MoveCurrentTo(item);
							// Raised without changing the value, so bindings to CurrentData
							// refresh.
							this.NotifyPropertyChanged("CurrentData");
						},
						p => true
						);
				}
				return m_AddItemCommand;
			}
		}

		public ICommand AddOptionCommand
		{
			get
			{
				if (m_AddOptionCommand == null)
				{
					m_AddOptionCommand = new RelayCommand(
						p =>
						{
							
							ProductItem item = new ProductItem(this.CurrentItem, null);
							this.CurrentItem.ProductItems.Add(item);
							this.CurrentItem.ProductItems.CurrentView.MoveCurrentTo(item);
							this.NotifyPropertyChanged("CurrentData");
						},
						p => this.CurrentItem != null
						);
				}
				return m_AddOptionCommand;
			}
		}

		public ICommand EditPriceCommand
		{
			get
			{
				if (m_EditPriceCommand == null)
				{
					m_EditPriceCommand = new RelayCommand(
						p =>
						{
							// Unsaved product changes are saved before price lists are loaded for
							// it.
							if(this.Data.IsDirty)
								this.Data.Save();
							JCCoreWindow container = null;
							container = this.ControlView.GetVisualParent<JCCoreWindow>();
							PriceListCollection prices = new PriceListCollection(this.Data, PriceListAttributes.None);
							prices.Load();
							// The last loaded price list is treated as the current one; if none
							// exist, a new list tied to this product is used.
							PriceList currentPrice = prices.LastOrDefault();
							if (currentPrice == null)
							{
								currentPrice = new PriceList();
								currentPrice.ProductRef = this.Data;
							}
							PriceListCollectionModel cm = new PriceListCollectionModel(prices, currentPrice.Context);
							JCPriceListModel model = new JCPriceListModel(currentPrice);

							JCEditItemsModel mod = new JCEditItemsModel(cm, model);
							mod.Selection = currentPrice;
							JCEditItemsControl ctrl = new JCEditItemsControl() { Content = new JCItemsGroupListControl() };

							JCOverlay.Show("Prix de " + this.Data.Description, ctrl, mod, null, 850, 600);
						},
						p => true
						);
				}
				return m_EditPriceCommand;
			}
		}
		#endregion //Properties

		#region Commands and menu
		public ICommand AddProductCommand
		{
			get
			{
				if (m_AddProductCommand == null)
				{
					// Replacing Data is allowed only while the model is not dirty, per
					// CanExecuteProductCommand.
					m_AddProductCommand = new RelayCommand(x => this.Data = new Product(), CanExecuteProductCommand);
				}

				return m_AddProductCommand;
			}
		}

		public ICommand ChangeProductCommand
		{
			get
			{
				if (m_ChangeProductCommand == null)
				{
					m_ChangeProductCommand = new RelayCommand(ExecuteChangeProductCommand, CanExecuteProductCommand);
				}

				return m_ChangeProductCommand;
			}
		}

		private void ExecuteChangeProductCommand(object parameter)
		{
			bool next = true;
			// TryParse sets next to false when parsing fails, so "True" moves forward and any
			// other text moves back.
			bool.TryParse(parameter.ToString(), out next);

			ProductCollection matters = new ProductCollection();
			matters.Load();
			Product current = null;
			if (this.Data != null)
				current = matters.FirstOrDefault(x => x.Id == this.Data.Id);
			if (current != null)
			{
				// The index wraps around: with 3 products, next from index 2 gives 0, and previous
				// from 0 gives 2.
				int index = matters.IndexOf(current);
				if (next)
					index = (index + 1) < matters.Count ? index + 1 : 0;
				else
					index = (index > 0) ? index - 1 : matters.Count - 1;

				this.Data = matters[index];
			}
			else
				this.Data = matters.FirstOrDefault();
		}

		private bool CanExecuteProductCommand(object paramter)
		{
			// Blocks switching or replacing the product while edits are pending.
			return !this.IsDirty;
		}
		#endregion //Commands and menu

		#region Methods

		/// <summary>
		/// Returns false without a dialog when there is no product.
		/// </summary>
		public bool Edit()
		{
			if (this.Data == null) { return false; }

			return ShowEditDialog(false);
		}

		private bool ShowEditDialog(bool isNew)
		{
			JCEmptyWindow win = new JCEmptyWindow();
			win.DataContext = this;
			// isNew only picks the title, and Edit always passes false; a null dialog result
			// counts as false.
			win.Title = isNew ? "Nouveau produit" : "Edition de produit";
			win.Content = new JCProductControl();
			return win.ShowDialog() == true;
		}

		#endregion //Methods

	}
	
}
