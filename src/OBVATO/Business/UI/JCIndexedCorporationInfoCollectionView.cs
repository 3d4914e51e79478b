/*
 * Lists corporations from their search index. Each entry carries the id of its actor, so a
 * selection is turned into actor ids and then into Actor objects, and callers get actors rather
 * than corporation records. Preset criteria reach the virtualized collection and BTCorpo's filter
 * sync unchanged, with no active-actor flag. Opening a row closes the picker or opens the actor
 * editor. The toolbar adds an Excel export and an edit button bound to the same open command.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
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
    /// The searchable, paged list of the corporations (their search index entries), shown by the
    /// actors screen and its picker; opening a row edits the corporation's actor.
    /// </summary>
    public class JCIndexedCorporationInfoCollectionView : JCIndexedObjectCollectionView<IndexedObject<CorporationInfo>>
    {
        public JCIndexedCorporationInfoCollectionView(ICriteria presetCriteria, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
            : base(presetCriteria, context, containerManager, closeOnSelect)
        {
            // Several rows may be selected, which GetSelectedActorIds and GetSelectedActors serve.
            AllowSelectionMultiple = true;
            ModelUniqueTag = "JCIndexedCorporationInfoCollectionView";
            CanEditPivotColumn = true;
        }

        public int GetSelectedActorId()
        {
            // No selection, or a selected entry that isn't an IndexedCorporationInfo, gives 0.
            IndexedCorporationInfo corporation = GetSelectedIndexedObject() as IndexedCorporationInfo;
            return corporation != null ? corporation.ActorId : 0;
        }

        public int[] GetSelectedActorIds()
        {
            List<int> ids = new List<int>();
            if (SelectedItems != null)
            {
                // Rows of the virtualized list may not have fetched their data yet, so each is
                // loaded before being read. Entries of another type are skipped, and a null
                // SelectedItems gives an empty array.
                foreach (IVirtualListItem item in SelectedItems)
                {
                    if (!item.IsLoaded)
                        item.Load();
                    // Two corporations of the same actor add that actor's id twice. The In
                    // criterion still matches the actor once.
                    if (item.Data is IndexedCorporationInfo)
                        ids.Add(((IndexedCorporationInfo)item.Data).ActorId);
                }
            }
            return ids.ToArray();
        }

        public Actor GetSelectedActor()
        {
            int id = GetSelectedActorId();
            // An actor id of 0 or less gives null.
            return id > 0 ? Singleton<ActorCreator>.Instance.Create(id, Context) : null;
        }

        public ActorCollection GetSelectedActors()
        {
            ActorCollection actors = new ActorCollection(Context);
            actors.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.Name);
            // The collection is sorted by actor name. With no ids it is returned empty without a
            // query.
            int[] ids = GetSelectedActorIds();
            if (ids.Length > 0)
                actors.Load(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, ids, Criterion.Operators.In));
            return actors;
        }

        protected override IList CreateCollection(Context context, ICriteria presetCriteria)
        {
            // Unlike the actor list, the preset criteria are used exactly as given.
            return new VirtualizedIndexedCorporationInfoCollection(context, presetCriteria);
        }

        protected override FilterCollection CreateFilters(Context context)
        {
            return new IndexedCorporationInfoFilters(context);
        }

        protected override void SyncFilters(FilterCollection filters)
        {
            // BTCorpo aligns the filters with the raw preset criteria before the base sync runs.
            BTCorpo.SyncFilters(Context, filters, m_normalFilters, PresetCriteria, true);
            base.SyncFilters(filters);
        }

        protected override void OnCollectionRefreshed()
        {
            // Recounting is queued on the throttler instead of running inline, under the
            // m_TaskSync lock, with IsLoading raised only while it runs.
            m_OnCollectionRefreshedThrottler.Queue(() =>
            {
                lock (m_TaskSync)
                {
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
        /// In picker mode opening a row chooses it; otherwise the corporation's actor opens.
        /// </summary>
        protected override void ExecuteOpenItem(object parameter)
        {
            if (SelectedItems.Any())
            {
                if (CloseOnSelect)
                {
                    ContainerManager.CloseContainer(true);
                }
                else
                {
                    // Edits the corporation's actor, not the corporation record. An id of 0 or
                    // less opens nothing.
                    int actorId = GetSelectedActorId();
                    if (actorId > 0)
                    {
                        ActorHelper.EditActor(actorId, Context);
                    }
                }
            }
        }

        protected override void BuildColumnDefinitions()
        {
            // Name and city bind to the actor fields of the index entry, not the corporation's
            // own.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActorName, "Data.ActorName")
            {
                Width = 200,
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedCorporationInfoCollectionView.Name",
                AlwaysVisible = true
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.AddressAddress, "Data.Address")
            {
                Width = 300,
                IsReadOnly = true,
                IsSortable = true,
                Converter = new JCFlattenStringConverter(),
                UniqueTag = "JCIndexedCorporationInfoCollectionView.Address"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.AddressCity, "Data.ActorCity")
            {
                Width = 150,
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedCorporationInfoCollectionView.City"
            });
            // The constitution date uses JCDateConverter without a format parameter, unlike the
            // financial year end below.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.MoralActorConstitutionDate, "Data.ActorStart")
            {
                IsReadOnly = true,
                IsSortable = true,
                Converter = new JCDateConverter(),
                UniqueTag = "JCIndexedCorporationInfoCollectionView.Start"
            });
            // A financial year end recurs every year: only its day and month are shown.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.FinancialYearEnd, "Data.FinancialYearEnd")
            {
                IsReadOnly = true,
                IsSortable = true,
                Converter = new JCDateConverter(),
                ConverterParameter = "dd MMMM",
                UniqueTag = "JCIndexedCorporationInfoCollectionView.FinancialYearEnd"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.LegalForm, "Data.LegalFormValue")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedCorporationInfoCollectionView.LegalForm"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.CurrentLegalSystem, "Data.CurrentLegalSystemValue")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedCorporationInfoCollectionView.CurrentLegalSystem"
            });
            // The binding path must match the index entry's property name exactly as spelled. A
            // WPF binding with a wrong path shows nothing and raises no error.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ConstitutiveLegalSystem, "Data.IntialLegalSystemValue")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedCorporationInfoCollectionView.InitialLegalSystem"
            });
        }

        protected override void BuildToolBar()
        {
            base.BuildToolBar();

            AddExportToExcelToolbarButton();
            // The edit button reuses OpenItemCommand, so in picker mode it chooses the row and
            // otherwise edits its actor.
            RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["EditButton"] as Style, OpenItemCommand, UIStrings.ToolTipEdit));
        }
    }
}
