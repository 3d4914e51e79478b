/*
 * Presents a preview of one activity, showing its time span, matter, the matter's client,
 * assignees and notes. It also offers commands that open the planning, the matter or the client
 * for editing. Child views for assignees and notes are created lazily from the current model and
 * dropped in DetachModel, so the next model gets fresh ones. The matter and client commands
 * subscribe to DataObjectNotifier only while their edit call runs, and refresh the matter text
 * when a matching object changes. All three commands are disabled while the activity has unsaved
 * changes.
 */
using System;
using System.Linq;
using System.Windows;

using OBVATO.Business.Model;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    public class ActivityPreviewView : BusinessObjectEditView
    {
        /// <summary>
        /// Actor id of the matter's client, set as a side effect whenever MatterClientName is read.
        /// The client command relies on CanExecuteShowClientCommand reading that property before
        /// EditActor uses the id.
        /// </summary>
        private int m_ClientActorId;
        private JCNoteCollectionModel m_NoteCollectionModel;
        private ActivityModel m_Activity;
        private ActivityAssigneeCollectionView m_Assignees;

        private bool m_FromSingleMatter;

        ICommand m_ShowPlanifCommand;
        ICommand m_ShowMatterCommand;
        ICommand m_ShowClientCommand;

        #region Constructor/Destructor
        public ActivityPreviewView(ActivityModel activity, Context context = null, JCContainerManager containerManager = null, int[] matterIds = null) :
            base(activity, context, containerManager)
        {
            // True only when exactly one matter id was passed; null or several ids give false.
            m_FromSingleMatter = matterIds != null && matterIds.Count() == 1;
        }
        #endregion

        #region Properties
        public ActivityAssigneeCollectionView Assignees
        {
            get
            {
                if (m_Assignees == null)
                {
                    // The assignee view is scoped to the activity's own matter, so its intervenor
                    // check on add uses Activity.MatterId.
                    m_Assignees = new ActivityAssigneeCollectionView(Activity.Assignees, new int[] { Activity.MatterId }, Context, ContainerManager);
                }

                return m_Assignees;
            }
        }

        public string MatterNameText
        {
            get { return Activity.Matter.Number + "  " + Activity.Matter.Description; }
        }

        public string MatterClientName
        {
            get
            {
                if (Activity.Matter == null)
                {
                    return string.Empty;
                }
                // A matter with neither a client nor a supplier yields an empty name and leaves
                // m_ClientActorId at its previous value.
                Intervenor client = BTIntervenor.GetClientOrSupplier(Activity.Matter);
                if (client == null)
                {
                    return string.Empty;
                }
                m_ClientActorId = client.ActorId;
                return client.Actor.DisplayName;
            }
        }

        public bool FromSingleMatter
        {
            get { return m_FromSingleMatter; }
        }

        public string ActivityTimeSpan
        {
            get
            {
                return EventHelper.FormatActivityTimeOneLine(Context, Activity.StartTime, Activity.EndTime, Activity.AllDay);
            }
        }

        public JCNoteCollectionModel NoteCollectionModel
        {
            get
            {
                if (m_NoteCollectionModel == null)
                {
                    // Notes are read from the underlying data object, so Activity.Data must be an
                    // Activity instance for this cast to succeed.
                    m_NoteCollectionModel = new JCNoteCollectionModel(((Activity)Activity.Data).Notes);
                }

                return m_NoteCollectionModel;
            }
        }

        #endregion

        protected override void AttachModel()
        {
            base.AttachModel();
            // Null as the property name is the WPF convention for telling bindings that every
            // property on this view may have changed.
            NotifyPropertyChanged(null);
        }

        protected override void DetachModel()
        {
            base.DetachModel();
            // Clearing the cached cast makes the Activity property re-read Model after the next
            // attach.
            m_Activity = null;

            if (m_Assignees != null)
            {
                // Child views are detached before being dropped, and the next read of their
                // getters rebuilds them against the new model.
                m_Assignees.DetachCollection();
                m_Assignees = null;
            }

            if (m_NoteCollectionModel != null)
            {
                m_NoteCollectionModel.DetachCollection();
                m_NoteCollectionModel = null;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement view = new ActivityPreviewControl();
            view.DataContext = this;
            return view;
        }

        protected ActivityModel Activity
        {
            get
            {
                if (m_Activity == null)
                {
                    m_Activity = Model as ActivityModel;
                }
                return m_Activity;
            }
        }

        #region ShowPlanifCommand
        public ICommand ShowPlanifCommand
        {
            get
            {
                if (m_ShowPlanifCommand == null)
                {
                    m_ShowPlanifCommand = new RelayCommand(x => { ExecuteShowPlanifCommand(); }, x => CanExecuteShowPlanifCommand());
                }

                return m_ShowPlanifCommand;
            }
        }

        void ExecuteShowPlanifCommand()
        {
            // The check is repeated because the command can be invoked directly. It also
            // guarantees that PlanningId has a value before .Value is read.
            if (CanExecuteShowPlanifCommand())
            {
                EventHelper.EditPlanning(Activity.PlanningId.Value, new Matter[] { Activity.Matter }, Context);
            }
        }

        bool CanExecuteShowPlanifCommand()
        {
            // A dirty activity disables the command; otherwise the command is enabled only when
            // the activity is linked to a planning.
            if (Activity != null && !Activity.IsDirty)
            {
                return Activity.PlanningId != null;
            }

            return false;
        }
        #endregion

        #region ShowMatterCommand
        public ICommand ShowMatterCommand
        {
            get
            {
                if (m_ShowMatterCommand == null)
                {
                    m_ShowMatterCommand = new RelayCommand(x => { ExecuteShowMatterCommand(); }, x => CanExecuteShowMatterCommand());
                }

                return m_ShowMatterCommand;
            }
        }

        void ExecuteShowMatterCommand()
        {
            if (CanExecuteShowMatterCommand())
            {
                // The handler is registered only for the span of the EditMatter call, so only
                // matter changes raised during that call update MatterNameText and
                // MatterClientName. Removing it afterwards leaves no lasting notifier subscription
                // from this view.
                DataObjectNotifier.AddHandler(DataObjectNotifier_DataObjectChanged);
                MatterHelper.EditMatter(Activity.MatterId, Context);
                DataObjectNotifier.RemoveHandler(DataObjectNotifier_DataObjectChanged);
            }
        }

        bool CanExecuteShowMatterCommand()
        {
            return Activity != null && !Activity.IsDirty && Activity.Matter != null;
        }

        private void DataObjectNotifier_DataObjectChanged(object sender, DataObjectChangedEventArgs e)
        {
            // Only a change to this activity's own matter triggers the refresh; other matters and
            // other data types are ignored.
            if (e.Data is Matter && e.Data.Id == Activity.MatterId)
            {
                Activity.Matter.Refresh();
                NotifyPropertyChanged("MatterNameText");
                NotifyPropertyChanged("MatterClientName");
            }
        }
        #endregion

        #region ShowClientCommand
        public ICommand ShowClientCommand
        {
            get
            {
                if (m_ShowClientCommand == null)
                {
                    m_ShowClientCommand = new RelayCommand(x => { ExecuteShowClientCommand(); }, x => CanExecuteShowClientCommand());
                }

                return m_ShowClientCommand;
            }
        }

        private void ExecuteShowClientCommand()
        {
            if (CanExecuteShowClientCommand())
            {
                DataObjectNotifier.AddHandler(ClientDataObjectNotifier_DataObjectChanged);
                ActorHelper.EditActor(m_ClientActorId, Context);
                DataObjectNotifier.RemoveHandler(ClientDataObjectNotifier_DataObjectChanged);
            }
        }

        private bool CanExecuteShowClientCommand()
        {
            // Reading MatterClientName here also refreshes m_ClientActorId. A null matter, or a
            // matter without a client or supplier, therefore disables the command.
            return Activity != null && !Activity.IsDirty && !string.IsNullOrEmpty(MatterClientName);
        }

        private void ClientDataObjectNotifier_DataObjectChanged(object sender, DataObjectChangedEventArgs e)
        {
            if (e.Data is Actor && e.Data.Id == m_ClientActorId)
            {
                // The matter is refreshed because the client name is looked up through the
                // matter's intervenors rather than from the actor directly.
                Activity.Matter.Refresh();
                NotifyPropertyChanged("MatterClientName");
            }
        }
    }
    #endregion
}
