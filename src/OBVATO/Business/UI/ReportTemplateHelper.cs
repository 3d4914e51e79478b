/*
 * Wraps the dialogs used to pick report and Excel templates and to collect report parameters. Each
 * method first tries to settle the choice without the user: a single matching report template is
 * returned directly, report parameters are prompted for only when the builder still has parameters
 * to set, and a single matching Excel template is created directly when a single result is
 * requested. Otherwise a selection or parameter dialog is shown, and cancelling it yields null or
 * false.
 */
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Business.Model.Ledger;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.DataContracts;
using OBVATO.Reporting;
using OBVATO.Utilities;
using OBVATO.Business.UI.Model.Ledger;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    public static class ReportTemplateHelper
    {
        /// <summary>
        /// Filters only by the system id when one is given, otherwise loads every template. Exactly
        /// one result is returned without a dialog; zero or several open the find dialog, and a
        /// dialog closed without confirming returns null.
        /// </summary>
        public static ReportTemplate LookForSimilarTemplate(Context context, string templateName, int? templateSystemId)
        {
            ReportTemplate resultTemplate = null;
            ReportTemplateCollection reportTemplates = new ReportTemplateCollection(context);
            if (templateSystemId.HasValue)
            {
                Criterion systemCriteria = new Criterion(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.SystemId, templateSystemId.Value);
                reportTemplates.Load(systemCriteria);
            }
            else
                reportTemplates.Load();

            if (reportTemplates.Count == 1)
                return reportTemplates.First();

            ReportTemplateCollectionView collectionView = new OBVATO.Business.UI.Model.Ledger.ReportTemplateCollectionView(reportTemplates, context);
            collectionView.InitializeFind();
            if (collectionView.ShowDialog())
                resultTemplate = collectionView.SelectedItem as ReportTemplate;

            return resultTemplate;
        }

        /// <summary>
        /// Returns false only when the user closes the parameter dialog with false; true means the
        /// builder is ready, whether or not a dialog was shown.
        /// </summary>
        public static bool SetReportParams(Context context, IReportBuilder builder, int[] matterIds = null)
        {
            ReportBuilderParams flags = builder.GetAvailableParams();
            // With explicit matters the report is already scoped, so the matter and actor choice
            // parameters are removed from the prompt.
            if (matterIds != null && matterIds.Any())
            {
                // Example: if the builder offers only MatterChoice and ActorChoice and matterIds
                // holds one id, flags drops to None and no dialog opens. flags only decides
                // whether the dialog appears; its content still comes from
                // builder.GetReportParams.
                flags &= ~ReportBuilderParams.MatterChoice;
                flags &= ~ReportBuilderParams.ActorChoice;
                builder.MatterIds = matterIds;
            }

            if (flags != ReportBuilderParams.None)
            {
                var paramModel = new ReportParamsModel(context, builder.GetReportParams(context));
                var paramView = new ReportParamsView(paramModel);
                if (paramView.ShowDialog() == false)
                    return false;
                builder.SetReportParams(paramModel.GetData());
            }
            return true;
        }

        /// <summary>
        /// Returns null when the feature right is missing, after an error message, or when the user
        /// closes the selection dialog without confirming.
        /// </summary>
        public static ExcelTemplate SelectExcelTemplate(Context context, int? dataType, string searchText, bool returnSingleResult)
        {
            ExcelTemplate template = null;
            if (!Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.ExcelTemplateCRUDFeature, 1, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return template;
            }

            // With no dataType the criterion is null and templates of every type are searched.
            Criterion typeCriteria = dataType != null ? new Criterion(DocGeneratorIndexedEntity.ExcelTemplate, IndexedExcelTemplateAttributes.DataType, dataType) : null;

            if (returnSingleResult)
            {
                SortDescriptor byNameSort = new SortDescriptor();
                byNameSort.Add(DocGeneratorIndexedEntity.ExcelTemplate, StandardAttributes.Name);

                // First pass: templates sorted by name, narrowed by searchText when it is not
                // empty; a single match is created and returned at once.
                var existingTemplate = BTExcelTemplate.GetExcelTemplates(context, byNameSort, !string.IsNullOrEmpty(searchText) ? new[] { searchText } : null, null, typeCriteria, null, 2);
                if (existingTemplate.Count == 1)
                {
                    return Singleton<ExcelTemplateCreator>.Instance.Create(existingTemplate[0].Id, context);
                }

                // Second pass, only with search text: a Like match on the template name combined
                // with the type criterion; again a single loaded result is created and returned
                // directly.
                if (!string.IsNullOrEmpty(searchText))
                {
                    existingTemplate = new IndexedExcelTemplateCollection(context);
                    existingTemplate.SortDescriptor.Add(DocGeneratorIndexedEntity.ExcelTemplate, StandardAttributes.Name);

                    Criteria matchingCriteria = new Criteria();
                    matchingCriteria.Add(typeCriteria as ICriteria, Criteria.LogicalOperartors.And);
                    matchingCriteria.Add(new Criterion(DocGeneratorIndexedEntity.ExcelTemplate, IndexedExcelTemplateAttributes.Name, searchText, Criterion.Operators.Like), Criteria.LogicalOperartors.And);

                    existingTemplate.Load(matchingCriteria, 0, 1);

                    if (existingTemplate.Count == 1)
                    {
                        return Singleton<ExcelTemplateCreator>.Instance.Create(existingTemplate[0].Id, context);
                    }
                }
            }

            // Reached when returnSingleResult is false or no single match was found; the view
            // allows one selection and starts with searchText as its filter.
            IndexedExcelTemplateCollectionView view = new IndexedExcelTemplateCollectionView(typeCriteria, true, context);
            view.AllowSelectionMultiple = false;
            view.Filter = searchText;
            view.InitializeAsync();
            if (view.ShowDialog())
                template = view.GetSelectedTemplate();

            // The collection is detached whether the dialog was confirmed or not.
            view.DetachCollection();
            return template;
        }
    }
}
