/*
 * Provides the conflict-of-interest tile model. At construction it loads the conflict module for
 * the context and copies the module's registration key into an editable property. A dirty flag
 * enables Save and Cancel only after an edit. Save checks a non-blank key against the remote API
 * before writing it back to the module, and Cancel restores the module's value. Display either
 * shows conflicts directly or, when the module has never synchronized, starts a sync and polls
 * once per second with a timer until LastSynch is set, then shows them on the UI thread. One API
 * client, built lazily from the module's remote URL, is shared by these paths.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.WebApi.Client;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Modèle de conflit d'intérêt.
    /// </summary>
    public class JCConflictOfInterestMenuModel : JCTileItemMenuModel
    {
        #region Private variables

        /// <summary>
        /// Editable copy of the module's registration key; it may differ from the module until Save
        /// or Cancel runs.
        /// </summary>
        private string m_RegistrationKey;
        /// <summary>
        /// Guards SynchronizeConflict so a second sync is not started while the timer is still
        /// polling.
        /// </summary>
        private bool m_IsSynchronizing;

        /// <summary>
        /// Created lazily by the API getter and passed by ref to DisplayConflict, so the helper can
        /// set or replace the shared client.
        /// </summary>
        private WebAPIClient m_API;

        private ICommand m_SaveCommand;
        private ICommand m_CancelCommand;
        private ICommand m_ManageRegistrationKeys;
        private ICommand m_DisplayConflictOfInterest;

        /// <summary>
        /// Null when GetConflictModule returns nothing for the context; the commands check it
        /// directly or through DisplayManagement.
        /// </summary>
        private ConflictModule.ConflictModule m_Module;
        private bool m_Dirty;

        /// <summary>
        /// Exists only between SynchronizeConflict and the tick that first sees LastSynch set.
        /// </summary>
        private System.Timers.Timer m_SynchCheckTimer;

        #endregion Private variables

        #region .ctor

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="T:JCConflictOfInterestMenuModel"/>.
        /// </summary>
        /// <param name="context">The context.</param>
        public JCConflictOfInterestMenuModel(Context context, JCContainerManager containerManager = null) : base("Conflits d'intérêts", context, containerManager)
        {
            // Icone de l'item.
            Icon = new JCIcon("ConflictOfInterestIcon");
            m_Module = ConflictModule.ConflictModule.GetConflictModule(context);
            if (m_Module != null)
            {
                // Setting the key through the property marks the model dirty, so IsDirty is reset
                // next to keep Save and Cancel disabled for the loaded value.
                RegistrationKey = m_Module.ConflictRegistrationKey;
                IsDirty = false;
            }

            // The tile control binds directly to this model.
            TileControl = new JCConflictOfInterestTileControl { DataContext = this };
        }

        #endregion .ctor

        /// <summary>
        /// Gets a value indicating whether this instance is readonly.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is readonly; otherwise, <c>false</c>.
        /// </value>
        public bool IsReadonly
        {
            get
            {
                // Evaluated on every read: the tile is read-only whenever the permission manager
                // denies Write on the conflict feature for this context.
                return !Singleton<OBVATO.Core.BusinessTools.PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.ConflictOfInterest, OBVATO.Core.BusinessTools.BTFeaturePermission.Actions.Write, Context);
            }
        }

        public bool DisplayManagement
        {
            get
            {
                // Also serves as the can-execute test of ManageRegistrationKeys, so that command
                // is disabled without a module or a management key.
                return m_Module != null && !string.IsNullOrEmpty(m_Module.ConflictManagementKey);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is dirty.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is dirty; otherwise, <c>false</c>.
        /// </value>
        public bool IsDirty
        {
            get
            {
                return m_Dirty;
            }
            set
            {
                if (m_Dirty != value)
                {
                    m_Dirty = value;
                    NotifyPropertyChanged("IsDirty");
                }
            }
        }

        /// <summary>
        /// Gets or sets the registration key.
        /// </summary>
        /// <value>
        /// The registration key.
        /// </value>
        public string RegistrationKey
        {
            get
            {
                return m_RegistrationKey;
            }
            set
            {
                if (m_RegistrationKey != value)
                {
                    m_RegistrationKey = value;
                    NotifyPropertyChanged("RegistrationKey");
                    // Any change sets dirty, including the restore done by Cancel, so code that
                    // loads a value must clear IsDirty afterwards.
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is synchronizing.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is synchronizing; otherwise, <c>false</c>.
        /// </value>
        public bool IsSynchronizing
        {
            get
            {
                return m_IsSynchronizing;
            }
            set
            {
                if (m_IsSynchronizing != value)
                {
                    m_IsSynchronizing = value;
                    NotifyPropertyChanged("IsSynchronizing");
                }
            }
        }

        public WebAPIClient API
        {
            get
            {
                // The client is built at most once and only when a remote URL is configured;
                // otherwise null is returned, which SynchronizeConflict reports as an error when a
                // key is set.
                if (m_API == null && m_Module != null && !string.IsNullOrEmpty(m_Module.ConflictRemoteApiUrl))
                {
                    m_API = new WebAPIClient(m_Module.ConflictRemoteApiUrl);
                }

                return m_API;
            }
            set
            {
                if (m_API != value)
                {
                    // The model owns the client: a replaced client is disposed before the new one
                    // is stored.
                    if (m_API != null)
                    {
                        m_API.Dispose();
                    }
                    m_API = value;
                    NotifyPropertyChanged("API");
                }
            }
        }

        #region  ICommand

        /// <summary>
        /// Gets the save command.
        /// </summary>
        /// <value>
        /// The save command.
        /// </value>
        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                {
                    m_SaveCommand = new RelayCommand(x =>
                    {
                        if (m_Module != null)
                        {
                            // A blank key skips validation and is stored as-is. A non-blank key
                            // that fails validation returns early, leaving the field dirty and the
                            // module unchanged.
                            if (!string.IsNullOrWhiteSpace(RegistrationKey) && !ConflictOfInterestHelper.ValidateConflictRegistrationKey(API, RegistrationKey))
                            {
                                return;
                            }

                            m_Module.ConflictRegistrationKey = RegistrationKey;
                            IsDirty = false;
                        }
                    },
                    x => IsDirty);
                }
                return m_SaveCommand;
            }
        }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        public ICommand CancelCommand
        {
            get
            {
                if (m_CancelCommand == null)
                {
                    m_CancelCommand = new RelayCommand(x =>
                    {
                        if (m_Module != null)
                        {
                            // The assignment sets IsDirty through the RegistrationKey setter, so
                            // it is cleared again on the next line.
                            RegistrationKey = m_Module.ConflictRegistrationKey;
                            IsDirty = false;
                        }
                    },
                    x => IsDirty);
                }
                return m_CancelCommand;
            }
        }

        /// <summary>
        /// Gets the manage registration keys.
        /// </summary>
        /// <value>
        /// The manage registration keys.
        /// </value>
        public ICommand ManageRegistrationKeys
        {
            get
            {
                if (m_ManageRegistrationKeys == null)
                {
                    m_ManageRegistrationKeys = new RelayCommand(x =>
                    {
                        // Reached only when DisplayManagement is true, which already required a
                        // module and a management key.
                        string key = m_Module.ConflictManagementKey;
                        if (!string.IsNullOrEmpty(key))
                        {
                            // The management dialog gets its own client, disposed when the dialog
                            // closes, separate from the shared m_API.
                            using (var apiClient = new WebAPIClient(m_Module.ConflictRemoteApiUrl))
                            {
                                WebConflictManagementView view = new WebConflictManagementView(apiClient, key);
                                view.ShowDialog();
                            }
                        }
                    },
                    x => DisplayManagement);
                }
                return m_ManageRegistrationKeys;
            }
        }

        /// <summary>
        /// Gets the display conflict of interest.
        /// </summary>
        /// <value>
        /// The display conflict of interest.
        /// </value>
        public ICommand DisplayConflictOfInterest
        {
            get
            {
                if (m_DisplayConflictOfInterest == null)
                {
                    m_DisplayConflictOfInterest = new RelayCommand(x =>
                    {
                        // The stored key is checked first. If validation fails, neither sync nor
                        // display happens.
                        if (m_Module != null && !string.IsNullOrEmpty(m_Module.ConflictRegistrationKey) && !ConflictOfInterestHelper.ValidateConflictRegistrationKey(API, m_Module.ConflictRegistrationKey))
                        {
                            return;
                        }

                        if (m_Module != null)
                        {
                            // A module that has never synchronized is synced first, and the
                            // display then comes from the timer handler instead of here.
                            if (!m_Module.LastSynch.HasValue)
                            {
                                SynchronizeConflict();
                            }
                            else
                            {
                                ConflictOfInterestHelper.DisplayConflict(m_Module, ref m_API);
                            }
                        }
                    });
                }
                return m_DisplayConflictOfInterest;
            }
        }

        #endregion ICommand

        private void SynchronizeConflict()
        {
            if (IsSynchronizing)
            {
                return;
            }
            // With a key set but no remote URL the API getter yields null, so an error box is
            // shown and no sync starts.
            if (!string.IsNullOrEmpty(m_Module.ConflictRegistrationKey) && API == null)
            {
                JCMsgBox.ShowError(BUIStrings.ErrorConflictRemoteApiUrlNotSet, BUIStrings.ConflictOfInterest);
                return;
            }

            IsSynchronizing = true;
            // Completion is not taken from this call. It is detected later by polling LastSynch on
            // the module.
            ConflictClient.ConflictSyncHelper.SyncConflict(Context, Context.Storage.GetCurrentTime());
            // Interval of 1000 ms. For example, if LastSynch becomes set 2.5 s after this point,
            // the third tick shows the conflicts.
            m_SynchCheckTimer = new System.Timers.Timer(1 * 1000);
            m_SynchCheckTimer.Elapsed += m_SynchCheckTimerLocal_Elapsed;
            m_SynchCheckTimer.Start();
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the flag reset
        /// and the dialog are marshalled through JCUIDispatcher.
        /// </summary>
        private void m_SynchCheckTimerLocal_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (m_Module != null)
            {
                if (m_Module.LastSynch.HasValue)
                {
                    // Stops, unsubscribes and releases the timer, so polling ends once LastSynch
                    // is seen.
                    m_SynchCheckTimer.Stop();
                    m_SynchCheckTimer.Elapsed -= m_SynchCheckTimerLocal_Elapsed;
                    m_SynchCheckTimer.Dispose();
                    m_SynchCheckTimer = null;
                    JCUIDispatcher.ExecuteUI(() =>
                    {
                        // IsSynchronizing is cleared only here, so while it is true a further
                        // Display request does not start another sync.
                        IsSynchronizing = false;
                        ConflictOfInterestHelper.DisplayConflict(m_Module, ref m_API);
                    });
                }
            }
        }
    }
}
