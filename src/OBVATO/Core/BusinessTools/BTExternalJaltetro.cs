/*
 * Manages external documents: report queries, a search index, stored files and conversion into
 * regular documents. Report list, ID and count queries, and filter syncing, all build their filter
 * through one criteria builder, which adds a per-user restriction when the caller lacks report
 * read permission. Each external document's file is stored under a path derived from its entry
 * source and external ID. Synchronizing saves the record and writes that file. The desktop and web
 * imports then resolve the matter and folder through shared caching lookups, turn the record into
 * a regular document, link it back and remove the stored file.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using OBVATO.Core.BusinessTools.BusinessToolsShared;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.Utils;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.Core.Types;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessTools
{
	public class BTExternalJaltetro
	{
		/// <summary>
		/// Subfolder under the document root that holds the stored files of external documents, one
		/// further level per entry source.
		/// </summary>
		public const string c_ExternalJaltetroFolder = "ext";

		/// <summary>
		/// When attributes are given, only those columns are queried; otherwise full records are
		/// loaded. Any non-success status yields null rather than a partial report.
		/// </summary>
		public static ExternalJaltetroDocReport GetExternalJaltetroDocReportList(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null,
			FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0)
		{
			var docReport = new ExternalJaltetroDocReport(context);
			Criteria criteria = BuildExternalJaltetroDocReportCriteria(searchWords, filters, additionalCriteria, context);
			docReport.SortDescriptor = sortDescriptor;

			Status status = Status.Success;

			if (attributes != null)
				status = docReport.Query(attributes, criteria, offset, limit);
			else
				status = docReport.Load(criteria, offset, limit);

			if (status != Status.Success)
				docReport = null;

			return docReport;
		}

		public static List<int> GetExternalJaltetroDocReportIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null,
			FilterCollection filters = null, ICriteria additionalCriteria = null, Enum idAttribute = null)
		{
			var docReport = new ExternalJaltetroDocReport(context);
			Criteria criteria = BuildExternalJaltetroDocReportCriteria(searchWords, filters, additionalCriteria, context);
			docReport.SortDescriptor = sortDescriptor;
		
			// A null criteria from the builder means no restriction beyond what the report itself
			// applies.
			return docReport.GetIds(IndexedJaltetroEntity.ExternalJaltetroDoc, idAttribute, null, criteria);
		}

		public static long GetExternalJaltetroDocReportCount(Context context, string[] searchWords = null, FilterCollection filters = null,
			ICriteria additionalCritria = null)
		{
			var docReport = new ExternalJaltetroDocReport(context);
			Criteria criteria = BuildExternalJaltetroDocReportCriteria(searchWords, filters, additionalCritria, context);

			return docReport.QueryCount(criteria);
		}

		/// <summary>
		/// Synchronize document report filters
		/// </summary>
		public static void SyncExternalJaltetroDocReportFilters(Context context, FilterCollection filters, string[] searchWords = null,
			ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
		{
			// The filter sync is skipped entirely when the user could never read external
			// documents.
			if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(ExternalJaltetroDoc), BTFeaturePermission.Actions.Read, context))
			{
				var daDocReport = new DAExternalJaltetroDocReport(context.Storage);
				// With syncWithSearchWordsOnly the filters themselves are left out of the
				// criteria, so the available filter values reflect search words, additional
				// criteria and the permission restriction only.
				Criteria criteria = BuildExternalJaltetroDocReportCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria, context);

				BTFilter.SyncFilters(daDocReport, criteria, filters, context);
			}
		}

		#region Helper methods


		/// <summary>
		/// Build document report criteria
		/// </summary>
		public static Criteria BuildExternalJaltetroDocReportCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria, Context context)
		{
			var criteria = new Criteria();

			// Each non-blank word becomes its own group, and the groups are ANDed. For example,
			// ["abc", " ", "12"] yields (search string similar to abc OR matter number like abc)
			// AND (search string similar to 12 OR matter number like 12); the blank word is
			// skipped.
			if (searchWords != null)
			{
				foreach (var searchWord in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
				{
					var subCriteria = new Criteria();
					subCriteria.Add(new Criterion(IndexedJaltetroEntity.ExternalJaltetroDoc, StandardIndexedAttributes.SearchString, searchWord, Criterion.Operators.Similar), Criteria.LogicalOperartors.And);
					subCriteria.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
					criteria.Add(subCriteria, Criteria.LogicalOperartors.And);
				}
			}
			if (filters != null)
				criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);

			// add filter added by default to each document reports
			if (!Singleton<PermissionManager>.Instance.HasAccess((int)DVJaltetroDocReport.ExternalJaltetroDocReport, BTFeaturePermission.Actions.Read, context))
				criteria.Add(new Criterion(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.UserActorId, context.GetCurrentUserActorId(), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

			if (additionalCritria != null)
				criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);

			// Callers receive null instead of an empty criteria, which they treat as no filtering.
			return !criteria.IsEmpty ? criteria : null;
		}

		public static Status CreateExternalJaltetroDocIndexes(Context context)
		{
			var daIndexedExternalJaltetroDoc = new DAIndexedExternalJaltetroDoc(context.Storage);
			return daIndexedExternalJaltetroDoc.CreateIndexes();
		}

		public static Status DeleteExternalJaltetroDocIndexes(Context context)
		{
			var daIndexedExternalJaltetroDoc = new DAIndexedExternalJaltetroDoc(context.Storage);
			return daIndexedExternalJaltetroDoc.DeleteIndexes();
		}

		/// <summary>
		/// Fix indexed documents
		/// </summary>
		public static Status FixIndexedExternalJaltetroDoc(Context context, IJCProgress progress)
		{
			// Rebuild order is delete indexes, resync every indexed row, recreate indexes. If the
			// deletion fails, its status is returned and nothing else runs.
			var status = Status.Success;

			status = DeleteExternalJaltetroDocIndexes(context);

			if (status == Status.Success)
			{
				uint blockSize = 999;

				if (progress != null)
				{
					progress.Reset(CoreStrings.StepAppOptimization);
					progress.IncrementValue(null, "Mise à jour des documents externes indexés..");
				}

				var documentCollection = new ExternalJaltetroDocCollection(context);
				Int64 countDoc = documentCollection.QueryCount();

				if (progress != null)
				{
					progress.Value = 0;
					progress.Maximum = countDoc;
				}

				// Block count is count / 999 + 1. For example, 2500 documents give 3 blocks at
				// offsets 0, 999 and 1998.
				int iBlockCount = (int)((countDoc / blockSize) + 1);

				// Bloc / bloc
				for (int iBlock = 0; iBlock < iBlockCount; iBlock++)
				{
					var externalJaltetroDocColl = new ExternalJaltetroDocCollection(context);
					// Sorting by ascending ID keeps the page boundaries stable between successive
					// loads, so no document is skipped or read twice.
					externalJaltetroDocColl.SortDescriptor.Add(JaltetroEntity.ExternalJaltetroDoc, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
					externalJaltetroDocColl.Load((uint)iBlock * blockSize, blockSize);

					foreach (var jaltetroDoc in externalJaltetroDocColl)
					{
						// The existing indexed row is reused when the creator finds one; otherwise
						// a fresh one is built, and SyncFrom fills it from the source document.
						var indexed = Singleton<IndexedExternalJaltetroDocCreator>.Instance.Create(jaltetroDoc.Id, context) ?? new IndexedExternalJaltetroDoc(context);
						indexed.SyncFrom(jaltetroDoc);

						if (progress != null)
							progress.Value++;
					}
				}

				// The status of recreating the indexes becomes the method's result.
				status = CreateExternalJaltetroDocIndexes(context);
			}

			return status;
		}

		public static IndexedExternalJaltetroDoc GetExistingExternalJaltetroDoc(Context context, string externalId, string source)
		{
			// Both keys are required to identify an external document; if either is empty, no
			// lookup is made.
			if (string.IsNullOrEmpty(externalId) || string.IsNullOrEmpty(source))
				return null;

			var indexedExternalJaltetroDocColl = new IndexedExternalJaltetroDocCollection(context);

			var criteria = new Criteria();
			criteria.Add(new Criterion(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.ExternalId, externalId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
			criteria.Add(new Criterion(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.EntrySource, source, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
			indexedExternalJaltetroDocColl.Load(criteria);

			// Only the first match is returned when several rows share the same external ID and
			// entry source.
			return indexedExternalJaltetroDocColl.Count > 0 ? indexedExternalJaltetroDocColl[0] as IndexedExternalJaltetroDoc : null;
		}

		public static ICriteria BuildIndexedExternalJaltetroDocPresetCriteria(ICriteria presetCriteria, bool? showFilterActive, Context context)
		{
			var documentPresetCriteria = new Criteria();

			if (presetCriteria != null)
				documentPresetCriteria.Add(presetCriteria, Criteria.LogicalOperartors.And);

			// With a null showFilterActive, no conversion condition is added and only the preset
			// criteria apply. Unlike the report builder, the result may be an empty criteria,
			// never null.
			if (showFilterActive != null)
			{
				var activeCriteria = new Criteria();
					
				// inactive
				if (showFilterActive.Value)
				{
					activeCriteria.Add(new Criterion(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.JaltetroDocId, 0, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);
					activeCriteria.Add(new Criterion(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.JaltetroDocId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);
				}
				// active
				else
				{
					// False selects converted documents, whose JaltetroDocId is both non-zero and
					// non-null.
					activeCriteria.Add(new Criterion(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.JaltetroDocId, 0, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
					activeCriteria.Add(new Criterion(IndexedJaltetroEntity.ExternalJaltetroDoc, IndexedExternalJaltetroDocAttributes.JaltetroDocId, null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
				}

				documentPresetCriteria.Add(activeCriteria, Criteria.LogicalOperartors.And);
			}

			return documentPresetCriteria;
		}

		public static Status DeleteExternalJaltetroDoc(ExternalJaltetroDoc externalJaltetroDoc)
		{
			var context = externalJaltetroDoc.Context;

			// Get physical file path
			string physicalFilePath = GetExternalJaltetroDocPhysicalFilePath(externalJaltetroDoc);

			return context.Storage.Transaction(
				() =>
				{
					var status = externalJaltetroDoc.Delete();
					if (status == Status.Success)
					{
						// Delete physical
						if (File.Exists(physicalFilePath))
							File.Delete(physicalFilePath);
					}

					return status;
				}, true, true);
		}
		public static JaltetroDoc CreateJaltetroDocFromExternalJaltetroDoc(ExternalJaltetroDoc externalJaltetroDoc, Dictionary<int, Matter> matterDict)
		{
			Context context = externalJaltetroDoc.Context;

			var newJaltetroDoc = new JaltetroDoc(context);
            // Owner fields are set only when the matter resolves to a live one; otherwise ObjectId
            // and ObjectClassId keep their defaults.
            GetExternalJaltetroDocMatter(externalJaltetroDoc, matterDict, (matter) =>
            {
				newJaltetroDoc.ObjectId = matter.Id;
				newJaltetroDoc.ObjectClassId = matter.ClassId;
            });

			newJaltetroDoc.Name = externalJaltetroDoc.FileName;
			// Relaxes the rule on required classifications for the new document.
			newJaltetroDoc.Classifications.DisableObligatoryRule = true;

			return newJaltetroDoc;
		}
		public static string GetExternalJaltetroDocPhysicalFilePath(ExternalJaltetroDoc externalJaltetroDoc)
		{
			if (externalJaltetroDoc != null)
			{
				var physicalFilePath =
					Path.Combine
					(
						JCPathHelper.GetJcDocumentPathFromContext(externalJaltetroDoc.Context),
						c_ExternalJaltetroFolder,
						FileHelper.ReplaceInvalidFileNameCharacters(externalJaltetroDoc.EntrySource, "_"),
						FileHelper.ReplaceInvalidFileNameCharacters(externalJaltetroDoc.ExternalId, "_")
					);

				return physicalFilePath;
			}

			return string.Empty;
		}

		public static Status SynchronizeExternalJaltetroDoc(Context context, ExternalJaltetroDoc doc, Stream fileData, Dictionary<int, Matter> matterDictionary)
		{
			/// Control existing document
			/// If there is a document, replace it (delete the last)
			IndexedExternalJaltetroDoc existingDoc = GetExistingExternalJaltetroDoc(context,doc.ExternalId, doc.EntrySource);
			if (existingDoc != null)
			{
				// Taking the existing ID and clearing IsNew makes the following Save an update of
				// that row.
				doc.Id = existingDoc.Id;
				doc.IsNew = false;
				doc.JaltetroDocId = existingDoc.JaltetroDocId;
				doc.JaltetroDocId = null;
			}

            // OfficeId is copied from the matter only when the matter resolves; otherwise it keeps
            // its current value.
            GetExternalJaltetroDocMatter(doc, matterDictionary, (matter) =>
            {
                doc.OfficeId = matter.InfoBureauId;
            });

            return context.Storage.Transaction(() =>
			{
				// The file is written only after the record saves, and only when data is supplied.
				// A record-only sync leaves any stored file in place.
				Status status = doc.Save();
				if (status == Status.Success &&
					fileData != null)
				{
					string physicalFilePath = GetExternalJaltetroDocPhysicalFilePath(doc);
					// The source-specific folder may not exist yet on first use, so it is created
					// before copying.
					Directory.CreateDirectory(Path.GetDirectoryName(physicalFilePath));
					fileData.CopyToFile(physicalFilePath);
				}

				return status;
			}, true, true);
		}

		/// <summary>
		/// Resolves the document's matter through a cache keyed by matter ID and calls
		/// onValidMatter only for a live one. Null or zero IDs do nothing. A null dictionary is
		/// replaced by a local one, so nothing is cached for the caller.
		/// </summary>
		public static void GetExternalJaltetroDocMatter(ExternalJaltetroDoc externalJaltetroDoc, Dictionary<int, Matter> matterDictionary, Action<Matter> onValidMatter)
		{
			if (externalJaltetroDoc != null)
			{
				if (externalJaltetroDoc.MatterId != null)
				{
					if (externalJaltetroDoc.MatterId.Value != 0)
					{
						matterDictionary = matterDictionary ?? new Dictionary<int, Matter>();

						// A cached null does not stop a retry. For example, if ID 42 is cached as
						// null, TryGetValue succeeds but the null check fails, so the matter is
						// loaded again.
						if (matterDictionary.TryGetValue(externalJaltetroDoc.MatterId.Value, out Matter matter) && matter != null)
						{
                            onValidMatter?.Invoke(matter);
						}
						else
						{
							matter = Singleton<MatterCreator>.Instance.Create(externalJaltetroDoc.MatterId.Value, externalJaltetroDoc.Context);
							// A matter must be alive at the current time to count as valid; a dead
							// one is cached as null and the callback is not called.
							if (matter != null && matter.IsAlive(DateTime.Now))
							{
                                onValidMatter?.Invoke(matter);

								matterDictionary[externalJaltetroDoc.MatterId.Value] = matter;
							}
							else
							{
								matterDictionary[externalJaltetroDoc.MatterId.Value] = null;
							}
						}
					}
				}
			}
        }

        /// <summary>
        /// Works like the matter lookup, but a loaded folder is accepted without any liveness
        /// check.
        /// </summary>
        public static void GetExternalJaltetroDocFolder(ExternalJaltetroDoc externalJaltetroDoc, Dictionary<int, JaltetroFolder> folderDictionary, Action<JaltetroFolder> onValidFolder)
        {
            if (externalJaltetroDoc != null)
            {
                if (externalJaltetroDoc.FolderId != null)
                {
                    if (externalJaltetroDoc.FolderId.Value != 0)
                    {
                        folderDictionary = folderDictionary ?? new Dictionary<int, JaltetroFolder>();

                        if (folderDictionary.TryGetValue(externalJaltetroDoc.FolderId.Value, out JaltetroFolder folder) && folder != null)
                        {
                            onValidFolder?.Invoke(folder);
                        }
                        else
                        {
                            folder = Singleton<JaltetroFolderCreator>.Instance.Create(externalJaltetroDoc.FolderId.Value, externalJaltetroDoc.Context);
                            if (folder != null)
                            {
                                onValidFolder?.Invoke(folder);

                                folderDictionary[externalJaltetroDoc.FolderId.Value] = folder;
                            }
                            else
                            {
                                folderDictionary[externalJaltetroDoc.FolderId.Value] = null;
                            }
                        }
                    }
                }
            }
        }

		#endregion

		#region Desktop generation

		/// <summary>
		/// Calls the desktop import only when the matter ID is set and resolves to a live matter.
		/// Every exception from the lookup or the import is caught and discarded, so the caller
		/// gets no result.
		/// </summary>
		public static void TryImportJaltetroDocDesktop(ExternalJaltetroDoc externalJaltetroDoc, Dictionary<int, Matter> matterDictionary, Dictionary<int, JaltetroFolder> folderDictionary)
		{
			try
			{
				if (externalJaltetroDoc != null)
				{
					if (externalJaltetroDoc.MatterId != null)
					{
						if (externalJaltetroDoc.MatterId.Value != 0)
						{
                            GetExternalJaltetroDocMatter(externalJaltetroDoc, matterDictionary, (matter) =>
                            {
                                DoImportJaltetroDocDesktop(externalJaltetroDoc, matterDictionary, folderDictionary);
                            });
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Converts an external document into a physical document placed under its matter's folder.
		/// Preconditions are a live matter, no earlier conversion, and a stored source file; each
		/// failed one throws inside the transaction.
		/// </summary>
		public static void DoImportJaltetroDocDesktop(ExternalJaltetroDoc externalJaltetroDoc, Dictionary<int, Matter> matterDictionary, Dictionary<int, JaltetroFolder> folderDictionary)
		{
			Context context = externalJaltetroDoc.Context;

			// Check collections
			matterDictionary = matterDictionary ?? new Dictionary<int, Matter>();
			folderDictionary = folderDictionary ?? new Dictionary<int, JaltetroFolder>();

			context.Storage.Transaction(() =>
			{
				if (externalJaltetroDoc.JaltetroDocId != null)
				{
					if (externalJaltetroDoc.JaltetroDocId.Value != 0)
						throw new Exception(CoreStrings.ErrExternalJaltetroDocConvertionAlreadyGenerated);
				}

				var newJaltetroDoc = CreateJaltetroDocFromExternalJaltetroDoc(externalJaltetroDoc, matterDictionary);
				// Marks the new document as PHYSICAL.
				newJaltetroDoc.VirtualType = "PHYSICAL";

                Matter jaltetroDocMatter = null;
                // The matter is resolved again here because the conversion cannot proceed without
                // it, even though the new document's owner fields were already set from the same
                // lookup.
                GetExternalJaltetroDocMatter(externalJaltetroDoc, matterDictionary, (matter) =>
                {
                    jaltetroDocMatter = matter;
                });
                if (jaltetroDocMatter == null)
                    throw new Exception(CoreStrings.ErrExternalJaltetroDocConvertionNoMatter);

                // Save new JaltetroDoc
                Status status = newJaltetroDoc.Save();
				if (status != Status.Success)
					throw new Exception(CoreStringsHelper.GetStatusString(status));

				// Update external doc
				externalJaltetroDoc.JaltetroDocId = newJaltetroDoc.Id;
                externalJaltetroDoc.MatterId = jaltetroDocMatter.Id;
				status = externalJaltetroDoc.Save();
				if (status != Status.Success)
					return status;

				// External document file
				var externalDocPhysicalFilePath = GetExternalJaltetroDocPhysicalFilePath(externalJaltetroDoc);
				if (!File.Exists(externalDocPhysicalFilePath))
					throw new Exception(CoreStrings.ErrorStatusNotFound + ": " + externalDocPhysicalFilePath);

				// Destination file
				var physicalPathBuilder = new JCJaltetroPathBuilder(context);
				// The destination is the matter's business object folder, plus the document
				// folder's path when one resolves, plus the file name.
				var businessObjectPath = physicalPathBuilder.GetBusinessObjectPath(newJaltetroDoc.ObjectId, newJaltetroDoc.ObjectClassId);

				string folderPath = string.Empty;

                GetExternalJaltetroDocFolder(externalJaltetroDoc, folderDictionary, (folder) =>
                {
                    folderPath = folder.PathValue;
                });

                var tempPath = !string.IsNullOrEmpty(folderPath) ? Path.Combine(folderPath, externalJaltetroDoc.FileName) : externalJaltetroDoc.FileName;
				var destinationFilePath = Path.Combine(businessObjectPath, tempPath);
				// Rejects file or folder names that resolve outside the business object folder,
				// for example a name containing "..\".
				if (!IsPathInsideFolder(destinationFilePath, businessObjectPath))
					throw new InvalidOperationException("Invalid document path: " + tempPath);

				var physicalFilePath = Path.GetDirectoryName(destinationFilePath);
				if (!Directory.Exists(physicalFilePath))
					Directory.CreateDirectory(physicalFilePath);

				// The copy overwrites an existing file of the same name, and the source is deleted
				// only after the copy.
				File.Copy(externalDocPhysicalFilePath, destinationFilePath, true);
				File.Delete(externalDocPhysicalFilePath);

				// PhysicalKey stores the path relative to the business object folder, not the full
				// path, and a second save persists it.
				newJaltetroDoc.PhysicalKey = tempPath;
				return newJaltetroDoc.Save();

			}, false, true);
		}

		/// <summary>
		/// Compares full paths without regard to case. The separator appended to the base keeps
		/// "C:\docs\a" from matching "C:\docs\ab\f.pdf"; a path such as "C:\docs\a\..\b\f.pdf"
		/// normalizes to "C:\docs\b\f.pdf" and fails.
		/// </summary>
		private static bool IsPathInsideFolder(string path, string baseFolder)
		{
			var fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			var fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
		}

		#endregion
		/// <summary>
		/// Try to generate document from business type
		/// </summary>
		/// <param name="externalJaltetroDoc"></param>
		public static void TryImportJaltetroDocWeb(ExternalJaltetroDoc externalJaltetroDoc, Dictionary<int, Matter> matterDictionary, Dictionary<int, JaltetroFolder> folderDictionary)
		{
			// As with the desktop variant, the import runs only for a resolvable live matter, and
			// every exception is discarded.
			try
			{
				if (externalJaltetroDoc != null)
				{
					if (externalJaltetroDoc.MatterId != null)
					{
						if (externalJaltetroDoc.MatterId.Value != 0)
						{
							// First test matter
                            GetExternalJaltetroDocMatter(externalJaltetroDoc, matterDictionary, (matter) =>
                            {
                                DoImportJaltetroDocWeb(externalJaltetroDoc, matterDictionary, folderDictionary);
                            });
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Converts an external document into a regular document through
		/// BTJaltetro.CreateJALTETRODoc, streaming the stored file in. It checks the same
		/// preconditions as the desktop import.
		/// </summary>
		public static void DoImportJaltetroDocWeb(ExternalJaltetroDoc externalJaltetroDoc, Dictionary<int, Matter> matterDictionary, Dictionary<int, JaltetroFolder> folderDictionary)
		{
			Context context = externalJaltetroDoc.Context;

			// Check collections
			matterDictionary = matterDictionary ?? new Dictionary<int, Matter>();
			folderDictionary = folderDictionary ?? new Dictionary<int, JaltetroFolder>();

			context.Storage.Transaction(() =>
			{
				Status status = Status.Success;

				if (externalJaltetroDoc.JaltetroDocId != null)
				{
					if (externalJaltetroDoc.JaltetroDocId.Value != 0)
						throw new Exception(CoreStrings.ErrExternalJaltetroDocConvertionAlreadyGenerated);
				}

				string folderPath = string.Empty;
				
                // Folder path stays empty when the document has no resolvable folder, and that
                // empty path is passed on to the document creation.
                GetExternalJaltetroDocFolder(externalJaltetroDoc, folderDictionary, (folder) =>
                {
                    folderPath = folder.PathValue;
                });

                Matter jaltetroDocMatter = null;
                GetExternalJaltetroDocMatter(externalJaltetroDoc, matterDictionary, (matter) =>
                {
                    jaltetroDocMatter = matter;
                });
                if (jaltetroDocMatter == null)
                    throw new Exception(CoreStrings.ErrExternalJaltetroDocConvertionNoMatter);

                // External document file
                var externalDocPhysicalFilePath = GetExternalJaltetroDocPhysicalFilePath(externalJaltetroDoc);
				if (!File.Exists(externalDocPhysicalFilePath))
					throw new Exception(CoreStrings.ErrorStatusNotFound + ": " + externalDocPhysicalFilePath);

                JaltetroDoc jaltetroDoc = null;
                // The stream is closed by the using block before the source file is deleted
                // further down, so the file is not still open when deletion is attempted.
                using (var fileStream = new System.IO.FileStream(externalDocPhysicalFilePath, System.IO.FileMode.Open))
                {
					// Creation uses the Rename saving method and the "WEB" marker.
					status = BTJaltetro.CreateJALTETRODoc(out jaltetroDoc, jaltetroDocMatter, externalJaltetroDoc.FileName, fileStream, folderPath, JaltetroDocSavingMethod.Rename, "WEB");
				}

                if (status == Status.Success)
				{
					// Update doc
					externalJaltetroDoc.JaltetroDocId = jaltetroDoc.Id;
                    externalJaltetroDoc.MatterId = jaltetroDocMatter.Id;
                    // The external record takes the name the created document carries, which can
                    // differ from the source file name.
                    externalJaltetroDoc.FileName = jaltetroDoc.Name;

                    // A failed update is returned as the transaction status, and the source
                    // file is then kept.
                    status = externalJaltetroDoc.Save();

					// Delete physical file
					if (status == Status.Success && File.Exists(externalDocPhysicalFilePath))
						File.Delete(externalDocPhysicalFilePath);
				}

				return status;

			}, false, true);
		}
    }
}
