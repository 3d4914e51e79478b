/*
 * Acts as the WPF view model for one service plan (Plan), which moves through the statuses
 * proposition, soumission, commande and archivee. When a plan is attached, the model subscribes to
 * changes in its items, resynchronizes an open proposition or just syncs prices, and sets the item
 * view's sort and filter. After that, property changes on the plan and on its items feed into
 * CalculateTotal, which asks the plan to compute its totals and then rebuilds the Recapitulatif
 * summary rows. The IsCalculating flag is shared state that stops nested recalculation. Lazily
 * created RelayCommands handle status changes, item edits, cloning, renewal, cancellation,
 * deletion and intervention creation, and each command's CanExecute is based on the plan's status,
 * buy mode and dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using OBVATO.Core.CRM;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Licensing;
using OBVATO.Utilities;
using System.ComponentModel;

namespace OBVATO.CRM.UI
{
    /// <summary>
    /// Wraps a Plan for binding, adding tile and executable-item support and IDataErrorInfo
    /// validation that forwards to the plan's own errors.
    /// </summary>
    public class JCPlanModel : JCBusinessObjectModel<Plan>, IDataErrorInfo,IJCTileItem, IJCExecutableItem
    {
        /// <summary>
        /// Backing field for TileControl, which raises a change notification only when a different
        /// element is assigned.
        /// </summary>
        private FrameworkElement m_TileControl;
        /// <summary>
        /// Product catalogue, loaded on the first read of Products and then reused for the life of
        /// this model.
        /// </summary>
        private ProductCollection m_Products = null; 
        /// <summary>
        /// Creates the model without a plan; the base class is given a null data object.
        /// </summary>
        public JCPlanModel(Context context, bool refreshOnAttach = true, JCContainerManager containerManager = null) : base(context, null, refreshOnAttach, containerManager)
		{
		}

		/// <summary>
		/// Takes the context from the plan itself, so data must not be null.
		/// </summary>
		public JCPlanModel(Plan data, bool refreshOnAttach = true, JCContainerManager containerManager = null) : base(data.Context, data, refreshOnAttach, containerManager)
		{ 
		}

		/// <summary>
		/// Returns false when no plan is attached; otherwise it opens the existing plan for
		/// editing.
		/// </summary>
		public bool Edit()
		{
            if (Data == null)
                return false;
            return ShowEditDialog(false);
		}

        /// <summary>
        /// isNew only chooses the window title. The editor opens non-modally in a fixed-height
        /// empty window, so the method returns true right away, without waiting for the user.
        /// </summary>
        private bool ShowEditDialog(bool isNew)
        {
            var win = new JCEmptyWindow();
            string title = isNew ? "Nouvelle commande" : "Edition de commande";

            win.Height = 825; 
            ContainerManager.ShowNonModal(win, title, ControlView, this);
            return true;
        }


        public Window Parent { get; set; }


		/// <summary>
		/// Creates a fresh JCPlanControl bound to this model each time the base class asks for its
		/// default view.
		/// </summary>
		protected override FrameworkElement GetDefaultControl()
		{
            return new JCPlanControl() {DataContext = this}; 
		}

        /// <summary>
        /// Allows the parent window to close when an unsaved new plan is cancelled, before the base
        /// cancel logic runs.
        /// </summary>
        protected override void ExecuteCancel(object parameter)
        {
            if (Data.IsNew)
                ContainerManager.CanCloseParentWindow = true;
            base.ExecuteCancel(parameter);
        }

        public FrameworkElement TileControl
        {
            get
            {
                return m_TileControl;
            }
            set
            {
                if (m_TileControl != value)
                {
                    m_TileControl = value;
                    NotifyPropertyChanged("TileControl");
                }
            }
        }

        /// <summary>
        /// The base attach runs first. Clearing PriceLists next makes its getter reload the price
        /// lists for the newly attached plan's product.
        /// </summary>
        protected override void AttachData()
        {
            base.AttachData();
            PriceLists = null;
            // These subscriptions must match the removals in DetachData, so that a replaced plan
            // stops driving this model's totals.
            Data.PlanItems.Changed += PlanItems_Changed;
            Data.PlanItems.CollectionItemModified += PlanItems_CollectionItemModified;
            // This condition is the same test as IsProposition. Only an open proposition is fully
            // resynchronized with its product, and the plan's tracker is paused while the
            // SynchroCommand delegate runs. Other plans keep their stored items and only have
            // their prices synced and the summary rebuilt.
            if (Data.PlanStatus == PlanStatusEnum.Proposition && !Data.IsArchived)
            {
                Data.Tracker.Pause();
                SynchroCommand.Execute(null);
                Data.Tracker.Resume();
            }
            else
            {
                Data.SyncPrices();
                UpdateRecapitulatif();
            }
            // Fills the matter box from the attached matter. Because the numbers already match,
            // the MatterNumber setter skips its database lookup.
            if (Data.MatterRef != null)
                MatterNumber = Data.MatterRef.Number;
            else
                MatterNumber = string.Empty;
            // Sorts the items' shared default view by their product item reference. The 'as' cast
            // assumes that the view WPF creates for PlanItems is a ListCollectionView.
            var listView = CollectionViewSource.GetDefaultView(Data.PlanItems) as ListCollectionView;
            listView.CustomSort = new DelegateComparer<PlanItem>((i1, i2) => { return i1.ProductItemRef.CompareTo(i2.ProductItemRef); }); 
            // Anything other than an open proposition shows only active items. Setting the flag
            // also applies the view filter.
            IsFiltered = !IsProposition;

            NotifyPropertyChanged("StatusBrush");
            NotifyPropertyChanged("IsProposition");
            NotifyPropertyChanged("IsPropositionOrSoumission");
        }

        public override void DetachData()
        {
            base.DetachData();
            Data.PlanItems.Changed -= PlanItems_Changed;
            Data.PlanItems.CollectionItemModified -= PlanItems_CollectionItemModified;
        }

        /// <summary>
        /// Recomputes totals when the item collection changes, but only while the plan is an open
        /// proposition.
        /// </summary>
        private void PlanItems_Changed(object sender, EventArgs e)
        {
            if (IsProposition)
            {
                CalculateTotal();
            }
        }

        /// <summary>
        /// Only a Quantity change on an item of an open proposition leads to purchase
        /// resynchronization and a price refresh. Changes to other properties are ignored here.
        /// </summary>
        private void PlanItems_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            if (IsProposition)
            { 
                if(e != null)
                {
                    switch(e.PropertyName)
                    { 
                        case "Quantity":
                            if(Data.PlanStatus == PlanStatusEnum.Proposition)
                            {
                                Data.SynchWithPurchase();
                                RefreshPrices();
                            }
                            break; 
                        default:
                            break; 
                    }
                }
            }
        }

        /// <summary>
        /// Each property name is tested separately rather than with else-if, so one name can
        /// trigger more than one branch. For example, "Begin" runs a forced total and then the
        /// price sync branch further down.
        /// </summary>
        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);
            if (propertyName == "BuyMode")
            {
                // If purchase is chosen for a product with no active purchase price, an error is
                // shown and the plan goes back to lease. The reset is queued on the dispatcher so
                // that it runs after the current property change has finished.
                if (Data.BuyMode == PlanBuyModeEnum.Purchase)
                {
                    if (!CanBuy())
                    {
                        JCMsgBox.ShowError("Le produit n'est pas disponible en acquisition");
                        ControlView.Dispatcher.BeginInvoke(new Action(() => Data.BuyMode = PlanBuyModeEnum.Lease));
                    }
                }
                    // Prices are refreshed for every BuyMode change, including the purchase
                    // attempt that was just rejected.
                    RefreshPrices();
            }
            // Skipped while the plan is loading, so reading a saved plan does not rebuild its
            // items. For a real product change, the cached price lists are dropped, the plan is
            // forced to lease if the new product can't be bought, the new plan is filled from the
            // product, and totals are recomputed.
            if (propertyName == "ProductId")
            {
                if (Data.State != BusinessObject.BusinessObjectState.Loading)
                {
                    PriceLists = null;
                    if (!CanBuy())
                        Data.BuyMode = PlanBuyModeEnum.Lease;
                    Data.FillNewPlan();
                    CalculateTotal();
                }
            }
            if (propertyName == "PlanStatus")
            {
                NotifyPropertyChanged("StatusBrush");
                NotifyPropertyChanged("IsProposition");
                NotifyPropertyChanged("IsPropositionOrSoumission");
            }
            if (propertyName == "Begin")
            {
                CalculateTotal(true);
            }
            if (propertyName == "End")
			{
                CalculateTotal(true);
			}
            // When the matter changes on a proposition, the GST and QST rates are set to zero
            // before the plan is resynchronized with purchase data and prices are refreshed.
            if (propertyName == "MatterRef")
            {
                if (Data.PlanStatus == PlanStatusEnum.Proposition)
                {
                    Data.GSTRate = 0;
                    Data.QSTRate = 0;
                    Data.SynchWithPurchase();
                    RefreshPrices();
                }
            }
            if (propertyName == "Begin" || propertyName == "PriceListRef" || propertyName == "PriceListId")
            {
                Data.SyncPrices();
                RefreshPrices();
            }
        }

        #region Matter
        /// <summary>
        /// Text typed into the matter box. It is kept apart from Data.MatterRef so that a number
        /// with no matching matter still shows in the box.
        /// </summary>
        private string m_MatterNumber;
   
        #region Products
        /// <summary>
        /// Loads every product once on first access. Later reads return the same collection.
        /// </summary>
        public ProductCollection Products
        {
            get
            {
                if (m_Products == null)
                {
                    m_Products = new ProductCollection();
                    m_Products.Load();
                }
                return m_Products;
            }
        }
        #endregion Products
        /// <summary>
        /// An empty value clears the matter. Otherwise matters are queried by number, and the query
        /// is skipped when the attached matter already has that number. For example, typing 1042
        /// loads the matters numbered 1042 and takes the first one; if none is found, MatterRef
        /// becomes null while the box still shows 1042.
        /// </summary>
        public string MatterNumber
        {
            get
            {
                return m_MatterNumber;
            }
            set
            {
                if (m_MatterNumber != value)
                {
                    m_MatterNumber = value;
                    if (string.IsNullOrEmpty(value))
                        Data.MatterRef = null;
                    else if (Data.MatterRef == null || Data.MatterRef.Number != m_MatterNumber)
                    {
                        MatterCollection matters = new MatterCollection();
                        matters.Load(new Criterion(MatterEntity.Matter, MatterAttributes.Number, value));
                        var matter = matters.FirstOrDefault(); 
                        // Trouve le matter correspondant
                        if (matter != null)
                            Data.MatterRef = matter;
                        else
                            Data.MatterRef = null;
                    }
                    NotifyPropertyChanged("MatterNumber"); 
                }
            }
        }
        #endregion Matter
        #region PriceLists
        /// <summary>
        /// Price lists for the plan's current product, cached until set to null.
        /// </summary>
        private PriceListCollection m_PriceLists;

        /// <summary>
        /// Returns null while the plan has no product. Assigning null makes the next read load the
        /// lists for the current product, and the setter raises a notification even when the value
        /// is unchanged.
        /// </summary>
        public PriceListCollection PriceLists
        {
            get
            {
                if (m_PriceLists == null && Data.ProductRef != null)
                {
                    m_PriceLists = new PriceListCollection(Data.ProductRef); 
                    m_PriceLists.Load(); 
                }
                return m_PriceLists; 
            }
            set 
            {
                if(m_PriceLists != value)
                {
                    m_PriceLists = value; 
                }
                NotifyPropertyChanged("PriceLists"); 
            }
        }
        #endregion PriceLists

        /// <summary>
        /// IsCalculating is raised while each item reports its total changed. Any CalculateTotal
        /// that these notifications trigger therefore returns early, and a single recalculation
        /// runs at the end.
        /// </summary>
        private void RefreshPrices()
        {
            IsCalculating = true;
			foreach (var planItem in Data.PlanItems)
			{
			    planItem.NotifyPropertyTotalChanged();
			}
            IsCalculating = false;
			CalculateTotal();
		}

        /// <summary>
        /// Guard against re-entry, shared by RefreshPrices and CalculateTotal.
        /// </summary>
        private bool IsCalculating = false; 

		/// <summary>
		/// Returns at once when a calculation is already running. forced is passed on to the plan's
		/// own CalculateTotal, and the summary rows are rebuilt from the plan's new totals.
		/// </summary>
		private void CalculateTotal(bool forced = false)
		{
            if (IsCalculating)
                return;

            IsCalculating = true; 
            Data.CalculateTotal(forced); 
            UpdateRecapitulatif();
            IsCalculating = false;
        }

        /// <summary>
        /// Returns true when no product is set. Otherwise it returns true if any product item, or
        /// any direct child of one, has an active price of type Purchase or Both. For example, if
        /// the only Purchase price sits on a sub-item, the first test fails and the loop then sets
        /// ret to true.
        /// </summary>
        public bool CanBuy()
		{
            bool ret = true;
            if(Data.ProductRef != null)
            { 
                ret = Data.ProductRef.ProductItems.Any(x => x.ProductItemPrices.Any(y => y.IsActive && (y.PriceEnumType == ProductItemPriceType.Purchase || y.PriceEnumType == ProductItemPriceType.Both)));
                if (!ret)
                {
                    foreach (var item in Data.ProductRef.ProductItems)
                    {
                        ret |= item.ProductItems.Any(x => x.ProductItemPrices.Any(y => y.IsActive && (y.PriceEnumType == ProductItemPriceType.Purchase || y.PriceEnumType == ProductItemPriceType.Both)));
                    }
                }
            }
            return ret;
		}

        /// <summary>
        /// Keeps four summary rows, found by their description: software purchase, recurring costs,
        /// service and TOTAL. Existing rows are updated in place and missing rows are appended, so
        /// bound grids keep their rows. TOTAL adds up the other three categories column by column.
        /// </summary>
        public void UpdateRecapitulatif()
        {
            string desc = ""; 
            desc = "Achat logiciel"; 
            var recap = Recapitulatif.FirstOrDefault(x => x.Description == desc);
            if (recap == null)
            {
                recap = new PlanRecapitulatifLine(); 
                recap.Description = desc;
                Recapitulatif.Add(recap);
            }
            recap.SubTotal = Data.BuySubTotal;
            recap.TaxGST = Data.BuyTaxGst;
            recap.TaxQST = Data.BuyTaxQst;
            recap.Total = Data.BuyTotal; 

            desc = "Coûts récurrents";
            recap = Recapitulatif.FirstOrDefault(x => x.Description == desc);
            if (recap == null)
            {
                recap = new PlanRecapitulatifLine();
                recap.Description = desc;
                Recapitulatif.Add(recap);
            }
            recap.SubTotal = Data.PeriodicSubTotal;
            recap.TaxGST = Data.PeriodicTaxGst;
            recap.TaxQST = Data.PeriodicTaxQst;
            recap.Total = Data.PeriodicTotal;

            desc = "Service";
            recap = Recapitulatif.FirstOrDefault(x => x.Description == desc);
            if (recap == null)
            {
                recap = new PlanRecapitulatifLine();
                recap.Description = desc;
                Recapitulatif.Add(recap);
            }
            recap.SubTotal = Data.BuyServiceSubTotal;
            recap.TaxGST = Data.BuyServiceTaxGst;
            recap.TaxQST = Data.BuyServiceTaxQst;
            recap.Total = Data.BuyServiceTotal;

            desc = "TOTAL";
            recap = Recapitulatif.FirstOrDefault(x => x.Description == desc);
            if (recap == null)
            {
                recap = new PlanRecapitulatifLine();
                recap.Description = desc;
                Recapitulatif.Add(recap);
            }
            recap.SubTotal = Data.BuySubTotal + Data.BuyServiceSubTotal + Data.PeriodicSubTotal;
            recap.TaxGST = Data.BuyTaxGst + Data.BuyServiceTaxGst + Data.PeriodicTaxGst;
            recap.TaxQST = Data.BuyTaxQst + Data.BuyServiceTaxQst + Data.PeriodicTaxQst;
            recap.Total = Data.BuyTotal + Data.BuyServiceTotal + Data.PeriodicTotal;
        }

        public void CreateSoumissionLostIntervention()
        {
            
        }


        /// <summary>
        /// Passes this plan and the chosen date to PlanHelper, which creates the intervention.
        /// </summary>
        public void CreateCommandIntervention(DateTime date)
        {
            PlanHelper.CreateCommandIntervention(Data, date);
        }
        /// <summary>
        /// Every PlanBuyModeEnum value, in declaration order, for the buy mode selector.
        /// </summary>
        public IEnumerable<PlanBuyModeEnum> BuyModeEnumValues
		{
			get { return Enum.GetValues(typeof(PlanBuyModeEnum)).Cast<PlanBuyModeEnum>(); }
		}

        #region Status
        /// <summary>
        /// Maps the status to a background colour: archived propositions and soumissions are light
        /// blue, commandes light green and archivee red, and anything else is transparent. A new
        /// brush is created on each read.
        /// </summary>
        public Brush StatusBrush
        {
            get
            {
                switch(Data.PlanStatus)
                {
                    case PlanStatusEnum.Proposition:
                        if (Data.IsArchived)
                            return new SolidColorBrush(Colors.LightBlue);
                        else
                            return new SolidColorBrush(Colors.Transparent);
                    case PlanStatusEnum.Soumission:
                        return new SolidColorBrush(Colors.LightBlue); 
                    case PlanStatusEnum.Commande:
                        return new SolidColorBrush(Colors.LightGreen);
                    case PlanStatusEnum.Archivee:
                        return new SolidColorBrush(Colors.Red);
                }
                return new SolidColorBrush(Colors.Transparent);
            }
        }

        /// <summary>
        /// Backing field for IsFiltered. The actual filtering is applied to the default view of
        /// PlanItems, not to this field.
        /// </summary>
        private bool m_IsFiltered;
        /// <summary>
        /// The setter always notifies and reapplies the filter. true keeps only active items in the
        /// default view of PlanItems, which every binding to that collection shares, and false
        /// removes the filter.
        /// </summary>
        public bool IsFiltered
        {
            get
            {
                return m_IsFiltered;
            }
            set
            {
                m_IsFiltered = value;
                NotifyPropertyChanged("IsFiltered"); 
                if(Data != null)
                {
                    ICollectionView view = CollectionViewSource.GetDefaultView(Data.PlanItems);
                    if (value)
                    {
                        view.Filter = x => { return (x as PlanItem).IsActive; };
                    }
                    else
                    {
                        view.Filter = null;
                    }
                }
            }
        }

        /// <summary>
        /// True only for a proposition that is not archived. Most editing commands are enabled
        /// through this property.
        /// </summary>
        public bool IsProposition
        {
            get
            {
                return Data.PlanStatus == PlanStatusEnum.Proposition && !Data.IsArchived;  
            }
        }

        /// <summary>
        /// Same as IsProposition, but soumissions also count, as long as they are not archived.
        /// </summary>
        public bool IsPropositionOrSoumission
        {
            get
            {
                return (Data.PlanStatus == PlanStatusEnum.Proposition || Data.PlanStatus == PlanStatusEnum.Soumission) && !Data.IsArchived;
            }
        }
        #endregion Status

        #region Recapitulatif
        /// <summary>
        /// Summary rows bound by the UI, created empty on first read and filled by
        /// UpdateRecapitulatif.
        /// </summary>
        private ObservableItemCollection<PlanRecapitulatifLine> m_Recapituatif;
        public ObservableItemCollection<PlanRecapitulatifLine> Recapitulatif
        {
            get
            {
                if (m_Recapituatif == null)
                    m_Recapituatif = new ObservableItemCollection<PlanRecapitulatifLine>();
                return m_Recapituatif;
            }
            set
            {
                if (m_Recapituatif != value)
				{
                    m_Recapituatif = value;
                    NotifyPropertyChanged("Recapitulatif"); 
				}
            }
        }
        #endregion Recapitulatif
        #region IsModifingCommand

        /// <summary>
        /// The flag is true whenever ModifyPlanId is not zero. The setter only ever writes 1 or 0,
        /// then resynchronizes with purchase data and recomputes totals.
        /// </summary>
        public bool IsModifingCommand
        {
            get
            {
                return Data.ModifyPlanId != 0;
            }
            set
            {
                if (Data.ModifyPlanId != (value?1:0))
                {
                    Data.ModifyPlanId = value ? 1 : 0;
                    NotifyPropertyChanged("IsModifingCommand");
                    Data.SynchWithPurchase();
                    CalculateTotal();
                }
            }
        }
		#endregion IsModifingCommand
		#region Commands

        #region UpgradeStatus
        /// <summary>
        /// Created on first access together with its CanExecute check, then reused.
        /// </summary>
        private RelayCommand m_UpgradeStatusCommand;

        public ICommand UpgradeStatusCommand
        {
            get
            {
                if (m_UpgradeStatusCommand == null)
                {
                    m_UpgradeStatusCommand = new RelayCommand(UpgradeStatus, CanUpgradeStatus);
                }
                return m_UpgradeStatusCommand;
            }
        }

        /// <summary>
        /// Moves the plan one status forward and saves. If the save fails, the previous status is
        /// restored. A proposition must pass IsValid first. A soumission needs the user's
        /// confirmation and can then create an intervention: for a lease the suggested date is the
        /// billing date, otherwise it is today.
        /// </summary>
        private void UpgradeStatus(object parameter)
        {
            switch(Data.PlanStatus)
            {
                case PlanStatusEnum.Proposition:
                    if(Data.IsValid())
                    {
                        Data.PlanStatus = PlanStatusEnum.Soumission;
                        if(ExecuteSave(null))
                        {

                        }
                        else
                            Data.PlanStatus = PlanStatusEnum.Proposition;
                    }
                    break;
                case PlanStatusEnum.Soumission:
                    if (JCMsgBox.ShowYesNo("La soumission sera convertie en commande." + Environment.NewLine + "Désirez-vous continuer ?") == MessageBoxResult.Yes)
                    {
                        Data.PlanStatus = PlanStatusEnum.Commande;
                        if (ExecuteSave(null))
                        {
                            DateTime dateIntervention = DateTime.Today;
                            if (Data.BuyMode == PlanBuyModeEnum.Lease)
                                dateIntervention = Data.BillingDate.Value;

                            if(JCMsgBox.ShowYesNo(string.Format("Désirez-vous créer l'intervention pour cette commande en date du {0:d}?", dateIntervention), MessageBoxYesNoAction.CreateIntervention) == MessageBoxResult.Yes)
                                CreateCommandIntervention(dateIntervention);
                        }
                        else
                            Data.PlanStatus = PlanStatusEnum.Soumission;
                    }
                    break;
                case PlanStatusEnum.Commande:
                    Data.PlanStatus = PlanStatusEnum.Archivee; 
                    ExecuteSave(null); 
                    break;
                case PlanStatusEnum.Archivee:
                    break; 
            }
        }

        /// <summary>
        /// Only propositions and soumissions can be moved forward from the UI, and a missing plan
        /// disables the command.
        /// </summary>
        private bool CanUpgradeStatus(object parameter)
        {
            if (Data != null)
                return Data.PlanStatus == PlanStatusEnum.Proposition || Data.PlanStatus == PlanStatusEnum.Soumission;
            return false; 
        }
        #endregion UpgradeStatus
        
        #region RejectStatus

        private RelayCommand m_RejectStatusCommand;

        public ICommand RejectStatusCommand
        {
            get
            {
                if (m_RejectStatusCommand == null)
                {
                    m_RejectStatusCommand = new RelayCommand(RejectStatus, CanRejectStatus);
                }
                return m_RejectStatusCommand;
            }
        }

        /// <summary>
        /// Rejecting a soumission archives it and saves it through SaveCommand.
        /// </summary>
        private void RejectStatus(object parameter)
        {
            Data.PlanStatus = PlanStatusEnum.Archivee;
            this.SaveCommand.Execute(null); 
            CreateSoumissionLostIntervention();
        }

        /// <summary>
        /// Rejection is only available for soumissions.
        /// </summary>
        private bool CanRejectStatus(object parameter)
        {
            return Data.PlanStatus == PlanStatusEnum.Soumission;
        }
        #endregion RejectStatus

        #region AddItem

        /// <summary>
        /// For an active commande, a modification plan is created first. It is a clone with no
        /// items, whose ModifyPlanId points at the root plan: a plan that is already a modification
        /// passes on its own ModifyPlanId. For example, adding to plan 40 gives ModifyPlanId 40.
        /// The new plan starts today in purchase mode. The user then picks from the product's
        /// active items that are not already in the plan, and nothing is shown if none remain.
        /// </summary>
        private RelayCommand m_AddItemCommand;
        public ICommand AddItemCommand
        {
            get
            {
                if (m_AddItemCommand == null)
                {
                    m_AddItemCommand = new RelayCommand((object p) =>
                    {
                        if (!IsProposition)
                        {
                            if(Data.End.HasValue && Data.End.Value < DateTime.Today)
                            {
                                JCMsgBox.ShowError("Le plan est expiré, veuillez en créer un nouveau ou le renouveller"); 
                                return; 
                            }
                            var newPlan = Data.Clone(true);
                            newPlan.PlanItems.Clear();
                            if(Data.ModifyPlanId != 0)
                                newPlan.ModifyPlanId = Data.ModifyPlanId;
                            else
                                newPlan.ModifyPlanId = Data.Id; 

                            newPlan.Begin = DateTime.Today;
                            newPlan.BuyMode = PlanBuyModeEnum.Purchase;
                            Data = newPlan;
                        }
                        ProductItemCollection products = new ProductItemCollection(Data.ProductRef); 
                        products.Load(); 
                        var list = products.Where(x => x.IsActive && ! Data.PlanItems.Any(y => x.Id == y.ProductItemRef.Id)).ToList();
                        if (list.Count > 0)
                        {
                            ProductItemCollectionModel model = new ProductItemCollectionModel(list);
                            var item = model.Find(null, new JCEmptyWindow() { Title = "Items" });
                            if (item != null)
                                Data.AddItem(item); 
                        }
                    }, (object p) => Data.ProductRef != null && (IsProposition || (Data.PlanStatus == PlanStatusEnum.Commande && !Data.IsArchived && Data.BuyMode == PlanBuyModeEnum.Purchase && CanBuy())));
                }
                return m_AddItemCommand;
            }
        }
        #endregion AddItem
        #region CloneCommand

        /// <summary>
        /// Saves any pending changes, then replaces the attached plan with a clone. Not available
        /// for unsaved plans.
        /// </summary>
        private RelayCommand m_CloneCommand;
        public ICommand CloneCommand
        {
            get
            {
                if (m_CloneCommand == null)
                {
                    m_CloneCommand = new RelayCommand((object x) =>
                    {
                        if (Data.IsDirty) Data.Save();
                        Data = Data.Clone(true); 
                    }, 
                    (object x) => ! Data.IsNew);
                }
                return m_CloneCommand;
            }
        }

        #endregion CloneCommand

        #region DeleteCommand
        /// <summary>
        /// Removes the selected item together with the items whose product item's ParentId equals
        /// the selected item's product item id, which are its direct children. The matches are
        /// copied to a list before removal, so the collection is not changed while it is being
        /// enumerated. Only enabled for open propositions.
        /// </summary>
        private RelayCommand m_DeleteItemCommand;

        public ICommand DeleteItemCommand
        {
            get
            {
                if (m_DeleteItemCommand == null)
                {
                    m_DeleteItemCommand = new RelayCommand((object p) =>
                    {
                        foreach (var item in Data.PlanItems.Where(x => x == p || x.ProductItemRef.ParentId == (p as PlanItem).ProductItemRef.Id).ToList())
                        {
                            Data.PlanItems.Remove(item);
                        }
                    }, 
                    (object p) => { return IsProposition; });
                }
                return m_DeleteItemCommand;
            }
        }
        #endregion DeleteCommand

        #region Synchro
        /// <summary>
        /// Rebuilds a proposition from its product in this order: prefetch the product items,
        /// resync the items, sync prices, sync with purchase data, then refresh prices and totals.
        /// AttachData also runs this for open propositions.
        /// </summary>
        private RelayCommand m_SynchroCommand;

        public ICommand SynchroCommand
        {
            get
            {
                if (m_SynchroCommand == null)
                {
                    m_SynchroCommand = new RelayCommand((object p) =>
                    {
                        Data.PrefetchProductItems();
                        Data.ResychProductItems();
                        Data.SyncPrices();
                        Data.SynchWithPurchase();
                        RefreshPrices();
                    }, 
                    (object p) => { return Data.ProductId != 0 && IsProposition; });
                }
                return m_SynchroCommand;
            }
        }
        #endregion Synchro

        #region Renew
        /// <summary>
        /// Replaces the attached plan with the renewal the plan produces. Only allowed for an
        /// active commande that is not itself a modification plan.
        /// </summary>
        private RelayCommand m_RenewCommand;

        public ICommand RenewCommand
        {
            get
            {
                if (m_RenewCommand == null)
                {
                    m_RenewCommand = new RelayCommand((object p) =>
                    {
                        Data = Data.Renew(); 
                    }, 
                    (object p) => { return Data.PlanStatus == PlanStatusEnum.Commande && !Data.IsArchived && ! (Data.ModifyPlanId > 0); });
                }
                return m_RenewCommand;
            }
        }
        #endregion Renew
        #region Word

        /// <summary>
        /// Generates a Word document for a saved plan.
        /// </summary>
        private RelayCommand m_WordCommand;

        public ICommand WordCommand
        {
            get
            {
                if (m_WordCommand == null)
                {
                    m_WordCommand = new RelayCommand((object p) =>
                    {
                        ForfaitWordGenerator wordGen = new ForfaitWordGenerator(Data);
                        wordGen.SendToWord(); 
                    }, 
                    (object p) => !Data.IsNew);
                }
                return m_WordCommand;
            }
        }
        #endregion Word

        #region GenerateIntervention

        /// <summary>
        /// Enabled for commandes that are leased or that have never been invoiced.
        /// </summary>
        private RelayCommand m_GenerateInterventionCommand;

        public ICommand GenerateInterventionCommand
        {
            get
            {
                if (m_GenerateInterventionCommand == null)
                {
                    m_GenerateInterventionCommand = new RelayCommand(GenerateIntervention, (x)=>
                    Data.PlanStatus == PlanStatusEnum.Commande && (Data.BuyMode == PlanBuyModeEnum.Lease || !Data.LastInvoiceDate.HasValue)); 
                }
                return m_GenerateInterventionCommand;
            }
        }

		/// <summary>
		/// Suggests a date and lets the user edit it before the intervention is created. For a
		/// lease, the suggested date is one month after the last invoice, or the billing date if
		/// the plan has never been invoiced. For a purchase it is today. For example, a last
		/// invoice on 15 March suggests 15 April.
		/// </summary>
		private void GenerateIntervention(object parameter)
		{
			DateTime interventionDate;
			if (Data.LastInvoiceDate.HasValue && Data.BuyMode== PlanBuyModeEnum.Lease)
			{
				interventionDate = Data.LastInvoiceDate.Value.AddMonths(1);
			}
			else if (Data.BuyMode == PlanBuyModeEnum.Lease)
			{
				interventionDate = Data.BillingDate.Value; 
			}
			else
			{
				interventionDate = DateTime.Today;
			}
			var title = "Création des interventions"; 
			var message = "Désirez-vous créer l'intervention pour cette commande à la date suivante ?"; 
			if (JCAskDateDialog.AskDate(title, message, ref interventionDate))
			{
				CreateCommandIntervention(interventionDate);
			}
        }

        #endregion GenerateIntervention

        #region GenerateFinalIntervention
        /// <summary>
        /// Marks a leased commande as fully paid.
        /// </summary>
        private RelayCommand m_GenerateFinalInterventionCommand;

        public ICommand GenerateFinalInterventionCommand
        {
            get
            {
                if (m_GenerateFinalInterventionCommand == null)
                {
                    // Disabled once the billing or last invoice date is in year 2099 or later.
                    // When End is set, the command is only enabled while End is after BillingDate.
                    // Because GenerateFinalIntervention writes End, or 1 January 2099, into
                    // BillingDate, the command disables itself after it has been used.
                    m_GenerateFinalInterventionCommand = new RelayCommand(GenerateFinalIntervention, (x) => {
                        bool ret = Data.PlanStatus == PlanStatusEnum.Commande && Data.BuyMode == PlanBuyModeEnum.Lease;
                        if (ret)
                        {
                            if (Data.BillingDate != null && Data.BillingDate.Value.Year >= 2099)
                                ret = false;
                            else if (Data.LastInvoiceDate != null && Data.LastInvoiceDate.Value.Year >= 2099)
                                ret = false;
                            else if (Data.End != null)
                                ret = Data.End > Data.BillingDate;
                        }
                        return ret;
                    });
                }
                return m_GenerateFinalInterventionCommand;
            }
        }

        /// <summary>
        /// When the user confirms, BillingDate becomes End, or 1 January 2099 when there is no end,
        /// and LastInvoiceDate is cleared. The plan is then saved.
        /// </summary>
        private void GenerateFinalIntervention(object parameter)
        {
            DateTime dateIntervention = new DateTime(2099, 1, 1);
            if(Data.End != null)
                dateIntervention = Data.End.Value;

            var result = JCMsgBox.ShowYesNo("Désirez-vous marquer cette commande comme étant payée entièrement ?", MessageBoxYesNoAction.MarkAsPaid);
            if (result == MessageBoxResult.Yes)
            {
                Data.BillingDate = dateIntervention;
                Data.LastInvoiceDate = null;
                ExecuteSave(null);
            }
        }
        #endregion GenerateFinalIntervention
        #region StopCommand
        /// <summary>
        /// Created lazily and reused.
        /// </summary>
        private ICommand m_StopCommand;

        public ICommand StopCommand
        {
            get
            {
                if (m_StopCommand == null)
                {
                    m_StopCommand = new RelayCommand(ExecuteStopCommand, CanExecuteStopCommand);
                }
                return m_StopCommand;
            }
        }

        /// <summary>
        /// Only acts on commandes. For a purchase, the default end date is today, or End if that
        /// date has already passed. For a lease, the default starts at today and is then replaced
        /// by one month after the last invoice or, if the plan was never invoiced, by the billing
        /// date. When the user confirms a date, it is stored as the cancellation date, the plan is
        /// archived and saved.
        /// </summary>
        private void ExecuteStopCommand(object parameter)
        {
            if (Data.PlanStatus == PlanStatusEnum.Commande)
            {
                DateTime cancellationDate = DateTime.Today;
                if (Data.End != null && Data.End < cancellationDate)
                    cancellationDate = Data.End.Value;

                var title = "Annulation d'un plan de service";
                var desc = "";
                if (Data.BuyMode == PlanBuyModeEnum.Purchase)
                { 
                    desc = "Le contrat sera terminé à la date suivante." + Environment.NewLine + "Désirez-vous continuer ?";
                }
                else
                {
                    cancellationDate = DateTime.Today;  
                    desc = "L'abonnement prendra fin à la date suivante." + Environment.NewLine + "Désirez-vous continuer ?";
                    // Si pour le mois suivant on a déjà facturé, la date de fin est du premier jour du mois suivant la facture
                    if (Data.LastInvoiceDate != null)
                        cancellationDate = Data.LastInvoiceDate.Value.AddMonths(1);
                    else if (Data.BillingDate != null)
                    {
                        cancellationDate = Data.BillingDate.Value;
                    }
                }
                if (JCAskDateDialog.AskDate(title, desc, ref cancellationDate))
                {
                    Data.CancellationDate = cancellationDate;
                    Data.IsArchived = true; 
                    ExecuteSave(null);
                }
            }
        }
        /// <summary>
        /// Enabled for commandes that have no cancellation date yet.
        /// </summary>
        private bool CanExecuteStopCommand(object paramter)
        {
            if (Data != null)
            {
                return Data.PlanStatus == PlanStatusEnum.Commande && Data.CancellationDate == null;
            }
            return false;
        }
        #endregion StopCommand
        #region DeleteCommand
        private ICommand m_DeleteCommand;

        public ICommand DeleteCommand
        {
            get
            {
                if (m_DeleteCommand == null)
                {
                    m_DeleteCommand = new RelayCommand(ExecuteDeleteCommand, CanExecuteDeleteCommand);
                }
                return m_DeleteCommand;
            }
        }

        /// <summary>
        /// An unsaved plan is just cancelled. For saved plans, the warning depends on status. The
        /// deletion runs on a fresh instance loaded by id through PlanCreator, not on the attached
        /// plan. On success the parent window is allowed to close and the container is closed.
        /// Otherwise the returned status is shown in an error message.
        /// </summary>
        private void ExecuteDeleteCommand(object parameter)
        {
            if (Data.IsNew) 
            {
                ExecuteCancel(null);
                return;
            }
            MessageBoxResult result = MessageBoxResult.None;
            if (Data.PlanStatus == PlanStatusEnum.Commande && Data.CancellationDate != null)
            {
                result = JCMsgBox.ShowYesNoCancel("La commande sera supprimée. Désirez-vous continuer ?" + Environment.NewLine + "NB : Les commandes ne devraient pas être supprimées");
            }
            else if (Data.PlanStatus == PlanStatusEnum.Soumission)
            {
                result = JCMsgBox.ShowYesNoCancel("La soumission sera supprimée. Désirez-vous continuer ?" + Environment.NewLine + "NB : Les soumissions ne devraient pas être supprimées");
            }
            else
            {
                result = JCMsgBox.ShowYesNoCancel("La proposition sera supprimée. Désirez-vous continuer ?", MessageBoxYesNoAction.Delete);
            }
            if (result == MessageBoxResult.Yes)
            {
                var plan = PlanCreator.Instance.Create(Data.Id);
                plan.IsDeleted = true;
                var status = plan.Delete();
                if (status == Status.Succeed)
                {
                    ContainerManager.CanCloseParentWindow = true;
                    ContainerManager.CloseContainer(true);
                }
                else
                {
                    JCMsgBox.ShowError(string.Format(UIStrings.DeletionErr, status.ToString()));
                }
            }
        }

        /// <summary>
        /// Allowed for propositions, archived plans and soumissions, and for commandes only once
        /// they have a cancellation date. For example, an active commande with no cancellation date
        /// fails both tests.
        /// </summary>
        private bool CanExecuteDeleteCommand(object paramter)
        {
            if (Data != null)
            {
                return !(Data.PlanStatus != PlanStatusEnum.Proposition  && Data.PlanStatus != PlanStatusEnum.Archivee && Data.PlanStatus != PlanStatusEnum.Soumission) ||
                    (Data.PlanStatus == PlanStatusEnum.Commande && Data.CancellationDate != null);
            }
            return false;
        }
        #endregion DeleteCommand

        /// <summary>
        /// Forwards the plan's overall validation error, or returns an empty string when no plan is
        /// attached.
        /// </summary>
        public string Error
        {
            get
            {
                if (Data != null)
                    return Data.Error;
                else
                    return ""; 
            }
        }

        /// <summary>
        /// Only MatterNumber is validated, by forwarding to the plan's MatterId error so that the
        /// matter box shows it. Every other column returns null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (Data != null)
                {
                    if (columnName == "MatterNumber")
                        return Data["MatterId"];
                }
                return null;
            }
        }
        
        #region DoCommand
        /// <summary>
        /// Named command shown in the item list. When executed, it puts this plan's control view
        /// into the container, and it is always enabled.
        /// </summary>
        private ICommand m_DoCommand = null;
        public ICommand DoCommand
        {
            get
            {
                if (m_DoCommand == null)
                {
                    m_DoCommand = new NamedRelayCommand("DoCommand", ExecuteDoCommand, CanExecuteDoCommand, RelayCommand.RoutedCommandLocation.ItemList);
                }
                return m_DoCommand;
            }
            set
            {
                
            }
        }

        private void ExecuteDoCommand(object parameter)
        {
            ContainerManager.SetContent(ControlView); 
        }

        private bool CanExecuteDoCommand(object parameter)
        {
            return true;
        }
        #endregion DoCommand

        #region ForceSyncTotal
        /// <summary>
        /// Named command shown in the item list that recomputes a plan's stored totals.
        /// </summary>
        private ICommand m_ForceSyncroTotal;

        public ICommand ForceSyncroTotal
        {
            get
            {
                if (m_ForceSyncroTotal == null)
                {
                    m_ForceSyncroTotal = new NamedRelayCommand("Re-Sync Total", ExecuteForceSyncroTotal, CanExecuteForceSyncroTotal, RelayCommand.RoutedCommandLocation.ItemList);
                }
                return m_ForceSyncroTotal;
            }
        }

        /// <summary>
        /// Syncs prices and runs a forced total calculation. The user is asked whether to save only
        /// when the plan is dirty after these steps.
        /// </summary>
        private void ExecuteForceSyncroTotal(object parameter)
        {
            Data.SyncPrices(); 
            CalculateTotal(true);
            if(Data.IsDirty)
            {
                if(JCMsgBox.ShowYesNo("Les totaux ont ete recalculé. Désirez-vous sauvegarder les modifications ?", MessageBoxYesNoAction.Save) == MessageBoxResult.Yes)
                    Data.Save();
            }
        }

        private bool CanExecuteForceSyncroTotal(object parameter)
        {
            return true;
        }
        #endregion ForceSyncTotal
        #endregion Commands
    }
}
