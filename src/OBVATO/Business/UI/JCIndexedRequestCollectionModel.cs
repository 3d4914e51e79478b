/*
 * Supplies the request list dialog with its data, filters, columns and toolbar by overriding hooks
 * of the generic indexed collection view. The overrides hand the base a virtualized request
 * collection and a request filter set. SyncFilters lets BTRequest adjust the filters against the
 * preset criteria before the base sync runs. After each collection refresh, the real item count is
 * queued for recomputation under the task lock shared with the base view. ShowDialog hosts
 * ControlView in a new maximized empty window through the container manager.
 */
using System.Collections;
using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.ThirdParty.BusinessTool;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The searchable, paged list of the firm's requests to the corporate services (name searches,
    /// NUANS reports, enterprise searches, incorporations...), as the index holds them; shown as a
    /// dialog, to consult them or to pick some (closeOnSelect).
    /// </summary>
    public class JCIndexedRequestCollectionModel : JCIndexedObjectCollectionView<IndexedObject<ThirdPartyData>>
    {
        public JCIndexedRequestCollectionModel(ICriteria presetCriteria, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
            : base(presetCriteria, context, containerManager, closeOnSelect)
        {
            // Every column UniqueTag below starts with this same tag.
            ModelUniqueTag = "JCIndexedRequestCollectionModel";
        }

        public bool ShowDialog()
        {
            JCEmptyWindow window = new JCEmptyWindow();
            window.WindowState = WindowState.Maximized;
            // A new window is made on each call, so every call opens its own modal host; the
            // result is whatever ShowModal returns.
            return ContainerManager.ShowModal(window, null, ControlView, this);
        }

        protected override IList CreateCollection(Context context, ICriteria presetCriteria)
        {
            return new VirtualizedIndexedRequestCollection(context, presetCriteria);
        }

        protected override FilterCollection CreateFilters(Context context)
        {
            return new IndexedRequestFilters(context);
        }

        protected override void SyncFilters(FilterCollection filters)
        {
            // BTRequest first reconciles the filters with m_normalFilters and PresetCriteria, and
            // only then does the base sync run, so the base always sees the request-specific
            // changes.
            BTRequest.SyncFilters(Context, filters, m_normalFilters, PresetCriteria, true);
            base.SyncFilters(filters);
        }

        protected override void OnCollectionRefreshed()
        {
            // Queued on the throttler inherited from the base view rather than run inline. The
            // lock on m_TaskSync serializes the count with other work that takes that lock.
            m_OnCollectionRefreshedThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
                    // IsLoading is a counter, not a flag, so overlapping loads keep it above zero
                    // until the last one ends.
                    IsLoading++;
                    if (IndexedObjects != null)
                    {
                        // When IndexedObjects is null, RealCount keeps its previous value.
                        RealCount = IndexedObjects.GetRealCount(null);
                    }
                    IsLoading--;
                }
            });
        }

        protected override void BuildColumnDefinitions()
        {
            // All four columns bind to paths under Data, the indexed object's payload, and all are
            // read-only and sortable.
            ColumnDefinitions.Add(new JCDateColumnDefinition(ColumnStrings.Col_Date, "Data.OrderDate", Context)
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedRequestCollectionModel.OrderDate"
            });
            // Only the number column is marked AlwaysVisible, and only it gets a fixed width.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtNumber, "Data.OrderNumber")
            {
                Width = 150,
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedRequestCollectionModel.OrderNumber",
                AlwaysVisible = true
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_Type, "Data.OrderType")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedRequestCollectionModel.OrderType"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtStatus, "Data.OrderStatus")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedRequestCollectionModel.OrderStatus"
            });
        }

        protected override void BuildToolBar()
        {
            base.BuildToolBar();

            // The export button is appended after the base toolbar items.
            AddExportToExcelToolbarButton();
        }
    }
}
