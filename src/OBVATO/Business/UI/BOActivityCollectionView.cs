/*
 * Shows a read-only list of business activities sorted by StartTime, newest first, with add,
 * delete and remove disabled. Opening an activity runs EventHelper.EditActivity while a
 * DataObjectNotifier handler records the ids of changed IndexedActivity objects. Afterwards only
 * the listed models with those ids are reloaded. A toggle command flips the StartTime sort between
 * descending and ascending, and m_DateOrdered drives both the next direction and the tooltip.
 */
using System;

using System.Windows.Data;

using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Business.Model;
using OBVATO.Licensing;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using OBVATO.Core.SOQUIJ;
using System.Linq;
using OBVATO.Reporting;
using OBVATO.Core.Benchmark;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Timers;
using System.Windows.Controls;

namespace OBVATO.Business.UI
{
    //**************************************************************************************************************************
    public class BOActivityCollectionView : BusinessObjectCollectionView
    {
        ICommand m_OrderByDateCommand;
        /// <summary>
        /// Contains the BOActivityIds of informations updated during activity generation
        /// </summary>
        HashSet<int> m_ActivityIdsToRefresh;
        /// <summary>
        /// True while the list is sorted descending, as set in the constructor; the next toggle
        /// then sorts ascending and sets it to false.
        /// </summary>
        bool m_DateOrdered;
        public BOActivityCollectionView(List<BOActivityModel> activities,  Context context = null, JCContainerManager containerManager = null) : base(activities, context, containerManager)
        {
            m_DateOrdered = true;
            // With no CollectionView, no initial sort is added.
            if (CollectionView != null)
            {
                CollectionView.SortDescriptions.Add(new SortDescription("StartTime", ListSortDirection.Descending));

            }
        }

        //==================================================================================================================================================================
        // No add
        //==================================================================================================================================================================
        protected override bool CanExecuteAddItem( object parameter)
        {
            return false;
        }

        //==================================================================================================================================================================
        // No delete
        //==================================================================================================================================================================
        protected override bool CanExecuteDeleteItem( object parameter)
        {
            return false;
        }
        protected override bool CanExecuteRemoveItem( object parameter)
        {
            return false;
        }

        protected override void ExecuteOpenItem( object parameter)
        {
            // Any parameter that is not a BOActivityModel, null included, is ignored.
            if(parameter != null && parameter is BOActivityModel)
            {
                BOActivityModel boa = parameter as BOActivityModel;
                // A new set for each open, so ids recorded during an earlier edit do not cause
                // reloads now.
                m_ActivityIdsToRefresh = new HashSet<int>();
                // The handler is attached only around EditActivity, so only changes raised while
                // that call runs are recorded.
                DataObjectNotifier.AddHandler(DataObjectNotifier_DataObjectChanged);
                EventHelper.EditActivity(boa.Id, Context, false);
                DataObjectNotifier.RemoveHandler(DataObjectNotifier_DataObjectChanged);
                if (m_ActivityIdsToRefresh.Count > 0)
                {
                    // Each listed model whose id was recorded reloads itself with Load; all others
                    // stay as they are.
                    foreach (BOActivityModel act in Activities)
                    {
                        if (m_ActivityIdsToRefresh.Contains(act.Id))
                        {
                            act.Load();
                        }
                    }
                }

            }
           
        }
        /// <summary>
        /// Always true, so opening never depends on the selection.
        /// </summary>
        protected override bool CanExecuteOpenItem(  object paramter)
        {
            return true;
        }

        protected override object GetId(object item)
        {
            BOActivityModel activity = item as BOActivityModel;
            if (activity != null)
            {
                return activity.Id;
            }
            // Items that are not a BOActivityModel get id 0.
            return 0;
        }

        protected List<BOActivityModel> Activities
        {
            get
            {
                // An as cast: null when the base collection is not a List<BOActivityModel>.
                return Collection as List<BOActivityModel>;
            }
        }

        void DataObjectNotifier_DataObjectChanged(object sender, DataObjectChangedEventArgs e)
        {
            // Only IndexedActivity changes are recorded; their Id is later compared with
            // BOActivityModel.Id in ExecuteOpenItem.
            if (e.Data is IndexedActivity)
            {
                m_ActivityIdsToRefresh.Add(e.Data.Id);
            }
        }
        public ICommand OrderByDateCommand
        {
            get
            {
                if (m_OrderByDateCommand == null)
                {
                    // Built on first read with an empty name and then reused.
                    m_OrderByDateCommand = new NamedRelayCommand("", ExecuteOrderByDateCommand, CanExecuteOrderByDateCommand,0 /*Ascendant*/,1 /*Descendant*/);
                }
                return m_OrderByDateCommand;
            }
        }
        private void ExecuteOrderByDateCommand(object parameter)
        {
            // FirstOrDefault yields a default SortDescription when no StartTime sort exists;
            // removing that matches nothing, and the new sort is still added.
            SortDescription sortDescription = CollectionView.SortDescriptions.FirstOrDefault(x => x.PropertyName == "StartTime");
            // For example, right after construction m_DateOrdered is true, so the first toggle
            // sorts ascending, and the second sorts descending again.
            ListSortDirection listSort = m_DateOrdered ? ListSortDirection.Ascending : ListSortDirection.Descending;
            CollectionView.SortDescriptions.Remove(sortDescription);
            CollectionView.SortDescriptions.Add(new SortDescription("StartTime", listSort));
            m_DateOrdered = !m_DateOrdered;

        }
        private bool CanExecuteOrderByDateCommand(object parameter)
        {
            return true;
        }

        public string OrderByDateCommandToolTip
        {
            get
            {
                // When m_DateOrdered is false the ascending tooltip is shown, otherwise the
                // descending one.
                return !m_DateOrdered ? BUIStrings.OrderByDateASCToolTip : BUIStrings.OrderByDateDESCToolTip;
            }
        }


    }
}
