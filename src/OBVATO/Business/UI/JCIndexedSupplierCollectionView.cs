/*
 * Shows the supplier index entries in a paged grid that allows multiple selection, and maps
 * selected rows back to actors. Selected rows are read as IndexedSupplier entries, their ActorId
 * values are collected, and those ids load the Actor objects, one at a time or in bulk. Opening a
 * row closes the container in picker mode; otherwise it edits the supplier of the row's actor.
 * SyncFilters lets BTSupplier adjust the filters before the base sync. After each refresh, the
 * real count is queued for recomputation under the task lock shared with the base view.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The searchable, paged list of the suppliers (their search index entries), shown by the
    /// actors screen and its picker; opening a row edits the supplier of the row's actor.
    /// </summary>
    public class JCIndexedSupplierCollectionView : JCIndexedObjectCollectionView<IndexedObject<SupplierBO>>
    {
        public JCIndexedSupplierCollectionView(ICriteria presetCriteria, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
            : base(presetCriteria, context, containerManager, closeOnSelect)
        {
            // Allowing multiple selection is what lets SelectedItems hold several rows for
            // GetSelectedActorIds.
            AllowSelectionMultiple = true;
            ModelUniqueTag = "JCIndexedSupplierCollectionView";
            CanEditPivotColumn = true;
        }

        public int GetSelectedActorId()
        {
            // The result is 0 when the selected object is missing or is not an IndexedSupplier.
            IndexedSupplier supplier = GetSelectedIndexedObject() as IndexedSupplier;
            return supplier != null ? supplier.ActorId : 0;
        }

        public int[] GetSelectedActorIds()
        {
            List<int> ids = new List<int>();
            if (SelectedItems != null)
            {
                foreach (IVirtualListItem item in SelectedItems)
                {
                    // Virtualized rows may not be loaded yet. Each unloaded selected row is loaded
                    // here so that its Data can be read, which can cost one load per row.
                    if (!item.IsLoaded)
                        item.Load();
                    // Rows whose data is not an IndexedSupplier are skipped. Ids are not
                    // de-duplicated, so two rows with the same actor add the same id twice.
                    if (item.Data is IndexedSupplier)
                        ids.Add(((IndexedSupplier)item.Data).ActorId);
                }
            }
            return ids.ToArray();
        }

        public Actor GetSelectedActor()
        {
            int id = GetSelectedActorId();
            // An id of 0 gives null without asking the creator.
            return id > 0 ? Singleton<ActorCreator>.Instance.Create(id, Context) : null;
        }

        public ActorCollection GetSelectedActors()
        {
            ActorCollection actors = new ActorCollection(Context);
            // The name sort is set before the load, so the actors come back ordered by name.
            actors.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.Name);
            int[] ids = GetSelectedActorIds();
            // With no ids, the collection is returned empty and no In query is sent.
            if (ids.Length > 0)
                actors.Load(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, ids, Criterion.Operators.In));
            return actors;
        }

        protected override IList CreateCollection(Context context, ICriteria presetCriteria)
        {
            return new VirtualizedIndexedSupplierCollection(context, presetCriteria);
        }

        protected override FilterCollection CreateFilters(Context context)
        {
            return new IndexedSupplierFilters(context);
        }

        protected override void SyncFilters(FilterCollection filters)
        {
            // BTSupplier adjusts the filters against m_normalFilters and PresetCriteria before the
            // base sync sees them.
            BTSupplier.SyncFilters(Context, filters, m_normalFilters, PresetCriteria, true);
            base.SyncFilters(filters);
        }

        protected override void OnCollectionRefreshed()
        {
            // Runs through the inherited throttler rather than inline, with m_TaskSync shared with
            // the base view's tasks.
            m_OnCollectionRefreshedThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    // The IsLoading counter is raised around the count; RealCount is left
                    // unchanged when IndexedObjects is null.
                    IsLoading++;
                    if (IndexedObjects != null)
                    {
                        RealCount = IndexedObjects.GetRealCount(null);
                    }
                    IsLoading--;
                }
            });
        }

        /// <summary>
        /// In picker mode opening a row chooses it; otherwise the supplier card of its actor opens.
        /// </summary>
        protected override void ExecuteOpenItem(object parameter)
        {
            // With nothing selected, opening does nothing.
            if (SelectedItems.Any())
            {
                if (CloseOnSelect)
                {
                    ContainerManager.CloseContainer(true);
                }
                else
                {
                    // With several rows selected, only the actor of the single selected object
                    // from GetSelectedIndexedObject is edited.
                    int actorId = GetSelectedActorId();
                    if (actorId > 0)
                    {
                        ActorHelper.EditSupplier(actorId, Context);
                    }
                }
            }
        }

        protected override void BuildColumnDefinitions()
        {
            // The icon column binds to the whole Data object and leaves the choice of icon to the
            // converter; it is not sortable.
            ColumnDefinitions.Add(new JCIconColumnDefinition(UIStrings.ActorType, "Data", new JCIndexedSupplierIconConverter())
            {
                IsReadOnly = true,
                UniqueTag = "JCIndexedSupplierCollectionView.Type"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtNumber, "Data.Number")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedSupplierCollectionView.Number",
                AlwaysVisible = true
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActorName, "Data.ActorName")
            {
                Width = 200,
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedSupplierCollectionView.Name",
                AlwaysVisible = true
            });
            // The address passes through the flatten converter before display.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.AddressAddress, "Data.Address")
            {
                Width = 300,
                IsReadOnly = true,
                IsSortable = true,
                Converter = new JCFlattenStringConverter(),
                UniqueTag = "JCIndexedSupplierCollectionView.Address"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.AddressCity, "Data.City")
            {
                Width = 150,
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedSupplierCollectionView.City"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ClientRespondent, "Data.AttentionActorName")
            {
                Width = 200,
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedSupplierCollectionView.Respondent"
            });
            // OtherResult is read-only and not sortable.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtSearchColumnTitle, "Data.OtherResult")
            {
                IsReadOnly = true,
                UniqueTag = "JCIndexedSupplierCollectionView.Other"
            });
        }

        protected override void BuildToolBar()
        {
            base.BuildToolBar();

            AddExportToExcelToolbarButton();
            // The edit button reuses OpenItemCommand, so it follows the same picker-or-edit rule
            // as opening a row.
            RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["EditButton"] as Style, OpenItemCommand, UIStrings.ToolTipEdit));
        }
    }
}
