/*
 * Shows user sessions in a virtualized, multi-select grid and lets a user with edit rights
 * disconnect the selected ones. CreateCollection supplies a VirtualizedUserSessionReport as the
 * row source, and CreateFilters supplies the filters that SyncFilters then aligns through
 * BTUserSession. When the control loads, DoToggleFilterActive rebuilds the report's preset
 * criteria from ShowFilterActive, and UpdateFilter then reloads the rows. The grid holds
 * lightweight report items. The Get…UserSessions methods turn their ids into full UserSession
 * objects with a single ID criterion. The preview pane reuses one UserSessionPreviewView and swaps
 * its model on each selection.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System.Collections;
using System.Windows;
using System.Windows.Input;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// View to display a list of indexed user sessions.
    /// </summary>
    public class IndexedUserSessionCollectionView : JCVirtualizedObjectCollectionView<UserSessionReportItem>
    {
        /// <summary>
        /// Initializes a new instance of the IndexedUserSessionCollectionView class.
        /// </summary>
        /// <param name="context">The context</param>
        /// <param name="containerManager">The container manager</param>
        public IndexedUserSessionCollectionView(OBVATO.Core.DataObjects.Context context, JCContainerManager containerManager = null)
            : base(null, context, containerManager, false)
        {
            // Multi-select lets the disconnect command and GetSelectedUserSessions act on several
            // rows at once.
            AllowSelectionMultiple = true;
            // This tag becomes the prefix of every column UniqueTag in BuildColumnDefinitions, for
            // example "IndexedUserSessionCollectionView.AppName".
            ModelUniqueTag = "IndexedUserSessionCollectionView";
            // Starts true, so the first DoToggleFilterActive on load builds criteria with the
            // active-only option on.
            ShowFilterActive = true;
            ToggleFilterActiveVisible = Visibility.Visible;
        }

        /// <summary>
        /// Get all the user sessions
        /// </summary>
        /// <returns>Return a StaticSet containing the user sessions</returns>
        public UserSessionCollection GetAllUserSessions()
        {
            // The collection is created and sorted by last touch before any load, so callers get
            // an empty collection rather than null when there is nothing to load.
            var userSessions = new UserSessionCollection(Context);
            userSessions.SortDescriptor.Add(CoreLoginEntity.USER, UserSessionAttributes.SESSION_LASTTOUCH);

            // UserSessionReport is null when Collection is not a VirtualizedUserSessionReport, and
            // then no ids are read.
            if (UserSessionReport != null)
            {
                int[] ids = GetAllIds();
                // An empty id array skips the load, so no criterion is built from an empty list.
                if (ids.Length > 0)
                {
                    // A single criterion that compares the ID attribute with the whole id array
                    // fetches all listed sessions in one load.
                    userSessions.Load(new Criterion(CoreLoginEntity.USER, StandardAttributes.ID, ids, Criterion.Operators.OP_EQUAL), 0, 0);
                }
            }
            return userSessions;
        }

        /// <summary>
        /// Get all the selected user session
        /// </summary>
        /// <returns>Return a StaticSet containing the selected user sessions</returns>
        public UserSessionCollection GetSelectedUserSessions()
        {
            var userSessions = new UserSessionCollection(Context);
            userSessions.SortDescriptor.Add(CoreLoginEntity.USER, UserSessionAttributes.SESSION_LASTTOUCH);

            // There is no report check here, unlike GetAllUserSessions, so the ids come straight
            // from the current selection.
            int[] ids = GetSelectedIds();
            if (ids.Length > 0)
            {
                userSessions.Load(new Criterion(CoreLoginEntity.USER, StandardAttributes.ID, ids, Criterion.Operators.OP_EQUAL), 0, 0);
            }
            return userSessions;
        }

        /// <summary>
        /// Get the unique selected user session
        /// </summary>
        /// <returns>Return the selected  user session, else null</returns>
        public UserSession GetSelectedUserSession()
        {
            UserSession userSession = null;

            int id = GetSelectedId();
            // An id of zero or less is treated as no selection, and null is returned.
            if (id > 0)
            {
                // Builds a full UserSession from the id, separate from the report item shown in
                // the grid.
                userSession = Singleton<UserSessionCreator>.Instance.Create(id, Context);
            }
            return userSession;
        }

        protected override IList CreateCollection(Context context, ICriteria presetCriteria)
        {
            // Rows come from a virtualized report that applies the preset criteria passed in here.
            return new VirtualizedUserSessionReport(context, presetCriteria);
        }

        protected override FilterCollection CreateFilters(Context context)
        {
            return new UserSessionReportFilters(context);
        }

        /// <summary>
        /// see <see cref="JCVirtualizedObjectCollectionView{TModel}.UpdatePreviewControl()"/>
        /// </summary>
        protected override void UpdatePreviewControl()
        {
            // With no selected row the preview control is cleared.
            if (SelectedItem != null)
            {
                // The row's data is loaded on demand before Data is read for the preview.
                if (!SelectedItem.IsLoaded)
                {
                    SelectedItem.Load();
                }
                SelectedItemPreviewControl = GetPreviewModel(SelectedItem.Data as UserSessionReportItem).ControlView;
            }
            else
            {
                SelectedItemPreviewControl = null;
            }
        }

        /// <summary>
        /// Build the columns collections
        /// Called as the PresentationSetting is changed (ex: switch between book mode, normal mode, etc)
        /// </summary>
        protected override void BuildColumnDefinitions()
        {
            // Bindings start with "Data." because each grid row wraps its UserSessionReportItem in
            // Data.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.UserCode, "Data.SessionUserCode") { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".SessionUserCode" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtName, "Data.UserActorName") { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".UserActorName" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtAppName, "Data.AppName") { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".AppName" });
            // Both date columns format through a JCDateTimeConverter built from the current
            // Context.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtLoginTime, "Data.SessionLoginTime", false, false) { IsReadOnly = true, IsSortable = true, Converter = new JCDateTimeConverter(Context), UniqueTag = ModelUniqueTag + ".SessionLoginTime" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtLastTouch, "Data.SessionLastTouch", false, false) { IsReadOnly = true, IsSortable = true, Converter = new JCDateTimeConverter(Context), UniqueTag = ModelUniqueTag + ".SessionLastTouch" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtOpened, "Data.SessionClosed", false, false) { IsReadOnly = true, IsSortable = true, Converter = new JCBooleanToStringConverter(true), UniqueTag = ModelUniqueTag + ".SessionClosed" });
        }

        /// <see cref="JCVirtualizedObjectCollectionView.BuildToolBar"/>
        protected override void BuildToolBar()
        {
            // The base toolbar is built first, then the active-filter toggle is added on the left,
            // followed by export and disconnect.
            base.BuildToolBar();
            LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetFilterActiveCommandButton()));
            AddExportToExcelToolbarButton();
            AddDisconnectUserToolbarButton();
        }

        /// <see cref="OBVATO.Core.UI.JCPresetCriteriaCollectionView{T}.SyncFilters"/>
        protected override void SyncFilters(FilterCollection filters)
        {
            // BTUserSession aligns the filters with m_normalFilters and the preset criteria before
            // the base class applies them.
            BTUserSession.SyncFilters(Context, filters, m_normalFilters, PresetCriteria);
            base.SyncFilters(filters);
        }

        protected override int GetVirtualObjectId(UserSessionReportItem virtualObject)
        {
            // The report item Id is the same id that GetPreviewModel passes to UserSessionCreator.
            return virtualObject.Id;
        }

        protected override bool CanExecuteDataObjectNotifier(DataObjectChangedEventArgs e)
        {
            // Only changes to IndexedUserSession objects are handled by this view's notifier;
            // other data object changes are ignored.
            return e.Data is IndexedUserSession;
        }

        #region Private - Properties

        /// <summary>
        /// A single preview view is kept for the life of this view and reused for every selection.
        /// </summary>
        private UserSessionPreviewView m_UserSessionPreviewModel;
        protected virtual UserSessionPreviewView GetPreviewModel(UserSessionReportItem userSessionReportItem = null)
        {
            // A null item returns the cached view unchanged, which is still null if no item was
            // ever previewed.
            if (userSessionReportItem != null)
            {
                var item = Singleton<UserSessionCreator>.Instance.Create(userSessionReportItem.Id, this.Context);
                if (m_UserSessionPreviewModel == null)
                {
                    m_UserSessionPreviewModel = new UserSessionPreviewView(new UserSessionModel(item), Context);
                }
                else
                {
                    // Replacing only the model keeps the same preview control in place instead of
                    // building a new one.
                    m_UserSessionPreviewModel.Model = new UserSessionModel(item);
                }
            }
            return m_UserSessionPreviewModel;
        }

        /// <summary>
        /// Null whenever the base Collection is of another type.
        /// </summary>
        private VirtualizedUserSessionReport UserSessionReport => Collection as VirtualizedUserSessionReport;

        /// <summary>
        /// Null until first read, then the permission result is cached, so rights changed later are
        /// not seen by this view.
        /// </summary>
        private bool? m_HasEditAccess;
        /// <summary>
        /// Return true if the user has the right to modify. Otherwise false.
        /// </summary>
        private bool HasEditAccess
        {
            get
            {
                if (!m_HasEditAccess.HasValue)
                {
                    m_HasEditAccess = Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.AdminUserSessionsManagement,
                                                                                       2, Context);

                }
                return m_HasEditAccess.Value;
            }
        }
        #endregion

        #region Private - Methods

        public void AddDisconnectUserToolbarButton()
        {
            // The button style comes from the core resource dictionary by key and is paired with
            // the lazily built DisconnectUserCommand.
            RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["CloseSessionIconButton"] as Style, DisconnectUserCommand, UIStrings.TxtDisconnectUserCommand));
        }

        private ICommand m_DisconnectUserCommand;

        public ICommand DisconnectUserCommand
        {
            get
            {

                // Created once, so every binding and toolbar item shares the same command
                // instance.
                if (m_DisconnectUserCommand == null)
                {
                    m_DisconnectUserCommand = new NamedRelayCommand(UIStrings.TxtDisconnectUserCommand, ExecuteDisconnectUser, CanExecuteDisconnectUser, 0, 1);
                }
                return m_DisconnectUserCommand;
            }
        }

        protected virtual void ExecuteDisconnectUser(object parameter)
        {
            // The selected ids are loaded as full sessions and disconnected, then UpdateFilter
            // reloads the grid so the rows show the new state.
            BTUserSession.DisconnectUsers(GetSelectedUserSessions());

            UpdateFilter();
        }

        protected virtual bool CanExecuteDisconnectUser(object parameter)
        {
            // Enablement depends only on the cached edit permission, not on whether any row is
            // selected.
            return HasEditAccess;
        }

        /// <summary>
        /// Toggle the collection to active only or observe every summary
        /// </summary>
        protected override void DoToggleFilterActive()
        {

            // Replaces the report's preset criteria with one built from the view's own
            // PresetCriteria plus the current ShowFilterActive value.
            UserSessionReport.PresetCriteria = BTUserSession.BuildIndexedUserSessionPresetCriteria(PresetCriteria, ShowFilterActive, Context);
        }

        /// <summary>
        /// Called when the view is loaded
        /// </summary>
        protected override void OnControlViewLoaded(object sender, RoutedEventArgs e)
        {
            base.OnControlViewLoaded(sender, e);
            // The criteria must be rebuilt before UpdateFilter, or the first load would run
            // without the active-only setting.
            DoToggleFilterActive();
            UpdateFilter();
        }

        #endregion
    }
}
