/*
 * Backs the grid of activities attached to a supplier credit. New rows are seeded from the
 * credit's transaction date and unallocated value, so PurchaseModel must be set before
 * ExecuteAddItem runs. TotalAmount change notifications are raised when rows are added or removed,
 * or when a row's Amount is edited. The search and list commands turn a typed definition code or
 * matter number into an id on the row that the selection control passes in.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.BusinessTools;
using System;
using System.Windows.Input;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	public class SupplierCreditActivityCollectionView : BusinessObjectCollectionView
    {
        /// <summary>
        /// Matter id given at construction; in this class it is read only by GetMatterRef.
        /// </summary>
        int m_MatterId;

        public SupplierCreditActivityCollectionView(ActivityCollectionModel activities, int matterId, OBVATO.Core.DataObjects.Context context = null, OBVATO.Core.UI.JCContainerManager containerManager = null)
            : base(activities, context, containerManager)
        {
            m_MatterId = matterId;
        }

        public decimal TotalAmount
        {
            get
            {
                return Activities.TotalAmount;
            }
        }

        /// <summary>
        /// Builds a matter object for the stored id in the current context through the shared
        /// MatterCreator instance.
        /// </summary>
        private OBVATO.Core.DataObjects.Matter GetMatterRef()
        {
            return Singleton<OBVATO.Core.DataObjects.MatterCreator>.Instance.Create(m_MatterId, Context);
        }

        #region PurchaseModel

        OBVATO.Business.Model.SupplierCreditModel m_PurchaseModel;
        /// <summary>
        /// Credit whose date and unallocated value seed new rows; it is null until assigned, and
        /// ExecuteAddItem would then throw. Change is raised only when a different instance is
        /// assigned.
        /// </summary>
        public OBVATO.Business.Model.SupplierCreditModel PurchaseModel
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
                    NotifyPropertyChanged("PurchaseModel");
                }
            }
        }
        #endregion
        protected override void ExecuteAddItem(object parameter)
        {
            // The first argument is passed as null; the credit's transaction date and unallocated
            // value go to the ledger helper that builds the activity.
            var activity = BTLedgerSupplier.CreateActivityFromSupplierPurchase(null, this.Context, this.PurchaseModel.TransDate, this.PurchaseModel.UnallocatedValue);
            AddItem(new OBVATO.Business.Model.ActivityCollectionItemModel(activity));
        }

        /// <summary>
        /// Only Amount edits can change the total, so edits to other properties do not raise
        /// TotalAmount; the base handler still runs for every edit.
        /// </summary>
        protected override void OnCollectionItemModified(object sender, OBVATO.Utilities.CollectionItemModifiedEventArgs e)
        {
            if (e.PropertyName == "Amount")
            {
                this.NotifyPropertyChanged("TotalAmount");
            }

            base.OnCollectionItemModified(sender, e);
        }

        /// <summary>
        /// Any add, remove or reset can change the sum, so the total is re-raised for every
        /// collection change before the base handler runs.
        /// </summary>
        protected override void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.NotifyPropertyChanged("TotalAmount");
            base.OnCollectionChanged(sender, e);
        }

        protected override object GetId(object item)
        {
            // Rows that are not activity items get id 0.
            OBVATO.Business.Model.ActivityCollectionItemModel activityModel = item as OBVATO.Business.Model.ActivityCollectionItemModel;

            if (activityModel != null)
                return activityModel.Id;

            return 0;
        }

        /// <summary>
        /// Null if the base collection is not an ActivityCollectionModel, in which case TotalAmount
        /// would throw.
        /// </summary>
        protected OBVATO.Business.Model.ActivityCollectionModel Activities
        {
            get
            {
                return this.Collection as OBVATO.Business.Model.ActivityCollectionModel;
            }
        }

        private ICommand m_SearchActivityDefCommand;
        private ICommand m_ListActivityDefCommand;

        /// <summary>
        /// Created on first use; the search command keeps removeRefOnEmpty at true, so clearing the
        /// text clears the definition.
        /// </summary>
        public ICommand SearchActivityDefCommand
        {
            get
            {
                if (m_SearchActivityDefCommand == null)
                {
                    m_SearchActivityDefCommand = new RelayCommand(x => this.SetActivityDefinition(x as JCObjectDependancySelectionControl.CommandParameter));
                }

                return m_SearchActivityDefCommand;
            }
        }

        public ICommand ListActivityDefCommand
        {
            get
            {
                if (m_ListActivityDefCommand == null)
                {
                    // Unlike the search command, the list command passes false, so empty text
                    // still runs a lookup instead of clearing the reference.
                    m_ListActivityDefCommand = new RelayCommand(x => this.SetActivityDefinition(x as JCObjectDependancySelectionControl.CommandParameter, false));
                }

                return m_ListActivityDefCommand;
            }
        }

        /// <summary>
        /// param.Data must be an ActivityCollectionItemModel, otherwise the comparisons below
        /// throw. If the text equals the row's current code, nothing happens. If the text is empty
        /// and removeRefOnEmpty is true, the definition is reset to 0. Otherwise the closest
        /// matching definition is looked up, and it is applied only when found and different from
        /// the current one.
        /// </summary>
        public void SetActivityDefinition(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            var value = param.SearchString;
            var activityCollectionItem = param.Data as OBVATO.Business.Model.ActivityCollectionItemModel;

            if (!String.IsNullOrEmpty(value) && value == activityCollectionItem.DefinitionCode)
            {
                return;
            }

            if (!String.IsNullOrEmpty(value) || !removeRefOnEmpty)
            {
                var activityDefinition = EventHelper.LookForSimilarActivityCode(Context, value, true);

                if (activityDefinition != null && activityCollectionItem.DefinitionId != activityDefinition.Id)
                {
                    // The amount is kept before syncing the definition onto the activity and
                    // written back afterwards, so a user-entered amount survives the sync.
                    var amount = activityCollectionItem.Amount;
                    activityCollectionItem.DefinitionId = activityDefinition.Id;
                    BTActivity.SyncActivityDefinition(activityCollectionItem.GetActivity());
                    activityCollectionItem.Amount = amount;
                }
            }
            else
            {
                activityCollectionItem.DefinitionId = 0;
            }
        }

        private ICommand m_SearchMatterCommand;
        private ICommand m_ListMatterCommand;

        public ICommand SearchMatterCommand
        {
            get
            {
                if (m_SearchMatterCommand == null)
                {
                    m_SearchMatterCommand = new RelayCommand(x => this.SetMatter(x as JCObjectDependancySelectionControl.CommandParameter));
                }

                return m_SearchMatterCommand;
            }
        }

        public ICommand ListMatterCommand
        {
            get
            {
                if (m_ListMatterCommand == null)
                {
                    m_ListMatterCommand = new RelayCommand(x => this.SetMatter(x as JCObjectDependancySelectionControl.CommandParameter, false));
                }

                return m_ListMatterCommand;
            }
        }

        /// <summary>
        /// Follows the same steps as SetActivityDefinition, but for the row's matter number and
        /// MatterId, with no sync step.
        /// </summary>
        public void SetMatter(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
        {
            var value = param.SearchString;
            var activityCollectionItem = param.Data as OBVATO.Business.Model.ActivityCollectionItemModel;

            if (!String.IsNullOrEmpty(value) && value == activityCollectionItem.MatterNumber)
            {
                return;
            }

            if (!String.IsNullOrEmpty(value) || !removeRefOnEmpty)
            {
                var Matter = MatterHelper.LookForSimilarMatterNumber(Context, value, true, null, false, true);

                if (Matter != null && activityCollectionItem.MatterId != Matter.Id)
                {
                    activityCollectionItem.MatterId = Matter.Id;
                }
            }
            else
            {
                activityCollectionItem.MatterId = 0;
            }
        }
    }
}
