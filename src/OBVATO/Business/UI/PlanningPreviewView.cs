/*
 * Presents a planning and its activities for preview, reading the planning from the base class's
 * Model and building a newest-first activity view on first use. Detaching clears both cached
 * objects so they are rebuilt for the next model. A command opens the planning's matter for
 * editing and, while that runs, listens for data object changes so the shown matter name can be
 * refreshed.
 */
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;

using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Business;
using OBVATO.Business.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI 
{
    public class PlanningPreviewView : BusinessObjectEditView 
    {
        private ICommand m_ShowMatterCommand;

        private PlanningModel m_Planning;
        private PlanningActivityCollectionView m_Activities;

        public PlanningPreviewView(PlanningModel planning, Context context=null, JCContainerManager containerManager=null) : base(planning, context, containerManager) 
        {
            
        }

        public PlanningActivityCollectionView Activities 
        {
            get 
            {
                if (m_Activities == null) 
                {
                    m_Activities = new PlanningActivityCollectionView(Planning.Activities, null, Context, ContainerManager);
                    // Newest first: an activity starting at 10:00 is listed before one starting at
                    // 09:00.
                    m_Activities.CollectionView.SortDescriptions.Add(new SortDescription("StartTime", ListSortDirection.Descending));
                }
                return m_Activities;
            }
        }

        public string MatterNameText 
        {
            // Number and description are joined by two spaces, e.g. "A1" and "Sale" give "A1
            // Sale".
            get { return Planning.Matter.Number + "  " + Planning.Matter.Description; }
        }

        protected override void AttachModel() 
        {
            base.AttachModel();
            // A null name makes bindings read every property again for the newly attached model.
            NotifyPropertyChanged(null);
        }

        protected override void DetachModel() 
        {
            base.DetachModel();
            // Clearing the cache makes Planning cast Model again on next read, and the activity
            // view is detached before it is dropped.
            m_Planning = null;
            if (m_Activities != null) 
            {
                m_Activities.DetachCollection();
                m_Activities = null;
            }
        }

        protected override FrameworkElement GetDefaultControl() 
        {
            var c = new PlanningPreviewControl();
            c.DataContext = this;
            return c;
        }

        protected PlanningModel Planning 
        {
            get 
            {
                if (m_Planning == null) 
                {
                    // "as" yields null when Model is not a PlanningModel; the field stays null and
                    // the cast is tried again on every read.
                    m_Planning = Model as PlanningModel;
                }
                return m_Planning;
            }
        }

        public ICommand ShowMatterCommand 
        {
            get 
            {
                if (m_ShowMatterCommand == null) 
                {
                    m_ShowMatterCommand = new RelayCommand(x => ExecuteShowMatterCommand(), x => CanExecuteShowMatterCommand());
                }
                return m_ShowMatterCommand;
            }
        }

        private void ExecuteShowMatterCommand() 
        {
            // Re-checked because Execute can be called without the command system consulting
            // CanExecute first.
            if (CanExecuteShowMatterCommand()) 
            {
                // The handler is registered only while EditMatter runs, so only data object
                // changes raised during that call reach this view.
                DataObjectNotifier.AddHandler(DataObjectNotifier_DataObjectChanged);
                MatterHelper.EditMatter(Planning.MatterId, Context, null);
                DataObjectNotifier.RemoveHandler(DataObjectNotifier_DataObjectChanged);
            }
        }

        private bool CanExecuteShowMatterCommand() 
        {
            // Disabled while the planning has unsaved changes or no matter.
            return Planning != null && !Planning.IsDirty && Planning.Matter != null;
        }

        private void DataObjectNotifier_DataObjectChanged(object sender, DataObjectChangedEventArgs e) 
        {
            // Reacts only to a Matter whose Id matches the planning's MatterId, reloading it and
            // re-raising MatterNameText.
            if (e.Data is Matter && e.Data.Id == Planning.MatterId) 
            {
                Planning.Matter.Refresh();
                NotifyPropertyChanged("MatterNameText");
            }
        }
    }
}
