/*
 * Queries, counts and loads indexed Excel template records, rebuilds that index from the base
 * template records, and manages the workbook file behind each template. The query methods each
 * build an IndexedExcelTemplateCollection scoped by the search words and pass it the criteria from
 * BuildCriteria, which combines search words, filters and extra criteria. They then fetch ids, a
 * count or rows. The rebuild drops the storage indexes, resyncs every template page by page, then
 * recreates the indexes. The file methods resolve paths by joining the server report-model folder
 * with the relative file name stored on the template.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.DocGenerator.DataObjects;
using System.Linq;
using System.Collections.Generic;
using OBVATO.Core.Types;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Core.DataAccess;
using System;
using System.IO;

namespace OBVATO.Core.DocGenerator.BusinessTools
{
    public static class BTExcelTemplate
    {
        public const string c_ExcelTemplateFileSuffix = "_XlsTemplate.xlsx";
        public const string c_ExcelTemplateWithMacroFileSuffix = "_XlsTemplate.xlsm";

        /// <summary>
        /// Returns ids only, and idAttribute picks which attribute is read as the id. BuildCriteria
        /// may return null when nothing restricts the query, and that null is passed on as is.
        /// </summary>
        public static List<int> GetExcelTemplateIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
            IndexedExcelTemplateCollection idIndexCol = new IndexedExcelTemplateCollection(context, searchWords);
            Criteria crit = BuildCriteria(searchWords, filters, additionalCriteria);
            idIndexCol.SortDescriptor = sortDescriptor;
            return idIndexCol.GetIds(idAttribute, crit, false);
        }

        public static long CountExcelTemplates(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null)
        {
            IndexedExcelTemplateCollection idIndexCol = new IndexedExcelTemplateCollection(context, searchWords);
            Criteria crit = BuildCriteria(searchWords, filters, additionalCriteria);
            return idIndexCol.QueryCount(crit);
        }

        /// <summary>
        /// Uses Query with the requested attributes when they are given, and Load for full rows
        /// otherwise. A limit and offset of 0 are passed through unchanged. Any status other than
        /// OK yields null, so callers must check for it.
        /// </summary>
        public static IndexedExcelTemplateCollection GetExcelTemplates(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, uint limit = 0, uint offset = 0)
        {
            IndexedExcelTemplateCollection idIndexCol = new IndexedExcelTemplateCollection(context, searchWords);
            Criteria crit = BuildCriteria(searchWords, filters, additionalCriteria);
            idIndexCol.SortDescriptor = sortDescriptor;

            Status status = Status.OK;
            if (attributes != null)
            {
                status = idIndexCol.Query(attributes, crit, offset, limit);
            }
            else
            {
                status = idIndexCol.Load(crit, offset, limit);
            }

            if (status != Status.OK)
            {
                idIndexCol = null;
            }
            return idIndexCol;
        }

        /// <summary>
        /// Synchronise les filtres en fonction des criteres de recherche. Seul les filtres "searchable" seront synchronisé
        /// </summary>
        /// <param name="syncWithSearchWordsOnly">Ne synchronise que le critere de recherche.</param>
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // Filters are synced only when the context could read indexed Excel templates;
            // otherwise the filter collection is left untouched.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(IndexedExcelTemplate), (int)BusinessAccessType.Read, context))
            {
                DataAccessBase da = new DAIndexedExcelTemplate(context.Storage);
                // With syncWithSearchWordsOnly true, the default, the filters are left out of the
                // criteria. The synced filter values then reflect only the search words and the
                // additional criteria.
                OBVATO.Core.Filter.Criteria crit = BTFilter.BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria, DocGeneratorIndexedEntity.ExcelTemplate);
                BTFilter.SyncFilters(typeof(IndexedExcelTemplate), da, crit, filters, context);
            }
        }

        #region Criteria

        /// <summary>
        /// Each non-blank search word becomes its own sub-criteria on Name with a LikeAnywhere
        /// match, and all of them are ANDed together: the words {"sales", "2"} require a name
        /// matching both. Null, empty or whitespace words are skipped. Returns null instead of an
        /// empty Criteria.
        /// </summary>
        public static Criteria BuildCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria crit = new Criteria();
            if (searchWords != null)
            {
                foreach (string searchWord in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    Criteria subCrit = new Criteria();
                    subCrit.Add(new Criterion(DocGeneratorIndexedEntity.ExcelTemplate, StandardIndexedAttributes.Name, searchWord, Criterion.Operators.LikeAnywhere), Criteria.LogicalOperartors.And);
                    crit.Add(subCrit, Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                crit.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }
            if (additionalCritria != null)
            {
                crit.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }
            return crit.IsEmpty ? null : crit;
        }
        #endregion

        #region DAO sync and fix
        public static Status FixIndexedExcelTemplate(Context context, IJCProgress progress)
        {
            Status result = Status.OK;
            // Indexes are dropped first; if that fails, nothing is resynced and the failing status
            // is returned.
            result = DeleteExcelTemplateIndexes(context);
            if (result == Status.OK)
            {
                uint pageSize = 999;
                if (progress != null)
                {
                    progress.Reset(CoreStrings.StepAppOptimization);
                    progress.IncrementValue(null, "Mise à jour des modèles templates Excel indexés..");
                }
                ExcelTemplateCollection baseCol = new ExcelTemplateCollection(context);
                // The count is taken once with no criteria, and it sizes both the progress maximum
                // and the page loop.
                long totalCount = baseCol.QueryCount(null);
                if (progress != null)
                {
                    progress.Value = 0;
                    progress.Maximum = totalCount;
                }
                // The page count is total/999 + 1, so 2500 templates give 3 pages, loaded at
                // offsets 0, 999 and 1998.
                int nbPage = (int)(totalCount / pageSize) + 1;
                for (int i = 0; i < nbPage; i++)
                {
                    baseCol = new ExcelTemplateCollection(context);
                    // Sorting by Id keeps the same row order on every page load, so the offsets
                    // neither skip nor repeat rows.
                    baseCol.SortDescriptor.Add(DocGeneratorEntity.ExcelTemplate, StandardAttributes.Id);
                    baseCol.Load((uint)i * pageSize, pageSize);
                    foreach (ExcelTemplate obj in baseCol)
                    {
                        // Reuses the indexed record with the same id when the creator finds one,
                        // otherwise starts a new one, then copies the base template's values into
                        // it.
                        IndexedExcelTemplate idxObj = Singleton<IndexedExcelTemplateCreator>.Instance.Create(obj.Id, context) ?? new IndexedExcelTemplate(context);
                        idxObj.SyncFrom(obj);
                        if (progress != null)
                        {
                            progress.Value++;
                        }
                    }
                }
                // Indexes are recreated only after every page is synced, and their creation status
                // becomes the method's result.
                result = CreateExcelTemplateIndexes(context);
            }
            return result;
        }

        public static Status DeleteExcelTemplateIndexes(Context context)
        {
            DAIndexedExcelTemplate da = new DAIndexedExcelTemplate(context.Storage);
            return da.DeleteIndexes();
        }

        public static Status CreateExcelTemplateIndexes(Context context)
        {
            DAIndexedExcelTemplate da = new DAIndexedExcelTemplate(context.Storage);
            return da.CreateIndexes();
        }
        #endregion

        #region File manager

        /// <summary>
        /// Crée le fichier tampon sur le disk du template.
        /// </summary>
        /// <param name="copyFromId">Si spécifier les donnée du fichier seront copiée depuis cette template.</param>
        public static Status CreateExcelTemplateFile(ExcelTemplate template, int? copyFromId = null, bool? withMacro = null)
        {
            // Returns OK without doing anything when the template already points at an existing
            // file. Otherwise it copies a source workbook under a fresh GUID name and saves the
            // template with that name. The source is the copyFromId template's file when that file
            // exists, and the per-DataType base workbook otherwise.
            Status result = Status.OK;
            Context context = template.Context;
            string templateFilePath = template.FilePath;
            string ficTemplFullPath = JCPathHelper.GetJcSrvPathFromContext(context, JCPathHelper.c_ReportModele);
            if (string.IsNullOrEmpty(templateFilePath) || !File.Exists(Path.Combine(ficTemplFullPath, templateFilePath)))
            {
                // The suffix, and so the extension, follows withMacro unless a copied file with an
                // .xlsm extension forces the macro suffix below.
                string fileNameSuffix = (withMacro ?? false) ? c_ExcelTemplateWithMacroFileSuffix : c_ExcelTemplateFileSuffix;
                string baseTemplatePath = Path.Combine(ficTemplFullPath, template.DataType.ToString() + c_ExcelTemplateFileSuffix);
                // A null copyFromId compares false here, as do 0 and negative ids, so only a
                // positive id triggers a copy.
                if (copyFromId > 0)
                {
                    ExcelTemplate copyFrom = Singleton<ExcelTemplateCreator>.Instance.Create(copyFromId.Value, template.Context);
                    if (copyFrom != null && !string.IsNullOrEmpty(copyFrom.FilePath))
                    {
                        string copyFromPath = Path.Combine(ficTemplFullPath, copyFrom.FilePath);
                        if (File.Exists(copyFromPath))
                        {
                            baseTemplatePath = copyFromPath;
                            bool copyXlsm = ".xlsm".Equals(Path.GetExtension(copyFromPath), StringComparison.OrdinalIgnoreCase);
                            if (copyXlsm)
                            {
                                fileNameSuffix = copyXlsm ? c_ExcelTemplateWithMacroFileSuffix : c_ExcelTemplateFileSuffix;
                            }
                        }
                    }
                }
                // Throws rather than returning a status when no source workbook exists.
                if (!File.Exists(baseTemplatePath))
                {
                    throw new Exception(string.Format("The base template for DataType :{0} was not found.", template.DataType));
                }
                else
                {
                    // GUID names are regenerated until no file with that name exists in the
                    // folder.
                    templateFilePath = System.Guid.NewGuid().ToString() + fileNameSuffix;
                    while (File.Exists(Path.Combine(ficTemplFullPath, templateFilePath)))
                    {
                        templateFilePath = System.Guid.NewGuid().ToString() + fileNameSuffix;
                    }
                    File.Copy(baseTemplatePath, Path.Combine(ficTemplFullPath, templateFilePath));
                    // The stored FilePath is relative to the report-model folder, and Save's
                    // status becomes the result.
                    template.FilePath = templateFilePath;
                    result = template.Save();
                }
            }
            return result;
        }

        /// <summary>
        /// Supprime le fichier tampon sur le disk du template.
        /// NB : Ne supprime pas l'instance de templatae.
        /// </summary>
        public static void DeleteExcelTemplateFile(ExcelTemplate template)
        {
            // Removes only the file: an empty FilePath or a file already gone makes this a no-op,
            // and FilePath itself is not cleared.
            Context context = template.Context;
            string templateFilePath = template.FilePath;
            if (!string.IsNullOrEmpty(templateFilePath))
            {
                string ficTemplFullPath = JCPathHelper.GetJcSrvPathFromContext(context, JCPathHelper.c_ReportModele);
                string filOfTemplate = Path.Combine(ficTemplFullPath, templateFilePath);
                if (File.Exists(filOfTemplate))
                {
                    File.Delete(filOfTemplate);
                }
            }
        }

        /// <summary>
        /// Retourne le chemin complet du fichier du template
        /// </summary>
        public static string GetExcelTemplateFullFilePath(ExcelTemplate template)
        {
            // Returns null when the template has no file name, and does not check that the file
            // exists.
            Context context = template.Context;
            string templateFilePath = template.FilePath;
            if (!string.IsNullOrEmpty(templateFilePath))
            {
                string ficTemplFullPath = JCPathHelper.GetJcSrvPathFromContext(context, JCPathHelper.c_ReportModele);
                return Path.Combine(ficTemplFullPath, templateFilePath);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// The default workbook is named after the report system id: id 12 gives
        /// "12_XlsTemplate.xlsx" in the report-model folder. Whether the file exists is not
        /// checked.
        /// </summary>
        public static string GetDefaultTemplateFullFilePath(Context context, int reportSystemId)
        {
            string ficTemplFullPath = JCPathHelper.GetJcSrvPathFromContext(context, JCPathHelper.c_ReportModele);
            return Path.Combine(ficTemplFullPath, reportSystemId.ToString() + c_ExcelTemplateFileSuffix);
        }
    }
}
