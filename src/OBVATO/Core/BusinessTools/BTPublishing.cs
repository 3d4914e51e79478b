using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Delegation;
using OBVATO.Core.Delegation.UpdaterEntityTables;
using OBVATO.Core.Filter;
using OBVATO.Core.Forms.Utils;
using OBVATO.Core.Managers;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using OBVATO.Utilities.Services;
using Npgsql;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace OBVATO.Core.BusinessTools
{
    public class BTPublishing
    {
        /// <summary>
        /// Retrieves the minute book file definition (FileDefinitonData).
        /// If no explicit MinuteBook FileDefinition is found, returns the default minute book data.
        /// </summary>
        public static FileDefinitonData GetMinuteBookFileDefinition(Context context)
        {
            var fileDefinitions = new FileDefinitionCollection(context);
            fileDefinitions.Load();

            // Only the first stored definition of the MinuteBook type is used.
            var item = fileDefinitions.FirstOrDefault(x => x.FileType == PublishedFileType.MinuteBook);

            FileDefinitonData minuteBookData = null;
            if (item != null)
            {
                minuteBookData = JsonConvert.DeserializeObject<FileDefinitonData>(item.Content);
            }

            // This covers both a missing definition and content that deserializes to null; in
            // either case the default ordering is used, so the result is never null from this
            // path.
            if (minuteBookData == null)
            {
                minuteBookData = FileDefinitonData.GetDefaultMinuteBookOrderingData(context);
            }

            return minuteBookData;
        }

        /// <summary>
        /// Returns the minute book sections to display based on the definition.
        /// Sections come from the minute book section classification, falling back to the document (JaltetroDoc) classification selected in the definition.
        /// </summary>
        public static List<ClassificationItem> GetMinuteBookSections(Context context, FileDefinitonData definition = null)
        {
            if (definition == null)
            {
                definition = GetMinuteBookFileDefinition(context);
            }

            var items = new List<ClassificationItem>();

            // Default classification definition for minute book sections.
            ClassificationDef cdMinuteBook = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MinuteBookSection);

            // Fallback to document classification definition (JaltetroDoc) if necessary.
            var cd = BTClassification.GetClassificationDef(context, new Type[] { typeof(JaltetroDoc) })
                .FirstOrDefault(x => x.Id == definition.SelectedClassificationDefId);

            // Sections follow the links' Rank. A link matching neither classification is silently
            // dropped, and a minute-book item wins if the same id exists in both.
            foreach (var classificationItemLink in definition.ClassificationItemLinks.OrderBy(x => x.Rank))
            {
                var classificationItem = cdMinuteBook.Items.FirstOrDefault(x => x.Id == classificationItemLink.ClassificationItemId);
                if (classificationItem != null)
                {
                    items.Add(classificationItem);
                }
                else
                {
                    // Fallback to classification definition from definition.
                    if (cd == null)
                        continue;

                    classificationItem = cd.Items.FirstOrDefault(x => x.Id == classificationItemLink.ClassificationItemId);
                    if (classificationItem != null)
                    {
                        items.Add(classificationItem);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Retrieves the ordered list of briefcase section indexes (ClassificationItem.Id) based on the definition.
        /// </summary>
        public static List<int> GetBriefCaseSections(FileDefinitonData definition, Context context)
        {

            var sections = new List<int>();
            var sectionIds = definition?.ClassificationItemLinks?.Select(x => x.ClassificationItemId).ToList();

            // With no definition the result is empty. When the selected classification definition
            // cannot be found, the loop below skips every link and the result is also empty.
            if (definition == null)
                return sections;

            // Get the classification definition for briefcases based on JaltetroDoc type.
            ClassificationDef cdBriefCase = BTClassification.GetClassificationDef(context, new Type[] { typeof(JaltetroDoc) })
                                            .FirstOrDefault(x => x.Id == definition.SelectedClassificationDefId);

            // The order follows the links' Rank, not the order in which the classification items
            // are stored.
            foreach (var classificationItemLink in definition.ClassificationItemLinks.OrderBy(x => x.Rank))
            {
                if (cdBriefCase == null)
                    continue;

                var exists = sectionIds?.FirstOrDefault(x => x == classificationItemLink.ClassificationItemId);

                if (exists != null)
                {
                    sections.Add(classificationItemLink.ClassificationItemId);
                }
            }

            return sections;
        }

        /// <summary>
        /// Loads content items for a specific briefcase section based on a matter.
        /// </summary>
        /// <param name="publishObj">The matter (publish object) to load content for.</param>
        /// <param name="definition">The file definition.</param>
        /// <param name="pdfonly">If true, filters documents with the ".pdf" extension.</param>
        public static List<PublishingContent> LoadBriefCaseSection(Matter publishObj, FileDefinitonData definition, bool pdfonly = true)
        {
            List<PublishingContent> content = new List<PublishingContent>();
            if (definition == null)
                return content;

            var context = publishObj.Context;
            JaltetroDoc emptyDoc = new JaltetroDoc(context) { Name = CoreStrings.EmptyDocSection };
            string phisicalPath = new JCJaltetroPathBuilder(context).GetBusinessObjectPath(publishObj);

            // The selected classification definition is created through the singleton before
            // sections are resolved against it.
            Singleton<ClassificationDefCreator>.Instance.Create(definition.SelectedClassificationDefId, context);

            var sections = GetBriefCaseSections(definition, publishObj.Context);
            foreach (var sectionItemId in sections)
            {
                // Only documents whose VirtualType is "WEB" are candidates for a section.
                var citeria = new Criteria();
                citeria.Add(
                    new Criterion(
                        JaltetroEntity.JaltetroDoc,
                        JaltetroDocAttributes.VirtualType,
                        "WEB",
                        Criterion.Operators.Equal)
                );

                JaltetroDocCollection docs = BTJaltetro.GetDocsFromClassificationItem(publishObj, sectionItemId, citeria);
                var newDocs = new List<JaltetroDoc>();
                // With pdfonly set, the file-name extension decides what counts: "a.PDF" is kept
                // and "a.docx" is dropped. The comparison ignores case.
                foreach (var jaltetroDoc in docs.Where(x => !pdfonly || x.Name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)))
                {
                    newDocs.Add(jaltetroDoc);
                    // A missing UserDefinedDate is filled on the in-memory document so that
                    // sorting has a date. The file's creation time on disk is preferred; otherwise
                    // the modification date is used, then the creation date.
                    if (jaltetroDoc.UserDefinedDate == null)
                    {
                        string path = Path.Combine(phisicalPath, jaltetroDoc.PhysicalKey);
                        if (File.Exists(path))
                        {
                            jaltetroDoc.UserDefinedDate = (new FileInfo(path)).CreationTime;
                        }
                        else
                        {
                            jaltetroDoc.UserDefinedDate = jaltetroDoc.FileModification ?? jaltetroDoc.FileCreation;
                        }
                    }
                }
                if (newDocs.Any())
                {
                    // Documents that still have no date sort as DateTime.MinValue, so they come
                    // first in their section.
                    foreach (var doc in newDocs.OrderBy(x => x.UserDefinedDate.GetValueOrDefault(DateTime.MinValue)))
                    {
                        content.Add(new PublishingContent(doc, Singleton<ClassificationItemCreator>.Instance.Create(sectionItemId, context))
                        {
                            ContentType = PublishingContent.PublishingContentType.PdfDocument
                        });
                    }
                }
                else
                {
                    // An empty section still produces one NoDocument entry, so the section stays
                    // visible in the output.
                    content.Add(new PublishingContent(emptyDoc, Singleton<ClassificationItemCreator>.Instance.Create(sectionItemId, context))
                    {
                        ContentType = PublishingContent.PublishingContentType.NoDocument
                    });
                }

            }

            return content;
        }

        /// <summary>
        /// Loads minute book content as a list of PublishingContent items.
        /// </summary>
        public static List<PublishingContent> LoadMinuteBookContent(Matter publishObj, FileDefinitonData definition = null, bool pdfonly = true)
        {
            var content = new List<PublishingContent>();

            if (definition == null)
            {
                definition = GetMinuteBookFileDefinition(publishObj.Context);
            }

            var context = publishObj.Context;
            JaltetroDoc autoDoc = new JaltetroDoc(context) { Name = CoreStrings.AutoGeneratedSection };
            JaltetroDoc emptyDoc = new JaltetroDoc(context) { Name = CoreStrings.EmptyDocSection };
            string phisicalPath = new JCJaltetroPathBuilder(context).GetBusinessObjectPath(publishObj);

            ClassificationDef cdMinuteBook = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MinuteBookSection);

            foreach (var section in GetMinuteBookSections(publishObj.Context, definition))
            {
                // Add a section header for minute book sections.
                if (section.ClassificationDefId == cdMinuteBook.Id)
                {
                    content.Add(
                        new PublishingContent(autoDoc, section)
                        {
                            ContentType = PublishingContent.PublishingContentType.AutoGenerated
                        });
                    continue;
                }

                // For non-minute-book sections, retrieve matching documents.
                var criteria = new Criteria();
                // Only documents whose VirtualType is "WEB" are candidates.
                criteria.Add(
                    new Criterion(
                        JaltetroEntity.JaltetroDoc,
                        JaltetroDocAttributes.VirtualType,
                        "WEB",
                        Criterion.Operators.Equal)
                );

                JaltetroDocCollection docs = BTJaltetro.GetDocsFromClassificationItem(publishObj, section.Id, criteria);
                var newDocs = new List<JaltetroDoc>();
                foreach (JaltetroDoc jaltetroDoc in docs.Where(x => !pdfonly || x.Name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)))
                {
                    newDocs.Add(jaltetroDoc);

                    // A missing UserDefinedDate is filled in memory, preferring the file's
                    // creation time on disk, then the modification date, then the creation date.
                    if (jaltetroDoc.UserDefinedDate == null)
                    {
                        string path = Path.Combine(phisicalPath, jaltetroDoc.PhysicalKey);
                        if (File.Exists(path))
                        {
                            jaltetroDoc.UserDefinedDate = (new FileInfo(path)).CreationTime;
                        }
                        else
                        {
                            jaltetroDoc.UserDefinedDate = jaltetroDoc.FileModification ?? jaltetroDoc.FileCreation;
                        }
                    }
                }

                if (newDocs.Any())
                {
                    // Undated documents sort as DateTime.MinValue and come first.
                    foreach (var doc in newDocs.OrderBy(x => x.UserDefinedDate.GetValueOrDefault(DateTime.MinValue)))
                    {
                        content.Add(
                            new PublishingContent(doc, section)
                            {
                                ContentType = PublishingContent.PublishingContentType.PdfDocument
                            });
                    }
                }
                else
                {
                    // An empty section keeps one NoDocument placeholder so that it still appears.
                    content.Add(
                        new PublishingContent(emptyDoc, section)
                        {
                            ContentType = PublishingContent.PublishingContentType.NoDocument
                        });
                }
            }
            return content;
        }

        /// <summary>
        /// Retrieves a page of PublishedFileReport records based on the provided criteria and sort order.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="sortDescriptor">Sort specification (optional).</param>
        /// <param name="searchWords">Search keywords (optional).</param>
        /// <param name="filters">Filter criteria (optional).</param>
        /// <param name="additionalCriteria">Additional criteria (optional).</param>
        /// <param name="attributes">Attributes to select (optional).</param>
        /// <param name="limit">Maximum number of records (0 means no limit).</param>
        /// <param name="offset">Number of records to skip (for pagination).</param>
        /// <returns>The loaded PublishedFileReport, or null if loading failed.</returns>
        public static PublishedFileReport GetPublishedFileReport(
            Context context,
            SortDescriptor sortDescriptor = null,
            string[] searchWords = null,
            FilterCollection filters = null,
            ICriteria additionalCriteria = null,
            Enum[] attributes = null,
            int limit = 0,
            int offset = 0)
        {
            var publishedFileReport = new PublishedFileReport(context);
            ICriteria criteria = BuildPublishedFileReportCriteria(context, searchWords, filters, additionalCriteria);
            publishedFileReport.SortDescriptor = sortDescriptor;
            Status status = Status.Success;

            // When explicit attributes are given, Query selects only those columns; otherwise Load
            // fills whole records. A limit of 0 loads every row.
            if (attributes != null)
            {
                status = publishedFileReport.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = publishedFileReport.Load(criteria, offset, limit);
            }

            // Any non-success status makes the method return null, so callers must check for null
            // rather than for an empty report.
            if (status != Status.Success)
                publishedFileReport = null;

            return publishedFileReport;
        }

        /// <summary>
        /// Get all id of published file report 
        /// </summary>
        public static List<int> GetPublishedFileReportIds(
            Context context,
            Enum entity,
            Enum idAttribute,
            string alias = null,
            SortDescriptor sortDescriptor = null,
            string[] searchWords = null,
            FilterCollection filters = null,
            ICriteria additionalCriteria = null)
        {
            var reportCollection = new PublishedFileReport(context);
            var criteria = BuildPublishedFileReportCriteria(context, searchWords, filters, additionalCriteria);
            reportCollection.SortDescriptor = sortDescriptor;

            return reportCollection.GetIds(entity, idAttribute, alias, criteria);
        }

        /// <summary>
        /// Gets the total number of PublishedFileReport records matching the provided criteria.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="searchWords">Search keywords (optional).</param>
        /// <param name="filters">Filter criteria (optional).</param>
        /// <param name="additionalCritria">Additional criteria (optional).</param>
        /// <returns>Total record count.</returns>
        public static long GetPublishedFileReportCount(
            Context context,
            string[] searchWords = null,
            FilterCollection filters = null,
            ICriteria additionalCritria = null)
        {
            var publishedFileReport = new PublishedFileReport(context);
            var criteria = BuildPublishedFileReportCriteria(context, searchWords, filters, additionalCritria);

            return publishedFileReport.QueryCount(criteria);
        }

        /// <summary>
        /// Combines search words, filters, and additional criteria to build a complete ICriteria.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="searchWords">Search keywords (optional).</param>
        /// <param name="filters">Filter criteria (optional).</param>
        /// <param name="additionalCritria">Additional criteria (optional).</param>
        /// <returns>A combined ICriteria instance (may be null).</returns>
        public static Criteria BuildPublishedFileReportCriteria(
            Context context,
            string[] searchWords,
            FilterCollection filters,
            ICriteria additionalCritria)
        {
            Criteria criteria = new Criteria();

            // Handle search words.
            if (searchWords != null && searchWords.Any(x => !string.IsNullOrWhiteSpace(x)))
            {
                Criteria j = new Criteria();

                // Blank words are skipped. For the words "acme 2021", either word matching any one
                // of the columns below selects the row.
                foreach (var w in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    j.Add(new Criterion(
                        IndexedDataEntity.Matter,
                        IndexedMatterAttributes.Number,
                        w,
                        Criterion.Operators.Like),
                    Criteria.LogicalOperartors.Or);

                    j.Add(new Criterion(
                        PublishingEntity.PublishedFile,
                        TrackingAttributes.ModifiedBy,
                        w,
                        Criterion.Operators.Like),
                    Criteria.LogicalOperartors.Or);

                    j.Add(new Criterion(
                        PublishingEntity.FileDefinition,
                        FileDefinitionAttributes.Name,
                        w,
                        Criterion.Operators.Like),
                    Criteria.LogicalOperartors.Or);

                    j.Add(new Criterion(
                       PublishingEntity.PublishedFile,
                       PublishedFileAttributes.Name,
                       w,
                       Criterion.Operators.Like),
                   Criteria.LogicalOperartors.Or);
                }

                // Adding a subquery to find matching actors.
                j.Add(
                    new Criterion(
                        null,
                        null,
                        GetPublishedToSearchStringLitteral(searchWords, context),
                        Criterion.Operators.Literal
                        ), Criteria.LogicalOperartors.Or);

                criteria.Add(j, Criteria.LogicalOperartors.And);
            }

            // Add filter criteria if provided.
            if (filters != null)
            {
                criteria.Add(
                    filters.ToCriteria(),
                    Criteria.LogicalOperartors.And);
            }

            // Add any additional criteria if provided.
            if (additionalCritria != null)
            {
                criteria.Add(
                    additionalCritria,
                    Criteria.LogicalOperartors.And);
            }

            // Null is returned instead of an empty Criteria so that callers load or count with no
            // restriction at all.
            return criteria.IsEmpty ? null : criteria;
        }

        /// <summary>
        /// Synchronizes filter options for published file reports based on filter selections.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="filters">The filter collection.</param>
        /// <param name="searchWords">Search keywords (optional).</param>
        /// <param name="additionalCriteria">Additional criteria (optional).</param>
        /// <param name="syncWithSearchWordsOnly">If true, uses only search words to form sync criteria.</param>
        public static void SyncFilters(
            Context context,
            FilterCollection filters,
            string[] searchWords = null,
            ICriteria additionalCriteria = null,
            bool syncWithSearchWordsOnly = true)
        {
            // Options are only synced when the user could have access to published files, checked
            // at level 1.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(PublishedFile), 1, context))
            {
                var dataAccess = new DAPublishedFileReport(context.Storage);
                // When syncWithSearchWordsOnly is true, the filters' own selections are left out
                // of the criteria, so the available filter options are not narrowed by the choices
                // already made.
                ICriteria syncCriteria = BuildPublishedFileReportCriteria(context, searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
                BTFilter.SyncFilters(dataAccess, syncCriteria, filters, context);
            }
        }

        /// <summary>
        /// Builds a subquery literal to filter PublishedFile records by the given actor ID. 
        /// This subquery checks that the PublishedFile's id appears in a subquery where FilePermission records 
        /// joined to PublishedLogin (where ObjectId equals the given actorId and ObjectClassId is either 
        /// MoralActor or PhysicalActor) are not deleted.
        /// </summary>
        /// <param name="actorId">The actor ID to filter by.</param>
        /// <param name="context">The context.</param>
        /// <returns>A Litteral representing the subquery.</returns>
        public static Litteral GetForActorIdSubQuery(int actorId, Context context)
        {
            // Retrieve the attribute mappings for the entities from the storage service.
            var storage = context.Storage;
            var publishedFileAttributesMapper = storage.GetAttributesMapping(PublishingEntity.PublishedFile);
            var filePermissionsAttributesMapper = storage.GetAttributesMapping(PublishingEntity.FilePermission);
            var publishedLoginAttributesMapper = storage.GetAttributesMapping(PublishingEntity.PublishedLogin);

            // Get the actual table names.
            string publishedFileTable = storage.TableName(PublishingEntity.PublishedFile);
            string filePermissionTable = storage.TableName(PublishingEntity.FilePermission);
            string publishedLoginTable = storage.TableName(PublishingEntity.PublishedLogin);

            // Define the valid ObjectClassId values (as ints) for MoralActor and PhysicalActor.
            int[] actorClassIds = new int[]
            {
                ClassIds.Get(typeof(MoralActor)),
                ClassIds.Get(typeof(PhysicalActor))
            };

            // Build the subquery using the storage's QueryBuilder.
            QueryBuilder queryBuilder = storage.CreateQueryBuilder();
            // This is correlated to the outer published-file table, so it only works inside a
            // query over published files.
            queryBuilder += $"({publishedFileTable}.{publishedFileAttributesMapper.Get(StandardAttributes.Id)} IN ";
            queryBuilder += $"(SELECT {filePermissionTable}.{filePermissionsAttributesMapper.Get(FilePermissionAttributes.PublishedFileId)}";
            queryBuilder += $" FROM {filePermissionTable}";
            // The WHERE clause below tests columns of the login table, so rows with no matching
            // login are filtered out and this LEFT JOIN behaves like an inner join.
            queryBuilder += $" LEFT JOIN {publishedLoginTable} ON {publishedLoginTable}.{publishedLoginAttributesMapper.Get(StandardAttributes.Id)} = {filePermissionsAttributesMapper.Get(FilePermissionAttributes.PublishedLoginId)}";
            queryBuilder += $" WHERE {filePermissionTable}.{filePermissionsAttributesMapper.Get(TrackingAttributes.Deleted)} = false AND ";
            // Only logins that point to a moral or physical actor count. The actor id is passed as
            // a parameter, while the class ids are integers joined directly into the text.
            queryBuilder += $"{publishedLoginTable}.{publishedLoginAttributesMapper.Get(PublishedLoginAttributes.ObjectId)} = {queryBuilder.FormatParam(actorId)} AND {publishedLoginTable}.{publishedLoginAttributesMapper.Get(PublishedLoginAttributes.ObjectClassId)} IN ({string.Join(",", actorClassIds)})";
            queryBuilder += $"))";

            // A trailing semicolon from the builder is stripped because the text is embedded
            // inside a larger WHERE clause as a Litteral.
            return new Litteral(queryBuilder.CommandText.TrimEnd(';'));
        }

        public static Litteral GetActorIdsPublishedToSubQuery(int publishFileId, Context context)
        {
            var storage = context.Storage;
            var publishedFileAttributesMapper = storage.GetAttributesMapping(PublishingEntity.PublishedFile);
            var filePermissionsAttributesMapper = storage.GetAttributesMapping(PublishingEntity.FilePermission);
            var publishedLoginAttributesMapper = storage.GetAttributesMapping(PublishingEntity.PublishedLogin);
            var indexedActorAttributesMapper = storage.GetAttributesMapping(IndexedDataEntity.Actor);

            string publishedFileTable = storage.TableName(PublishingEntity.PublishedFile);
            string filePermissionTable = storage.TableName(PublishingEntity.FilePermission);
            string publishLoginTable = storage.TableName(PublishingEntity.PublishedLogin);
            string indexedActorTable = storage.TableName(IndexedDataEntity.Actor);

            // Define the valid ObjectClassId values (as ints) for MoralActor and PhysicalActor.
            int[] actorClassIds = new int[]
            {
                ClassIds.Get(typeof(MoralActor)),
                ClassIds.Get(typeof(PhysicalActor))
            };

            QueryBuilder queryBuilder = storage.CreateQueryBuilder();
            // This filters the outer query's actor table: it keeps only the actors holding a live,
            // undeleted permission on the given published file.
            queryBuilder += $"({indexedActorTable}.{indexedActorAttributesMapper.Get(StandardAttributes.Id)} IN ";
            queryBuilder += $"(SELECT {publishLoginTable}.{publishedLoginAttributesMapper.Get(PublishedLoginAttributes.ObjectId)}";
            queryBuilder += $" FROM {filePermissionTable}";
            queryBuilder += $" LEFT JOIN {publishedFileTable} ON {filePermissionsAttributesMapper.Get(FilePermissionAttributes.PublishedFileId)} = {publishedFileTable}.{publishedFileAttributesMapper.Get(StandardAttributes.Id)}";
            queryBuilder += $" LEFT JOIN {publishLoginTable} ON {filePermissionsAttributesMapper.Get(FilePermissionAttributes.PublishedLoginId)} = {publishLoginTable}.{publishedLoginAttributesMapper.Get(StandardAttributes.Id)}";
            queryBuilder += $" WHERE {filePermissionTable}.deleted = false AND {filePermissionsAttributesMapper.Get(FilePermissionAttributes.PublishedFileId)} = {queryBuilder.FormatParam(publishFileId)} AND {publishLoginTable}.{publishedLoginAttributesMapper.Get(PublishedLoginAttributes.ObjectClassId)} IN ({string.Join(",", actorClassIds)})";
            queryBuilder += $"))";

            // A trailing semicolon is stripped so the text can be embedded in a larger WHERE
            // clause.
            return new Litteral(queryBuilder.CommandText.TrimEnd(';'));
        }


        /// <summary>
        /// Constructs a subquery literal that filters PublishedFile records by checking for at least one associated PublishedLogin and IndexedActor whose name matches the provided search strings.
        /// </summary>
        /// <param name="searchStrings">An array of strings to search within the actor's name. If null or if all strings are blank, the actor name filter is skipped.</param>
        /// <param name="context">The current context providing storage and attribute mapping information.</param>
        /// <returns>
        /// A <see cref="Litteral"/> that represents a SQL subquery. The subquery checks for the existence of a FilePermission record linked to a PublishedLogin for actors (with ClassIds corresponding to MoralActor and PhysicalActor) and optionally filters based on actor names using a case-insensitive unaccented search.
        /// </returns>
        public static Litteral GetPublishedToSearchStringLitteral(string[] searchStrings, Context context)
        {
            var storage = context.Storage;
            var fileAttrs = storage.GetAttributesMapping(PublishingEntity.PublishedFile);
            var permAttrs = storage.GetAttributesMapping(PublishingEntity.FilePermission);
            var loginAttrs = storage.GetAttributesMapping(PublishingEntity.PublishedLogin);
            var actorAttrs = storage.GetAttributesMapping(IndexedDataEntity.Actor);

            string fileTable = storage.TableName(PublishingEntity.PublishedFile);
            string permTable = storage.TableName(PublishingEntity.FilePermission);
            string loginTable = storage.TableName(PublishingEntity.PublishedLogin);
            string actorTable = storage.TableName(IndexedDataEntity.Actor);

            int[] actorClassIds = new[]
            {
                ClassIds.Get(typeof(MoralActor)),
                ClassIds.Get(typeof(PhysicalActor))
            };

            var qb = storage.CreateQueryBuilder();

            qb += "EXISTS ( SELECT 1 FROM ";
            qb += permTable;
            // The actor-name filter below is appended inside this JOIN's ON clause rather than the
            // WHERE clause, so it narrows which actors join; a permission with no matching actor
            // drops out and the EXISTS fails.
            qb += $" JOIN {loginTable} ON {permAttrs.Get(FilePermissionAttributes.PublishedLoginId)} = {loginTable}.{loginAttrs.Get(StandardAttributes.Id)} AND {loginTable}.{loginAttrs.Get(PublishedLoginAttributes.ObjectClassId)} IN ({string.Join(",", actorClassIds)})";
            qb += $" JOIN {actorTable} ON {actorTable}.{actorAttrs.Get(StandardAttributes.Id)} = {loginTable}.{loginAttrs.Get(PublishedLoginAttributes.ObjectId)}";

            // With no usable words, the subquery only requires that at least one live permission
            // exists for an actor login.
            if (searchStrings != null && searchStrings.Any(x => !string.IsNullOrWhiteSpace(x)))
            {
                qb += " AND (";
                bool first = true;
                foreach (var s in searchStrings.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    // The words are OR-ed, so an actor matching any one of them is enough.
                    if (!first) qb += " OR ";
                    first = false;
                    // Each word is wrapped in % on both sides, so it matches anywhere in the actor
                    // name. Both sides go through lower(unaccent()), so "Eric" matches "éric". The
                    // value is passed as a parameter, never inlined.
                    qb += $"lower(unaccent({actorTable}.{actorAttrs.Get(IndexedActorAttributes.Name)})) ILIKE lower(unaccent({qb.FormatParam("%" + s + "%")}))";
                }
                qb += ")";
            }

            qb += $" WHERE {permTable}.deleted = false";
            // This correlates the subquery with the outer query's published-file table. The
            // literal is only valid inside a query that already selects from that table, such as
            // the report query built in BuildPublishedFileReportCriteria.
            qb += $" AND {permTable}.{permAttrs.Get(FilePermissionAttributes.PublishedFileId)} = {fileTable}.{fileAttrs.Get(StandardAttributes.Id)})";

            // A trailing semicolon is stripped so the text can be embedded in a larger WHERE
            // clause.
            return new Litteral(qb.CommandText.TrimEnd(';'));
        }

        ///// <summary>
        ///// Fetches PublishedFile objects where ExpirationDate is <= targetDate.
        ///// </summary>
        ///// <param name="context"></param>
        ///// <param name="targetDate">Latest expiration date to include</param>
        ///// <returns>List of matching PublishedFile objects</returns>
        public static PublishedFileCollection GetPublishedFileByExpireDate(Context context, DateTime targetDate)
        {
            PublishedFileCollection publishedFileCollection = new PublishedFileCollection(context);

            Criteria criteria = new Criteria();
            criteria.Add(
                new Criterion(
                    PublishingEntity.PublishedFile,
                    PublishedFileAttributes.ExpirationDate,
                    targetDate,
                    Criterion.Operators.LessThanOrEqual),
                Criteria.LogicalOperartors.And);

            // The comparison is inclusive, so a file expiring exactly at targetDate is returned.
            publishedFileCollection.Load(criteria); // Execute the query
            return publishedFileCollection;
        }

        /// <summary>
        /// Fetch or creates a PublishedFile object for a given Matter and link BO with either definitionId or name.
        /// If no published file is retrieved, create it and return it.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="matter">The Matter object (LinkTo)</param>
        /// <param name="definitionId">The ID of the FileDefintion object (optional)</param>
        /// <param name="name">The name(optional)</param>
        /// <param name="jaltetroDocIds">array of doc Ids</param>
        /// <returns>PublishedFile object</returns>
        public static PublishedFile GetOrCreatePublishedFile(Context context, Matter matter, int definitionId = 0, int[] jaltetroDocIds = null, string name = null)
        {
            PublishedFileCollection publishedFileCollection = new PublishedFileCollection(context);
            // A definition id takes precedence over the name. When both are missing, nothing is
            // loaded and a new file is always created.
            if (definitionId != 0)
            {
                Criteria criteria = new Criteria();
                criteria.Add(
                    new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToObjectId, matter.Id, Criterion.Operators.Equal),
                    Criteria.LogicalOperartors.And);

                criteria.Add(
                   new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToClassId, matter.ClassId, Criterion.Operators.Equal),
                   Criteria.LogicalOperartors.And);

                criteria.Add(
                    new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.DefinitionId, definitionId, Criterion.Operators.Equal),
                    Criteria.LogicalOperartors.And);

                publishedFileCollection.Load(criteria);
            }
            else if (!(string.IsNullOrEmpty(name)))
            {

                Criteria criteria = new Criteria();
                criteria.Add(
                   new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToObjectId, matter.Id, Criterion.Operators.Equal),
                   Criteria.LogicalOperartors.And);

                criteria.Add(
                   new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToClassId, matter.ClassId, Criterion.Operators.Equal),
                   Criteria.LogicalOperartors.And);

                // The name matches without regard to case, scoped to this matter's object id and
                // class id.
                criteria.Add(
                    new Criterion(PublishingEntity.PublishedFile, PublishedFileAttributes.Name, name, Criterion.Operators.EqualIgnoreCase),
                   Criteria.LogicalOperartors.And);

                publishedFileCollection.Load(criteria);


            }

            // If several files match, the first loaded one is reused.
            var publishedFile = publishedFileCollection.FirstOrDefault();

            //if publish file does not exist create it
            if (publishedFile == null)
            {
                // The new file is only built in memory here; nothing in this method saves it.
                publishedFile = new PublishedFile(context);
                publishedFile.LinkToClassId = matter.ClassId;
                publishedFile.LinkToObjectId = matter.Id;
                publishedFile.DefinitionId = definitionId;
                publishedFile.JaltetroDocIds = jaltetroDocIds;

                if (publishedFile.Definition != null)
                {
                    // When the matter has no language, "fr" is used. A localized name is only
                    // taken when the definition has a value for that exact code; otherwise the
                    // definition's plain name is used.
                    var language = matter.Language != null ? matter.Language.Code : "fr";
                    publishedFile.Name =
                        publishedFile.Definition.LocalizableName != null
                            && publishedFile.Definition.LocalizableName.Values.ContainsKey(language)
                                ? publishedFile.Definition.LocalizableName.Values[language]
                                : publishedFile.Definition.Name;
                    publishedFile.FileType = publishedFile.Definition.FileType;
                    publishedFile.FileFormat = publishedFile.Definition.FileFormat;
                }
                else
                {
                    // Without a definition (definitionId 0 or not found), the file defaults to a
                    // Briefcase in VDR format.
                    publishedFile.FileType = PublishedFileType.Briefcase;
                    publishedFile.FileFormat = PublishedFileFormat.VDR;
                }


                //set current user as publish user permission
                var consultant = context.GetCurrentUser();

                // The current user is given a permission with CanEditVdr on the new file, through
                // a login that is found or created for them. No permission is added when there is
                // no current user.
                if (consultant != null)
                {
                    publishedFile.Permissions.Add(new FilePermission(context)
                    {
                        PublishedFileRef = publishedFile,
                        PublishedLoginRef = BTPublishing.GetOrCreatePublishedLogin(context, consultant),
                        CanEditVdr = true
                    });
                }
            }

            return publishedFile;
        }

        /// <summary>
        /// Retrieves or creates a new PublishedLogin for the given actor, matching loginName.
        /// If loginName is null or empty, it will default to using the first email address in Actor.Emails.
        /// </summary>
        /// <param name="context">The context</param>
        /// <param name="actor">The actor</param>
        /// <param name="loginName">The login (email address)</param>
        /// <returns>An existing or new PublishedLogin instance</returns>
        public static PublishedLogin GetOrCreatePublishedLogin(Context context, Actor actor, string loginName = null)
        {
            // ✅ If no login name is provided, use the first email address in Actor.Emails
            if (string.IsNullOrEmpty(loginName))
            {
                // Only the first email address is used. If the actor has no email, loginName stays
                // empty and the lookup below matches on the actor alone.
                var firstEmail = actor.Emails.FirstOrDefault();
                if (firstEmail != null)
                {
                    loginName = firstEmail.Address;
                }
            }

            // ✅ Query existing PublishedLogin with the given actor and loginName
            var publishedLoginCollection = new PublishedLoginCollection(context);
            var criteria = new Criteria();

            // ✅ Ensure ObjectId and ObjectClassId match
            criteria.Add(
                new Criterion(PublishingEntity.PublishedLogin, PublishedLoginAttributes.ObjectId, actor.Id, Criterion.Operators.Equal),
                Criteria.LogicalOperartors.And);

            criteria.Add(
                new Criterion(PublishingEntity.PublishedLogin, PublishedLoginAttributes.ObjectClassId, actor.ClassId, Criterion.Operators.Equal),
                Criteria.LogicalOperartors.And);

            // ✅ If a login name is specified, match it**
            if (!string.IsNullOrEmpty(loginName))
            {
                // The lookup uses loginName as given, while a new login stores the trimmed value.
                criteria.Add(
                    new Criterion(PublishingEntity.PublishedLogin, PublishedLoginAttributes.LoginName, loginName, Criterion.Operators.Equal),
                    Criteria.LogicalOperartors.And);
            }

            // ✅ Load existing records
            publishedLoginCollection.Load(criteria);

            // ✅ If found, return the first match
            if (publishedLoginCollection.Count > 0)
            {
                // If several logins match, the first loaded one is returned.
                return publishedLoginCollection.First();
            }

            // ✅ Otherwise, create a new PublishedLogin object
            var publishedLogin = new PublishedLogin(context) { ObjectRef = actor };

            // ✅ Assign login name explicitly (if provided)
            if (!string.IsNullOrEmpty(loginName))
            {
                publishedLogin.LoginName = loginName.Trim();
            }


            return publishedLogin;
        }

        /// <summary>
        /// Loads content items for a section based on a matter.
        /// </summary>
        /// <param name="matter">The matter to load content for.</param>
        /// <param name="jaltetroDocIds">array of doc ids</param>
        public static List<PublishingContent> LoadJalteTroDocsContent(Matter matter, int[] jaltetroDocIds)
        {
            List<PublishingContent> content = new List<PublishingContent>();

            // A null or empty id list returns an empty list, not a NoDocument placeholder.
            if (jaltetroDocIds == null || jaltetroDocIds.Length == 0)
                return content;

            var context = matter.Context;
            string phisicalPath = new JCJaltetroPathBuilder(context).GetBusinessObjectPath(matter);

            var criteria = new Criteria();
            criteria.Add(
                new Criterion(
                    JaltetroEntity.JaltetroDoc,
                    StandardAttributes.Id,
                    jaltetroDocIds,
                    Criterion.Operators.In)
            );

            JaltetroDocCollection docs = new JaltetroDocCollection(context);
            docs.Load(criteria);

            if (docs.Any())
            {
                // These entries carry no section. Any name not ending in ".pdf" is labeled
                // WordDocument, whatever its real type.
                foreach (var doc in docs.OrderBy(x => x.UserDefinedDate.GetValueOrDefault(DateTime.MinValue)))
                {
                    content.Add(new PublishingContent(doc, null)
                    {
                        ContentType = doc.Name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) ? PublishingContent.PublishingContentType.PdfDocument : PublishingContent.PublishingContentType.OtherDocument
                    });
                }
            }
            else
            {
                // A placeholder is added only when ids were given but none of them loaded.
                JaltetroDoc emptyDoc = new JaltetroDoc(context) { Name = CoreStrings.EmptyDocSection };

                content.Add(new PublishingContent(emptyDoc, null)
                {
                    ContentType = PublishingContent.PublishingContentType.NoDocument
                });
            }
            return content;
        }

        public static bool IsPublishingEnabled(Context context)
        {
            var licenceValidator = context["LicencingValidator"] as ILicencingValidator;
            // Publishing counts as enabled only when a licensing validator is present in the
            // context and reports "PBLSHDOC" as registered.
            if (licenceValidator != null && licenceValidator.IsRegistered("PBLSHDOC"))
                return true;
            return false;
        }

        /// <summary>
        /// Retrieves the PublishedFile object associated with an invoice based on various criteria.
        /// </summary>
        /// <param name="context">The data context to execute the query.</param>
        /// <param name="invoice">The SubLedgerTransaction object containing invoice details.</param>
        /// <returns>PublishedFile object if found, otherwise null.</returns>
        public static PublishedFile GetInvoicePublishedFile(Context context, SubLedgerTransaction invoice)
        {
            if (invoice == null)
                return null;

            if (!BTPublishing.IsPublishingEnabled(context))
                return null;

            if (invoice.Invoice != null)
            {
                // A missing or non-positive document id on the invoice means no lookup and a null
                // result.
                if (invoice.Invoice.JaltetroDocId.GetValueOrDefault() > 0)
                {
                    var criteria = new Criteria();
                    // The file's document id list must equal a one-element array holding the
                    // invoice document, so a file that bundles other documents too does not match.
                    criteria.Add(
                        new Criterion(
                            PublishingEntity.PublishedFile,
                            PublishedFileAttributes.JaltetroDocIds,
                            new int[] { invoice.Invoice.JaltetroDocId.GetValueOrDefault() },
                            Criterion.Operators.Equal),
                        Criteria.LogicalOperartors.And);

                    // The matter id is matched, but the link class id is not.
                    criteria.Add(
                        new Criterion(
                            PublishingEntity.PublishedFile,
                            PublishedFileAttributes.LinkToObjectId,
                            invoice.MatterId,
                            Criterion.Operators.Equal),
                        Criteria.LogicalOperartors.And);

                    criteria.Add(
                        new Criterion(
                            PublishingEntity.PublishedFile,
                            PublishedFileAttributes.FileFormat,
                            PublishedFileFormat.AssembledPDF,
                            Criterion.Operators.Equal),
                        Criteria.LogicalOperartors.And);

                    criteria.Add(
                        new Criterion(
                            PublishingEntity.PublishedFile,
                            PublishedFileAttributes.FileType,
                            PublishedFileType.Briefcase,
                            Criterion.Operators.Equal),
                        Criteria.LogicalOperartors.And);

                    // DefinitionId 0 restricts the match to files created without a definition, as
                    // GetOrCreatePublishedFile does when definitionId is left at 0.
                    criteria.Add(
                        new Criterion(
                            PublishingEntity.PublishedFile,
                            PublishedFileAttributes.DefinitionId,
                            0,
                            Criterion.Operators.Equal),
                        Criteria.LogicalOperartors.And);


                    var publishedFileCollection = new PublishedFileCollection(context);
                    publishedFileCollection.Load(criteria);

                    if (publishedFileCollection.Any())
                    {
                        // If several files match, the first loaded one is returned.
                        return publishedFileCollection.First();
                    }
                }
                return null;
            }
            return null;
        }
    }
}
