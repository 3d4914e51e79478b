/*
 * A list view model for the share categories of a corporation, built on a lifetime collection
 * view. The constructor sets up read-only grid columns, classification filters, add and edit
 * toolbar buttons, and an export split button that depends on a permission check. Attaching the
 * collection sorts it by name and subscribes to data object change notifications, and detaching
 * unsubscribes. Each matching notification is passed to the control view's dispatcher, which then
 * adds, reloads or removes the row. Adding a first category can copy the category set of another
 * corporation instead of opening an empty editor. Adding and deleting are blocked in
 * consultation-only mode, and stopping a category is limited to categories with no shares issued.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Core.UI.Model.Filters;
using OBVATO.Licensing;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace OBVATO.Business.UI
{
    public class JCShareCategoryCollectionModel : JCLifetimeCollectionView<ShareCategory>
    {
        /// <summary>
        /// The handler is copied into each JCShareCategoryModel when that model is created. The
        /// preview model is built only once, so it keeps the value this property held on the first
        /// preview access.
        /// </summary>
        public OBVATO.Core.UI.Behaviors.ICSRHandler CSRHandler { get; set; }

        public JCShareCategoryCollectionModel(IList collection, bool showSaveCancel = false)
            : base(collection, showSaveCancel)
        {
            ModelUniqueTag = "JCShareCategoryCollectionModel";

            // Every column is read-only. Only the name, description, vote and dividend columns set
            // StartEdit, so only those open the category editor; shares issued, start and end do
            // not.
            ColumnDefinitions.Add(new JCTextColumnDefinition(Core.UI.UIStrings.ShareCategoryName, "Name", true, false) { Width = 100, IsReadOnly = true, StartEdit = StartEditShareCategory, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(Core.UI.UIStrings.ShareCategoryDescription, "Description", true, false) { Width = 150, IsReadOnly = true, StartEdit = StartEditShareCategory, IsSortable = true });
            // The "0.####" format shows up to four decimals and drops trailing zeros, so 1.5000 is
            // shown as 1.5 and 2 as 2.
            ColumnDefinitions.Add(new JCDecimalColumnDefinition(Core.UI.UIStrings.ShareCategoryVote, "VotePerShare", true, false, new JCShareVoteConverter()) { Width = 100, IsReadOnly = true, StartEdit = StartEditShareCategory, IsSortable = true, StringFormat = "0.####" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(Core.UI.UIStrings.ShareCategoryDividend, "DividendRight", true, false) { Converter = new JCBooleanToStringConverter(), Width = 124, IsReadOnly = true, StartEdit = StartEditShareCategory, IsSortable = true });
            ColumnDefinitions.Add(new JCDecimalColumnDefinition(Core.UI.UIStrings.ShareCategorySharesIssued, "SharesIssued", true, false) { IsReadOnly = true, IsSortable = true, StringFormat = "0.####", HorizontalAlignment = HorizontalAlignment.Right } );
            ColumnDefinitions.Add(new JCTextColumnDefinition(Core.UI.UIStrings.ShareCategoryStartDate, "Start", false, false, new JCDateOptionalTimeConverter()) { IsReadOnly = true, Width = 100, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(Core.UI.UIStrings.ShareCategoryEndDate, "End", false, false, new JCDateOptionalTimeConverter()) { IsReadOnly = true, IsSortable = true });


            // One classification filter is added for each classification definition that applies
            // to ShareCategory.
            InitializeCustomFilters(typeof(ShareCategory));
            foreach (var def in BTClassification.GetClassificationDef(Context, new[] { typeof(ShareCategory) }))
            {
                CustomFilters.Add(new JCClassificationFilter(def, null, new[] { typeof(ShareCategory) }));
            }

            // Both buttons are inserted at index 0, so the Add button inserted next pushes Edit to
            // index 1 and ends up first in the toolbar.
            RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Utilities.Singleton<JCCoreResource>.Instance.Dictionary["EditButton"] as Style, OpenItemCommand, Core.UI.UIStrings.EditItemCommand));
            RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(Utilities.Singleton<JCCoreResource>.Instance.Dictionary["AddButton"] as Style, AddItemCommand, Core.UI.UIStrings.ShareCategoryNew));

            // The export split button is shown only when the permission manager grants access. The
            // command list below is built in every case.
            if (Singleton<PermissionManager>.Instance.HasAccess(-104, 1, Context))
            {
                LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetExportToExcelCommandButton()));
            }


            // The button created above binds to ExportToExcelCommands with this model as its
            // DataContext. The setter raises a change notification, so the binding picks up this
            // list even though it is assigned after the button exists.
            ExportToExcelCommands = new ObservableCollection<NamedRelayCommand>();

            // Both entries share the same can-execute test. The first exports the current view,
            // and the second builds the detailed report from the selected or visible categories.
            ExportToExcelCommands.Add(new NamedRelayCommand(OBVATO.Core.UI.UIStrings.TxtExportView, (_) => { this.ExecuteExportToExcel(null);}, _ => this.CanExecuteExportToExcel(null), 0, 1));
            ExportToExcelCommands.Add(new NamedRelayCommand(OBVATO.Core.UI.UIStrings.TxtExportDetailView, (_) => { this.GenerateDetailedReportToExcel();}, _ => this.CanExecuteExportToExcel(null), 0, 1));
        }

        public override string Name { get { return OBVATO.Core.UI.UIStrings.ShareCategories; } }

        private bool? m_IsModeConsultationOnly;

        /// <summary>
        /// The value is computed once on first read and then cached, so licensing changes after
        /// that are not seen. Consultation-only mode holds when either the modify right is missing
        /// or the license check does not succeed.
        /// </summary>
        public bool IsModeConsultationOnly
        {
            get
            {
                if (!m_IsModeConsultationOnly.HasValue)
                {
                    m_IsModeConsultationOnly = !LicensingRights.CanModify(-306, Context) ||
                                               !LicensingRights.IsAllowed("MINBKMAT", false, Context).Successful;
                }

                return m_IsModeConsultationOnly.GetValueOrDefault();
            }
        }

        private JCShareCategoryModel m_CategoryModel;

        /// <summary>
        /// The control and its model are created on first access. Every later get reassigns the
        /// model's Data from the preview, and a preview that is not a ShareCategory yields null
        /// data.
        /// </summary>
        public override FrameworkElement SelectedItemPreviewControl
        {
            get
            {
                if (m_SelectedItemPreviewControl == null)
                {
                    m_CategoryModel = new JCShareCategoryModel(null) { CSRHandler = this.CSRHandler };
                    m_SelectedItemPreviewControl = new JCShareCategorySummaryControl { DataContext = m_CategoryModel };
                }

                m_CategoryModel.Data = this.PreviewModel.PreviewData as ShareCategory;
                return this.m_SelectedItemPreviewControl;
            }
        }

        /// <summary>
        /// Gets the commands to display when clicking the export to excel command button (a split button)
        /// </summary>
        private ObservableCollection<NamedRelayCommand> m_ExportToExcelCommands;
        public ObservableCollection<NamedRelayCommand> ExportToExcelCommands
        {
            get
            {
                return m_ExportToExcelCommands;
            }
            set
            {
                // A change is raised only when a different collection reference is assigned.
                if (m_ExportToExcelCommands != value)
                {
                    m_ExportToExcelCommands = value;
                    NotifyPropertyChanged("ExportToExcelCommands");
                }
            }
        }


        /// <summary>
        /// The Name sort is added after the base attach, which is when CollectionView becomes
        /// available. The notifier handler is removed in DetachCollection, so attach and detach
        /// must be paired for the handler to stop firing once the view is detached.
        /// </summary>
        public override void AttachCollection()
        {
            base.AttachCollection();

            if (CollectionView != null)
            {
                CollectionView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            }

            DataObjectNotifier.AddHandler(DataObjectNotifier_ShareCatgeoryChanged);
        }

        public override void DetachCollection()
        {
            base.DetachCollection();

            DataObjectNotifier.RemoveHandler(DataObjectNotifier_ShareCatgeoryChanged);
        }

        /// <summary>
        /// Only ShareCategory changes are handled. When the collection belongs to a corporation,
        /// only that corporation's categories are refreshed; otherwise every category change is
        /// refreshed.
        /// </summary>
        private void DataObjectNotifier_ShareCatgeoryChanged(object sender, DataObjectChangedEventArgs e)
        {
            bool refreshItem = false;

            if (e.Data is ShareCategory)
            {
                CorporationInfo corpo = this.ShareCategories.Parent as CorporationInfo;

                if (corpo != null)
                {
                    refreshItem = e.Data.CastTo<ShareCategory>().CorporationId == corpo.Id;
                }
                else
                {
                    refreshItem = true;
                }


                // For some reason this notification is broadcasted to the wrong models
                if (refreshItem && m_ControlView != null)
                {
                    // The refresh is queued on the view's dispatcher, so it runs on the UI thread
                    // after the notification returns. It is skipped entirely when no control view
                    // exists.
                    this.ControlView.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.RefreshCollectionItem(e.Data.Id, e.Data.IsDeleted);
                    }));
                }
            }
        }

        /// <summary>
        /// There are four outcomes. A found item with delete set is removed, and a found item
        /// without delete is reloaded and its row refreshed. An unknown id without delete is loaded
        /// and added. An unknown id with delete set does nothing, and a null collection also does
        /// nothing.
        /// </summary>
        private void RefreshCollectionItem(int id, bool delete)
        {
            if (Collection != null)
            {
                // Find the item with the given id.
                ShareCategory category = Collection.OfType<ShareCategory>().FirstOrDefault(x => x.Id == id);

                // Found it.
                if (category != null)
                {
                    if (delete)
                    {
                        RemoveItem(category);
                    }
                    else
                    {
                        // Refresh item
                        category.Refresh();
                        RefreshItem(category);
                    }
                }
                else
                {
                    if (!delete)
                    {
                        category = new ShareCategory(id, this.Context);
                        // The category is added only when loading succeeds, so an id that cannot
                        // be read is silently ignored.
                        if (category.Load() == Status.SUCCESS)
                            AddItem(category);
                    }
                }
            }
        }

        /// <summary>
        /// The template choice is offered only when this corporation has no categories and at least
        /// one category exists elsewhere. Cancel returns null so nothing is added. No falls through
        /// to creating an empty category.
        /// </summary>
        protected override object CreateNewItem(object parameter)
        {
            if (ShareCategories.Count == 0)
            {
                // Show a confirmation with different choices
                ShareCategoryCollection shareCategories = new ShareCategoryCollection(base.Context);

                // Do we have other corporations with shares categories?
                if (shareCategories.QueryCount() > 0)
                {

                    // The loaded categories provide the CorporationId values used in the IN
                    // criterion below.
                    shareCategories.Query(new Enum[] { ShareCategoryAttributes.CorporationId });

                    MessageBoxResult dr = JCMsgBox.ShowYesNoCancel(Core.UI.UIStrings.AskShareCategoryImportModel);

                    if (dr == MessageBoxResult.Cancel)
                    {
                        return null;
                    }

                    // User choose to base him/herself on an existing model so display the model collection
                    if (dr == MessageBoxResult.Yes)
                    {
                        CorporationInfoCollection coll = new CorporationInfoCollection(base.Context);
                        // Duplicate ids are removed first, so categories belonging to corporations
                        // 5, 5 and 8 give the criterion IN (5, 8).
                        coll.Load(new Criterion(CorporateEntities.CorporationInfo, StandardAttributes.ID, shareCategories.Select(x => x.CorporationId).Distinct().ToArray(), Criterion.Operators.IN));
                        var modelView = new JCSharesCategoryTemplateCollectionModel(coll);
                        // The user picks a model corporation in a separate window, and a null
                        // result means the choice was abandoned.
                        var corpoModele = modelView.Find(null, new JCEmptyWindow { Title = ((JCCoreView)modelView).Title });

                        if (corpoModele == null)
                        {
                            return null;
                        }

                        CorporationInfo corpoDest = this.ShareCategories.Parent as CorporationInfo;
                        foreach (ShareCategory cat in corpoModele.ShareCategories)
                        {
                            ShareCategory newCorporationCategory = new ShareCategory(cat, true);
                            newCorporationCategory.Corporation = ShareCategories.Parent as CorporationInfo;
                            // Each copy keeps the model's other values but clears its dates,
                            // authorized quantity and value per share, and restarts certificate
                            // numbering at 1.
                            newCorporationCategory.Start = null;
                            newCorporationCategory.End = null;
                            newCorporationCategory.CertificateNextNumber = 1;
                            newCorporationCategory.AuthorizedQuantity = null;
                            newCorporationCategory.ValuePerShare = null;
                            corpoDest.ShareCategories.Add(newCorporationCategory);
                        }

                        // The copies are saved directly, and null is returned so that no extra
                        // item is created by this call.
                        corpoDest.ShareCategories.Save();

                        return null;
                    }
                }
            }

            // Create an empty new item
            JCShareCategoryModel category = new JCShareCategoryModel(new ShareCategory(Context)
            {
                Corporation = this.ShareCategories.Parent as CorporationInfo,
                HasTransfertRestrictions = true
            })
            {
                CSRHandler = this.CSRHandler
            };
            // The new category belongs to the collection's parent corporation and has transfer
            // restrictions turned on. The container flag is set before CreateNewCommand runs, and
            // Data is returned as the new item.
            category.ContainerManager.CanCloseParentWindow = true;
            category.CreateNewCommand.Execute(null);
            return category.Data;
        }

        protected override bool CanExecuteAddItem(object parameter)
        {
            // Adding requires the base condition and also that the view is not in
            // consultation-only mode. Deleting below follows the same rule.
            return base.CanExecuteAddItem(parameter) && !IsModeConsultationOnly;
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            // When no parameter is passed, the editor opens on the current selection.
            parameter = parameter ?? this.SelectedItem;
            new JCShareCategoryModel(parameter as ShareCategory) { CSRHandler = this.CSRHandler }.Edit();
        }

        protected override bool CanExecuteDeleteItem(object parameter)
        {
            return base.CanExecuteDeleteItem(parameter) && !IsModeConsultationOnly;
        }
        
        /// <summary>
        /// Génère le rapport des actions détaillé sous forme de fichier excel
        /// </summary>
        protected void GenerateDetailedReportToExcel()
        {
            JCShareCategoryDetailedReportModel model = new JCShareCategoryDetailedReportModel(this.Context);

            IEnumerable<ShareCategory> shareCategories = null;
            // The report uses the selected categories when any are selected, and otherwise every
            // category in the view in its current filter and order.
            if (SelectedItems.Any())
                shareCategories = SelectedItems.Cast<ShareCategory>();
            else
                shareCategories = (CollectionView as ListCollectionView).Cast<ShareCategory>();

            // The export runs only when the report loads and produces a collection.
            if (model.LoadReport(shareCategories))
            {
                if (model.Collection != null)
                {
                    model.ExportToExcelCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// This is used by the first four columns as their edit action and ignores rows that are
        /// not share categories.
        /// </summary>
        private void StartEditShareCategory(object data, JCColumnDefinition columnDefinition)
        {
            ShareCategory shareCategory = data as ShareCategory;
            if (shareCategory != null)
            {
                JCShareCategoryModel view = new JCShareCategoryModel(shareCategory) { CSRHandler = this.CSRHandler };

                view.Edit();
            }
        }

        /// <summary>
        /// Return a button to export catalog as excel file
        /// </summary>
        /// <returns></returns>
        private FrameworkElement GetExportToExcelCommandButton()
        {
            JCDropDownButton btnToExportExcelCatalog = new JCDropDownButton();
            // The main button click runs ExportToExcelCommand, and the drop-down lists
            // ExportToExcelCommands. Setting the DataContext to this model lets both bindings
            // resolve here.
            btnToExportExcelCatalog.SetBinding(JCDropDownButton.CommandProperty, new Binding("ExportToExcelCommand"));

            btnToExportExcelCatalog.SetBinding(JCDropDownButton.CommandListProperty, new Binding("ExportToExcelCommands"));

            btnToExportExcelCatalog.SetValue(FrameworkElement.ToolTipProperty, OBVATO.Core.UI.UIStrings.TxtExportToExcelCommand);

            // The styles are set as resource references, so they follow later changes to those
            // resources.
            btnToExportExcelCatalog.SetResourceReference(JCDropDownButton.ButtonStyleProperty, "ExportToExcelButton");
            btnToExportExcelCatalog.SetResourceReference(JCDropDownButton.DropButtonStyleProperty, "DropDownButton");
            btnToExportExcelCatalog.SetResourceReference(System.Windows.Controls.Control.BackgroundProperty, "ToolbarBackground");
            btnToExportExcelCatalog.SetValue(System.Windows.Controls.Control.BorderThicknessProperty, new Thickness(0));

            btnToExportExcelCatalog.DataContext = this;

            return btnToExportExcelCatalog;
        }

        private ShareCategoryCollection ShareCategories
        {
            get
            {
                // This is null when the collection is not a ShareCategoryCollection.
                return this.Collection as ShareCategoryCollection;
            }
        }

        protected override void ExecuteStop(object parameter)
        {
            var category = (parameter as ShareCategory);
            // The end date is set to today only when no shares are issued.
            if (category != null && category.SharesIssued == decimal.Zero)
                ((category as LifetimeBusinessObject)).End = DateTime.Today;
        }

        protected override bool CanExecuteStop(object parameter)
        {
            var category = (parameter as ShareCategory);
            if (category != null)
            {
                // Stopping is allowed only for a category with no end date and exactly zero shares
                // issued, so a category with 0.5 shares issued cannot be stopped.
                if (!(category as LifetimeBusinessObject).End.HasValue && category.SharesIssued == Decimal.Zero)
                    return true;
            }
            return false;
        }


    }
}
