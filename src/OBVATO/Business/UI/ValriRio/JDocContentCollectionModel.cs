using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// The ValriRio library on the desktop: the contents (templates, chains, blocs, texts, emails)
    /// of the firm's database, to manage them or to pick one (Find, InitializeFind), the desktop
    /// counterpart of WebIndexedDocContentCollectionView.
    /// </summary>
    public class JDocContentCollectionModel : JCBusinessObjectCollectionView<ContentBase>
    {
        private readonly bool m_ShowPreview;
        private ContentBase m_PreviewData;
        private JCCoreView m_PreviewModel;

        /// <param name="showPreview">The selected content is shown beside the list in its edit view
        /// (texts, emails and chains, the kinds that have one on the desktop).</param>
        /// <param name="canAdd">New contents may be added to the list.</param>
        public JDocContentCollectionModel(IList collection, bool showPreview = false, bool canAdd = true)
            : base(collection, false, (collection as ContentBaseCollection)?.Context ?? collection?.OfType<ContentBase>().FirstOrDefault()?.Context)
        {
            m_ShowPreview = showPreview;
            CanAddItems = canAdd;
            Title = JDUIStrings.TxtManageTemplate;
            ModelUniqueTag = "JDocContentCollection";
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtName, "Name") { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtDescription, "Description") { Width = 300, IsReadOnly = true, IsSortable = true, Converter = new JCFlattenStringConverter() });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtType, "ElemType") { IsReadOnly = true, IsSortable = true, Converter = new JCEnumConverter() });
            ColumnDefinitions.Add(new JCTextColumnDefinition(JDUIStrings.CtrlLibraryVersion, "Version") { IsReadOnly = true, IsSortable = true });
        }

        public override FrameworkElement SelectedItemPreviewControl
        {
            get
            {
                ContentBase data = m_ShowPreview ? SelectedItem as ContentBase : null;
                if (data != m_PreviewData)
                {
                    m_PreviewData = data;
                    m_PreviewModel = CreateEditModel(data);
                }
                m_SelectedItemPreviewControl = m_PreviewModel != null ? m_PreviewModel.ControlView : null;
                return m_SelectedItemPreviewControl;
            }
        }

        /// <summary>
        /// Looks for library update packages (*.zip) left in the firm's model folder; when there are
        /// some, offers to import them now, imports them (a package imported is deleted, a failed one
        /// stays for a later attempt) and reloads the list.
        /// </summary>
        public void CheckForMaj()
        {
            string path = JCPathHelper.GetJcSrvPathFromContext(Context ?? Singleton<Contexts>.Instance.CurrentContext, JCPathHelper.c_Modele);
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                return;

            string[] packages = Directory.GetFiles(path, "*.zip");
            if (packages.Length == 0)
                return;

            if (JCMsgBox.ShowYesNo(JDUIStrings.CtrlMajContentUpdateAvailable, MessageBoxYesNoAction.Continue, JDUIStrings.CtrlMajContentCaption) != MessageBoxResult.Yes)
                return;

            int imported = 0;
            foreach (string package in packages)
            {
                if (JDocLibraryManager.ImportLibrary(package, true) == Status._Ok)
                {
                    imported++;
                    try
                    {
                        File.Delete(package);
                    }
                    catch (IOException)
                    {
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                }
            }

            if (imported < packages.Length)
                JCMsgBox.ShowError(JDUIStrings.ErrFailedToImportLibraries);
            if (imported > 0)
            {
                ContentBaseCollection contents = Collection as ContentBaseCollection;
                if (contents != null)
                {
                    contents.Load();
                    LibraryHelper.FilterContentList(contents, true);
                }
                JCMsgBox.ShowInfo(string.Format(JDUIStrings.TxtLibraryImportedFiles, imported));
            }
        }

        /// <summary>
        /// Adds a filter on the document type (classification of the contents, as the court forms of
        /// a protocol are classified) to the filters of the list.
        /// </summary>
        public void InitProtocoleDocTypeFilter(Context context)
        {
            ClassificationDef definition = BTClassification.GetClassificationDef(context, ClassificationSystemIds.DocumentType, true);
            string name = definition != null && definition.Name != null ? definition.Name.ToString() : JDUIStrings.CtrlContentType;
            CustomFilters.Add(new JCDelegateFilter(name, x =>
            {
                ContentBase content = x as ContentBase;
                if (content == null || content.Classifications == null)
                    return null;
                ClassificationItemLink link = content.Classifications.OfType<ClassificationItemLink>()
                    .FirstOrDefault(l => l.ClassificationItem != null && l.ClassificationItem.Definition != null && l.ClassificationItem.Definition.SystemId == ClassificationSystemIds.DocumentType);
                return link != null && link.ClassificationItem.Value != null ? link.ClassificationItem.Value.ToString() : null;
            }));
            UpdateCustomFilters();
        }

        /// <summary>
        /// A new content of the kind given (a text when none is), named with the default name.
        /// </summary>
        protected override object CreateNewItem(object parameter)
        {
            ContentBase content;
            switch (parameter as ContentType? ?? ContentType.Text)
            {
                case ContentType.Email:
                    content = new ContentEmail(Context);
                    break;
                case ContentType.Chain:
                    content = new ContentChain(Context);
                    break;
                default:
                    content = new ContentText(Context);
                    break;
            }
            content.Name = JDUIStrings.TxtContentDefaultName;
            return content;
        }

        private JCCoreView CreateEditModel(ContentBase data)
        {
            if (data is ContentText)
                return new JDocContentTextModel(Context, (ContentText)data);
            if (data is ContentEmail)
                return new JDocContentEmailModel(Context, (ContentEmail)data);
            if (data is ContentChain)
                return new JDocContentChainModel(Context, (ContentChain)data);
            return null;
        }
    }
}
