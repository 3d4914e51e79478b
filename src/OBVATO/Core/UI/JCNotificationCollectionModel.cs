/*
 * Presents notifications as a collection view grouped by Level and sorted by Level, then by Title,
 * shown in a notifications panel or a modal window. Removing an item and opening the window each
 * add a PermissionManager check on the current Context to their other conditions, and the window
 * command also needs at least one notification.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
    public class JCNotificationCollectionModel : JCBusinessObjectCollectionView<Notification>
    {
        private ICommand m_ShowNotificationsCommand;

        public JCNotificationCollectionModel(ObservableCollection<Notification> collection)
            : base(collection, false, null, null, false)
        {
            ModelUniqueTag = "JCNotificationCollectionModel";
        }

        public override void AttachCollection()
        {
            base.AttachCollection();
            if (CollectionView != null)
            {
                // DeferRefresh batches the group addition and the two sort additions, so the view
                // refreshes once when the block ends.
                using (CollectionView.DeferRefresh())
                {
                    CollectionView.GroupDescriptions.Add(new PropertyGroupDescription("Level"));
                    CollectionView.SortDescriptions.Add(new SortDescription("Level", ListSortDirection.Ascending));
                    // Title orders notifications that share the same Level.
                    CollectionView.SortDescriptions.Add(new SortDescription("Title", ListSortDirection.Ascending));
                }
            }
        }

        /// <summary>
        /// Null when Collection is not a NotificationCollection.
        /// </summary>
        NotificationCollection Notifications
        {
            get
            {
                return Collection as NotificationCollection;
            }
        }

        protected override void ExecuteRemoveItem(object parameter)
        {
            base.ExecuteRemoveItem(parameter);
        }

        protected override bool CanExecuteRemoveItem(object parameter)
        {
            // Removal needs both the base conditions and the access check.
            return base.CanExecuteRemoveItem(parameter) && Singleton<PermissionManager>.Instance.HasAccess(-210, 4, Context);
        }

        public void ShowNotifications()
        {
            // Opens at 600 wide with a 600 by 400 minimum size, passing ControlView and this model
            // to ContainerManager.ShowModal.
            JCEmptyWindow window = new JCEmptyWindow();
            window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["NotificationIconFixed"] as Style;
            window.MinWidth = 600;
            window.MinHeight = 400;
            window.Width = 600;
            ContainerManager.ShowModal(window, Name, ControlView, this);
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return new JCNotificationsPanelControl() { DataContext = this };
        }

        public ICommand ShowNotificationsCommand
        {
            get
            {
                if (m_ShowNotificationsCommand == null)
                {
                    // Created once and cached; it is disabled when the collection is null or
                    // empty, or when access is denied.
                    m_ShowNotificationsCommand = new RelayCommand((x) => ShowNotifications(), (x) => (Collection != null ? Collection.Count > 0 : false) && Singleton<PermissionManager>.Instance.HasAccess(-210, 1, Context));
                }
                return m_ShowNotificationsCommand;
            }
        }

        public override string Name
        {
            get
            {
                return UIStrings.NotificationsTitle;
            }
        }
    }
}
