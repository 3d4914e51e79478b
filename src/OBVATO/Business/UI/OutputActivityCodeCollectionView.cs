/*
 * Shows the output activity codes of a mapping as a multi-select list with Code, Fr and En
 * columns. Next to it, a parallel collection of OutputActivityCodeCollectionItemView wrappers
 * feeds the item editors. That wrapper list is built on first read of OutputActivityItems and then
 * kept in step by OnCollectionChanged; each wrapper gets the CSR handler, created on first read if
 * none was set. Adding creates a new output code tied to the model's ActivityCodeMappingItems.
 * Removing takes a wrapper and passes its model to the base RemoveItem, and rows of type
 * ActivityTypeToActivityCode cannot be removed. DetachCollection releases the wrappers and their
 * input lists.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Business.UI
{
    public class OutputActivityCodeCollectionView : BusinessObjectCollectionView
    {
        //==================================================================================================================================================================
        // Private members
        //==================================================================================================================================================================
        ICSRHandler m_CSRHandler;
        /// <summary>
        /// Null until OutputActivityItems is first read; DetachCollection sets it back to null.
        /// </summary>
        ObservableCollection<OutputActivityCodeCollectionItemView> m_OutputActivityItems;
        
        //==================================================================================================================================================================
        // Constructor
        //==================================================================================================================================================================
        public OutputActivityCodeCollectionView(OutputActivityCodeCollectionModel outputActivityCodes, Context context = null, JCContainerManager containerManager = null, bool closeOnSelect = false)
            : base(outputActivityCodes, context, containerManager)
        {
            //Initialization useful to use OutputActivityCodeCollectionView in Juridoc module
            CloseOnSelect = closeOnSelect;
            FilterWindowIsOpen = false;
            AllowSelectionMultiple = true;
           

            ModelUniqueTag = "OutputActivityCodeCollectionView";
            // Columns are appended to the base ColumnDefinitions in each constructor call; each
            // UniqueTag joins ModelUniqueTag and the property name, for example
            // OutputActivityCodeCollectionView.Code.
            ColumnDefinitions.Add(new JCTextColumnDefinition("Code", "Code", true) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Code" });
            ColumnDefinitions.Add(new JCTextColumnDefinition("Fr", "DescriptionFr", true) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".DescriptionFr" });
            ColumnDefinitions.Add(new JCTextColumnDefinition("En", "DescriptionEn", true) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".DescriptionEn" });
        }

        //==================================================================================================================================================================
        // Get the ObservableCollection from the m_Collection
        //==================================================================================================================================================================
        public ObservableCollection<OutputActivityCodeCollectionItemView> OutputActivityItems
        {
            get
            {
                // Stays null while the collection is not an OutputActivityCodeCollectionModel.
                if (m_OutputActivityItems == null && OutputActivityCodes != null)
                {
                    // Each wrapper gets the CSRHandler property, which creates a handler if none
                    // was set, so all wrappers built here share one handler.
                    m_OutputActivityItems = new ObservableCollection<OutputActivityCodeCollectionItemView>(OutputActivityCodes.Select(x => new OutputActivityCodeCollectionItemView(x,Context){CSRHandler = CSRHandler}));
                }                
                return m_OutputActivityItems;
            }
        }



        //==================================================================================================================================================================
        // CSR helper
        //==================================================================================================================================================================
        public ICSRHandler CSRHandler
        {
            get
            {
                // Created on first read for this view's Context, unless a handler was assigned
                // before.
                if (m_CSRHandler == null)
                {
                    m_CSRHandler = new ValriRio.CSRHandler(Context);
                   
                }
                return m_CSRHandler;
            }
            set
            {
                // Only a different handler raises the notification. Wrappers already built keep
                // the handler they were given.
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;
                    NotifyPropertyChanged("CSRHandler");
                }
            }
        }


        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["StenographyIcon"] as Style };
            // Returns ShowModal's result to the caller.
            return ContainerManager.ShowModal(window , "Sélection d'une output de code d'activité d'un mapping", this.ControlView, this);
        }
        protected override void ExecuteAddItem(object parameter)
        {
            // The new item gets a new ActivityCode as its TargetCode and is linked to the
            // collection model's ActivityCodeMappingItems.
            this.AddItem(new OutputActivityCodeCollectionItemModel(new ActivityCodeMappingItem(Context) { TargetCode = new ActivityCode(Context) }, OutputActivityCodes.ActivityCodeMappingItems));
        }
        protected override void ExecuteRemoveItem( object parameter)
        {
            // The parameter must be a wrapper; null or a bare model is ignored, and the base
            // RemoveItem receives the wrapper's model.
            if (parameter != null && parameter is OutputActivityCodeCollectionItemView)
            {
                OutputActivityCodeCollectionItemView item = parameter as OutputActivityCodeCollectionItemView;
                RemoveItem(item.Model);

            }
        }


        //==================================================================================================================================================================
        // Keep the item views in step with the collection
        //==================================================================================================================================================================
        protected override void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The base handles the change first; the wrapper list is updated afterwards.
            base.OnCollectionChanged(sender, e);

            // New items get wrappers only once the wrapper list exists. Before that, the first
            // read of OutputActivityItems builds wrappers for all items, new ones included.
            if (e.NewItems != null && m_OutputActivityItems != null)
            {
                foreach (OutputActivityCodeCollectionItemModel item in e.NewItems)
                {
                    
                    OutputActivityItems.Add( new OutputActivityCodeCollectionItemView(item, Context){CSRHandler = CSRHandler});

                }
            }



            if (e.OldItems != null)
            {
                foreach (OutputActivityCodeCollectionItemModel item in e.OldItems)
                {
                    // Wrappers are matched to removed items by model reference; a removed item
                    // without a wrapper is skipped.
                    OutputActivityCodeCollectionItemView viewModel = OutputActivityItems.FirstOrDefault(x => x.Model == item);
                    if (viewModel != null)
                    {

                        OutputActivityItems.Remove(viewModel);
                    }
                }
            }

        }
        //==================================================================================================================================================================
        // The id is the id of the item's model
        //==================================================================================================================================================================
        protected override object  GetId(object item)
        {
            OutputActivityCodeCollectionItemModel outputActivityCodeModel = item as OutputActivityCodeCollectionItemModel;
            if (outputActivityCodeModel != null)
            {
                return outputActivityCodeModel.Id;
            }
            // Items that are not an OutputActivityCodeCollectionItemModel get id 0.
            return 0;
        }

        protected override string GetCollectionErrorMsg(int errorLvl = 0)
        {
            if (OutputActivityCodes != null)
            {
                // Passes the bullet prefix and errorLvl on to the collection model, which builds
                // the message.
                return  OutputActivityCodes.GetCollectionErrorMsg("  • ", errorLvl);
            }

            return null;
        }

        protected OutputActivityCodeCollectionModel OutputActivityCodes
        {
            get
            {
                // An as cast: null when the base collection is not an
                // OutputActivityCodeCollectionModel.
                return Collection as OutputActivityCodeCollectionModel;
            }
        }

        protected override bool CanExecuteRemoveItem(object parameter)
        {
            if(parameter is OutputActivityCodeCollectionItemView)
            {

                // A wrapper whose RelationType has no value can be removed; one with a value can
                // unless it is ActivityTypeToActivityCode. For example, a null RelationType gives
                // true.
                return (parameter as OutputActivityCodeCollectionItemView).Model.RelationType.HasValue? (parameter as OutputActivityCodeCollectionItemView).Model.RelationType != ActivityCodeMappingType.ActivityTypeToActivityCode: true ;
            }

            // For any other parameter, the base decides.
            return base.CanExecuteRemoveItem(parameter);
        }

        public override void DetachCollection()
        {
            // The base detaches its collection before the wrappers are released.
            base.DetachCollection();
            if (m_OutputActivityItems != null)
            {
                // Each item's input list is detached before the views are dropped. An item whose
                // model has no input code is skipped: reading InputActivityCodes would build its
                // never-opened list and add an empty input code to the model.
                foreach(OutputActivityCodeCollectionItemView item in m_OutputActivityItems.Where(x => x.Model.InputActivityCodes.Count > 0))
                {
                    item.InputActivityCodes.DetachCollection();
                }
            }
            // Also runs when no wrappers were built; the next read of OutputActivityItems rebuilds
            // them from the current collection.
            m_OutputActivityItems = null;
        }
 
    }
}
