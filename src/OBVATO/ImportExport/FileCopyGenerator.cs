/*
 * Writes a copy list for document files, one "source|destination" line each, to the file named by
 * CopyFilePath. Nothing is written when that path is blank. The source type decides the route. A
 * web source pages through "WEB" documents and hands each one to a delegate chosen by the
 * destination type. A desktop source first reads a document tree file into a
 * matter-ID-to-directory table, then writes one line per mapped matter, then one line per extra
 * path from the matter path mapper. Destinations are relative paths of the form class ID,
 * backslash, destination ID.
 */
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OBVATO.ImportExport
{
    public class FileCopyGenerator : IImporter
    {
        public FileCopyGenerator(MigrationContext context)
        {
            m_Context = context;
        }

        public bool Import()
        {
            // A blank copy path turns the whole step into a no-op that still reports success.
            if (string.IsNullOrWhiteSpace(m_Context.CopyFilePath))
                return true;

            try
            {
                // The tree is parsed before the writer opens because ProcessFilesFromJCDoc reads
                // the m_MatterIdPath table it fills.
                if (!m_Context.IsSourceWeb)
                    ParseSourceJCDocuments();

                using (StreamWriter writer = File.CreateText(m_Context.CopyFilePath))
                {
                    if (m_Context.IsSourceWeb)
                    {
                        if (m_Context.IsDestinationWeb)
                            ProcessFilesFromJaltetroDoc(writer, FromWebToWeb);
                        else
                            ProcessFilesFromJaltetroDoc(writer, FromWebToDesktop);
                    }
                    else
                        ProcessFilesFromJCDoc(writer);

                    if (!m_Context.IsSourceWeb)
                        ProcessFilesFromMapping(writer);
                }
            }
            catch (Exception e)
            {
                // Any exception is only logged, and Import still returns true, so a partial copy
                // file can be left behind.
                Log.Error(e, null);
            }

            return true;
        }

        public bool Validate()
        {
            // The JC documents file is only needed for a desktop source, since a web source reads
            // documents from the database.
            if (!m_Context.IsSourceWeb)
            {
                if (string.IsNullOrWhiteSpace(m_Context.JCDocumentsFilePath) || !File.Exists(m_Context.JCDocumentsFilePath))
                {
                    Log.Error("The path to the file that contains JCDocuments list is not defined or does not exist.");
                    return false;
                }
            }

            return true;
        }

        public string Description => "FileCopyGenerator";

        private string GetRelativeDestinationPath(int id, int classId)
        {
            // A derived class is folded into its parent. For example, with class 12 whose parent
            // is 10 and ID 5, the result is "10\5". A class with no parent keeps its own ID.
            var parentClassId = ClassIds.GetParentId(classId);
            if (parentClassId.HasValue)
                classId = parentClassId.Value;

            return $"{classId}\\{id}";
        }

        private void ParseSourceJCDocuments()
        {
            // Only top-level directories named after a Matter-derived class ID (including Matter
            // itself, per the true argument) are scanned.
            var matterClassIds = ClassIds.GetDerivedClassIds(typeof(Matter), true).Select(x => x.ToString()).ToArray();
            var tree = new JCFileTree();
            tree.Load(m_Context.JCDocumentsFilePath);

            foreach (var dir in tree.EnumerateDirectories(SearchOption.TopDirectoryOnly))
            {
                if (!matterClassIds.Contains(dir.Name))
                    continue;

                foreach (var subDir in tree.EnumerateDirectories(dir, SearchOption.TopDirectoryOnly))
                {
                    int id = 0;
                    // Subdirectories whose names are not integers are ignored. The rest are taken
                    // as source matter IDs.
                    if (!int.TryParse(subDir.Name, out id))
                        continue;

                    // Dictionary.Add throws on a repeated matter ID, which ends Import through its
                    // catch.
                    m_MatterIdPath.Add(id, subDir.FullName);
                }
            }
        }

        private void ProcessFilesFromJaltetroDoc(StreamWriter writer, Action<StreamWriter, JCJaltetroPathBuilder, JaltetroDoc> processDelegate)
        {
            var criteria = new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.CollectionName, "WEB");
            var jaltetroDocuments = new JaltetroDocCollection(m_Context.ContextFrom);
            var count = jaltetroDocuments.QueryCount(criteria);
            var logger = LoggerHelper.GetProgress(Log, count);
            // The page count is one more than the whole pages. For example, 250 documents at 100
            // per page give 3 pages, and 200 documents also give 3, with the last one empty.
            var iterations = (int)(count / m_Context.MaxItemsPerIterations) + 1;
            var builder = new JCJaltetroPathBuilder(m_Context.ContextFrom);
            for (uint i = 0; i < iterations; i++)
            {
                jaltetroDocuments = new JaltetroDocCollection(m_Context.ContextFrom);
                jaltetroDocuments.SortDescriptor.Add(JaltetroEntity.JaltetroDoc, StandardAttributes.ID, SortOrder.Ascending);
                // Each page gets a fresh collection, sorted by ID, so the skip/take offsets walk
                // the rows in a stable order.
                var status = jaltetroDocuments.Load(criteria, i * m_Context.MaxItemsPerIterations, m_Context.MaxItemsPerIterations);
                // A failed page stops the remaining pages and is logged, leaving the list short.
                if (status != Status.ok)
                {
                    Log.Error($"Loading documents page {i} failed with status {status}; remaining pages were skipped.");
                    return;
                }

                jaltetroDocuments.Tracker.Stop();

                foreach (var doc in jaltetroDocuments)
                {
                    // The delegate writes at most one line per document. Documents whose object
                    // has no mapping are skipped inside it.
                    processDelegate(writer, builder, doc);
                    logger.PerformStep();
                }
            }
        }

        private void FromWebToDesktop(StreamWriter writer, JCJaltetroPathBuilder pathBuilder, JaltetroDoc jaltetroDoc)
        {
            var source = JCPathHelper.GetJcDocumentPathFromContext(jaltetroDoc.Context);
            var classId = ClassIds.GetParentId(jaltetroDoc.ObjectClassId);
            if (!classId.HasValue)
                classId = jaltetroDoc.ObjectClassId;

            // The source path is built from the document-root path for the context, the
            // parent-or-own class ID, the source object ID and the physical key.
            var sourcePath = Path.Combine(source, classId.Value.ToString(), jaltetroDoc.ObjectId.ToString(), jaltetroDoc.PhysicalKey);
            var id = m_Context.Mappings.MatterMapping.Get(jaltetroDoc.ObjectId);
            if (id == 0)
                return;

            // For a desktop destination, the document's folder path and display name replace the
            // physical key.
            var folder = jaltetroDoc.Folder != null ? jaltetroDoc.Folder.PathValue : null;
            var destinationPath = folder != null ? Path.Combine(GetRelativeDestinationPath(id, jaltetroDoc.ObjectClassId), folder, jaltetroDoc.Name) :
                Path.Combine(GetRelativeDestinationPath(id, jaltetroDoc.ObjectClassId), jaltetroDoc.Name);
            writer.WriteLine($"{sourcePath}|{destinationPath}");
        }

        private void FromWebToWeb(StreamWriter writer, JCJaltetroPathBuilder pathBuilder, JaltetroDoc jaltetroDoc)
        {
            var source = JCPathHelper.GetJcDocumentPathFromContext(jaltetroDoc.Context);
            var classId = ClassIds.GetParentId(jaltetroDoc.ObjectClassId);
            if (!classId.HasValue)
                classId = jaltetroDoc.ObjectClassId;

            var sourcePath = Path.Combine(source, classId.Value.ToString(), jaltetroDoc.ObjectId.ToString(), jaltetroDoc.PhysicalKey);
            int id = 0;
            // Chat message attachments are looked up in the chat message mapping. All other owners
            // are looked up in the matter mapping.
            if (classId == ClassIds.Get(typeof(ChatMessage)))
                id = m_Context.Mappings.ChatMessageMapping.Get(jaltetroDoc.ObjectId);
            else
                id = m_Context.Mappings.MatterMapping.Get(jaltetroDoc.ObjectId);

            if (id == 0)
                return;

            // A web destination keeps the physical key as the file name, under the mapped ID's
            // directory.
            var destinationPath = Path.Combine(GetRelativeDestinationPath(id, jaltetroDoc.ObjectClassId), jaltetroDoc.PhysicalKey);

            writer.WriteLine($"{sourcePath}|{destinationPath}");
        }

        private void ProcessFilesFromMapping(StreamWriter writer)
        {
            foreach (var val in m_Context.Mappings.MatterIdToPathMappingMapper)
            {
                var matterId = val.Key;
                var classId = m_Context.Mappings.MatterIdToClassIdMapper.Get(matterId);
                // Every stored path for a matter is written with the same destination directory.
                foreach (var path in val.Value)
                    writer.WriteLine($"{path}|{GetRelativeDestinationPath(matterId, classId)}");
            }
        }

        private void ProcessFilesFromJCDoc(StreamWriter writer)
        {
            // The progress counter advances for every mapping entry, including entries skipped for
            // having no parsed directory.
            var logger = LoggerHelper.GetProgress(Log, m_Context.Mappings.MatterMapping.Count);
            foreach (var val in m_Context.Mappings.MatterMapping)
            {
                logger.PerformStep();
                if (!m_MatterIdPath.ContainsKey(val.Key))
                    continue;

                var sourceMatterId = val.Key;
                var destinationMatterId = val.Value;
                // The class ID is looked up by the destination matter ID, since that is the ID the
                // destination directory is named with.
                var classId = m_Context.Mappings.MatterIdToClassIdMapper.Get(destinationMatterId);
                writer.WriteLine($"{m_MatterIdPath[sourceMatterId]}|{GetRelativeDestinationPath(destinationMatterId, classId)}");
            }
        }

        private Logger Log
        {
            get
            {
                // The logger is created on first use and reused afterwards.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("FileCopyGenerator");
                return m_logger;
            }
        }

        private MigrationContext m_Context;
        private Logger m_logger;
        /// <summary>
        /// Filled by ParseSourceJCDocuments, mapping source matter IDs to their directory paths in
        /// the document tree.
        /// </summary>
        private Dictionary<int, string> m_MatterIdPath = new Dictionary<int, string>();
    }
}
