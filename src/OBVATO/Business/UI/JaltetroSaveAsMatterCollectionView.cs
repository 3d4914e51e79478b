using System.IO;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The "save as" dialog of the document storage: the matters are listed, and the matter opened
    /// becomes the storage of the file (its folder), whose form (name, extension...) then shows in
    /// the same window; saving the file closes it with true.
    /// </summary>
    public class JaltetroSaveAsMatterCollectionView : IndexedMatterCollectionView
    {
        private JaltetroSaveAsDocumentView m_File;
        private int m_MatterId;

        /// <param name="matterId">The matter opened at once (OpenItemCommand), 0 for none.</param>
        /// <param name="emails">Addresses to search the matters for: the first one is the list's first search.</param>
        public JaltetroSaveAsMatterCollectionView(ICriteria presetCriteria, JaltetroSaveAsDocumentView file, JCContainerManager containerManager, bool closeOnSelect, int matterId, params string[] emails)
            : base(presetCriteria, closeOnSelect, file.Context, containerManager)
        {
            ModelUniqueTag = "JaltetroSaveAsMatterCollectionView";
            AllowSelectionMultiple = false;
            m_File = file;
            m_MatterId = matterId;
            string email = emails?.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x));
            if (email != null)
                m_normalFilters = new[] { email };
        }

        public JaltetroSaveAsDocumentView File
        {
            get { return m_File; }
        }

        /// <summary>
        /// The matter given at the opening, else the one selected in the list, becomes the file's
        /// storage; the file's form then takes the window, and saving it closes the window.
        /// </summary>
        protected override void ExecuteOpenItem(object parameter)
        {
            int id = GetSelectedId();
            if (id <= 0)
                id = m_MatterId;
            Matter matter = id > 0 ? Singleton<MatterCreator>.Instance.Create(id, Context) : null;
            if (matter == null)
                return;

            string path = new JCJaltetroPathBuilder(Context).GetBusinessObjectPath(matter);
            if (string.IsNullOrEmpty(path))
                return;
            m_File.Storage = new JaltetroPhysicalStorage(new DirectoryInfo(path).Name, matter, path);
            m_File.ContainerManager = ContainerManager;
            ContainerManager.CanCloseParentWindow = true;
            ContainerManager.SetContent(m_File.ControlView);
        }

        protected override bool CanExecuteOpenItem(object parameter)
        {
            return GetSelectedId() > 0 || m_MatterId > 0;
        }
    }
}
