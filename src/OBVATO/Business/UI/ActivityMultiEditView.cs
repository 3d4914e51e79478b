/*
 * Offers bulk edits on a fixed set of activity ids: change status, change matter, transfer
 * assignee and transfer fees. The constructor and every action reload an indexed activity
 * collection for those ids and raise a change notification so bound controls refresh. The right
 * toolbar is built once; the status action is always shown and the other three depend on
 * permission checks. Each action first runs CanEditActivities, which checks every activity and may
 * ask the user to accept a warning. The action then opens a sub-dialog or a confirmation and
 * applies the change, with status and matter changes run inside a single storage transaction.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;
using CommandManager = System.Windows.Input.CommandManager;

namespace OBVATO.Business.UI
{
    public class ActivityMultiEditView : JCCoreView, IJCToolbarMenu
    {
        #region Private Data Members

        ICommand m_ChangeStatusCommand;
        ICommand m_ChangeMatterCommand;
        ICommand m_TransferAssigneeCommand;
        ICommand m_TransferFeeCommand;
        ObservableCollection<IJCExecutableItem> m_RightToolbarItems = null;
        ObservableCollection<IJCExecutableItem> m_LeftToolbarItems = null;
        /// <summary>
        /// Replaced as a whole by LoadActivities rather than changed in place.
        /// </summary>
        IndexedActivityCollection m_Activities = null;
        /// <summary>
        /// Fixed at construction; LoadActivities and CanEditActivities query by this array, while
        /// the ActivityIds property is derived from whatever was loaded.
        /// </summary>
        int[] m_ActivityIds = null;
        /// <summary>
        /// Null until InMultiBureau is first read, then holds the cached answer.
        /// </summary>
        bool? m_InMultiBureau = null;

        #endregion

        #region Constructor

        public ActivityMultiEditView(int[] activityIds, Context context = null, JCContainerManager containerManager = null) : base(context, containerManager)
        {
            ModelUniqueTag = "ActivityMultiEditView";
            m_ActivityIds = activityIds;
            // Loading here makes Activities non-null before the control binds to it.
            LoadActivities();
        }

        #endregion

        #region Public Functions

        public bool ShowDialog()
        {
            Title = BUIStrings.EditMultipleActivitiesTitle;
            JCEmptyWindow window = new JCEmptyWindow();
            window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ReminderIcon"] as Style;

            return this.ContainerManager.ShowModal(window, Title, ControlView, this);
        }

        #endregion

        #region Public Properties

        public IndexedActivityCollection Activities
        {
            get
            {
                return m_Activities;
            }
        }

        public int[] ActivityIds
        {
            get
            {
                // Recomputed on every read from the currently loaded activities.
                return Activities.Select(x => x.Id).ToArray();
            }
        }

        public bool InMultiBureau
        {
            get
            {
                if (m_InMultiBureau == null)
                {
                    // Queried once per view; later reads return the cached value.
                    m_InMultiBureau = BTInfoBureau.IsMultiBureau(Context);
                }
                return (bool)m_InMultiBureau;
            }
        }
        
        public bool ContainDifferentMatters
        {
            get
            {
                // For loaded matter ids 4, 4 and 9 the distinct set is {4, 9}, so this returns
                // true; a single matter or an empty list gives false.
                return Activities.Select(x => x.CastTo<IndexedActivity>().MatterId).Distinct().Count() > 1;
            }
        }

        #endregion

        #region Overriden Functions

        protected override System.Windows.FrameworkElement GetDefaultControl()
        {
            var view = new ActivityMultiEditControl();
            view.DataContext = this;
            return view;
        }

        #endregion

        #region IJCToolbarMenu Impl

        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_LeftToolbarItems;
            }
        }

        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();

                    // Built on the first read only. Items are appended in the order fee, status,
                    // matter, assignee, and the status item is always added.
                    if (Singleton<PermissionManager>.Instance.HasAccess(-1014, 1, Context))
                    {
                        RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ChangeFeesIconButton"] as Style, TransferFeeCommand, BUIStrings.TxtChangeActivityFee));
                    }
                    RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ChangeStatusIconButton"] as Style, ChangeStatusCommand, BUIStrings.TxtChangeActivityStatus));

                    if (Singleton<PermissionManager>.Instance.HasAccess(-1012, 1, Context))
                    {
                        RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ChangeMatterButton"] as Style, ChangeMatterCommand, BUIStrings.TxtChangeActivityMatter));
                    }
                    if (Singleton<PermissionManager>.Instance.HasAccess(-1013, 1, Context))
                    {
                        RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ChangeDestIconButton"] as Style, TransferAssigneeCommand, BUIStrings.TxtChangeActivityRecipient));
                    }
                }
                return m_RightToolbarItems;
            }
        }

        #endregion

        #region Change Status Command

        public ICommand ChangeStatusCommand
        {
            get
            {
                if (m_ChangeStatusCommand == null)
                {
                    m_ChangeStatusCommand = new RelayCommand(x => ExecuteChangeStatusCommand(), x => CanExecuteChangeStatusCommand());
                }
                return m_ChangeStatusCommand;
            }
        }

        private bool CanExecuteChangeStatusCommand()
        {
            return true;
        }

        private void ExecuteChangeStatusCommand()
        {
            if (CanEditActivities())
            {
                ActivitiesStatusInputView view = new ActivitiesStatusInputView(Context);

                // The change proceeds only if the dialog returned true and a positive status id
                // was chosen.
                if (view.ShowDialog() && view.SelectedStatusId > 0)
                {
                    if (JCMsgBox.ShowYesNo(string.Format(BUIStrings.EditActivitiesStatusConfirmation, view.SelectedStatusName)) == MessageBoxResult.Yes)
                    {
                        Status status = Status.Ok;
                        ActivityModel lastModel = null;
                        List<ActivityModel> activities = new List<ActivityModel>();

                        // Each activity is loaded again as a full ActivityModel before the
                        // transaction starts.
                        foreach (var act in Activities)
                        {
                            activities.Add(new ActivityModel(Singleton<ActivityCreator>.Instance.Create(act.Id, Context)));
                        }

                        // The delegate stops at the first model whose save fails, remembers that
                        // model and returns its status. A non-Ok result shows that model's first
                        // error message.
                        if (Context.Storage.Transaction(delegate ()
                            {
                                foreach (ActivityModel model in activities)
                                {
                                    model.ActivityStateId = view.SelectedStatusId;
                                    status = model.Save();
                                    if (status != Status.Ok)
                                    {
                                        lastModel = model;
                                        return status;
                                    }
                                }
                                return status;
                            }, true, false) != Status.Ok)
                        {
                            JCMsgBox.ShowError(UIStrings.ErrInvalidData + Environment.NewLine + lastModel.GetErrorMsg(0));
                        }
                        // The list is reloaded whether the transaction succeeded or not.
                        LoadActivities();
                    }
                }
            }
        }

        #endregion

        #region Change Matter Command

        public ICommand ChangeMatterCommand
        {
            get
            {
                if (m_ChangeMatterCommand == null)
                {
                    m_ChangeMatterCommand = new RelayCommand(x => ExecuteChangeMatterCommand(), x => CanExecuteChangeMatterCommand());
                }
                return m_ChangeMatterCommand;
            }
        }

        protected bool CanExecuteChangeMatterCommand()
        {
            return true;
        }

        /// <summary>
        /// The transaction runs on a background task and is awaited, so the UI thread is free while
        /// matters change. The status variable is written inside the loop and again by the
        /// Transaction return value, and the loop stops at the first non-Ok status. Exceptions
        /// thrown in the task surface at the await and are shown by the catch block.
        /// </summary>
        protected async void ExecuteChangeMatterCommand()
        {
            if (CanEditActivities() && Activities.Count > 0)
            {
                Matter matter = MatterHelper.SelectMatter(Context, null, true);
                if (matter != null)
                {
                    if (JCMsgBox.ShowYesNo(string.Format(BUIStrings.WarningChangeActivityMatter, matter.Number)) != MessageBoxResult.Yes)
                    {
                        return;
                    }

                    try
                    {
                        Status status = Status.Ok;
                        await Task.Factory.StartNew(() =>
                        {
                            status = Context.Storage.Transaction(delegate ()
                            {
                                foreach (var activity in Activities)
                                {
                                    status = BTActivity.ChangeActivityMatter(activity.Id, matter);
                                    if (status != Status.Ok)
                                        break;
                                }
                                return status;
                            }, true, true);

                        });


                        if (status != Status.Ok)
                            JCMsgBox.ShowError(string.Format(UIStrings.ErrSaveStatus, CoreStringsHelper.GetStatusString(status)));
                    }
                    catch (Exception ex)
                    {
                        JCMsgBox.ShowError(ex.Message);
                    }

                    // After the background work, command states are re-queried and the list is
                    // reloaded whatever the outcome.
                    CommandManager.InvalidateRequerySuggested();
                    LoadActivities();
                }
            }
        }

        #endregion

        #region Transfer Assignee Command

        public ICommand TransferAssigneeCommand
        {
            get
            {
                if (m_TransferAssigneeCommand == null)
                {
                    m_TransferAssigneeCommand = new RelayCommand(x => ExecuteTransferAssigneeCommand(), x => CanExecuteTransferAssigneeCommand());
                }
                return m_TransferAssigneeCommand;
            }
        }

        private bool CanExecuteTransferAssigneeCommand()
        {
            return true;
        }

        private void ExecuteTransferAssigneeCommand()
        {
            // ActivityIds is derived from the loaded list, so an empty list skips the edit check
            // and the dialog.
            if (ActivityIds != null && ActivityIds.Any() && CanEditActivities())
            {
                ActivityCollection activities = new ActivityCollection(Context);
                // Full Activity objects are loaded for the assignee dialog; its result is not
                // checked and the list is always reloaded afterwards.
                activities.Load(new Criterion(EventEntity.Activity, StandardAttributes.ID, ActivityIds, Criterion.Operators.In));
                ActivityMultiEditAssigneeView view = new ActivityMultiEditAssigneeView(activities, Context);
                view.ShowDialog();
                LoadActivities();
            }
        }

        #endregion

        #region Transfer Fee Command

        public ICommand TransferFeeCommand
        {
            get
            {
                if (m_TransferFeeCommand == null)
                {
                    m_TransferFeeCommand = new RelayCommand(x => ExecuteTransferFeeCommand(), x => CanExecuteTransferFeeCommand());
                }
                return m_TransferFeeCommand;
            }
        }

        private bool CanExecuteTransferFeeCommand()
        {
            return true;
        }

        private void ExecuteTransferFeeCommand()
        {
            if (CanEditActivities())
            {
                // Fee groups are fetched for the loaded ids just before opening the dialog; the
                // list is reloaded whatever the dialog returns.
                ActivitiesTransferFeesView view = new ActivitiesTransferFeesView(BTActivity.GetActivitiesFeeGroupedByCode(ActivityIds, Context), ActivityIds, Context);
                view.ShowDialog();
                LoadActivities();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The first activity that BTActivity.CanEditActivity rejects shows an error with its
        /// message and returns false at once. Otherwise the method notes whether any billable
        /// activity has a TecDate that is not after the limit date. For example, with three
        /// editable activities and one billable activity before the limit, a single warning with
        /// the limit date and today's date is shown, and only OK returns true.
        /// </summary>
        private bool CanEditActivities()
        {
            bool mustWarnTec = false;
            string msg = "";
            ActivityCollection actCol = new ActivityCollection(Context);
            actCol.Load(new Criterion(EventEntity.Activity, StandardAttributes.ID, m_ActivityIds, Criterion.Operators.In));
            foreach (Activity act in actCol)
            {
                if (!BTActivity.CanEditActivity(act, out msg, true, true))
                {
                    JCMsgBox.ShowError(CoreStrings.MultiActivityEditError + "\n" + msg);
                    return false;
                }
                if (!BTActivity.IsAfterActivityLimitDate(act.TecDate, act.Context))
                {
                    if (act.Definition != null && act.Definition.IsFacturable)
                    {
                        mustWarnTec = true;
                    }
                }
            }

            if (mustWarnTec)
            {
                return JCMsgBox.ShowWarning(string.Format(CoreStrings.MultiActivityEditTecWarning, BTActivity.GetActivityLimitDate(Context).Value.ToString(Context.ApplicationSettings.DateFormat), DateTime.Today.ToString(Context.ApplicationSettings.DateFormat))) == MessageBoxResult.OK;
            }
            
            return true;
        }

        /// <summary>
        /// A new collection is created on each call so the change notification gives bindings a
        /// fresh object.
        /// </summary>
        private void LoadActivities()
        {
            m_Activities = new IndexedActivityCollection(Context);
            m_Activities.Load(new Criterion(IndexedDataEntity.Activity, StandardAttributes.ID, m_ActivityIds, Criterion.Operators.In));
            
            NotifyPropertyChanged("Activities");
        }

        #endregion
    }
}
