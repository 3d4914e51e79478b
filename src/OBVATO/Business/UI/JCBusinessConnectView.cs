/*
 * Drives a menu of tiles that switches which list view is shown in CurrentListView. The call-log
 * and message commands each fetch fresh indexed data through the business-tool helpers. The first
 * time a command runs it creates its list view; after that it swaps the new data into the same
 * view and publishes it. The constructor runs the call-log command so that a list is shown from
 * the start. GetDefaultControl supplies the menu control bound to this object, and that control
 * reads the tiles and CurrentListView.
 */
namespace OBVATO.Business.UI
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using OBVATO.Utilities.Extensions;
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.BusinessConnect;
    using OBVATO.Core.BusinessTools;
    using OBVATO.Utilities;
    using OBVATO.Core.Filter;
    using OBVATO.Core.UI;

    public class JCBusinessConnectView : JCCoreView
    {
        private ObservableCollection<IJCExecutableItem> m_TilesViewItems;
        /// <summary>
        /// Created once and then reused, so switching back to call logs keeps the same view
        /// instance and only replaces its Collection.
        /// </summary>
        private JCBCCallLogCollectionView m_CallLogListView;
        private JCBCMessageCollectionView m_MessageListView;
        /// <summary>
        /// Holds whichever list view is shown; the setter raises a change notification only when a
        /// different view is assigned.
        /// </summary>
        private JCCoreView m_CurrentListView;

        public JCBusinessConnectView(Context context = null, JCContainerManager containerManager = null)
            : base(context, containerManager)
        {
            // Loads call logs right away so CurrentListView is filled before the menu is shown.
            // Any failure is reported through the command's own error box instead of being thrown
            // from the constructor.
            CallLogListCommand.Execute(null);
        }

        public JCCoreView CurrentListView
        {
            get
            {
                return m_CurrentListView;
            }
            set
            {
                if (m_CurrentListView != value)
                {
                    m_CurrentListView = value;
                    NotifyPropertyChanged("CurrentListView");
                }
            }
        }

        public ObservableCollection<IJCExecutableItem> TilesViewItems
        {
            get
            {
                if (m_TilesViewItems == null)
                {
                    // The field is assigned before the Add calls, so the nested TilesViewItems
                    // reads inside this block return this same collection instead of building it
                    // again.
                    m_TilesViewItems = new ObservableCollection<IJCExecutableItem>();
                    TilesViewItems.Add(new JCTileItemMenuModel("Call logs", Context, ContainerManager) { Icon = new JCIcon("ListIcon"), DoCommand = CallLogListCommand });
                    TilesViewItems.Add(new JCTileItemMenuModel("Messages", Context, ContainerManager) { Icon = new JCIcon("ListIcon"), DoCommand = MessageListCommand });
                    TilesViewItems.Add(new JCTileItemMenuModel("Extension", Context, ContainerManager) { Icon = new JCIcon("EditIcon"), DoCommand = EditExtensionCommand });
                    // The permission is checked only once, on the first read. The two extra tiles
                    // stay or stay absent for the life of this object.
                    if (PermissionManager.Instance.HasAccess(-204, 2, Context))
                    {
                        TilesViewItems.Add(new JCTileItemMenuModel("Extension list", Context, ContainerManager) { Icon = new JCIcon("ListIcon"), DoCommand = ExtensionListCommand });
                        TilesViewItems.Add(new JCTileItemMenuModel("Account", Context, ContainerManager) { Icon = new JCIcon("EditIcon"), DoCommand = EditAccountCommand });
                    }
                    // Tiles with no command are always shown. Tiles with a command are shown only
                    // while it can execute with a null parameter.
                    CollectionViewSource.GetDefaultView(m_TilesViewItems).Filter = x => (x as IJCExecutableItem).DoCommand != null ? (x as IJCExecutableItem).DoCommand.CanExecute(null) : true;
                }
                return m_TilesViewItems;
            }
        }

        public ICommand CallLogListCommand
        {
            get
            {
                // Each read of this property returns a new RelayCommand. Shared state lives only
                // in the cached list-view fields.
                return new RelayCommand(x =>
                {
                    try
                    {
                        BusinessConnectModule bCModule = BusinessConnectModule.GetBusinessConnectModule(Context);
                        IndexedBCCallCollection bcCalls = BTBCCall.GetIndexedBCCalls(Context);
                        // The call data is fetched before the module check, but the view is
                        // created or switched only when a module object is returned; otherwise the
                        // current view stays unchanged.
                        if (bCModule != null)
                        {
                            if (m_CallLogListView == null)
                                m_CallLogListView = new JCBCCallLogCollectionView(bcCalls, Context, ContainerManager);
                            else
                                m_CallLogListView.Collection = bcCalls;
                            CurrentListView = m_CallLogListView;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from fetching or building the view is shown as a message
                        // box and not passed on, so the tile click or constructor carries on.
                        JCMsgBox.ShowError(ex.Message);
                    }
                });
            }
        }

        public ICommand MessageListCommand
        {
            get
            {
                // Mirrors CallLogListCommand with message data and m_MessageListView.
                return new RelayCommand(x =>
                {
                    try
                    {
                        BusinessConnectModule bCModule = BusinessConnectModule.GetBusinessConnectModule(Context);
                        IndexedBCMessageCollection bcMessages = BTBCMessage.GetIndexedBCMessages(Context);
                        if (bCModule != null)
                        {
                            if (m_MessageListView == null)
                                m_MessageListView = new JCBCMessageCollectionView(bcMessages, Context, ContainerManager);
                            else
                                m_MessageListView.Collection = bcMessages;
                            CurrentListView = m_MessageListView;
                        }
                    }
                    catch (Exception ex)
                    {
                        JCMsgBox.ShowError(ex.Message);
                    }
                });
            }
        }

        public ICommand EditExtensionCommand
        {
            get
            {
                return new RelayCommand(x =>
                {

                });
            }
        }

        public ICommand ExtensionListCommand
        {
            get
            {
                return new RelayCommand(x =>
                {

                });
            }
        }

        public ICommand EditAccountCommand
        {
            get
            {
                return new RelayCommand(x =>
                {

                });
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement businessConnectMenuControl = new JCBusinessConnectMenuControl();
            // Binding the menu control to this object gives it access to TilesViewItems and
            // CurrentListView.
            businessConnectMenuControl.DataContext = this;
            return businessConnectMenuControl;
        }
    }
}
