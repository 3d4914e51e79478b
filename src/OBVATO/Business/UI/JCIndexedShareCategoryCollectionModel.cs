/*
 * Lists one corporation's share classes in a paged grid. Setting CorpoRef turns the corporation
 * into a preset criterion on its id; the base view then uses that criterion with the virtualized
 * collection and filters supplied here. Opening a row either closes a picker container or loads
 * the class by id and opens its edit model. Adding builds a class bound to CorpoRef and runs the
 * model's create command. The CSRHandler set on this view is handed to every model it creates, and
 * adding needs both a corporation and the write right.
 */
using System;
using System.Collections;
using System.Windows;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The share classes of one corporation, read from the indexed data page by page; a class
    /// opens in its edit dialog (JCShareCategoryModel).
    /// </summary>
    public class JCIndexedShareCategoryCollectionModel : JCIndexedObjectCollectionView<IndexedObject<ShareCategory>>
    {
        /// <summary>
        /// Backing field for CorpoRef; a null value means no corporation is set.
        /// </summary>
        private CorporationInfo m_CorpoRef;

        public JCIndexedShareCategoryCollectionModel(CorporationInfo corpo, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
            : base(null, context, containerManager, closeOnSelect)
        {
            ModelUniqueTag = "JCIndexedShareCategoryCollectionModel";
            // Assigned through the property rather than the field so that PresetCriteria is built.
            // With corpo null, the criterion asks for corporation id 0.
            CorpoRef = corpo;
        }

        public ICSRHandler CSRHandler { get; set; }

        /// <summary>
        /// The corporation whose classes are listed; setting it restricts the list to them.
        /// </summary>
        public CorporationInfo CorpoRef
        {
            get { return m_CorpoRef; }
            set
            {
                m_CorpoRef = value;
                // A null corporation does not remove the restriction: for example, CorpoRef = null
                // still yields a criterion, with CorporationId 0.
                PresetCriteria = new Criterion(IndexedDataEntity.ShareCategory, IndexedShareCategoryAttributes.CorporationId, value != null ? value.Id : 0);
            }
        }

        public bool IsModeConsultationOnly
        {
            // Recomputed on every read. It is true when the user could not have write access to
            // ShareCategory in this Context.
            get { return !PermissionManager.Instance.CouldHaveAccess(typeof(ShareCategory), BTFeaturePermission.Actions.Write, Context); }
        }

        protected override IList CreateCollection(Context context, ICriteria presetCriteria)
        {
            return new VirtualizedIndexedShareCategoryCollection(context, presetCriteria);
        }

        protected override FilterCollection CreateFilters(Context context)
        {
            return new IndexedShareCategoryFilters(context);
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            int id = GetSelectedId();
            // A selected id of 0 or below ends the command with no effect.
            if (id <= 0)
                return;
            if (CloseOnSelect)
            {
                // In picker mode the container closes with true and no edit dialog opens.
                ContainerManager.CloseContainer(true);
                return;
            }
            // The class is reloaded by id through the creator; a null result opens nothing.
            ShareCategory category = Singleton<ShareCategoryCreator>.Instance.Create(id, Context);
            if (category != null)
                new JCShareCategoryModel(category) { CSRHandler = CSRHandler }.Edit();
        }

        /// <summary>
        /// A new class of the corporation, in its edit dialog; once saved it reaches the list
        /// through the change notification.
        /// </summary>
        protected override void ExecuteAddItem(object parameter)
        {
            // Corporation is set before the model is built so that the new class belongs to
            // CorpoRef; CanExecuteAddItem keeps this command off while CorpoRef is null.
            ShareCategory category = new ShareCategory(Context) { Corporation = CorpoRef };
            JCShareCategoryModel model = new JCShareCategoryModel(category) { CSRHandler = CSRHandler };
            model.CreateNewCommand.Execute(null);
        }

        protected override bool CanExecuteAddItem(object parameter)
        {
            // Both conditions must hold: a corporation is set and the user is not limited to
            // consultation.
            return CorpoRef != null && !IsModeConsultationOnly;
        }

        protected override void BuildColumnDefinitions()
        {
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryName, "Data.Name") { Width = 100, IsReadOnly = true, IsSortable = true, UniqueTag = "JCIndexedShareCategoryCollectionModel.Name", AlwaysVisible = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryDescription, "Data.Description") { Width = 150, IsReadOnly = true, IsSortable = true, UniqueTag = "JCIndexedShareCategoryCollectionModel.Description" });
            // Voting is a boolean shown as text through the converter.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryVote, "Data.Voting") { Converter = new JCBooleanToStringConverter(), Width = 100, IsReadOnly = true, IsSortable = true, UniqueTag = "JCIndexedShareCategoryCollectionModel.Voting" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategorySharesIssued, "Data.SharesIssued") { IsReadOnly = true, IsSortable = true, UniqueTag = "JCIndexedShareCategoryCollectionModel.SharesIssued" });
            // Start and End go through the optional-time date converter and are passed two false
            // flags before it.
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryStartDate, "Data.Start", false, false, new JCDateOptionalTimeConverter()) { Width = 100, IsReadOnly = true, IsSortable = true, UniqueTag = "JCIndexedShareCategoryCollectionModel.Start" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ShareCategoryEndDate, "Data.End", false, false, new JCDateOptionalTimeConverter()) { Width = 100, IsReadOnly = true, IsSortable = true, UniqueTag = "JCIndexedShareCategoryCollectionModel.End" });
        }
    }
}
