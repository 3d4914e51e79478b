/*
 * Manages a list of FinancialTemplateDocumentModel items. Adding an item shows
 * CreateFinancialTemplateDocumentMenu, scoped by the optional UniqueReportId. Whatever the menu
 * created, either a ContentBase or a ReportTemplate, is wrapped in a new document model and
 * appended. GetId keys items by their UIId.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.UI;
using System.Collections.ObjectModel;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class FinancialTemplateDocumentsCollectionView : JCCollectionView
    {
        private int? m_UniqueReportId;

        /// <summary>
        /// Constructor
        /// </summary>
        public FinancialTemplateDocumentsCollectionView(ObservableCollection<FinancialTemplateDocumentModel> documents, int? uniqueReportId = null, Context context = null, JCContainerManager containerManager = null)
            : base(documents, context, containerManager)
        {
            ModelUniqueTag = "FinancialTemplateDocumentsCollectionView";
            UniqueReportId = uniqueReportId;
        }

        #region Collection virtual method to implement

        protected override void ExecuteAddItem(object parameter)
        {
            FinancialTemplateDocumentModel newDocModel = null;

            // The menu receives the UniqueReportId current at the time of the call, whether it was
            // set in the constructor or later through the property.
            CreateFinancialTemplateDocumentMenu menu = new CreateFinancialTemplateDocumentMenu(Context, UniqueReportId);
            menu.ShowDialog();

            // Nothing is added when the menu created no object, or one of any other type.
            if (menu.CreatedObject != null)
            {
                if (menu.CreatedObject is ContentBase)
                {
                    newDocModel = new FinancialTemplateDocumentModel(menu.CreatedObject as ContentBase);
                }
                else if (menu.CreatedObject is ReportTemplate)
                {
                    newDocModel = new FinancialTemplateDocumentModel(menu.CreatedObject as ReportTemplate);
                }
                else
                {
                    return;
                }

                if (newDocModel != null) { AddItem(newDocModel); }
            }
        }

        /// <summary>
        /// See JCCollectionView for more information
        /// </summary>
        /// <param name="item">the current item in the collection</param>
        /// <returns>a unique id to identify an item in the collection</returns>
        protected override object GetId(object item)
        {
            FinancialTemplateDocumentModel business = item as FinancialTemplateDocumentModel;
            if (business != null)
                return business.UIId;

            // Every item that is not a document model shares the id 0.
            return 0;
        }

        #endregion

        public int? UniqueReportId
        {
            get { return m_UniqueReportId; }
            set
            {
                // Notification fires only on a real change, so assigning the same value raises
                // nothing.
                if (m_UniqueReportId != value)
                {
                    m_UniqueReportId = value;
                    NotifyPropertyChanged("UniqueReportId");
                }
            }
        }
    }
}
