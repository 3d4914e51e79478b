/*
 * Wraps a planning's activity collection in a view that adds permission checks, lazily cached
 * lookup data and planning-specific commands. The caller supplies the activities model and an
 * array of matters. The matters decide whether new activities can be added, which edit path opens
 * an activity, and which context object the CSR handler is built with. AttachCollection subscribes
 * to each activity's Assignees events so that assignee edits trigger revalidation, and
 * DetachCollection removes those handlers. DetachCollection also clears the cached activity states
 * and statutory holidays, so they reload on the next read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.UI;
using OBVATO.Business.Model;
using OBVATO.Utilities;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    public class PlanningActivityCollectionView : BusinessObjectCollectionView
    {
        #region Champs

            /// <summary>
            /// Null until IsModeConsultationOnly is first read, then holds the cached answer for
            /// the life of the view; DetachCollection does not reset it.
            /// </summary>
            private bool? m_IsModeConsultationOnly;
            private ICSRHandler m_CSRHandler;
            private ICommand m_AddTemplateCommand;
            /// <summary>
            /// Built and loaded on first read; DetachCollection sets it back to null so the next
            /// read reloads it.
            /// </summary>
            private StatutoryHolidaysCollection m_StatutoryHolidays;
            private List<ClassificationItem> m_ActivityStates;

            private ICommand m_ToggleFullDayCommand;


        #endregion Champs

		#region Propriétés

            /// <summary>
            /// Supplied by the caller and may be null or empty, which blocks adding items and makes
            /// ExecuteOpenItem use the id-only edit path.
            /// </summary>
            private Matter[] m_Matters;

        #endregion Propriétés

        #region Constructeurs

            public PlanningActivityCollectionView(PlanningActivityCollectionModel activities, Matter[] matters, Context context = null, JCContainerManager containerManager = null)
                : base(activities, context, containerManager)
            {
                m_Matters = matters;
            }
        #endregion Constructeurs

        #region Methodes


            /// <summary>
            /// Fetched once through BTActivity with the current Context and reused until
            /// DetachCollection clears the field.
            /// </summary>
            public List<ClassificationItem> ActivityStates
            {
                get
                {
                    if (m_ActivityStates == null)
                    {
                        m_ActivityStates = BTActivity.GetActivityStates(Context);
                        
                    }
                    return m_ActivityStates;
                }
            }
            public StatutoryHolidaysCollection StatutoryHolidays
            {
                get
                {
                    if (m_StatutoryHolidays == null)
                    {
                        m_StatutoryHolidays = new StatutoryHolidaysCollection(Context);
                        m_StatutoryHolidays.Load();
                    }
                    return m_StatutoryHolidays;
                }
            }

            public Matter[] Matters
            {
                get
                {
                    return m_Matters;
                }
            }

            /// <summary>
            /// Inverse of access level 2 on the activities planning feature, evaluated once, so a
            /// permission change while the view is open is not picked up.
            /// </summary>
            public bool IsModeConsultationOnly
            {
                get
                {
                    if (m_IsModeConsultationOnly == null)
                    {
                        m_IsModeConsultationOnly = !PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesPlanningFeature, 2, Context);
                    }
                    return (bool)m_IsModeConsultationOnly;
                }
            }

            /// <summary>
            /// When no handler is set, the first read builds one, and reuses it afterwards; a
            /// replacement assigned through the setter raises a change notification only when it is
            /// a different reference.
            /// </summary>
            public ICSRHandler CSRHandler
            {
                get
                {
                    if (m_CSRHandler == null)
                    {
                        // A null matter array and an empty one both lead to the constructor that
                        // takes only the Context.
                        var firstMatter = Matters != null ? Matters.FirstOrDefault() : null;
                        if (firstMatter != null)
                        {
                            m_CSRHandler = new CSRHandler(Context, new object[] { firstMatter });
                        }
                        else
                        {
                            m_CSRHandler = new CSRHandler(Context);
                        }
                    }
                    return m_CSRHandler;
                }

                set
                {
                    if (m_CSRHandler != value)
                    {
                        m_CSRHandler = value;
                        NotifyPropertyChanged("CSRHandler");
                    }

                }
            }

            /// <summary>
            /// Both conditions must hold: at least one matter and access level 3 on the planning
            /// feature.
            /// </summary>
            protected override bool CanExecuteAddItem(object parameter)
            {
                //* Il faut avoir accès à l'agenda et il faut être en création
                return m_Matters != null && m_Matters.Length > 0 &&
                       PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesPlanningFeature, 3, Context);
            }

            /// <summary>
            /// Parameters that are not an ActivityModel are ignored. When matters exist, the editor
            /// receives the model itself with every matter; otherwise it gets only the activity Id.
            /// </summary>
            protected override void ExecuteOpenItem(object parameter)
            {
                if (parameter != null && parameter is ActivityModel)
                {
                    var selectedActivity = parameter as ActivityModel;
                    if (Matters != null && Matters.Length > 0)
                    {
                        EventHelper.EditActivity(selectedActivity, m_Matters, true, Context);
                    }
                    else
                    {
                        EventHelper.EditActivity(selectedActivity.Id, Context);
                    }
                }
            }

            /// <summary>
            /// Any item that is not an ActivityModel gets 0 as its identifier.
            /// </summary>
            protected  override object GetId(object item)
            {
                var model = item as ActivityModel;
                if(model != null)
                {
                    return model.Id;
                }
                return 0;
            }

            /// <summary>
            /// Only the activities present at this moment get assignee handlers; the subscription
            /// happens after the base attach.
            /// </summary>
            public override void AttachCollection()
            {
                base.AttachCollection();
                RegisterAssigneesTracker();
            }

            /// <summary>
            /// Clearing both caches means a later reattach reloads activity states and holidays
            /// instead of reusing stale ones.
            /// </summary>
            public override void DetachCollection()
            {
                base.DetachCollection();
                UnRegisterAssigneesTracker();
                m_ActivityStates = null;
                m_StatutoryHolidays = null;
            }

            /// <summary>
            /// Messages are prefixed with a bullet; null is returned when the collection is not a
            /// PlanningActivityCollectionModel.
            /// </summary>
            protected override string GetCollectionErrorMsg(int errorLvl = 0)
            {
                if (Activities != null)
                {
                    return Activities.GetCollectionErrorMsg("  • ", errorLvl);
                }
                return null;
            }

            /// <summary>
            /// The as cast yields null when the underlying Collection is of another type.
            /// </summary>
            protected  PlanningActivityCollectionModel Activities
            {
                get
                {
                    return Collection as PlanningActivityCollectionModel;
                }
            }

        #endregion Methodes

        #region Per command
        
            #region Add from template
            
            /// <summary>
            /// Built once; its CanExecute is re-evaluated on each query and needs template access
            /// level 1 plus planning access level 3.
            /// </summary>
            public ICommand AddTemplateCommand
            {
                get
                {
                    if (m_AddTemplateCommand == null)
                    {
                        m_AddTemplateCommand = new RelayCommand(x => ExecuteAddTemplateCommand(),
                                                             x => PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesTemplateFeature, 1, Context) &&
                                                                  PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesPlanningFeature, 3, Context));
                    }
                    return m_AddTemplateCommand;
                }
            }


            /// <summary>
            /// Re-checks only the template permission. It then opens the template picker modally,
            /// and only when the template list loads with Status.OK.
            /// </summary>
            private void ExecuteAddTemplateCommand()
            {
                if (!PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesTemplateFeature, 1, Context))
                {
                    return;
                }

                var templateListCol = new TimetableTemplateCollection(Context);
                if (templateListCol.Load() == Core.DataObjects.Status.OK)
                {
                    var list = new JCTimetableCollectionModel(templateListCol, false);
                    list.CloseOnSelect = true;
                    list.ContainerManager.CanCloseParentWindow = true;
                    if (list.ShowDialog() && list.SelectedItem != null)
                    {
                        var selection = list.SelectedItem;
                    }
                }

            }

            #endregion

            #region Remove 
            /// <summary>
            /// Non-ActivityModel parameters cannot be removed. An unsaved (IsNew) activity needs
            /// only the base check, while a saved one also needs access level 4.
            /// </summary>
            protected override bool CanExecuteRemoveItem(object parameter)
            {
                if (parameter != null && parameter is ActivityModel)
                {
                    var activity = parameter as ActivityModel;
                    return base.CanExecuteRemoveItem(parameter) && (activity.IsNew || PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesPlanningFeature, 4, Context));
                }
                return false;
            }
            #endregion


            #region Manage Assignees to revalidate error

            /// <summary>
            /// For every current activity, item edits inside Assignees revalidate that item, and
            /// additions or removals re-raise Error and Warning.
            /// </summary>
            private void RegisterAssigneesTracker()
            {
                foreach (var activity in Activities)
                {
                    activity.Assignees.CollectionItemModified += AssigneesCollectionModel_CollectionItemModified;
                    activity.Assignees.CollectionChanged += AssigneesCollectionModel_CollectionChanged;
                }
            }

            /// <summary>
            /// Must run over the same activities as RegisterAssigneesTracker; removing a handler
            /// that was never attached is a no-op for C# events.
            /// </summary>
            private void UnRegisterAssigneesTracker()
            {
                foreach (var activity in Activities)
                {
                    activity.Assignees.CollectionItemModified -= AssigneesCollectionModel_CollectionItemModified;
                    activity.Assignees.CollectionChanged -= AssigneesCollectionModel_CollectionChanged;
                }
            }

            /// <summary>
            /// Raising Error and Warning makes bound error displays re-read the collection messages
            /// after an assignee is added or removed.
            /// </summary>
            void AssigneesCollectionModel_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                NotifyPropertyChanged("Error");
                NotifyPropertyChanged("Warning");
            }

            /// <summary>
            /// The as cast passes null when the modified item is not a BusinessObjectModel.
            /// </summary>
            void AssigneesCollectionModel_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
            {
                UpdateCollectionItemValidation(e.ModifiedItem as BusinessObjectModel, e.PropertyName);
            }

            #endregion
        
            #region ToggleFullDay
        
                /// <summary>
                /// Built once; it is enabled whenever the view is not in consultation-only mode.
                /// </summary>
                public ICommand ToggleFullDayCommand
                {
                    get
                    {
                        if (m_ToggleFullDayCommand == null)
                        {
                            m_ToggleFullDayCommand = new RelayCommand(x => ExecuteToggleFullDayCommand(x),
                                                                            x => CanExecuteToggleFullDayCommand(x));
                        }
                        return m_ToggleFullDayCommand;
                    }
                }

                /// <summary>
                /// Flips AllDay on the activity passed in; any other parameter does nothing.
                /// </summary>
                private void ExecuteToggleFullDayCommand(object parameter)
                {
                    var model = parameter as ActivityModel;
                    if ( model != null)
                    {
                        model.AllDay =  !model.AllDay;
                    }
                }

                /// <summary>
                ///	Peux exécuter la commande ToggleFullDayCommand ?
                /// </summary>
                /// <returns></returns>
                private bool CanExecuteToggleFullDayCommand(object parameter)
                {
                    return !IsModeConsultationOnly;
                }
            #endregion

        #endregion Per command
    }

}
