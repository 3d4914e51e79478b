/*
 * Shows Notification objects in a four-column grid (related object, level, title, message), keeps
 * that list in step with data change events while attached, and opens the actor that a
 * notification points to. ShowDialog shows the model in a non-modal window, and closing that
 * window calls DetachCollection. AttachCollection adds a three-key sort and subscribes to
 * DataObjectNotifier, and DetachCollection unsubscribes. ExecuteOpenItem looks up the actor
 * through the map that GetRelatedObject builds, and a new notification clears that map so the map
 * is built again on the next lookup.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace OBVATO.Business.UI
{
    public class JCNotificationGestionModel : JCBusinessObjectCollectionView<Notification>
    {
        public JCNotificationGestionModel(ObservableCollection<Notification> collection)
            : base(collection, false)
        {
            this.ModelUniqueTag = "JCNotificationGestionModel";

            var converter = new JCNotificationRelatedObjectConverter(this);
            var enumConverter = new JCEnumConverter();

            // The binding path "." hands the whole notification to a converter built with this
            // model, so the display text and the sort key come from the notification as a whole,
            // not from one property.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.NotificationsRelatedObject, ".", true, false) { Converter = converter, SortConverter = converter, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.NotificationsLevel, "Level", true, true) { Converter = enumConverter, SortConverter = enumConverter, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.NotificationsMessageTitle, "Title", true, false) { IsSortable = true, Converter = new JCFlattenStringConverter() });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.NotificationsMessageText, "Message", true, false) { IsSortable = true, Converter = new JCFlattenStringConverter() });

            InitializeCustomFilters(typeof(Notification));

            // Inserting at index 0 places the edit button ahead of the other right-hand toolbar
            // items, and the button is bound to OpenItemCommand.
            RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["EditButton"] as System.Windows.Style, OpenItemCommand, UIStrings.ToolTipEdit));

            AddExportToExcelToolbarButton();
        }

        ~JCNotificationGestionModel()
        {

        }

        public void ShowDialog()
        {
            var window = new JCEmptyWindow { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["NotificationIcon"] as System.Windows.Style };
            // Without this handler, the notifier subscription made in AttachCollection would stay
            // registered after the window closes.
            window.Closed += window_Closed;
            ContainerManager.ShowNonModal(window, UIStrings.NotificationsManagement, ControlView, this);
        }

        void window_Closed(object sender, EventArgs e)
        {
            DetachCollection();
        }

        public override void AttachCollection()
        {
            base.AttachCollection();

            if (CollectionView != null)
            {
                // DeferRefresh makes the view re-sort once, when the using block ends, instead of
                // after each added description. Rows sort by class, then by level within a class,
                // then by title.
                using (CollectionView.DeferRefresh())
                {
                    CollectionView.SortDescriptions.Add(new SortDescription("ObjectClassId", ListSortDirection.Ascending));
                    CollectionView.SortDescriptions.Add(new SortDescription("Level", ListSortDirection.Ascending));
                    CollectionView.SortDescriptions.Add(new SortDescription("Title", ListSortDirection.Ascending));
                }
            }

            // The handler is subscribed even when CollectionView is null.
            DataObjectNotifier.AddHandler(DataObjectNotifier_NotificationsChanged);
        }

        public override void DetachCollection()
        {
            base.DetachCollection();

            DataObjectNotifier.RemoveHandler(DataObjectNotifier_NotificationsChanged);
        }

        void DataObjectNotifier_NotificationsChanged(object sender, DataObjectChangedEventArgs e)
        {
            // Change events for any type other than Notification are ignored.
            if (e.Data is Notification)
            {
                var notification = Collection.OfType<Notification>().FirstOrDefault(x => x.Id == e.Data.Id);

                if (notification != null)
                {
                    // A notification already in the list is removed when the event marks it
                    // deleted. Otherwise it is reloaded and its row redrawn.
                    if(e.Data.IsDeleted)
                    {
                        RemoveItem(notification);
                    }
                    else
                    {
                        notification.Refresh();
                        RefreshItem(notification);
                    }
                }
                else
                {
                    // An unknown Id means a new notification, so it is created from that Id. A
                    // null result adds nothing.
                    notification = Singleton<NotificationCreator>.Instance.Create(e.Data.Id, Context);

                    if (notification != null)
                    {
                        RefreshItem(notification);
                        // Clearing the map makes the next GetRelatedObject call rebuild it with
                        // the new notification included. Updates and removals leave the map as it
                        // is.
                        m_RelatedObjects = null;
                        AddItem(notification);
                    }
                }
            }
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            if (SelectedItem != null && SelectedItem is Notification)
            {
                var relatedObject = GetRelatedObject(SelectedItem as Notification);

                if (relatedObject != null && relatedObject is Actor)
                {
                    var dialog = new JCEditActorModel(relatedObject as Actor);
                    // The opened notification is deleted only when the actor dialog returns true
                    // and the notification is not already in ItemsToBeRemoved, so it is not queued
                    // for removal twice.
                    if (dialog.ShowDialog("") && !ItemsToBeRemoved.Any(x => (x as Notification).Id == (SelectedItem as Notification).Id))
                    {
                        ExecuteDeleteItem(null); // Remove Open Notification
                    }
                    dialog.Data = null;
                }
            }
        }

        protected override bool CanExecuteDeleteItem(object parameter)
        {
            // Deletion also needs write access to permission feature -210 in the current Context.
            return base.CanExecuteDeleteItem(parameter) && Singleton<PermissionManager>.Instance.HasAccess(-210, BTFeaturePermission.Actions.Write, Context);
        }

        NotificationCollection Notifications
        {
            get { return Collection as NotificationCollection; }
        }

        public override string Name
        {
            get { return UIStrings.NotificationsManagement; }
        }

        /// <summary>
        /// provide the object via a map.
        /// </summary>
        Dictionary<int, BusinessObject> m_RelatedObjects;
        /// <summary>
        /// Builds the map on the first call after it is cleared, from the notifications present at that time,
        /// keyed by notification Id. Only physical and moral actors are loaded. Any other class, or
        /// an actor that no longer loads, yields null.
        /// </summary>
        public BusinessObject GetRelatedObject(Notification notification)
        {
            BusinessObject bo = null;
            if (m_RelatedObjects == null) // First time, initialze
            {
                m_RelatedObjects = new Dictionary<int, BusinessObject>();
                // Notifications are grouped by class, so each actor class costs one query.
                // Example: three PhysicalActor notifications with ObjectIds 5, 5 and 9 give a
                // single load for {5, 9}, and each of the three notification Ids is then mapped to
                // its actor.
                foreach (var group in Notifications.GroupBy(x => x.ObjectClassId))
                {
                    // The distinct ids are cast to the non-generic IEnumerable for use as the In
                    // criterion's value.
                    System.Collections.IEnumerable idsRef = (System.Collections.IEnumerable)group.Select(x => x.ObjectId).Distinct().ToArray();

                    if (group.Key == ClassIds.Get(typeof(PhysicalActor)) ||
                        group.Key == ClassIds.Get(typeof(MoralActor)))
                    {
                        var actorRef = new ActorCollection(null);
                        actorRef.Load(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, idsRef, Criterion.Operators.In), 0, 0);
                        if (actorRef.Count > 0)
                        {
                            foreach (var item in group)
                            {
                                // If an id is missing from the load result, no entry is added, and
                                // a later lookup for that notification returns null.
                                var actor = actorRef.FirstOrDefault(x => x.Id == item.ObjectId);

                                if (actor != null)
                                {
                                    // Dictionary.Add throws if two notifications in the list share
                                    // an Id.
                                    m_RelatedObjects.Add(item.Id, actor);
                                }
                            }
                        }
                    }
                }
            }
            // TryGetValue leaves bo null when the notification has no entry.
            m_RelatedObjects.TryGetValue(notification.Id, out bo);
            return bo;
        }
    }
}
