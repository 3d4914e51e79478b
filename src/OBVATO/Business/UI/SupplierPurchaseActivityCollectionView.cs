/*
 * Lists the activity lines of a supplier purchase. New lines are prefilled from the purchase,
 * TotalAmount notifications follow edits, and the activity-definition and matter codes typed into
 * a line are resolved. PurchaseModel has to be set before a line is added, because ExecuteAddItem
 * reads the purchase date and unallocated value from it. The search and list commands share
 * SetActivityDefinition and SetMatter and differ only in whether an empty search clears the
 * reference.
 */
using OBVATO.Business.Model;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using OBVATO.Core.DataObjects;
using OBVATO.Core;
using System.Windows.Input;
using OBVATO.Core.UI;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class SupplierPurchaseActivityCollectionView : BusinessObjectCollectionView
    {

        #region Properties

        /// <summary>
        /// Read from the activity collection; a change notification is raised when a line's Amount
        /// changes and whenever the collection changes.
        /// </summary>
        public decimal TotalAmount
        {
            get{return Activities.TotalAmount;}
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The matter id is stored only for GetMatterRef.
        /// </summary>
        public SupplierPurchaseActivityCollectionView(ActivityCollectionModel activities, int matterId, Context context = null, JCContainerManager containerManager = null) :
            base(activities, context, containerManager)
        {
            m_MatterId = matterId;
        }

        /// <summary>
        /// Builds a new Matter through the shared creator on every call rather than caching one.
        /// </summary>
        private Matter GetMatterRef()
        {
            return Singleton<MatterCreator>.Instance.Create(m_MatterId, Context);
        }

        #endregion


        #region PurchaseModel

        /// <summary>
        /// Setting a different purchase raises PurchaseModel; assigning the same reference does
        /// nothing.
        /// </summary>
        private SupplierPurchaseModel m_PurchaseModel;

        public SupplierPurchaseModel PurchaseModel
        {
             get
            {
                return m_PurchaseModel;
            }
            set
            {
                if (m_PurchaseModel != value)
                {
                    m_PurchaseModel = value;
                    this.NotifyPropertyChanged("PurchaseModel");
                }
            }

        }

        #endregion
    
        private int m_MatterId;


        
        #region Overrides

        /// <summary>
        /// Passes null as the first argument, along with the purchase's TransDate and
        /// UnallocatedValue, so the new line is created from the part of the purchase not yet
        /// allocated.
        /// </summary>
        protected override void ExecuteAddItem(object parameter)
        {
            ActivityCollectionItemModel newActivity = new ActivityCollectionItemModel(BTLedgerSupplier.CreateActivityFromSupplierPurchase(null, Context, PurchaseModel.TransDate, PurchaseModel.UnallocatedValue));
            AddItem(newActivity);
        }



        /// <summary>
        /// Only Amount edits can change the total, so other property edits raise no TotalAmount
        /// notification.
        /// </summary>
        protected override void OnCollectionItemModified(object sender, Utilities.CollectionItemModifiedEventArgs e)
        {
            if (e.PropertyName == "Amount")
            {
                NotifyPropertyChanged("TotalAmount");
            }
            base.OnCollectionItemModified(sender, e);
        }

        /// <summary>
        /// Any add, removal or reset can change the total.
        /// </summary>
        protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("TotalAmount");
            base.OnCollectionChanged(sender, e);
        }

        /// <summary>
        /// Other item types yield 0 instead of an id.
        /// </summary>
        protected override object GetId(object item)
        {
            ActivityCollectionItemModel data = item as ActivityCollectionItemModel;
            if (data != null)
                return ((BusinessObjectModel)data).Id;
            return 0;
        }

        #endregion

        #region Indirectly used elements

        protected ActivityCollectionModel Activities { get { return Collection as ActivityCollectionModel; } }

        private ICommand m_SearchActivityDefCommand;

        public ICommand SearchActivityDefCommand
        {
            get
            {
                if (this.m_SearchActivityDefCommand == null)
                        this.m_SearchActivityDefCommand = new RelayCommand(x => this.SetActivityDefinition(x as JCObjectDependancySelectionControl.CommandParameter, true));
                return this.m_SearchActivityDefCommand;
            }
        }
        
        private ICommand m_ListActivityDefCommand;

        public ICommand ListActivityDefCommand
        {
            get
            {
                if (this.m_ListActivityDefCommand == null)
                        this.m_ListActivityDefCommand = new RelayCommand(x => this.SetActivityDefinition(x as JCObjectDependancySelectionControl.CommandParameter, false));
                return this.m_ListActivityDefCommand;
            }
        }

        /// <summary>
        /// Typing the line's current code does nothing. With text, or in list mode even without
        /// text, the closest definition is looked up and assigned only when it is found and
        /// differs. An empty search in search mode clears the definition. Example: a line with
        /// amount 120 whose code is changed to another definition keeps its 120 after the sync.
        /// </summary>
        public void SetActivityDefinition(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            string searchString = param.SearchString;
            ActivityCollectionItemModel data = param.Data as ActivityCollectionItemModel;

            if (!string.IsNullOrEmpty(searchString) && searchString == data.DefinitionCode)
                return;

            if (!string.IsNullOrEmpty(searchString) || !removeRefOnEmpty)
            {
                ActivityDefinition selected = EventHelper.LookForSimilarActivityCode(Context, searchString, true);

                if (selected != null && data.DefinitionId != selected.Id)
                {
                    //Saving the amount and assigning it back
                    decimal? amount = data.Amount;
                    data.DefinitionId = selected.Id;
                    // The sync can overwrite fields taken from the definition, which is why the
                    // saved amount is put back right after it.
                    BTActivity.SyncActivityDefinition(data.GetActivity());
                    data.Amount = amount;
                }
            }
            else
            {
                // An id of 0 leaves the line with no activity definition.
                data.DefinitionId = 0;
            }
        }

        #endregion

        #region Indirectly used elements

        private ICommand m_SearchMatterCommand;

        public ICommand SearchMatterCommand
        {
            get
            {
                if (this.m_SearchMatterCommand == null)
                        this.m_SearchMatterCommand = new RelayCommand(x => this.SetMatter(x as JCObjectDependancySelectionControl.CommandParameter));
                return this.m_SearchMatterCommand;
            }
        }
        
        private ICommand m_ListMatterCommand;

        public ICommand ListMatterCommand
        {
            get
            {
                if (this.m_ListMatterCommand == null)
                        this.m_ListMatterCommand = new RelayCommand(x => this.SetMatter(x as JCObjectDependancySelectionControl.CommandParameter, false));
                return this.m_ListMatterCommand;
            }
        }

        /// <summary>
        /// Follows the same rules as SetActivityDefinition without keeping the amount; a lookup
        /// that finds nothing leaves the line's matter as it was.
        /// </summary>
        public void SetMatter(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            string searchString = param.SearchString;
            ActivityCollectionItemModel data = param.Data as ActivityCollectionItemModel;

            if (!string.IsNullOrEmpty(searchString) && searchString == data.MatterNumber)
                return;

            if (!string.IsNullOrEmpty(searchString) || !removeRefOnEmpty)
            {
                Matter selected = MatterHelper.LookForSimilarMatterNumber(Context, searchString);
                if (selected != null && data.MatterId != selected.Id)
                {
                    data.MatterId = selected.Id;
                }
            }
            else
            {
                // An empty search in search mode detaches the line from any matter.
                data.MatterId = 0;
            }
        }

        #endregion

    }

      
}
