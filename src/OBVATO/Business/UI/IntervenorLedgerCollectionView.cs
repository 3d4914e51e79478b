using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Filter.SpecializedCriteria;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Lists payers and refreshes any of them whose actor is changed in the actor editor.
    /// </summary>
    public class IntervenorLedgerCollectionView : BusinessObjectCollectionView
    {
        private HashSet<int> m_ActorIdsToRefresh;

        public IntervenorLedgerCollectionView(List<PayerCollectionItemModel> intervenors, Context context = null, JCContainerManager containerManager = null) :
           base(intervenors, context, containerManager)
        {
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            // Items that are not intervenor models are ignored.
            if (parameter != null && parameter is IntervenorCollectionItemModel)
            {
                IntervenorCollectionItemModel intervenor = parameter as IntervenorCollectionItemModel;

                // Init list of actors that need refreshing
                m_ActorIdsToRefresh = new HashSet<int>();

                // subscribe to DataObjectChanged  notification so all changed actors get added to the list
                DataObjectNotifier.AddHandler(DataObjectNotifier_DataObjectChanged);

                // Further editing/viewing is handled by the standard actor mechanism
                ActorHelper.EditActor(intervenor.ActorId, Context);

                // Unsubscribe to Data Object notifications
                DataObjectNotifier.RemoveHandler(DataObjectNotifier_DataObjectChanged);

                // Refresh models for actors changed during edition session - if any
                if (m_ActorIdsToRefresh.Count > 0)
                {
                    foreach (var model in Intervenors)
                    {
                        if (m_ActorIdsToRefresh.Contains(model.ActorId))
                        {
                            // Only rows whose actor changed during the edit are reloaded, and each
                            // row matching the actor is refreshed.
                            model.RefreshActor();
                        }
                    }
                }
            }
        }

        protected override bool CanExecuteOpenItem(object paramter)
        {
            // Open should always be possible since not all actors are not always in the model (it's an edit container...)
            return true;
        }

        /// <summary>
        /// Items of another type, or null, give 0 as their id.
        /// </summary>
        protected override object GetId(object item)
        {
            var model = item as PayerCollectionItemModel;
            return model != null ? model.Id : 0;
        }

        public List<PayerCollectionItemModel> Intervenors { get => Collection as List<PayerCollectionItemModel>; }

        #region DataObjectChanged

        // Collect ids of edited data for later refresh
        // This method is called everytime something is changed in each specific editor
        private void DataObjectNotifier_DataObjectChanged(object sender, DataObjectChangedEventArgs e)
        {
            // Only actor changes are recorded; other data types are ignored. The set must exist
            // before the handler is subscribed.
            if (e.Data is Actor)
                m_ActorIdsToRefresh.Add(e.Data.Id);
        }
        #endregion
    }
}
