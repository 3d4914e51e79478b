/*
 * Lists actors from their search index in a virtualized collection. Its preset criteria are always
 * passed through BTActor.BuildIndexedActorPresetCriteria together with the active-filter flag:
 * when the collection is created, when filters sync and when the flag toggles. Selected rows
 * become real Actor objects by id, one through ActorCreator or many through an ActorCollection
 * query. Adding creates a moral, group, lawyer-based or physical actor and opens its editor.
 * Opening a row either closes the picker or edits the actor, and the selected row also drives a
 * read-only preview.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The searchable, paged list of the actors (their search index entries), used as the actors
    /// screen and as the actor picker; the menu type decides which kind of actor the add button creates.
    /// </summary>
    public class JCIndexedActorCollectionView : JCIndexedObjectCollectionView<IndexedObject<Actor>>
    {
        /// <summary>
        /// Decides which add buttons the toolbar gets. It is also the default actor kind when the
        /// add command's parameter isn't an ActorMenuType.
        /// </summary>
        private readonly ActorMenuType m_ActorMenuType;
        /// <summary>
        /// Kept across selections. Its Data is swapped instead of building a new editor for every
        /// row.
        /// </summary>
        private JCEditActorModel m_ActorPreviewModel;

        public JCIndexedActorCollectionView(ICriteria presetCriteria, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false, ActorMenuType actorMenuType = ActorMenuType.All)
            : base(presetCriteria, context, containerManager, closeOnSelect)
        {
            m_ActorMenuType = actorMenuType;
            AllowSelectionMultiple = true;
            // The active filter starts on and its toggle is visible. The flag feeds every call to
            // BuildIndexedActorPresetCriteria.
            ShowFilterActive = true;
            ToggleFilterActiveVisible = Visibility.Visible;
            // Prefix shared by the columns' UniqueTag values.
            ModelUniqueTag = "JCIndexedActorCollectionView";
        }

        public bool ShowDialog()
        {
            JCEmptyWindow wndActors = new JCEmptyWindow();
            wndActors.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ActorsIcon"] as Style;
            wndActors.WindowState = WindowState.Maximized;
            string title = CloseOnSelect ? UIStrings.ActorSelectionTitle : UIStrings.ActorsTitle;
            if (CloseOnSelect)
            {
                // Picker mode blocks and returns the modal result, after which the caller reads
                // the selection through the GetSelected methods.
                return ContainerManager.ShowModal(wndActors, title, ControlView, this);
            }

            ContainerManager.ShowNonModal(wndActors, title, ControlView, this);
            // The non-modal window outlives this call, so the handler clears the list's collection
            // once the window closes.
            wndActors.Closed += new EventHandler((x, y) => Collection = null);
            return true;
        }

        public Actor GetSelectedActor()
        {
            int id = GetSelectedId();
            // An id of 0 or less means no selection and gives null.
            return id > 0 ? Singleton<ActorCreator>.Instance.Create(id, Context) : null;
        }

        public ActorCollection GetSelectedActors()
        {
            ActorCollection actors = new ActorCollection(Context);
            // The collection is sorted by actor name. With no selected ids it is returned empty
            // without a query.
            actors.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.Name);
            int[] ids = GetSelectedIds();
            if (ids.Length > 0)
                actors.Load(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, ids, Criterion.Operators.In));
            return actors;
        }

        protected override IList CreateCollection(Context context, ICriteria presetCriteria)
        {
            // The collection receives the preset criteria already combined with the active flag,
            // not the raw ones.
            return new VirtualizedIndexedActorCollection(context, BTActor.BuildIndexedActorPresetCriteria(presetCriteria, ShowFilterActive));
        }

        protected override FilterCollection CreateFilters(Context context)
        {
            return new IndexedActorFilters(context);
        }

        protected override void SyncFilters(FilterCollection filters)
        {
            // BTActor syncs against the same derived criteria as the collection, so the filters
            // reflect the active flag, before the base sync runs.
            BTActor.SyncFilters(Context, filters, m_normalFilters, BTActor.BuildIndexedActorPresetCriteria(PresetCriteria, ShowFilterActive), true);
            base.SyncFilters(filters);
        }

        protected override void DoToggleFilterActive()
        {
            // Toggling replaces the preset criteria on the existing collection instead of creating
            // a new one.
            IndexedActors.PresetCriteria = BTActor.BuildIndexedActorPresetCriteria(PresetCriteria, ShowFilterActive);
        }

        protected override void OnCollectionRefreshed()
        {
            // Recounting is queued on the throttler instead of running inline. The lock on
            // m_TaskSync serializes it with other work under that lock, and IsLoading is raised
            // only while the count runs.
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
        /// Creates an actor of the kind the parameter (or the view's menu type) names and opens its editor.
        /// </summary>
        protected override void ExecuteAddItem(object parameter)
        {
            // Toolbar buttons pass their ActorMenuType; any other parameter, such as null, falls
            // back to the view's menu type. PhysicalActor, All and any unlisted kind reach the
            // default branch and create a physical actor.
            ActorMenuType menuType = parameter is ActorMenuType ? (ActorMenuType)parameter : m_ActorMenuType;
            Actor actor = null;
            switch (menuType)
            {
                case ActorMenuType.MoralActor:
                    actor = new MoralActor(Context);
                    break;
                case ActorMenuType.Group:
                    actor = new MoralActor(Context, ActorType.Group);
                    break;
                case ActorMenuType.Lawyer:
                    string barreauId;
                    // Of these branches, only this helper can leave actor null, which skips the
                    // editor below.
                    actor = ActorHelper.CreateActorFromExistingLawyer(Context, out barreauId);
                    break;
                default:
                    actor = new PhysicalActor(Context);
                    break;
            }

            if (actor != null)
            {
                JCEditActorModel editModel = new JCEditActorModel(actor, CloseOnSelect, null, true);
                editModel.ShowDialog();
                // The actor is detached from the editor model once its dialog has closed.
                editModel.Data = null;
            }
        }

        protected override bool CanExecuteAddItem(object parameter)
        {
            // Besides the base rule, the PermissionManager must grant PeopleCRUDFeature at the
            // level passed, 3.
            return base.CanExecuteAddItem(parameter) && Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.PeopleCRUDFeature, 3, Context);
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            // In picker mode, opening an item means choosing it.
            if (SelectedItems.Any())
            {
                if (CloseOnSelect)
                {
                    ContainerManager.CloseContainer(true);
                }
                else
                {
                    // Outside picker mode, the id from GetSelectedId opens in the actor editor if
                    // it is positive.
                    int id = GetSelectedId();
                    if (id > 0)
                    {
                        ActorHelper.EditActor(id, Context);
                    }
                }
            }
        }

        protected override void UpdatePreviewControl()
        {
            // The full actor is loaded for the selected row. The preview model is created
            // read-only on first use and afterwards only its Data changes.
            Actor actor = SelectedItem != null ? GetSelectedActor() : null;
            if (actor != null)
            {
                if (m_ActorPreviewModel == null)
                    m_ActorPreviewModel = new JCEditActorModel(actor) { IsReadOnly = true };
                else
                    m_ActorPreviewModel.Data = actor;
                SelectedItemPreviewControl = m_ActorPreviewModel.PreviewControl;
            }
            else
                SelectedItemPreviewControl = null;
        }

        protected override void BuildColumnDefinitions()
        {
            // The icon column binds to the whole index entry, so the converter chooses the icon
            // from all of its data.
            ColumnDefinitions.Add(new JCIconColumnDefinition(UIStrings.ActorType, "Data", new JCIndexedActorIconConverter())
            {
                IsReadOnly = true,
                UniqueTag = "JCIndexedActorCollectionView.Type"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActorName, "Data.Name")
            {
                Width = 250,
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedActorCollectionView.Name",
                AlwaysVisible = true
            });
            // The address text goes through JCFlattenStringConverter before display.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.AddressAddress, "Data.Address")
            {
                Width = 300,
                IsReadOnly = true,
                IsSortable = true,
                Converter = new JCFlattenStringConverter(),
                UniqueTag = "JCIndexedActorCollectionView.Address"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.AddressCity, "Data.City")
            {
                Width = 150,
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedActorCollectionView.City"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtNumber, "Data.ClientNumber")
            {
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = "JCIndexedActorCollectionView.ClientNumber"
            });
        }

        protected override void BuildToolBar()
        {
            base.BuildToolBar();

            LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetFilterActiveCommandButton()));
            AddExportToExcelToolbarButton();

            Style addStyle = Singleton<JCCoreResource>.Instance.Dictionary["AddButton"] as Style;
            // With All, two add buttons offer physical and moral actors, each passing its own kind
            // as the command parameter. Otherwise a single add button passes the view's menu type.
            if (m_ActorMenuType == ActorMenuType.All)
            {
                RightToolbarItems.Add(new JCStandardToolbarItemModel(addStyle, AddItemCommand, UIStrings.PhysicalActorTitle, ActorMenuType.PhysicalActor));
                RightToolbarItems.Add(new JCStandardToolbarItemModel(addStyle, AddItemCommand, UIStrings.MoralActorTitle, ActorMenuType.MoralActor));
            }
            else
            {
                RightToolbarItems.Add(new JCStandardToolbarItemModel(addStyle, AddItemCommand, UIStrings.ToolTipAdd, m_ActorMenuType));
            }
            // The edit button reuses OpenItemCommand, so in picker mode it chooses the row instead
            // of editing it.
            RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["EditButton"] as Style, OpenItemCommand, UIStrings.ToolTipEdit));
        }

        /// <summary>
        /// Null when Collection is not a VirtualizedIndexedActorCollection.
        /// </summary>
        private VirtualizedIndexedActorCollection IndexedActors
        {
            get { return Collection as VirtualizedIndexedActorCollection; }
        }
    }
}
