/*
 * Provides the administration tile for notification management. Its command, gated by the
 * notification-administration feature id, builds a notification collection from a null argument,
 * loads it, wraps it in a management model and shows that model as a dialog.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Classe JCGestionsNotificationsMenuModel.
    /// </summary>
    public class JCGestionsNotificationsMenuModel : JCTileItemMenuModel
    {
        #region .ctor

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="T:JCGestionsNotificationsMenuModel"/>.
        /// </summary>
        /// <param name="context">The context.</param>
        public JCGestionsNotificationsMenuModel(Context context, JCContainerManager containerManager = null) : base(OBVATO.Core.UI.UIStrings.NotificationsManagement, context, containerManager)
        {
            Icon = new JCIcon("NotificationIcon");
            DoCommand = new NamedRelayCommand(OBVATO.Core.UI.UIStrings.NotificationsManagement, x =>
            {   
                // The collection is created and loaded on each run, so every opening of the dialog
                // reflects the notifications stored at that moment.
                NotificationCollection notifs = new NotificationCollection(null);
                notifs.Load();
                JCNotificationGestionModel notificationGestion = new JCNotificationGestionModel(notifs);
                notificationGestion.ShowDialog();
            }, null, OBVATO.Classes.FeatureIds.AdminGestionNotifications);
        }

        #endregion .ctor
    }
}
