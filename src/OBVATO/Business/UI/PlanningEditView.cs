/*
 * Edit view for a single planning, shown in a modal window with toolbar items and planning-level
 * commands. The PlanningModel comes from the base Model and is cached. Its activities are exposed
 * through a lazily built PlanningActivityCollectionView, sorted by start date and then Id.
 * Changing ReferenceDate can snap the date to a business day according to the planning's template,
 * and then restarts a 100 ms debounce timer. Consultation mode and licensing rights are computed
 * once and cached. DetachModel drops the cached planning and detaches the activities view so that
 * its assignee handlers are removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;

using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.UI;
using OBVATO.Business.Model;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Licensing;
using System.Collections.ObjectModel;
using System.Timers;
using System.Threading;
using OBVATO.Core.UI.Services;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    public class PlanningEditView : BusinessObjectEditView, IJCToolbarMenu
    {
        #region Champs

            /// <summary>
            /// Both flags stay null until first read and then keep their computed value;
            /// DetachModel resets neither.
            /// </summary>
            private bool? m_IsModeConsultationOnly;
            private bool? m_HasLicensingRights;

            public ICommand m_OrderRemindersCommand;

            private ICommand m_SelectResponsible;

            private ICommand m_ToggleActiveInactiveCommand;


        #endregion Champs

 
            private ICommand m_GenerateDocItemCommand;
      
		#region Propriétés

            /// <summary>
            /// Toolbar collections are built on first read and then reused.
            /// </summary>
            private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
            private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;

            /// <summary>
            /// Cached cast of Model, cleared in DetachModel so the next read casts the new model.
            /// </summary>
            private PlanningModel m_Planning;
            /// <summary>
            /// Created on first read while a planning is available; DetachModel detaches it and
            /// clears it.
            /// </summary>
            private PlanningActivityCollectionView m_Activities;

            private Matter[] m_Matters;

        #endregion Propriétés

        #region Constructeurs

            /// <summary>
            /// The matters are forwarded later to the activities view; ModelUniqueTag identifies
            /// this view type to the base class.
            /// </summary>
            public PlanningEditView(PlanningModel planning, Matter[] matters, Context context = null, JCContainerManager containerManager = null)
                : base(planning, context, containerManager)
            {
                m_Matters = matters;

                ModelUniqueTag = "PlanningEditView";
            }
        #endregion Constructeurs

        #region Methodes

            /// <summary>
            /// Returns the result of ShowModal, with this view as the content's data context owner.
            /// </summary>
            public bool ShowDialog()
            {
                Title = BUIStrings.PlanningWindowTitle;

                var win = new JCEmptyWindow();
                win.JCIconPath = JCCoreResource.Instance.Dictionary["ReminderTemplateIcon"] as Style;

                var binding = new Binding();
                binding.Source = this;
                // The status bar reads TrackingInfo through this view's Model and updates on every
                // property change.
                binding.Path = new PropertyPath("Model.TrackingInfo");
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                BindingOperations.SetBinding(win, JCCoreWindow.JCStatusBarProperty, binding);

                ContainerManager.CanCloseParentWindow = true;
                return ContainerManager.ShowModal(win, Title, ControlView, this);
            }

            /// <summary>
            /// A signed planning is always consultation-only. Otherwise the view becomes read-only
            /// when the license is missing, when access level 2 is lacking, or when any activity
            /// reports CanEdit as false.
            /// </summary>
            public bool IsModeConsultationOnly
            {
                get
                {
                    if (m_IsModeConsultationOnly == null)
                    {
                        if (Planning != null && Planning.Signed)
                        {
                            m_IsModeConsultationOnly = true;
                        }
                        else
                        {
                            // The || chain short-circuits, so the activities are scanned only when
                            // both the license and the permission checks pass.
                            m_IsModeConsultationOnly = !HasLicensingRights || !PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesPlanningFeature, 2, Context) ||
                                                        Planning.Activities.Any(x => !x.CanEdit);
                        }
                    }
                    return (bool)m_IsModeConsultationOnly;
                }
            }

            public bool HasLicensingRights
            {
                get
                {
                    if (m_HasLicensingRights == null)
                    {
                        // Only the Successful flag of the licensing answer is kept.
                        m_HasLicensingRights = LicensingRights.IsAllowed("JEMOD", false, Context).Successful;
                    }
                    return (bool)m_HasLicensingRights;
                }
            }

            /// <summary>
            /// Assigning the current value does nothing. Any other value is stored after an
            /// optional business-day adjustment, then notified, and then the debounce timer is
            /// restarted.
            /// </summary>
            public DateTime ReferenceDate
            {
                get
                {
                    return Planning.ReferenceDate;
                }
                set
                {
                    if (Planning.ReferenceDate != value)
                    {
                        if (Planning.TemplateId > 0)
                        {
                            var eventTemplate = EventTemplateCreator.Instance.Create(Planning.TemplateId, Context);

                            // The adjustment applies only with a template id above 0, a template
                            // whose calculation method is not Absolute, and a value that is not a
                            // business day under the template's holidays.
                            if (eventTemplate != null && eventTemplate.DateCalculation != DateCalculationMethods.Absolute && !BTEventTemplate.IsBusinessDay(value, eventTemplate.StatutoryHolidays, true))
                            {
                                // A zero-day offset under the template's calculation method and
                                // holidays gives the business day that the method resolves to. The
                                // warning shows both the requested date and the adjusted date.
                                var validValue = BTEventTemplate.Calculate(value, 0, TimeUnits.Days, eventTemplate.DateCalculation, eventTemplate.StatutoryHolidays, true);
                                JCMsgBox.ShowWarning(String.Format(ModelStrings.TemplateStartDateNotBusinessDayWarning, value, validValue));

                                value = validValue;
                            }
                        }

                        Planning.ReferenceDate = value;
                        NotifyPropertyChanged("ReferenceDate");
                        // Restarts the 100 ms one-shot timer, so a burst of date changes leads to
                        // a single elapsed call.
                        DelayedStartAt();
                    }

                }
            }

            /// <summary>
            /// Returns null while there is no planning. Sorting on Id after StartDate gives
            /// activities with equal start dates a stable order.
            /// </summary>
            public PlanningActivityCollectionView Activities
            {
                get
                {
                    if ((Planning != null) && (m_Activities == null))
                    {
                        m_Activities = new PlanningActivityCollectionView(Planning.Activities, m_Matters, Context, ContainerManager);
                        m_Activities.CollectionView.SortDescriptions.Add(new SortDescription("StartDate", ListSortDirection.Ascending));
                        m_Activities.CollectionView.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Ascending));
                    }
                    return m_Activities;
                }
            }

            public string SubTitle
            {
                get
                {
                    return BUIStrings.TxtMatter + " - " + MatterNameText;
                }
            }

            /// <summary>
            /// An empty string when no matter is set, so SubTitle then ends with the separator.
            /// </summary>
            public string MatterNameText
            {
                get
                {
                    if (Planning.Matter == null)
                    {
                        return "";
                    }
                    else
                    {
                        return Planning.Matter.Number + "  " + Planning.Matter.Description;
                    }
                }
            }

            protected override void AttachModel()
            {
                base.AttachModel();

                NotifyPropertyChanged();
            }

            /// <summary>
            /// Detaching the activities view unsubscribes its assignee handlers before it is
            /// dropped, and the next read rebuilds it for the new model.
            /// </summary>
            protected override void DetachModel()
            {
                base.DetachModel();

                m_Planning = null;
                if (m_Activities != null)
                {
                    m_Activities.DetachCollection();
                    m_Activities = null;
                }
            }

            /// <summary>
            /// The control binds directly against this view.
            /// </summary>
            protected override FrameworkElement GetDefaultControl()
            {
                var control = new PlanningEditControl() as FrameworkElement;
                control.DataContext = this;
                return control;
            }

            /// <summary>
            /// Deletion depends only on access level 4; neither the signed state nor consultation
            /// mode is checked.
            /// </summary>
            protected override bool CanExecuteDeleteCommand(object parameter)
            {
                return PermissionManager.Instance.HasAccess(FeatureIds.ActivitiesPlanningFeature, 4, Context);
            }

            protected PlanningModel Planning
            {
                get
                {
                    // If Model is not a PlanningModel, the result stays null and the cast is
                    // retried on every read.
                    return m_Planning ?? (m_Planning = Model as PlanningModel);
                }
            }
            
        #endregion Methodes

        #region Delayed

            /// <summary>
            /// Guards the elapsed handler, which System.Timers.Timer raises on a thread-pool thread
            /// when no synchronizing object is set.
            /// </summary>
            private object m_DelayedStartLock = new object();
            private System.Timers.Timer m_DelayedStartAtTimer;
            private Thread m_DelayedStartThread;

            /// <summary>
            /// The timer is created on the first call. AutoReset false makes it fire once per
            /// Start, and the Stop then Start sequence restarts the full 100 ms interval.
            /// </summary>
            private void DelayedStartAt()
            {
                if (m_DelayedStartAtTimer == null)
                {
                    m_DelayedStartAtTimer = new System.Timers.Timer(100);
                    m_DelayedStartAtTimer.AutoReset = false;
                    m_DelayedStartAtTimer.Elapsed += new ElapsedEventHandler(m_DelayedStartAtTimer_Elapsed);
                }

                m_DelayedStartAtTimer.Stop();
                m_DelayedStartAtTimer.Start();
            }

            private void m_DelayedStartAtTimer_Elapsed(object sender, ElapsedEventArgs e)
            {
                // The thread is recorded before taking the lock. Inside the lock, only the handler
                // whose write was last proceeds when two elapsed calls overlap.
                m_DelayedStartThread = Thread.CurrentThread;
                lock (m_DelayedStartLock)
                {
                    if (m_DelayedStartThread == Thread.CurrentThread)
                    {
                        var referenceDate = ReferenceDate;
                        foreach (var activity in Planning.Activities)
                        {
                        }
                    }
                }
            }
        #endregion Delayed

        #region Per command

            #region Générer le document item
            /// <summary>
            /// The refresh button bound to OrderRemindersCommand is always added, while document
            /// generation needs access level 1 on the ValriRio production feature. The inner
            /// LeftToolbarItems read returns the field that was already assigned.
            /// </summary>
            public ObservableCollection<IJCExecutableItem> LeftToolbarItems
            {
                get
                {
                    if (m_LeftToolbarItems == null)
                    {
                        m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();

                        m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["RefreshButton"] as Style, OrderRemindersCommand, UIStrings.RemindersTemplateRefresh));

                        if (PermissionManager.Instance.HasAccess(FeatureIds.GeneralProductionValriRio, 1, Context))
                        {
                            LeftToolbarItems.Add(new JCStandardToolbarItemModel(Business.UI.ValriRio.JDocGenerateCommand.JDocCommandIcon, GenerateDocItemCommand, JDUIStrings.SelectProdContentTitle));
                        }
                    }
                    return m_LeftToolbarItems;
                }
            }

            /// <summary>
            /// Holds the base class's standard save and delete items, in that order.
            /// </summary>
            public ObservableCollection<IJCExecutableItem> RightToolbarItems
            {
                get
                {
                    if (m_RightToolbarItems == null)
                    {
                        m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();

                        m_RightToolbarItems.Add(GetSaveToolbarItemModel());
                        m_RightToolbarItems.Add(GetDeleteToolbarItemModel());
                    }
                    return m_RightToolbarItems;
                }
            }
            #endregion

            #region Réordonnancement

            public ICommand OrderRemindersCommand
            {
                get
                {
                    if (m_OrderRemindersCommand == null)
                    {
                        // Enabled only when the activities view exists and holds more than one
                        // activity, since fewer leaves nothing to reorder.
                        m_OrderRemindersCommand = new RelayCommand(ExecuteOrderRemindersCommand, CanExecuteOrderRemindersCommand);
                    }
                    return m_OrderRemindersCommand;
                }
            }

            /// <summary>
            /// Replaces the default StartDate and Id sort with a single ascending StartTime sort.
            /// </summary>
            private void ExecuteOrderRemindersCommand(object parameter)
            {
                Activities.CollectionView.SortDescriptions.Clear();
                Activities.CollectionView.SortDescriptions.Add(new SortDescription("StartTime", ListSortDirection.Ascending));
            }

            private bool CanExecuteOrderRemindersCommand(object parameter)
            {
                return Activities != null && Activities.Collection != null && Activities.Collection.Count > 1;
            }

            #endregion Réordonnancement

            #region SetResponsable
            /// <summary>
            /// Created without a CanExecute predicate, so the command is always enabled.
            /// </summary>
            public ICommand SetResponsibleCommand
            {
                get
                {
                    if (m_SelectResponsible == null)
                    {
                        m_SelectResponsible = new RelayCommand(x => ExecuteSetResponsibleCommand());
                    }
                    return m_SelectResponsible;
                }
            }


            /// <summary>
            /// A cancelled selection returns null and leaves the current responsible unchanged.
            /// </summary>
            private void ExecuteSetResponsibleCommand()
            {
                var newResponsible = ActorHelper.SelectActor(Context, ActorMenuType.All);
                if (newResponsible != null)
                {
                    Planning.ResponsibleId = newResponsible.Id;
                }
            }
            #endregion

            #region InactiverToutFaire (basculer le IsActive pour inactif ou actif)
            
            public ICommand ToggleActiveInactiveCommand
            {
                get
                {
                    if (m_ToggleActiveInactiveCommand == null)
                    {
                        // Enabled only when licensing rights are granted.
                        m_ToggleActiveInactiveCommand = new RelayCommand(x => ExecuteToggleActiveInactiveCommand(),
                                                            x => HasLicensingRights);
                    }
                    return m_ToggleActiveInactiveCommand;
                }
            }

            /// <summary>
            /// Notifying the two derived properties updates the icon and tooltip bound by
            /// GetToggleActiveInactiveButton.
            /// </summary>
            private void ExecuteToggleActiveInactiveCommand()
            {
                if(Planning != null)
                {
                    Planning.IsActive =  !Planning.IsActive;

                    NotifyPropertyChanged("ToggleActiveInactiveIconStyle");
                    NotifyPropertyChanged("ToggleActiveInactiveTooltip");
                }
            }

            /// <summary>
            /// The bindings use paths relative to the DataContext, which is set to this view.
            /// </summary>
            private FrameworkElement GetToggleActiveInactiveButton()
            {
                Button btn = new Button();

                Binding b = new Binding("ToggleActiveInactiveCommand");
                btn.SetBinding(Button.CommandProperty, b);

                Binding style = new Binding("ToggleActiveInactiveIconStyle");
                btn.SetBinding(Button.StyleProperty, style);

                Binding tooltip = new Binding("ToggleActiveInactiveTooltip");
                btn.SetBinding(Button.ToolTipProperty, tooltip);

                btn.DataContext = this;

                return btn;
            }

            /// <summary>
            /// Returns null when the resource under the chosen key is not a Style.
            /// </summary>
            public Style ToggleActiveInactiveIconStyle
            {
                get
                {
                    if (Planning.IsActive)
                    {
                        return JCCoreResource.Instance.Dictionary["IsActivityActiveButton"] as Style;
                    }
                    else
                    {
                        return JCCoreResource.Instance.Dictionary["IsActivityInactiveButton"] as Style;
                    }
                }
            }

            /// <summary>
            /// The tooltip offers the opposite of the current state, for example Deactivate when
            /// the planning is active.
            /// </summary>
            public string ToggleActiveInactiveTooltip
            {
                get
                {
                    if (Planning.IsActive)
                    {
                        return UIStrings.ActivityDesactivate;
                    }
                    else
                    {
                        return UIStrings.ActivityActivate;
                    }
                }
            }
            #endregion

            #region Generer le doc item

            public ICommand GenerateDocItemCommand
                {
                    get
                    {
                        if (m_GenerateDocItemCommand == null)
                        {
                            // The tooltip text is passed along with the execute and can-execute
                            // delegates.
                            m_GenerateDocItemCommand = new NamedRelayCommand(UIStrings.ToolTipGenerateDocActors, ExecuteGenerateDocCertificatItemCommand, CanExecuteGenerateDocCertificatItemCommand, 0, 1);
                        }
                        return m_GenerateDocItemCommand;
                    }
                }


                /// <summary>
                /// Génère le document lors du clic sur le bouton Générer le certificat
                /// </summary>
                /// <param name="parameter"></param>
                private void ExecuteGenerateDocCertificatItemCommand(object parameter)
                {
                    // A dirty planning must be saved first. Answering No, or a failed save, stops
                    // generation, so the document is always generated from saved data.
                    if (Planning.IsDirty)
                    {
                        if (JCMsgBox.ShowYesNo(BUIStrings.SavePlanningBeforeGenerateDocumentWarning,
                            MessageBoxYesNoAction.YesAsDefault, "", MessageBoxImage.Question) == System.Windows.MessageBoxResult.No)
                        {
                            return;
                        }

                        if(!ExecuteSaveCommand(false))
                        {
                            return;
                        }
                    }

                    // Any exception from the generation is shown to the user as a warning.
                    try
                    {

                        Business.UI.ValriRio.JDocGenerateCommand.ExecuteGenerateDocFromPlanning(Context, Planning);
                        
                    }
                    catch (Exception ex)
                    {
                        JCMsgBox.ShowWarning(ex.Message);
                    }
                }

                /// <summary>
                ///Contrôle d'accès
                /// </summary>
                /// <param name="parameter"></param>
                /// <returns></returns>
                private bool CanExecuteGenerateDocCertificatItemCommand(object parameter)
                {
                    // The same cached consultation flag that blocks editing also blocks document
                    // generation.
                    return !IsModeConsultationOnly;
                }
            

            #endregion
        
        #endregion Per command
    }
}
