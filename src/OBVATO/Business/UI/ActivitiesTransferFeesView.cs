/*
 * Lets the user pick a replacement fee for each actor across a set of activities and saves the
 * choices through BTActivity.TransferFees. ActivitiesTransferFeesView builds one FeeTransferItem
 * row per ActivityTime whose actor maps to an employee, on the first read of TransferFees. Any
 * change to a row marks the view dirty, and that flag enables all three commands. Saving asks for
 * confirmation and sends (actor, original fee, new fee) triples for rows whose fee changed. It
 * then either closes the modal container or, for save-and-continue, reloads the times and rebuilds
 * the rows; FeeTransferItem resolves the chosen fee's code on demand.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Licensing;
using OBVATO.Core.StatesAndResults;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Bureau;
using OBVATO.Core.UserInterface;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.UI
{
    public class ActivitiesTransferFeesView : JCCoreView
    {
        #region Private Data Members

        /// <summary>
        /// Each command is created on the first read of its property and reused after that.
        /// </summary>
        ICommand m_SaveCommand;
        ICommand m_SaveAndContinueCommand;
        ICommand m_CancelCommand;

        /// <summary>
        /// Stays null until TransferFees is first read; ResetView sets it back to null so that the
        /// next read rebuilds the rows from fresh data.
        /// </summary>
        ObservableItemCollection<FeeTransferItem> m_TransferFees = null;
        /// <summary>
        /// The rows are built from these times; ResetView replaces them with a fresh query result
        /// for m_ActivityIds.
        /// </summary>
        List<ActivityTime> m_Times;
        ObservableCollection<IJCExecutableItem> m_RightToolbarItems = null;
        ObservableCollection<IJCExecutableItem> m_LeftToolbarItems = null;
        /// <summary>
        /// Used both to reload the fee groups and as the activity scope passed to
        /// BTActivity.TransferFees.
        /// </summary>
        int[] m_ActivityIds;
        /// <summary>
        /// Set by the item-modified handler and cleared by ResetView; it is the only condition
        /// checked by the save, save-and-continue and cancel commands.
        /// </summary>
        bool m_IsDirty = false;

        #endregion

        #region Constructor

        /// <summary>
        /// The only caller in this document passes times from
        /// BTActivity.GetActivitiesFeeGroupedByCode for the same activityIds.
        /// </summary>
        public ActivitiesTransferFeesView(List<ActivityTime> times, int[] activityIds, Context context = null, JCContainerManager containerManager = null) : base(context, containerManager)
        {
            ModelUniqueTag = "ActivitiesTransferFeesView";
            m_Times = times;
            m_ActivityIds = activityIds;
        }
        
        #endregion

        #region Public Functions

        /// <summary>
        /// Returns the result of ContainerManager.ShowModal; ExecuteSaveCommand closes the
        /// container with true after a successful save.
        /// </summary>
        public bool ShowDialog()
        {
            Title = BUIStrings.ActivitiesTransferFeesTitle;
            JCEmptyWindow window = new JCEmptyWindow();
            window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ChangeFeeIcon"] as Style;

            return ContainerManager.ShowModal(window, Title, ControlView, this);
        }

        #endregion

        #region Public Properties

        public ObservableItemCollection<FeeTransferItem> TransferFees
        {
            get
            {
                // Times whose actor has no employee id (0) are skipped, so there can be fewer rows
                // than times. A time with no fee gets original id 0 and an empty code.
                if (m_TransferFees == null)
                {
                    m_TransferFees = new ObservableItemCollection<FeeTransferItem>();
                    foreach (ActivityTime time in m_Times)
                    {
                        int employeeId = BTEmployee.GetEmployeeIdFromActorId(time.ActorId, Context);
                        if (employeeId != 0)
                        {
                            m_TransferFees.Add(new FeeTransferItem(Context)
                            {
                                ActorId = time.ActorId,
                                EmployeeId = employeeId,
                                ActorName = time.Actor.DisplayName,
                                OriginalFeeId = time.Fee != null ? time.Fee.Id : 0,
                                OriginalFeeCode = time.Fee != null ? time.Fee.Code : string.Empty
                            });
                        }
                    }
                    // The handler is attached only to a collection built here, so edits mark the
                    // view dirty only for rows created by this getter.
                    m_TransferFees.CollectionItemModified += m_TransferRecipients_CollectionItemModified;
                }
                return m_TransferFees;
            }
            set
            {
                // ResetView sets null here, and the notification makes the bound control read the
                // getter again, which rebuilds the rows.
                if (m_TransferFees != value)
                {
                    m_TransferFees = value;
                    NotifyPropertyChanged("TransferFees");
                }
            }
        }

        /// <summary>
        /// Any row change sets the flag, even one that restores the original fee; GetTupleIds later
        /// leaves such rows out.
        /// </summary>
        private void m_TransferRecipients_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            m_IsDirty = true;
        }
        
        #endregion

        #region Overriden Functions

        protected override FrameworkElement GetDefaultControl()
        {
            var view = new ActivitiesTransferFeesControl();
            view.DataContext = this;
            return view;
        }
        
        #endregion

        #region Private Functions

        /// <summary>
        /// The order matters: fetch new times first, then null TransferFees so the rebuild uses
        /// them, then clear the dirty flag so the commands disable.
        /// </summary>
        private void ResetView()
        {
            var times = BTActivity.GetActivitiesFeeGroupedByCode(m_ActivityIds, Context);
            m_Times = times;
            TransferFees = null;
            m_IsDirty = false;
        }

        /// <summary>
        /// For a row with ActorId 7, OriginalFeeId 3 and FeeId 5 this yields (7, 3, 5). Rows whose
        /// FeeId is null, 0 or 3 are left out.
        /// </summary>
        private List<Tuple<int, int, int>> GetTupleIds()
        {
            return TransferFees.Where(x => x.FeeId != null && x.FeeId.Value != 0 && x.FeeId.Value != x.OriginalFeeId).Select(x => new Tuple<int, int, int>(x.ActorId, x.OriginalFeeId, x.FeeId.Value)).ToList();
        }

        #endregion

        #region Save Command

        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                {
                    m_SaveCommand = new RelayCommand(x => ExecuteSaveCommand(), x => CanExecuteSaveCommand());
                }
                return m_SaveCommand;
            }
            set
            {
                m_SaveCommand = value;
            }
        }

        private bool CanExecuteSaveCommand()
        {
            return m_IsDirty;
        }

        private void ExecuteSaveCommand()
        {
            if (DoSave())
            {
                ContainerManager.CloseContainer(true);
            }
        }

        /// <summary>
        /// Declining the confirmation returns false and changes nothing. An exception from the
        /// transfer is shown and also returns false, so the dialog and the current rows stay as
        /// they are.
        /// </summary>
        private bool DoSave()
        {
            if (JCMsgBox.ShowYesNo(BUIStrings.SelectedActivitiesFeeChanged) != MessageBoxResult.Yes)
            {
                return false;
            }

            List<Tuple<int, int, int>> tupleIds = GetTupleIds();

            try
            {
                BTActivity.TransferFees(m_ActivityIds, tupleIds, Context);
            }
            catch (Exception ex)
            {
                JCMsgBox.ShowError(ex.Message);
                return false;
            }
            
            return true;
        }

        #endregion

        #region Save And Continue Command

        public ICommand SaveAndContinueCommand
        {
            get
            {
                if (m_SaveAndContinueCommand == null)
                {
                    m_SaveAndContinueCommand = new RelayCommand(x => ExecuteSaveAndContinueCommand(), x => CanExecuteSaveAndContinueCommand());
                }
                return m_SaveAndContinueCommand;
            }
            set
            {
                m_SaveAndContinueCommand = value;
            }
        }

        private bool CanExecuteSaveAndContinueCommand()
        {
            return m_IsDirty;
        }

        /// <summary>
        /// After a successful save the view reloads, so the original fees shown reflect what was
        /// just saved and the dirty flag is cleared.
        /// </summary>
        private void ExecuteSaveAndContinueCommand()
        {
            if (DoSave())
            {
                ResetView();
            }
        }

        #endregion

        #region Cancel Command

        public ICommand CancelCommand
        {
            get
            {
                if (m_CancelCommand == null)
                {
                    m_CancelCommand = new RelayCommand(x => ExecuteCancelCommand(), x => CanExecuteCancelCommand());
                }
                return m_CancelCommand;
            }
        }

        private bool CanExecuteCancelCommand()
        {
            return m_IsDirty;
        }

        /// <summary>
        /// Edits are discarded by reloading from storage rather than by restoring each row's
        /// previous value.
        /// </summary>
        private void ExecuteCancelCommand()
        {
            ResetView();
        }

        #endregion
    }    

    public class FeeTransferItem : JCBaseModel
    {
        #region Data Members
        /// <summary>
        /// Null means no new fee has been chosen for this row.
        /// </summary>
        int? m_FeeId = null;
		Context m_Context;
        #endregion

        #region Constructor
        public FeeTransferItem(Context context)
        {
			m_Context = context;
        }
        #endregion

        #region Public Properties
        public int ActorId { get; set; }

        public int EmployeeId { get; set; }

        public string ActorName { get; set; }

        public int OriginalFeeId { get; set; }

        public string OriginalFeeCode { get; set; }

        public int? FeeId
        {
            get
            {
                return m_FeeId;
            }
            set
            {
                // FeeCode is derived from FeeId, so both bindings are notified.
                if (m_FeeId != value)
                {
                    m_FeeId = value;
                    NotifyPropertyChanged("FeeId");
                    NotifyPropertyChanged("FeeCode");
                }
            }
        }

        /// <summary>
        /// Each read looks up the fee through FeeCreator; a null or 0 FeeId gives an empty string.
        /// The setter discards any value.
        /// </summary>
        public string FeeCode
        {
            get
            {
                if (FeeId.GetValueOrDefault() != 0)
                {
                    return Singleton<FeeCreator>.Instance.Create(FeeId.Value, m_Context).Code;
                }
                return string.Empty;
            }
            set
            {
                
            }
        }

        #endregion
    }
}
