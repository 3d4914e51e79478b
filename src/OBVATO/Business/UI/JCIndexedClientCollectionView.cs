/*
 * Shows a virtualized, filterable grid of indexed client rows and turns the user's selection back
 * into loaded clients or actors for callers, previews, edits and reports. The constructor sets the
 * options, and CreateCollection builds the row source from the caller's preset criteria and the
 * ShowFilterActive flag. BTClient.BuildIndexedClientPresetCriteria combines those same two values
 * again in SyncFilters, DoToggleFilterActive and OnCollectionRefreshed, so the query, the filters
 * and the toggle button stay in line. The selection helpers read ids from the rows and then load
 * full objects with an In criterion. The add, edit, delete, open and report commands and the
 * preview all work from the current selection.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.Core.UI;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Linq;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Each row is an IndexedObject&lt;ClientBO&gt;, and it may also be an IndexedClient, which
    /// carries the actor id behind the client.
    /// </summary>
    public class JCIndexedClientCollectionView : JCIndexedObjectCollectionView<IndexedObject<ClientBO>>
    {
        /// <summary>
        /// Created on the first GetEditModel call that has an actor, then reused; later calls only
        /// swap its Data and close-on-selection flag.
        /// </summary>
        private JCEditActorModel m_ActorEditModel;
        /// <summary>
        /// Created on the first permitted GetPreviewModel call and then reused, so every preview
        /// shares one model.
        /// </summary>
        private JCEditActorModel m_ActorPreviewModel;

        public JCIndexedClientCollectionView(ICriteria presetCriteria, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
            : base(presetCriteria, context, containerManager, closeOnSelect)
        {
            AllowSelectionMultiple = true;
            ShowFilterActive = true;
            ToggleFilterActiveVisible = Visibility.Visible;
            // This tag is the same prefix used by every column UniqueTag in
            // BuildColumnDefinitions.
            ModelUniqueTag = "JCIndexedClientCollectionView";
            CanEditPivotColumn = true;
        }

        /// <summary>
        /// In select mode the window is modal, and the result comes from the container, which
        /// ExecuteOpenItem closes with true. In manage mode the call returns true at once.
        /// </summary>
        public bool ShowDialog()
        {
            JCEmptyWindow wndClients = new JCEmptyWindow();
            wndClients.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ActorsIcon"] as Style;
            wndClients.WindowState = WindowState.Maximized;
            if (CloseOnSelect)
            {
                bool result = ContainerManager.ShowModal(wndClients, GetWindowTitle(), ControlView, this);
                // The collection is detached only after the modal window has returned, so the
                // caller can read the selection before that.
                DetachCollection();
                return result;
            }

            ContainerManager.ShowNonModal(wndClients, GetWindowTitle(), ControlView, this);

            // ShowNonModal does not block, so the collection is released here when the window
            // closes.
            wndClients.Closed += new EventHandler((x, y) => Collection = null);

            return true;
        }

        /// <summary>
        /// Returns an empty collection sorted by client number without querying when there is no
        /// indexed collection or it has no ids. Otherwise it loads every listed client in one In
        /// query.
        /// </summary>
        public ClientBOCollection GetAllClients()
        {
            ClientBOCollection clients = new ClientBOCollection(Context);
            clients.SortDescriptor.Add(MatterEntity.Client, ClientBOAttributes.Number);
            if (IndexedClients != null)
            {
                int[] ids = GetAllIds();
                if (ids.Length > 0)
                    clients.Load(new Criterion(MatterEntity.Client, StandardAttributes.Id, ids, Criterion.Operators.In));
            }
            return clients;
        }

        /// <summary>
        /// Sorted by client number like GetAllClients, but it loads only the selected ids; with
        /// nothing selected it returns an empty, unloaded collection.
        /// </summary>
        public ClientBOCollection GetSelectedClients()
        {
            ClientBOCollection clients = new ClientBOCollection(Context);
            clients.SortDescriptor.Add(MatterEntity.Client, ClientBOAttributes.Number);
            int[] ids = GetSelectedIds();
            if (ids.Length > 0)
                clients.Load(new Criterion(MatterEntity.Client, StandardAttributes.Id, ids, Criterion.Operators.In));
            return clients;
        }

        /// <summary>
        /// Returns null when the selected id is not positive. Otherwise it builds a single ClientBO
        /// through ClientBOCreator.
        /// </summary>
        public ClientBO GetSelectedClient()
        {
            ClientBO client = null;
            int id = GetSelectedId();
            if (id > 0)
            {
                client = Singleton<ClientBOCreator>.Instance.Create(id, Context);
            }
            return client;
        }

        /// <summary>
        /// Maps every indexed client row to its actor through GetAllActorIds and loads those actors
        /// sorted by name, or returns an empty collection.
        /// </summary>
        public ActorCollection GetAllActor()
        {
            ActorCollection actors = new ActorCollection(Context);
            actors.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.Name);
            if (IndexedClients != null)
            {
                int[] ids = GetAllActorIds();
                if (ids.Length > 0)
                    actors.Load(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, ids, Criterion.Operators.In));
            }
            return actors;
        }

        /// <summary>
        /// Like GetSelectedClients, but it goes through the actor id held on each selected row.
        /// </summary>
        public ActorCollection GetSelectedActors()
        {
            ActorCollection actors = new ActorCollection(Context);
            actors.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.Name);
            int[] ids = GetSelectedActorIds();
            if (ids.Length > 0)
                actors.Load(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, ids, Criterion.Operators.In));
            return actors;
        }

        /// <summary>
        /// Returns null when GetSelectedActorId gives 0, which means nothing is selected or the row
        /// is not an IndexedClient.
        /// </summary>
        public Actor GetSelectedActor()
        {
            Actor actor = null;
            int id = GetSelectedActorId();
            if (id > 0)
            {
                actor = Singleton<ActorCreator>.Instance.Create(id, Context);
            }
            return actor;
        }

        public int[] GetAllActorIds()
        {
            // Reads the ActorId column of the indexed rows instead of the row ids.
            return IndexedObjects.GetIds(IndexedClientAttributes.ActorId).ToArray();
        }

        /// <summary>
        /// Virtualized items may not be materialized yet, so each selected item is loaded before
        /// its Data is read. Items whose Data is not an IndexedClient are skipped, and the ids keep
        /// the selection order.
        /// </summary>
        public int[] GetSelectedActorIds()
        {
            List<int> ids = new List<int>();
            if (SelectedItems != null)
            {
                foreach (IVirtualListItem item in SelectedItems)
                {
                    if (!item.IsLoaded)
                        item.Load();
                    if (item.Data != null && item.Data is IndexedClient)
                        ids.Add(((IndexedClient)item.Data).ActorId);
                }
            }
            return ids.ToArray();
        }

        /// <summary>
        /// Returns 0 rather than null when there is nothing to use. GetSelectedActor and
        /// ExecuteOpenItem both treat 0 as no selection through their id &gt; 0 checks.
        /// </summary>
        public int GetSelectedActorId()
        {
            IndexedObject<ClientBO> io = GetSelectedIndexedObject();
            if (io == null || !(io is IndexedClient))
                return 0;
            return ((IndexedClient)io).ActorId;
        }

        protected override IList CreateCollection(Context context, ICriteria presetCriteria)
        {
            // The row source starts from the caller's criteria narrowed by the current active-only
            // toggle.
            return new VirtualizedIndexedClientCollection(context, BTClient.BuildIndexedClientPresetCriteria(presetCriteria, ShowFilterActive));
        }

        protected override FilterCollection CreateFilters(Context context)
        {
            return new IndexedClientFilters(context);
        }

        /// <summary>
        /// After the user picks an actor, the code first looks for indexed clients already linked
        /// to it. If one exists, the user is told and the first match is opened for editing instead
        /// of a second client being created for the same actor.
        /// </summary>
        protected override void ExecuteAddItem(object parameter)
        {
            Actor actor = ActorHelper.SelectActor(Context, ActorMenuType.All);
            if (actor != null)
            {
                ClientBO client = null;

                IndexedClientCollection indexedClients = new IndexedClientCollection(Context);
                List<int> ids = indexedClients.GetIds(StandardAttributes.Id, new Criterion(IndexedDataEntity.Client, IndexedClientAttributes.ActorId, actor.Id, Criterion.Operators.Equal));

                if (ids.Count > 0)
                {
                    JCMsgBox.ShowInfo(BUIStrings.ExistingActorClientWarning);
                    client = Singleton<ClientBOCreator>.Instance.Create(ids[0], Context);
                }
                else
                {
                    client = new ClientBO(Context);
                    client.Actor = actor;
                }

                ClientEditView clientEditView = new ClientEditView(new ClientModel(client, client.Actor), Context);
                clientEditView.ShowDialog();
                // The view's reference to the model is dropped once the modal dialog has returned.
                clientEditView.Model = null;
            }
        }

        protected override bool CanExecuteAddItem(object parameter)
        {
            // The base rules and a permission check must both pass; the numeric arguments go to
            // PermissionManager as they are.
            return base.CanExecuteAddItem(parameter) && Singleton<PermissionManager>.Instance.HasAccess(-212, 3, Context);
        }

        /// <summary>
        /// Only the one client from GetSelectedId is deleted, even when several rows are selected.
        /// The delete runs inside the base delete transaction.
        /// </summary>
        protected override void ExecuteDeleteItem(object parameter)
        {
            ClientBO client = GetSelectedClient();
            if (client != null)
            {
                ExecuteDeleteTransaction(() => client.Delete(), null);
            }
        }

        protected override bool CanExecuteDeleteItem(object parameter)
        {
            // Enabling needs the base rules, the permission, a loaded selected client and that
            // client's ClientModel.AllowDelete. The client is loaded each time the command state
            // is evaluated.
            bool canExecute = base.CanExecuteDeleteItem(parameter) && Singleton<PermissionManager>.Instance.HasAccess(-212, 4, Context);
            if (canExecute)
            {
                ClientBO client = GetSelectedClient();
                if (client != null)
                {
                    canExecute = new ClientModel(client, client.Actor).AllowDelete;
                }
                else
                {
                    canExecute = false;
                }
            }

            return canExecute;
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            if (SelectedItems.Any())
            {
                // In select mode, opening closes the container with true, and ShowDialog returns
                // that value. Otherwise the selected row's actor is opened for editing by id.
                if (CloseOnSelect)
                {
                    ContainerManager.CloseContainer(true);
                }
                else
                {
                    int actorId = GetSelectedActorId();
                    if (actorId > 0)
                    {
                        ActorHelper.EditClient(actorId, Context);
                    }
                }
            }
        }

        /// <summary>
        /// The preview is null when nothing is selected, and also when GetPreviewModel refuses the
        /// actor's type.
        /// </summary>
        protected override void UpdatePreviewControl()
        {
            if (SelectedItem != null)
            {
                JCEditActorModel editModel = GetPreviewModel(GetSelectedActor());
                SelectedItemPreviewControl = editModel?.PreviewControl;
            }
            else
                SelectedItemPreviewControl = null;
        }

        /// <summary>
        /// Every column binds a path under Data on the row, and all columns are read-only. Number
        /// and ActorName are always visible, and the address text is flattened for its single cell.
        /// </summary>
        protected override void BuildColumnDefinitions()
        {
            ColumnDefinitions.Add(new JCIconColumnDefinition(UIStrings.ActorType, "Data", new JCIndexedClientIconConverter())
            {
                IsReadOnly = true,
                UniqueTag = "JCIndexedClientCollectionView.Type"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtNumber, "Data.Number")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedClientCollectionView.Number",
                AlwaysVisible = true
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActorName, "Data.ActorName")
            {
                Width = 200,
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedClientCollectionView.Name",
                AlwaysVisible = true
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.AddressAddress, "Data.Address")
            {
                Width = 300,
                IsReadOnly = true,
                IsSortable = true,
                Converter = new JCFlattenStringConverter(),
                UniqueTag = "JCIndexedClientCollectionView.Address"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.AddressCity, "Data.City")
            {
                Width = 150,
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedClientCollectionView.City"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ClientResponsible, "Data.ResponsibleActorName")
            {
                Width = 200,
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedClientCollectionView.Responsible"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ClientRespondent, "Data.AttentionActorName")
            {
                Width = 200,
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedClientCollectionView.Respondent"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtSearchColumnTitle, "Data.OtherResult")
            {
                IsReadOnly = true,
                UniqueTag = "JCIndexedClientCollectionView.Other"
            });
        }

        /// <summary>
        /// The base toolbar is built first, then the left items: the active-filter toggle, Excel
        /// export and a report button shown only with permission. The right-hand add, edit and
        /// delete buttons are enabled or disabled through their commands' CanExecute.
        /// </summary>
        protected override void BuildToolBar()
        {
            base.BuildToolBar();

            LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetFilterActiveCommandButton()));
            AddExportToExcelToolbarButton();

            if (Singleton<PermissionManager>.Instance.HasAccess(-1510, 1, Context))
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["PrintPreviewButton"] as Style, SendToReportCommand, BUIStrings.RptListActorTitle));

            RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["AddButton"] as Style, AddItemCommand, UIStrings.ToolTipAdd));
            RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["EditButton"] as Style, OpenItemCommand, UIStrings.ToolTipEdit));
            RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["DeleteButton"] as Style, DeleteItemCommand, UIStrings.ToolTipDelete));
        }

        protected override void SyncFilters(FilterCollection filters)
        {
            // The filters are aligned with the same combined preset criteria that CreateCollection
            // and DoToggleFilterActive use, and only then does the base sync run.
            BTClient.SyncFilters(Context, filters, m_normalFilters, BTClient.BuildIndexedClientPresetCriteria(PresetCriteria, ShowFilterActive), true);
            base.SyncFilters(filters);
        }

        protected override void DoToggleFilterActive()
        {
            // Flipping the toggle replaces the live collection's preset criteria rather than
            // rebuilding the collection.
            IndexedClients.PresetCriteria = BTClient.BuildIndexedClientPresetCriteria(PresetCriteria, ShowFilterActive);
        }

        protected override void OnCollectionRefreshed()
        {
            // Bursts of refresh events are merged by the throttler. The work runs under
            // m_TaskSync, and IsLoading is raised around it, which turns the report command off
            // meanwhile.
            m_OnCollectionRefreshedThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    IsLoading++;

                    if (IndexedObjects != null)
                    {
                        RealCount = IndexedObjects.GetRealCount(null);
                    }
                    UpdateShowFilterActiveButton();
                    IsLoading--;
                }
            });
        }

        /// <summary>
        /// The sort and filter changes and storing the pending add happen inside one DeferRefresh
        /// on the UI thread, so they produce a single refresh when the block is disposed.
        /// </summary>
        protected override void DeferAddItem(int objectId)
        {
            JCUIDispatcher.ExecuteUI(() =>
            {
                // Defering the view to avoid the undesired refreshes. The defered Refresh will be triggered by the dispose of this object
                // Changing the sorts forces a refresh so this should be done before the DeferRefresh block
                using (IndexedObjects.DeferRefresh())
                {
                    // Clear the filters & sorts when we close on selection because the add item will occur in the background without
                    // the user knowing. We don't want the item hidden 
                    if (CloseOnSelect)
                    {
                        ClearSorts();
                        IndexedObjects.SortDescriptions.Clear();

                        // Sorting by Data.Id descending puts the highest id first, which keeps a
                        // freshly added row visible to the user.
                        IndexedObjects.SortDescriptions.Add(new System.ComponentModel.SortDescription("Data.Id", ListSortDirection.Descending));

                        UncheckFilters();
                    }

                    lock (m_LastAddItemLock)
                    {
                        // Only the latest pending add is kept, because each call replaces the
                        // stored action under the lock.
                        m_LastAddItem = () => AddItem(objectId);
                    }
                }
            });
        }

        private void UpdateShowFilterActiveButton()
        {
            // The count is taken with active-only turned off (false). The toggle is shown only if
            // at least one client exists under the caller's criteria, whatever the toggle's state.
            long totalClientsList = IndexedClients.GetRealCount(BTClient.BuildIndexedClientPresetCriteria(PresetCriteria, false));
            if (totalClientsList > 0)
            {
                ToggleFilterActiveVisible = Visibility.Visible;
            }
            else
            {
                ToggleFilterActiveVisible = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// An actor that is not new is reloaded by id through ActorCreator before it is shown,
        /// while a new actor is used as it is. With a null actor the cached model comes back
        /// unchanged, which may be null.
        /// </summary>
        protected virtual JCEditActorModel GetEditModel(Actor actor = null, bool closeOnSelection = false)
        {
            if (actor != null)
            {
                Actor newActor = actor;
                if (!actor.IsNew)
                    newActor = Singleton<ActorCreator>.Instance.Create(actor.Id, Context);

                if (m_ActorEditModel == null)
                    m_ActorEditModel = new JCEditActorModel(newActor, closeOnSelection) { IsReadOnly = true };
                else
                {
                    m_ActorEditModel.Data = newActor;
                    m_ActorEditModel.CloseOnExistingActorSelection = closeOnSelection;
                }
            }

            return m_ActorEditModel;
        }

        protected virtual JCEditActorModel GetPreviewModel(Actor actor = null)
        {
            if (actor != null)
            {
                // Each actor type needs its own read permission. On refusal null is returned and
                // the cached preview is left alone.
                if ((actor.Type == ActorType.Physical && !Singleton<PermissionManager>.Instance.HasAccess(-1103, 1, Context)) ||
                    (actor.Type == ActorType.Moral && !Singleton<PermissionManager>.Instance.HasAccess(-1102, 1, Context)) ||
                    (actor.Type == ActorType.Group && !Singleton<PermissionManager>.Instance.HasAccess(-1104, 1, Context)))
                {
                    return null;
                }

                if (m_ActorPreviewModel == null)
                    m_ActorPreviewModel = new JCEditActorModel(actor) { IsReadOnly = true };
                else
                    m_ActorPreviewModel.Data = actor;
            }

            return m_ActorPreviewModel;
        }

        private VirtualizedIndexedClientCollection IndexedClients
        {
            // Null whenever Collection is not the virtualized client collection, for example after
            // ShowDialog clears or detaches it.
            get { return Collection as VirtualizedIndexedClientCollection; }
        }

        private string GetWindowTitle()
        {
            string title = String.Empty;

            // Select mode and manage mode get different window titles.
            if (CloseOnSelect)
            {
                title = BUIStrings.ClientSelection;
            }
            else
            {
                title = BUIStrings.ClientManagement;
            }
            return title;
        }

        #region Send to Report
        private ICommand m_SendToReportCommand;
        /// <summary>
        /// Created on first access and then cached; the report button in BuildToolBar binds to this
        /// one instance.
        /// </summary>
        public ICommand SendToReportCommand
        {
            get
            {
                if (m_SendToReportCommand == null)
                {
                    m_SendToReportCommand = new NamedRelayCommand(
                        BUIStrings.RptListClientTitle,
                        ExecuteSendToReportCommand,
                        CanExecuteSendToReportCommand,
                        0,
                        1);
                }

                return m_SendToReportCommand;
            }
        }

        /// <summary>
        /// Uses the selected clients, or every listed client when nothing is selected. Both lists
        /// are sorted by number, so for example 3000 clients are cut to the first 2500 by number
        /// after the user is told.
        /// </summary>
        private void ExecuteSendToReportCommand(object parameter)
        {
            ClientBOCollection selectedClients = GetSelectedClients();
            if (selectedClients.Count == 0)
            {
                selectedClients = GetAllClients();
            }

            int[] clientIds = selectedClients.Select(x => x.Id).ToArray();
            if (clientIds.Length > 2500)
            {
                // The message follows the context culture: French when it is French, English
                // otherwise.
                JCMsgBox.ShowInfo(Context.Culture.IsFrench()
                    ? "Le rapport est limité à 2500 clients."
                    : "The report limit is 2500 clients");
                clientIds = clientIds.Take(2500).ToArray();
            }

            ClientListReport clientListReport = new ClientListReport(Context);
            clientListReport.ClientIds = clientIds;

            // The subtitle strings are resolved in the report's language, and the previous UI
            // culture comes back when the using block ends.
            using (new OverrideCurrentUICulture(Core.Utils.ContextCultureInfoHelper.CreateCulture(Context, clientListReport.LanguageCode)))
            {
                // With a selection the subtitle says selected clients. Otherwise it describes the
                // active toggle and the current filters.
                if (SelectedItems.Any())
                {
                    clientListReport.SubTitle = ModelStrings.TxtFilterSelectedClients;
                }
                else
                {
                    clientListReport.SubTitle = JCReportingHelper.GetFilterSubTitle(
                        ShowFilterActive,
                        Filter,
                        ReCreateFilters(Context));
                }
            }

            JCBusinessReportingHelper.ShowReport(clientListReport);
        }

        private bool CanExecuteSendToReportCommand(object parameter)
        {
            // Disabled while the refresh work in OnCollectionRefreshed is holding IsLoading above
            // 0.
            return IsLoading == 0;
        }
        #endregion
        
    }
}
