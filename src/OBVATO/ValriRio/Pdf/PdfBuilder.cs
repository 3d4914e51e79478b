/*
 * Collects the PDF documents filed under chosen classification items of a business object and of
 * the objects mapped to it. It flattens each document into a temporary copy and merges everything
 * into one file, with a generated title page before each section. AssemblePdfs drives the work:
 * for each item it calls GetDocSection to gather and flatten the documents, and GetSectionPage to
 * render the title page. It then hands the ordered parts to PdfHelper.MergePdfs. Template
 * location, field loader and output name are lazy properties that build from Context on first
 * read, so Context must be set before any of them is used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Utils;
using OBVATO.ValriRio.Fields;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.Types;
using System.Globalization;
using ExpertPdf.PdfCreator;

namespace OBVATO.ValriRio.Pdf
{
    public class PdfBuilder
    {
        #region Variables
        /// <summary>
        /// Set by AssemblePdfs on each call; TemplateBasePath and FieldLoader read it the first
        /// time they are used and keep what they built from it.
        /// </summary>
        private Context m_Context;
        private string m_TemplateBasePath;
        private string m_DestinationPath;
        private string m_TemplateName;
        private string m_PdfName;
        /// <summary>
        /// Created from the Context of the moment on the first read of FieldLoader, then reused by
        /// every later section page and front page.
        /// </summary>
        protected IFieldLoader m_FieldLoader;
        #endregion

        #region Initialization
        public PdfBuilder()
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the merged file path. It returns an empty string when nothing was found, and
        /// also as soon as any section has a document that failed to flatten; no merge happens in
        /// that case. The documents are those filed on relatedObject and its mapped objects.
        /// </summary>
        public string AssemblePdfs(Context context, IJCProgress progress, List<int> classificationItemIds, BusinessObject relatedObject)
        {
            // Must come first, because GetSectionPage reaches TemplateBasePath and FieldLoader,
            // which build themselves from Context.
            Context = context;

            List<PdfMergePart> parts = new List<PdfMergePart>();

            // Progress is optional; with a reporter, a "Production" step comes first, then one
            // step per classification item, then a final "Assemblage" step.
            if (progress != null)
            {
                progress.Reset();
                progress.Maximum = classificationItemIds.Count;
                progress.IncrementValue("Production", "");
            }

            var classDef = BTClassification.GetClassificationDef(Context, ClassificationSystemIds.MinuteBookSection);
            var classificationDefId = classDef != null ? classDef.Id : -1;
            foreach (var id in classificationItemIds)
            {
                // Ids that resolve to no item still advance progress but add no section.
                var classificationItem = Singleton<ClassificationItemCreator>.Instance.Create(id, context);
                string currentItemLabel = classificationItem != null ? classificationItem.Value.ToString() : "";
                if (progress != null)
                    progress.IncrementValue(null, currentItemLabel);
                if (classificationItem != null)
                {
                    var docSection = GetDocSection(relatedObject, classificationItem);
                    // A section with no PDF documents gets no title page either, so empty items
                    // leave no trace in the output.
                    if (docSection.Any())
                    {
                        // A single failed flatten aborts the whole assembly before any merge, and
                        // the parts gathered for earlier sections are dropped.
                        if (docSection.Any(x => x.Item3 != Status.OK))
                        {
                            return "";
                        }
                        
                        // The title page goes first, so each section reads as title page, then its
                        // documents in date order.
                        parts.Add(new PdfMergeFile(GetSectionPage(currentItemLabel), PdfMergeSide.Right, currentItemLabel, true));
                        foreach (var doc in docSection)
                        {
                            // Each document is labelled by joining the section label and the
                            // document name with a backslash, e.g. "Bylaws\Resolution.pdf".
                            parts.Add(new PdfMergeFile(doc.Item1, PdfMergeSide.Right, currentItemLabel + "\\" + doc.Item2.Name, false));
                        }
                    }
                }
            }

            if (progress != null)
                progress.IncrementValue(null, "Assemblage");

            // With no documents in any section, no merge is attempted and the empty string comes
            // back, the same value a failed section returns.
            if(parts.Any())
            {
                // PdfName is generated on first read and then kept, so the value returned is the
                // path the merge wrote to.
                PdfHelper.MergePdfs(PdfName, true, parts.ToArray());
                return PdfName;
            }
            
            return "";
        }

        /// <summary>
        /// Returns one entry per PDF found, as (flattened temp path, document, status); a document
        /// whose flatten threw comes back with an empty path and Status.ERROR. The optional
        /// dateRange limits the query by user-defined date.
        /// </summary>
        public static List<Tuple<string, JaltetroDoc, Status>> GetDocSection(BusinessObject relatedObject, ClassificationItem classification,
            DateRange dateRange = null)
        {
            List<Tuple<string, JaltetroDoc, Status>> resultList = new List<Tuple<string, JaltetroDoc, Status>>();

            // With a range, the query keeps documents whose UserDefinedDate lies between Start and
            // End; without one, null is passed as the criteria.
            ICriteria queryDoc = dateRange != null ? new DateRangeFilter("", "", JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.UserDefinedDate)
                { Min = dateRange.Start, Max = dateRange.End }.ToCriteria() : null;

            // A null classification yields an empty list.
            if (classification != null)
            {
                var builder = new JCJaltetroPathBuilder(relatedObject.Context);
                var path = builder.GetBusinessObjectPath(relatedObject);
                // The related object is searched first, then every object in its mapping
                // collection, each with its own storage path.
                List<Tuple<BusinessObject, string>> objectAndPaths = new List<Tuple<BusinessObject, string>>();
                objectAndPaths.Add(new Tuple<BusinessObject, string>(relatedObject, path));
                var mappings = new JaltetroMappingCollection(relatedObject, StandardAttributes.Id, false, relatedObject.Context);
                mappings.Load();
                foreach (var mapping in mappings)
                {
                    objectAndPaths.Add(new Tuple<BusinessObject, string>(mapping, mapping.Path));
                }

                foreach (var objectAndPath in objectAndPaths)
                {
                    path = objectAndPath.Item2;
                    var docsToExport = BTJaltetro.GetDocsFromClassificationItem(objectAndPath.Item1, classification.Id, queryDoc);

                    // Only names ending in .pdf, in any letter case, are kept; other documents in
                    // the item are ignored.
                    var allPdf = docsToExport.Where(x => x.Name.EndsWith(".Pdf", StringComparison.OrdinalIgnoreCase));

                    if (allPdf.Any())
                    {
                        // Objects without a storage path contribute nothing, even when they hold
                        // PDF documents.
                        if (!string.IsNullOrEmpty(path))
                        {
                            foreach (var oldDoc in allPdf)
                            {
                                // PhysicalKey is read after these two calls, so they must stay
                                // ahead of the path combination.
                                BTJaltetro.PreparePhysicalDocument(oldDoc);
                                oldDoc.Touch();
                                string fullPath = Path.Combine(path, oldDoc.PhysicalKey);
                                // A document whose file is missing is skipped without an entry, so
                                // it neither fails the section nor appears in it.
                                if (File.Exists(fullPath))
                                {
                                    // Filling the date here means every entry added below carries
                                    // a UserDefinedDate, which the final sort reads through
                                    // .Value.
                                    if (!oldDoc.UserDefinedDate.HasValue)
                                    {
                                        oldDoc.UserDefinedDate = new FileInfo(fullPath).CreationTime;
                                    }
                                    try
                                    {
                                        // Each flattened copy gets a new random name in the temp
                                        // folder, so no two documents share an output file.
                                        var p = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");
                                        FlattenPDF(fullPath, p);
                                        resultList.Add(new Tuple<string, JaltetroDoc, Status>(p, oldDoc, Status.OK));
                                    }
                                    catch(System.Exception)
                                    {
                                        // Any exception during flattening is recorded instead of
                                        // thrown, leaving AssemblePdfs and GetErrorMessage to act
                                        // on the failure.
                                        resultList.Add(new Tuple<string, JaltetroDoc, Status>(string.Empty, oldDoc, Status.ERROR));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Entries are sorted oldest first across all searched objects, so documents from the
            // related object and its mappings are interleaved by date.
            return resultList.OrderBy(x => x.Item2.UserDefinedDate.Value).ToList();
        }

        /// <summary>
        /// Writes a copy of src to dest with form fields flattened into page content, so filled-in
        /// values remain visible but are no longer editable fields.
        /// </summary>
        private static void FlattenPDF(string src, string dest)
        {
            ceTe.DynamicPDF.Merger.PdfDocument pdfDocument = new ceTe.DynamicPDF.Merger.PdfDocument(src);
            ceTe.DynamicPDF.Merger.MergeDocument mergeDoc = new ceTe.DynamicPDF.Merger.MergeDocument();
            mergeDoc.Form.Output = ceTe.DynamicPDF.Forms.FormOutput.Flatten;
            mergeDoc.Append(pdfDocument);
            mergeDoc.Draw(dest);
        }

        /// <summary>
        /// Renders one section's title page from Section.xml in the current culture's language
        /// folder and returns the path of a new temporary PDF. For example, culture fr-CA reads
        /// TemplateBasePath\fr\Section.xml.
        /// </summary>
        public string GetSectionPage(string section)
        {
            string sectionPdf = Path.Combine(TemplateBasePath, CultureInfo.CurrentCulture.TwoLetterISOLanguageName, "Section.xml");
            ValriRioPdfGenerator printer = new ValriRioPdfGenerator(FieldLoader, Context);
            var doc = printer.BuildSectionPage(sectionPdf, section);
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");
            // The document is closed once saved, so only its file path leaves this method.
            doc.Save(file);
            doc.Close();
            return file;
        }

        /// <summary>
        /// Builds the front page from MinuteBook.xml the same way, but returns the open document
        /// unsaved, leaving save and close to the caller.
        /// </summary>
        public Document GetFrontPage(string name)
        {
            string sectionPdf = Path.Combine(TemplateBasePath, CultureInfo.CurrentCulture.TwoLetterISOLanguageName, "MinuteBook.xml");
            ValriRioPdfGenerator printer = new ValriRioPdfGenerator(FieldLoader, Context);
            return printer.BuildSectionPage(sectionPdf, name);
        }

        #endregion

        #region Properties
        public Context Context
        {
            get { return m_Context; }
            set { m_Context = value; }
        }

        /// <summary>
        /// Resolved from Context on the first read while empty, then kept; a later change of
        /// Context does not move it.
        /// </summary>
        public string TemplateBasePath
        {
            get 
            { 
                if(string.IsNullOrEmpty(m_TemplateBasePath))
                    m_TemplateBasePath = JCPathHelper.GetJcSrvPathFromContext(Context, JCPathHelper.c_ReportModele);
                return m_TemplateBasePath;
            }
            set { m_TemplateBasePath = value; }
        }

        /// <summary>
        /// Falls back to the system temp folder when nothing was assigned.
        /// </summary>
        public string DestinationPath
        {
            get 
            { 
                if(string.IsNullOrEmpty(m_DestinationPath))
                    m_DestinationPath = Path.GetTempPath();
                return m_DestinationPath;
            }
            set { m_DestinationPath = value; }
        }

        public string TemplateName
        {
            get { return m_TemplateName; }
            set { m_TemplateName = value; }
        }

        /// <summary>
        /// Generated once as a random .pdf name under DestinationPath, so DestinationPath must be
        /// set before the first read. Every later read gives the same path until it is reassigned.
        /// </summary>
        public string PdfName
        {
            get 
            {
                if(string.IsNullOrEmpty(m_PdfName))
                    m_PdfName = Path.Combine(DestinationPath, Path.GetRandomFileName() + ".pdf"); 
                return m_PdfName;
            }
            set { m_PdfName = value; }
        }

        protected IFieldLoader FieldLoader
        {
            get 
            {
                if (m_FieldLoader == null)
                {
                    m_FieldLoader = new FieldLoader90(Context);
                }
                return m_FieldLoader;
            }
        }
        #endregion



        /// <summary>
        /// Builds the user message from the names of the non-OK entries, one per line; for example,
        /// two failed documents put their two names, separated by a newline, into
        /// ErrOpeningPDFFile.
        /// </summary>
        public static string GetErrorMessage(List<Tuple<string, JaltetroDoc, Status>> parts)
        {
            return string.Format(ValriRioPDFStrings.ErrOpeningPDFFile, string.Join(Environment.NewLine, parts.Where(x => x.Item3 != Status.OK).Select(x => x.Item2.Name)));
        }
    }
}
