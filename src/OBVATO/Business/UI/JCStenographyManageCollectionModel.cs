namespace OBVATO.Business.UI
{
    using System.ComponentModel;
    using System.Windows;
    using OBVATO.Business.Model;
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.UI;
    using OBVATO.Utilities;

    /// <summary>
    /// A list of shorthand codes (Stenography): their code and their definition in French and
    /// English, sorted by code. Editable for management, or read-only to pick codes from it
    /// (EmployeeHelper.SelectStenographyItems offers the codes that have a status).
    /// </summary>
    public class JCStenographyManageCollectionModel : JCBusinessObjectCollectionView<Stenography>
    {
        private readonly bool m_IsEditable;

        public JCStenographyManageCollectionModel(StenographyCollection collection, Context context = null, JCContainerManager containerManager = null,
            bool showSaveCancel = false, bool isEditable = false, bool closeOnSelect = false)
            : base(collection, showSaveCancel, context, containerManager, closeOnSelect)
        {
            m_IsEditable = isEditable;
            ModelUniqueTag = "JCStenographyManageCollectionModel";
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ActivityDefCode, "Code", true, false) { IsReadOnly = !isEditable, IsSortable = true, UniqueTag = ModelUniqueTag + ".Code" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtDefinition + " (" + UIStrings.LanguageFrench + ")", "DefinitionFrench", true, false) { IsReadOnly = !isEditable, IsSortable = true, UniqueTag = ModelUniqueTag + ".DefinitionFrench" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtDefinition + " (" + UIStrings.LanguageEnglish + ")", "DefinitionEnglish", true, false) { IsReadOnly = !isEditable, IsSortable = true, UniqueTag = ModelUniqueTag + ".DefinitionEnglish" });
            if (isEditable)
            {
                AddRemoveItemCommand();
            }
            CollectionView.SortDescriptions.Add(new SortDescription("Code", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Shows the list in its own window; true when it was closed by accepting.
        /// </summary>
        public bool ShowDialog()
        {
            Title = ModelStrings.StenographyTitle;
            JCEmptyWindow window = new JCEmptyWindow()
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ListIcon"] as Style,
                Width = 700,
                Height = 600
            };
            return ContainerManager.ShowModal(window, Title, ControlView, this);
        }

        protected override bool CanExecuteAddItem(object parameter)
        {
            return m_IsEditable && base.CanExecuteAddItem(parameter);
        }

        protected override bool CanExecuteRemoveItem(object parameter)
        {
            return m_IsEditable && base.CanExecuteRemoveItem(parameter);
        }
    }
}
