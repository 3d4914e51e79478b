using System.Collections.Generic;
using System.Linq;
using System.Windows;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The "open" dialog of the document storage: the matters are listed, and the matter opened
    /// shows its documents (JaltetroOpenDocumentCollectionView) in the same window; accepting the
    /// documents closes it with true.
    /// </summary>
    public class JaltetroOpenMatterCollectionView : IndexedMatterCollectionView
    {
        private bool m_Many;
        private Matter m_SelectedMatter;
        private JaltetroOpenDocumentCollectionView m_DocumentsView;

        /// <param name="many">Several documents may be chosen.</param>
        /// <param name="selectedFilters">The stored filters applied first (comma separated).</param>
        /// <param name="matterId">The matter proposed at the opening (the caller opens it through SelectedMatter).</param>
        /// <param name="emails">Addresses to search the matters for: the first one is the list's first search.</param>
        public JaltetroOpenMatterCollectionView(ICriteria presetCriteria, Context context, bool many, string selectedFilters, JCContainerManager containerManager, int matterId, params string[] emails)
            : base(presetCriteria, false, context, containerManager)
        {
            ModelUniqueTag = "JaltetroOpenMatterCollectionView";
            AllowSelectionMultiple = false;
            m_Many = many;
            SelectedFilters = selectedFilters;
            if (matterId > 0)
                m_SelectedMatter = Singleton<MatterCreator>.Instance.Create(matterId, context);
            string email = emails?.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x));
            if (email != null)
                m_normalFilters = new[] { email };
        }

        /// <summary>
        /// The matter whose documents are (to be) shown: the one set, else the one selected in the
        /// list.
        /// </summary>
        public Matter SelectedMatter
        {
            get
            {
                if (m_SelectedMatter == null)
                {
                    int id = GetSelectedId();
                    if (id > 0)
                        m_SelectedMatter = Singleton<MatterCreator>.Instance.Create(id, Context);
                }
                return m_SelectedMatter;
            }
            set
            {
                if (m_SelectedMatter != value)
                {
                    m_SelectedMatter = value;
                    NotifyPropertyChanged(nameof(SelectedMatter));
                }
            }
        }

        /// <summary>
        /// Shows the documents of the selected matter in place of the list.
        /// </summary>
        public void DoOpenItem()
        {
            Matter matter = SelectedMatter;
            if (matter == null)
                return;
            m_DocumentsView = new JaltetroOpenDocumentCollectionView(matter, Context, ContainerManager);
            m_DocumentsView.AllowSelectionMultiple = m_Many;
            ContainerManager.SetContent(m_DocumentsView.ControlView);
        }

        /// <summary>
        /// The documents chosen in the opened matter (none when no matter was opened).
        /// </summary>
        public List<JaltetroDocumentView> SelectedDocuments()
        {
            if (m_DocumentsView == null)
                return new List<JaltetroDocumentView>();
            return m_DocumentsView.SelectedItems.OfType<JaltetroDocumentView>().ToList();
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            int id = GetSelectedId();
            if (id <= 0)
                return;
            m_SelectedMatter = Singleton<MatterCreator>.Instance.Create(id, Context);
            DoOpenItem();
        }
    }
}
