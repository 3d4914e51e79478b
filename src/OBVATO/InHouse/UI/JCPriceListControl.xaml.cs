using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataObjects;

namespace OBVATO.InHouse.UI
{
	/// <summary>
	/// Interaction logic for JCPriceListControl.xaml
	/// </summary>
	public partial class JCPriceListControl : JCCoreControl
	{
		/// <summary>
		/// Line numbers below are those of the grid within this control: column 1 holds buy, 2
		/// service and 3 rent.
		/// </summary>
		public JCPriceListControl()
		{
			this.InitializeComponent();
		}

		private void DataGrid_GotFocus(object sender, RoutedEventArgs e)
		{
			// Lookup for the source to be DataGridCell
			if (e.OriginalSource.GetType() == typeof(DataGridCell))
			{
				// Starts the Edit on the row;
				DataGrid grd = (DataGrid)sender;
				// Puts the focused cell straight into edit mode so that one click is enough to
				// start typing.
				grd.BeginEdit(e);
				// Moves focus to the editing control inside the cell so keystrokes reach it rather
				// than the cell.
				Control c = (e.OriginalSource as DataGridCell).GetVisualChild<Control>();
				if (c != null)
				{
					c.Focus();
				}
			}
		}

		/// <summary>
		/// Keeps read-only columns out of the selection so that bulk adjustment only ever sees
		/// editable price cells.
		/// </summary>
		private void DataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
		{
			DataGrid dg = (DataGrid) sender;
			// Remove any ReadOnly cells from the selection
			foreach (DataGridCellInfo cell in e.AddedCells)
			{
				if (cell.Column.IsReadOnly)
				{
					// Removing from SelectedCells while iterating AddedCells is fine because they
					// are separate collections.
					dg.SelectedCells.Remove(cell);
				}
			}
		}

		/// <summary>
		/// Cancels the edit for inactive items, and for prices the item does not offer or that are
		/// locked.
		/// </summary>
		private void DataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
		{
			JCPriceListGridLine l = e.Row.DataContext as JCPriceListGridLine;
			// e.Cancel is only ever set to true here, so a later check cannot undo an earlier
			// refusal.
			if (l != null)
			{
				// Don't allow editing unless the item is active
				if (!l.ProductItemRef.IsActive)
					e.Cancel = true;
				// Don't allow editing unless specific prices are active
				bool read_only = false;
				// Buy column
				if (e.Column == this.datagrid.Columns[1])
					read_only = l.BuyIsReadOnly || l.BuyPrice.IsLocked;
				// Service column
				if (e.Column == this.datagrid.Columns[2])
					read_only = l.ServiceIsReadOnly || l.ServicePrice.IsLocked;
				// Rent column
				if (e.Column == this.datagrid.Columns[3])
					read_only = l.RentIsReadOnly || l.RentPrice.IsLocked;
				// Cancel edit
				if (read_only)
					e.Cancel = true;
			}
		}
	}

	/// <summary>
	/// This class represents a line in the DataGrid and is tied to a specific ProductItem and all of its PriceValue's
	/// </summary>
	public class JCPriceListGridLine : JCCoreView
	{
		#region Data Members

		/// <summary>
		/// A price field is null whenever the matching read-only flag is true, because NewGridLine
		/// only fetches prices that are editable.
		/// </summary>
		private ProductItem m_ProductItemRef;
		private PriceValue m_BuyPrice;
		private PriceValue m_ServicePrice;
		private PriceValue m_RentPrice;

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets/Sets the item in this grid line
		/// </summary>
		public ProductItem ProductItemRef
		{
			get { return this.m_ProductItemRef; }
			set
			{
				if (this.m_ProductItemRef != value)
				{
					this.m_ProductItemRef = value;
					this.NotifyPropertyChanged("ProductItemRef");
				}
			}
		}

		/// <summary>
		/// Gets/sets the 'buy' price for the product item if any
		/// </summary>
		public PriceValue BuyPrice
		{
			get { return this.m_BuyPrice; }
			set
			{
				if (this.m_BuyPrice != value)
				{
					this.m_BuyPrice = value;
					this.NotifyPropertyChanged("BuyPrice");
				}
			}
		}

		/// <summary>
		/// Gets/sets the 'service' price for the product item, if any
		/// </summary>
		public PriceValue ServicePrice
		{
			get { return this.m_ServicePrice; }
			set
			{
				if (this.m_ServicePrice != value)
				{
					this.m_ServicePrice = value;
					this.NotifyPropertyChanged("ServicePrice");
				}
			}
		}

		/// <summary>
		/// Gets/sets the 'rent' price for the product item if any
		/// </summary>
		public PriceValue RentPrice
		{
			get { return this.m_RentPrice; }
			set
			{
				if (this.m_RentPrice != value)
				{
					this.m_RentPrice = value;
					this.NotifyPropertyChanged("RentPrice");
				}
			}
		}

		/// <summary>
		/// Gets/sets whether the Buy column should be read-only
		/// </summary>
		public bool BuyIsReadOnly { get; set; }

		/// <summary>
		/// Gets/sets whether the Service column should be read-only
		/// </summary>
		public bool ServiceIsReadOnly { get; set; }

		/// <summary>
		/// Gets/sets whether the Rent column should be read-only
		/// </summary>
		public bool RentIsReadOnly { get; set; }

		#endregion

		#region Instance Constructors

		/// <summary>
		/// Initializes a new instance of <see cref="JCPriceListGridLine"/>
		/// </summary>
		public JCPriceListGridLine()
			: base(null, null)
		{
		}

		#endregion
	}

	/// <summary>
	/// Represents the way price types should be displayed
	/// </summary>
	public class JCPriceListModel : JCBusinessObjectModel<PriceList>
	{
		#region Data Members

		private ProductCollection m_Products;
		private ObservableCollection<JCPriceListGridLine> m_PriceGrid;
		private double m_AdjustPrice;
		private PriceListCollection m_PriceLists;
		private RelayCommand m_AdjustPriceCommand; 
		#endregion

		#region Instance Constructors

		/// <summary>
		/// Initializes a new instance of <see cref="JCPriceListModel"/>
		/// </summary>
		/// <param name="data">The price list that contains prices in this page</param>
		public JCPriceListModel(PriceList data) : base(null, data, true, null)
		{
		}

		#endregion

		#region Overrides

		protected override System.Windows.FrameworkElement GetDefaultControl()
		{
			return new JCPriceListControl() {DataContext = this};
		}

		/// <summary>
		/// Gets a typed version of the view
		/// </summary>
		private JCPriceListControl TypedView
		{
			get { return this.ControlView as JCPriceListControl; }
		}
		#endregion

		#region Helper Methods

		/// <summary>
		/// Fetches a price value associated with the specified product item and of the specified type
		/// </summary>
		/// <param name="item">Product Item associated with the price value</param>
		/// <param name="type">Price type sought</param>
		/// <returns>Returns a Price Value</returns>
		protected PriceValue GetPriceValue(ProductItem item, ProductItemPriceType type)
		{
            // Returns the existing value for this item and type, or creates one set to zero.
            PriceValue value = Data.PriceValues.FirstOrDefault(x => x.ProductItemId == item.Id && x.PriceType == type);
            if (value == null)
            {
                // A missing price is created and added to the list, so just building the grid can
                // grow Data.PriceValues.
                value = new PriceValue();
                value.ProductItemId = item.Id;
                value.PriceType = type;
                value.Value = 0D;
                Data.PriceValues.Add(value);
            }
			return value;
		}

		/// <summary>
		/// Determines if the price type specified is read-only for a specific item
		/// </summary>
		/// <param name="item">ProductItem whose prices are sought</param>
		/// <param name="type">Type of price to test</param>
		/// <returns>Returns true if price is read-only for the specified item</returns>
		protected bool GetPriceReadOnly(ProductItem item, ProductItemPriceType type)
		{
			// If an item has several prices of one type, only the first is considered.
			ProductItemPrice price = item.ProductItemPrices.FirstOrDefault(x => x.PriceEnumType == type);
			// Price is read-only if not specified
			return price == null || !price.IsActive;
		}

		/// <summary>
		/// Creates a new grid line for the specified item
		/// </summary>
		/// <param name="item">Item whose grid line is sought</param>
		/// <returns>Returns a <see cref="JCPriceListGridLine"/></returns>
		private JCPriceListGridLine NewGridLine(ProductItem item)
		{
			// Each read-only flag is set before its price is fetched, so disabled prices are never
			// created in the list.
			JCPriceListGridLine line = new JCPriceListGridLine();
			line.ProductItemRef = item;
			line.BuyIsReadOnly = this.GetPriceReadOnly(item, ProductItemPriceType.Buy);
			if (!line.BuyIsReadOnly)
				line.BuyPrice = this.GetPriceValue(item, ProductItemPriceType.Buy);
			line.ServiceIsReadOnly = this.GetPriceReadOnly(item, ProductItemPriceType.Service);
			if (!line.ServiceIsReadOnly)
				line.ServicePrice = this.GetPriceValue(item, ProductItemPriceType.Service);
			line.RentIsReadOnly = this.GetPriceReadOnly(item, ProductItemPriceType.Rent);
			if (!line.RentIsReadOnly)
				line.RentPrice = this.GetPriceValue(item, ProductItemPriceType.Rent);
			return line;
		}

		#endregion

		#region Callbacks

		/// <summary>
		/// Respond to an edit session
		/// </summary>
		protected override void AttachData()
		{
			// Pause to prevent every line adjustment from marking things as dirty.
			Data.Tracker.Pause();
			
			// Create a grid of all items and their prices
			ObservableCollection<JCPriceListGridLine> collection = 
				new ObservableCollection<JCPriceListGridLine>();
			
			// Create table
			foreach (ProductItem itemref in this.Data.ProductRef.ProductItems)
			{
				// Create a grid line for this item
				JCPriceListGridLine line = this.NewGridLine(itemref);
				// Only the item and its direct sub-items get lines; deeper levels are not walked.
				collection.Add(line);
				foreach (ProductItem subitem in itemref.ProductItems)
				{
					line = this.NewGridLine(subitem);
					collection.Add(line);
				}
			}

			// Bind to new grid
			this.PriceGrid = collection;

			// Clear out price lists in case they've been viewed
			this.m_PriceLists = null;

			// Create delegate comparer
			ListCollectionView lcv = CollectionViewSource.GetDefaultView(collection) as ListCollectionView;
			// Lines sort by ProductItem's own ordering, not by the order they were added.
			lcv.CustomSort = new DelegateComparer<JCPriceListGridLine>(
				(i1, i2) =>
					{
						// Both lines must have a ProductItemRef, because CompareTo is called on it
						// without a null check.
						return i1.ProductItemRef.CompareTo(i2.ProductItemRef);
					});

			// Resume tracking
			Data.Tracker.Resume();

			// Call base method
			base.AttachData();
		}		

		#endregion
		
		#region Public Properties

		/// <summary>
		/// Gets a catalog of all available Products
		/// </summary>
		public ProductCollection Products
		{
			get
			{
				if (this.m_Products == null)
				{
					this.m_Products = new ProductCollection(null);
					this.m_Products.Load();
				}
				return this.m_Products;
			}
		}

		/// <summary>
		/// Gets/sets the collection of items and their associated prices
		/// </summary>
		public ObservableCollection<JCPriceListGridLine> PriceGrid
		{
			get { return this.m_PriceGrid; }
			set
			{
				if (this.m_PriceGrid != value)
				{
					this.m_PriceGrid = value;
					this.NotifyPropertyChanged("PriceGrid");
				}
			}
		}

		/// <summary>
		/// Gets/sets the amount by which selected prices should be adjusted
		/// </summary>
		public Double AdjustPrice
		{
			get { return this.m_AdjustPrice; }
			set
			{
				if (this.m_AdjustPrice != value)
				{
					this.m_AdjustPrice = value;
					this.NotifyPropertyChanged("AdjustPrice");
				}
			}
		}

		/// <summary>
		/// Adjusts all prices either higher or lower by the amount specified
		/// </summary>
		/// <param name="amount">Amount by which to adjust selected prices</param>
		/// <param name="add">True indicates to add, and false indicate to subtract</param>
		protected void AdjustPriceBy(double amount, bool add)
		{
			// Ensure positive value
			amount = Math.Abs(amount);
			// Negative if not adding
			if (!add) 
				amount = -amount;
			// Iterate each selected cell and add/subtract the amount
			foreach (DataGridCellInfo ci in TypedView.datagrid.SelectedCells.ToList())
			{
				// Cells outside columns 1 to 3 keep read_only true and value null, and are
				// skipped.
				JCPriceListGridLine line = ci.Item as JCPriceListGridLine;
				PriceValue value = null;
				// Treat cells outside the price columns as read-only
				bool read_only = true;
				// Buy column
				if (ci.Column == this.TypedView.datagrid.Columns[1])
				{
					// The read-only flag is tested first: when it is true the price is null, and
					// short-circuiting avoids reading IsLocked.
					read_only = line.BuyIsReadOnly || line.BuyPrice.IsLocked;
					value = line.BuyPrice;
				}
				// Service column
				if (ci.Column == this.TypedView.datagrid.Columns[2])
				{
					read_only = line.ServiceIsReadOnly || line.ServicePrice.IsLocked;
					value = line.ServicePrice;
				}
				// Rent column
				if (ci.Column == this.TypedView.datagrid.Columns[3])
				{
					read_only = line.RentIsReadOnly || line.RentPrice.IsLocked;
					value = line.RentPrice;
				}
				if (!read_only && value != null)
				{
					// There is no lower bound, so subtracting can leave a price negative.
					value.Value += amount;
				}
			}
		}

		/// <summary>
		/// Gets/sets a collection of all active and inactive price lists for all products
		/// </summary>
		public PriceListCollection PriceLists
		{
			get
			{
				if (this.m_PriceLists == null)
				{
					// Loaded on first access; AttachData clears the cache so the next access
					// reloads it.
					this.m_PriceLists = new PriceListCollection(Data.ProductRef, PriceListAttributes.None, false, null);
					this.m_PriceLists.Load();
					// Create delegate comparer
					ListCollectionView lcv = CollectionViewSource.GetDefaultView(this.m_PriceLists) as ListCollectionView;
					// Lists with no start date sort first, and among themselves by Id. Lists with
					// the same start date compare equal.
					lcv.CustomSort = new DelegateComparer<PriceList>(
						(i1, i2) =>
						{
							// A price lists without a start date is actually the lowest in terms of date beginning
							if (i1.StartDate == null)
							{
								if (i2.StartDate == null)
								{
									// Secondary sort by id
									return i1.Id.CompareTo(i2.Id);
								}

								// First price list is lowest
								return -1;
							}
							// A price list without a start date is actually the lowest in terms of date beginning
							if (i2.StartDate == null)
							{
								// First price list is greater
								return 1;
							}
							// Sort by start date
							return i1.StartDate.Value.CompareTo(i2.StartDate.Value);
						});
				}
				return this.m_PriceLists;
			}
			// NOTE: This public setter is required for WPF
			set
			{
				this.m_PriceLists = value;
			}
		}

		/// <summary>
		/// Gets the command to adjust selected prices up or down by a specified amount.
		/// </summary>
		public ICommand AdjustPriceCommand
		{
			get
			{
				if (m_AdjustPriceCommand == null)
				{
					// The command parameter picks the direction through Convert.ToBoolean, so a
					// "True" parameter adds and "False" subtracts. The amount always comes from
					// AdjustPrice.
					m_AdjustPriceCommand = new RelayCommand(x => AdjustPriceBy(this.AdjustPrice, System.Convert.ToBoolean(x)),
														x => TypedView.datagrid.SelectedCells.Count > 0);
				}

				return m_AdjustPriceCommand;
			}
		}  
		#endregion

		#region JCBaseModel Overrides

		/// <summary>
		/// Create a duplicate of the underlying data as a new price list
		/// </summary>
		/// <param name="parameter">Command parameter</param>
		/// <returns>Returns true if the new command succeeded</returns>
		protected override bool ExecuteCreateNew(object parameter)
		{
			bool result = false;
			// Make sure the base model has data
			if (this.Data != null)
			{
				// The clone takes the product over from the current list and becomes the model's
				// data.
				PriceList pl = this.Data.Clone();
				pl.ProductRef = this.Data.ProductRef;
				// Tack on at end of previous list
				if (this.Data.EndDate != null)
					pl.StartDate = this.Data.EndDate.Value.AddDays(1);
				else
					pl.StartDate = new DateTime(2099, 01, 01);
				pl.Description = "Nouveaux prix";
				// Set data
				this.Data = pl;
				result = true;
			}
			return result;
		}
		#endregion
	}

    /// <summary>
    /// Displays a collection of <see cref="PriceList"/>s
    /// </summary>
    public class PriceListCollectionModel : JCBusinessObjectCollectionView<PriceList>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="PriceListCollectionModel"/> with the specified collection
        /// </summary>
        /// <param name="collection">Collection of <see cref="PriceList"/>s to display</param>
        /// <param name="context">The current business model context</param>
        public PriceListCollectionModel(ObservableCollection<PriceList> collection, Context context) : base(collection, false, null, null, false) 
        {
            // Two Insert(0) calls leave Add in front of Edit on the toolbar.
            this.ModelUniqueTag = "PriceListCollectionModel";
            this.ColumnDefinitions.Add(new JCTextColumnDefinition("Description", "Description", true) { Width = JCCollectionView.s_DescriptionWidth });
            this.ColumnDefinitions.Add(new JCDateColumnDefinition("Debut", "StartDate", this.Context, true) { Width = JCCollectionView.s_DateWidth });
            this.ColumnDefinitions.Add(new JCDateColumnDefinition("Fin", "EndDate", this.Context, true) { Width = JCCollectionView.s_DateWidth });
			this.RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["EditButton"] as Style, this.OpenItemCommand));
			this.RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["AddButton"] as Style, this.AddItemCommand));
        }
    }
}
