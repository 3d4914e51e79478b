/*
 * Exports report templates or document contents into a zip archive that holds a Library.json
 * description plus the files it refers to. LibraryExport keeps the shared state: the model folder,
 * the list of files to bundle, the option that skips existence checks, and the context. ModelPath
 * and Context are resolved lazily. In each subclass, ExportLibrary clears the file list and calls
 * ExportData. ExportData replaces the Library object, fills it and m_Files from the items, and
 * saves it to a memory stream. ExportLibrary then rewinds that stream and writes it and the
 * collected files into the zip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OBVATO.Classes;
using Newtonsoft.Json;
using Ionic.Zip;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Utils;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Serialization;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DocGenerator
{
    public abstract class LibraryExport
    {
        #region Fields

        /// <summary>
        /// When true, referenced files are bundled and their entries kept without checking that the
        /// file exists on disk.
        /// </summary>
        bool m_OptIgnoreFileExists;
        string m_ModelPath;
        /// <summary>
        /// Filled by ExportData and read by ExportLibrary. It is cleared only at the start of
        /// ExportLibrary, so calling ExportData directly appends to whatever an earlier call left
        /// behind.
        /// </summary>
        protected List<string> m_Files = new List<string>();

        // Context
        Context m_Context = null;

        #endregion

        #region Constructors
        
        public LibraryExport(Context context = null)
        {
            m_Context = context;
        }

        #endregion

        #region Propreties

        public bool OptIgnoreFileExists
        {
            get { return m_OptIgnoreFileExists; }
            set { m_OptIgnoreFileExists = value; }
        }
        /// <summary>
        /// Resolved from Context with JCPathHelper.c_Modele on first read and cached. Setting it to
        /// null makes the next read resolve it again.
        /// </summary>
        public string ModelPath
        {
            get
            {
                if (m_ModelPath == null)
                    m_ModelPath = JCPathHelper.GetJcSrvPathFromContext(Context, JCPathHelper.c_Modele);
                return m_ModelPath;
            }
            set
            {
                m_ModelPath = value;
            }
        }

        /// <summary>
        /// With no context given, the first read takes the current context of the Contexts
        /// singleton and keeps it for the rest of this instance's life.
        /// </summary>
        protected Context Context
        {
            get
            {
                if (m_Context == null)
                {
                    m_Context = Singleton<Contexts>.Instance.CurrentContext;
                }
                return m_Context;
            }
        }
        #endregion
    }

    public class ReportLibraryExport : LibraryExport
    {
        #region Fields

        ReportLibrary_1_0 m_Library;


        #endregion

        #region Constructors

        public ReportLibraryExport(Context context = null) : base(context) { }

        #endregion

        #region Propreties

        /// <summary>
        /// The getter creates an empty library on first access. ExportData always replaces it with
        /// a fresh one.
        /// </summary>
        public ReportLibrary_1_0 Library
        {
            get { if (m_Library == null) m_Library = new ReportLibrary_1_0(); return m_Library; }
            set
            {
                if (m_Library != value)
                {
                    m_Library = value;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes Library.json at the root of the zip, then each collected report file under the
        /// "Report" folder, and saves the archive to zipname.
        /// </summary>
        public void ExportLibrary(string zipname, string name, string version, string license, IEnumerable<ReportTemplate> reports)
        {
            m_Files.Clear();
            MemoryStream ms = new MemoryStream();
            ExportData(ms, name, version, license, reports);
            // ExportData leaves the stream positioned at its end, so it is rewound for the zip to
            // read the JSON from the start.
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            List<string> fileNameAdded = new List<string>();
            using (ZipFile zip = new ZipFile(System.Text.Encoding.UTF8))
            {

                //add the report json stream to the zip
                ZipEntry e = zip.AddEntry("Library.json", ms);

                foreach (string filename in m_Files)
                {
                    // Each path is added only once. For example, two templates that share "a.docx"
                    // yield a single "Report/a.docx" entry.
                    if (!fileNameAdded.Any(x => x == filename))
                    {
                        //now add each file into the zip
                        e = zip.AddFile(filename, "Report");
                        fileNameAdded.Add(filename);
                    }
                }

                //save the zip
                zip.Save(zipname);
            }
        }

        public void ExportData(Stream stream, string name, string version, string license, IEnumerable<ReportTemplate> reports)
        {
            Library = new ReportLibrary_1_0();

            Library.LibraryName = name;
            Library.Version = version;
            Library.License = license;


            ExportReportTemplate(reports);

            Library.Save(stream);
        }

        /// <summary>
        /// Keeps only items of type Report. An item's file is bundled only when its filename is
        /// non-empty and either the option is set or the file exists. The template entry itself is
        /// written in every case.
        /// </summary>
        protected void ExportReportTemplate(IEnumerable<ReportTemplate> reports)
        {
            Library.Templates = new List<OBVATO.Core.DocGenerator.ReportTemplate_1_0>();

            foreach (var item in reports.Where(x => x.Type == ReportTemplateType.Report))
            {
                if (!string.IsNullOrEmpty(item.Filename))
                {
                    string filename = Path.Combine(ModelPath, "Report", item.Filename);
                    if (this.OptIgnoreFileExists || File.Exists(filename))
                    {
                        m_Files.Add(filename);
                    }
                }

                ReportTemplate_1_0 report = new ReportTemplate_1_0();
                report.Name = Convert(item.Name);
                // Convert reads members of its argument, so a null description is skipped. Name
                // has no such check.
                if (item.Description != null)
                {
                    report.Description = Convert(item.Description);
                }

                report.Filename = item.Filename;
                report.SystemId = item.SystemId;
                // A missing view system id is written as 0.
                report.ViewSystemId = item.ViewSystemId ?? 0;
                // Only classification codes are exported, and empty or null codes are dropped.
                report.Classifications = item.Classifications.Select(x => x.ClassificationItem.Code).Where(x => !string.IsNullOrEmpty(x)).ToList();
                report.CustomParams = item.CustomParams.Params;
                report.ExportExcel = item.ExportExcel;
                report.ExportWord = item.ExportWord;


                Library.Templates.Add(report);
            }
        }

        /// <summary>
        /// Copies the system id, the system flag and every language/value pair into a fresh
        /// LocalizableString_2_0, so the export does not share the source's value collection.
        /// </summary>
        private LocalizableString_2_0 Convert(LocalizableString localizableString)
        {
            LocalizableString_2_0 newLocalizableString = new LocalizableString_2_0();
            newLocalizableString.SystemId = localizableString.SystemId;
            newLocalizableString.IsSystem = localizableString.IsSystem;
            newLocalizableString.Values = new Dictionary<string, string>();
            foreach (var value in localizableString.Values)
            {
                newLocalizableString.Values.Add(value.Key, value.Value);
            }
            return newLocalizableString;
        }

        #endregion
    }

    public class DocLibraryExport : LibraryExport
    {
        #region Fields

        DocLibrary_2_0 m_Library;
        /// <summary>
        /// Null until first read, then caches whether keyword classification is in use.
        /// </summary>
        bool? m_UseKeywordClassification;


        #endregion

        #region Constructors

        public DocLibraryExport(Context context = null) : base(context) { }

        #endregion

        #region Propreties

        public DocLibrary_2_0 Library
        {
            get { if (m_Library == null) m_Library = new DocLibrary_2_0(); return m_Library; }
            set
            {
                if (m_Library != value)
                {
                    m_Library = value;
                }
            }
        }

        /// <summary>
        /// True when a ContentKeywords classification definition exists. It is looked up once per
        /// instance and reused for every exported item.
        /// </summary>
        public bool UseKeywordClassification
        {
            get
            {
                if (m_UseKeywordClassification == null)
                {
                    ClassificationDef classificationDef = BTClassification.GetClassificationDef(Context, ClassificationSystemIds.ContentKeywords, false);

                    m_UseKeywordClassification = (classificationDef != null); 
                }

                return m_UseKeywordClassification.Value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes Library.json, then the model's jcbloc.dotx under "Doc", then every collected file
        /// under "Doc" along with any HTML companions under "Html". Unlike the report export,
        /// m_Files is not deduplicated here.
        /// </summary>
        public void ExportLibrary(string zipname, string name, string version, string license, IEnumerable<ContentBase> contents, IEnumerable<PluralForm> plurals)
        {
            m_Files.Clear();
            MemoryStream ms = new MemoryStream();
            ExportData(ms, name, version, license, contents, plurals);
            ms.Seek(0, System.IO.SeekOrigin.Begin);

            using (ZipFile zip = new ZipFile(System.Text.Encoding.UTF8))
            {

                //add the doc json stream to the zip
                ZipEntry e = zip.AddEntry("Library.json", ms);

                // add template
                e = zip.AddFile(Path.Combine(ModelPath, "jcbloc.dotx"), "Doc");

                // now add each doc file into the zip
                foreach (string filename in m_Files)
                {
                    e = zip.AddFile(filename, "Doc");

                    // Check for the same html file. It it exists, it must be exported in the same folder
                    string htmlFilename = Path.ChangeExtension(filename, ".html");
                    if (File.Exists(htmlFilename))
                    {
                        e = zip.AddFile(htmlFilename, "Html");
                        continue;
                    }

                    htmlFilename = Path.ChangeExtension(filename, ".html_w");
                    if (File.Exists(htmlFilename))
                    {
                        e = zip.AddFile(htmlFilename, "Html");
                    }

                    htmlFilename = Path.ChangeExtension(filename, ".html_h");
                    if (File.Exists(htmlFilename))
                    {
                        e = zip.AddFile(htmlFilename, "Html");
                    }
                }

                zip.Save(zipname);
            }
        }

        public void ExportData(Stream stream, string name, string version, string license, IEnumerable<ContentBase> contents, IEnumerable<PluralForm> plurals)
        {
            Library = new DocLibrary_2_0();

            Library.LibraryName = name;
            Library.Version = version;
            Library.License = license;


            ExportLibraryContent(contents);

            ExportLibraryPlural(plurals);

            Library.Save(stream);
        }

        /// <summary>
        /// Writes the contents grouped by type in this order: Paper, Doc, Text, Template, Chain,
        /// Email. Content of any other type is not written.
        /// </summary>
        protected void ExportLibraryContent(IEnumerable<ContentBase> contents)
        {
            Library.Contents = new List<OBVATO.Core.DocGenerator.Content_1_0>();

            ExportLibraryContentSection(Library.Contents, contents.Where(x => x.ElemType == ContentType.Paper));
            ExportLibraryContentSection(Library.Contents, contents.Where(x => x.ElemType == ContentType.Doc));
            ExportLibraryContentSection(Library.Contents, contents.Where(x => x.ElemType == ContentType.Text));
            ExportLibraryContentSection(Library.Contents, contents.Where(x => x.ElemType == ContentType.Template));
            ExportLibraryContentSection(Library.Contents, contents.Where(x => x.ElemType == ContentType.Chain));
            ExportLibraryContentSection(Library.Contents, contents.Where(x => x.ElemType == ContentType.Email));
        }

        /// <summary>
        /// Converts each item into a Content_1_0 and appends it to lib. The common fields come
        /// first, then the fields specific to its type.
        /// </summary>
        protected void ExportLibraryContentSection(List<Content_1_0> lib, IEnumerable<ContentBase> contents)
        {
            foreach (ContentBase item in contents)
            {
                Content_1_0 cont = new Content_1_0();
                cont.ContentType = item.ElemType.ToString();
                cont.ContentName = item.Name;
                cont.Description = item.Description;
                // With keyword classification, keywords are the "fr" values of the item's
                // ContentKeywords classification items. Otherwise they are the keys of its keyword
                // references.
                if (this.UseKeywordClassification)
                {
                    var keywords = item.Classifications.Where(x => x.ClassificationItem.Definition.SystemId == ClassificationSystemIds.ContentKeywords);
                    cont.Keywords = keywords.Select(x => x.ClassificationItem.Value["fr"]).ToList();
                }
                else
                {
                    cont.Keywords = item.Keywords.Select(x => x.KeywordRef.Key).ToList();
                }
                cont.Version = item.Version;
                cont.UniqueGuid = item.UniqueGuid;

                // Doc, Paper and Template items take FileGuid from their path and overwrite
                // UniqueGuid with that same path.
                switch (item.ElemType)
                {
                    case ContentType.Doc:
                        ContentDoc doc = item.CastTo<ContentDoc>();
                        cont.FileGuid = doc.Path;
                        cont.UniqueGuid = doc.Path;
                        // Repeat settings are exported only when the doc both has repeat
                        // parameters and is marked as repeating.
                        if (doc.RepeatParamRef != null && doc.IsRepeat)
                        {
                            cont.RepeatParams = new Repeat_1_0();
                            cont.RepeatParams.RepeatFormat = doc.RepeatParamRef.RepeatFormat;
                            cont.RepeatParams.RepeatType = doc.RepeatParamRef.RepeatType;
                        }

                        break;
                    case ContentType.Text:
                        ContentText text = item.CastTo<ContentText>();
                        cont.Text = text.Text;
                        cont.TextNoConfirmation = text.NoConfirmation;
                        break;
                    case ContentType.Email:
                        ContentEmail email = item.CastTo<ContentEmail>();
                        cont.Text = email.Text;
                        // The subject is written only when version 1.13 of the document generator
                        // schema is present in storage.
                        if (Context.Storage.IsSchemaCreated(DADocGeneratorSchema_1_0.c_name, "1.13"))
                        {
                            cont.Subject = email.Subject;
                        }

                        break;
                    case ContentType.Group:
                        break;
                    case ContentType.Paper:
                        ContentPaper paper = item.CastTo<ContentPaper>();
                        cont.FileGuid = paper.Path;
                        cont.UniqueGuid = paper.Path;
                        break;
                    case ContentType.Template:
                        ContentTemplate template = item.CastTo<ContentTemplate>();
                        // A paper name is recorded only for templates that were not imported by a
                        // user and that have a paper. Otherwise it is an empty string.
                        if (!template.IsUserImported && template.PaperRef != null)
                            cont.Paper = template.PaperRef.Name;
                        else cont.Paper = "";
                        cont.FileGuid = template.Path;
                        cont.UniqueGuid = template.Path;
                        cont.TutorialHelpId = template.TutorialHelpId;
                        cont.Classifications = template.Classifications.Select(x => x.ClassificationItem.Value["fr"]).ToList();
                        break;
                    case ContentType.Chain:
                        ContentChain chain = item.CastTo<ContentChain>();
                        // A chain lists its parts by the names of their referenced contents.
                        cont.Childs = chain.Parts.Select(x => x.ContentRef.Name).ToList();
                        cont.TutorialHelpId = chain.TutorialHelpId;
                        break;

                }

                // A content with a file is exported only when the file exists or the option is
                // set, and in that case the file is bundled too. Otherwise both the entry and the
                // file are dropped. Contents without a file are always exported.
                if (!string.IsNullOrEmpty(cont.FileGuid))
                {
                    string filename = Path.Combine(ModelPath, cont.FileGuid);
                    if (this.OptIgnoreFileExists || File.Exists(filename))
                    {
                        m_Files.Add(filename);
                        lib.Add(cont);
                    }
                }
                else
                {
                    lib.Add(cont);
                }
            }
        }

        /// <summary>
        /// Copies the four masculine and feminine forms and the extra key of each plural form into
        /// a fresh list.
        /// </summary>
        protected void ExportLibraryPlural(IEnumerable<PluralForm> plurals)
        {
            Library.Plurals = new List<OBVATO.Core.DocGenerator.Plural_1_0>();

            foreach (var item in plurals)
            {
                Plural_1_0 plural = new Plural_1_0();
                plural.MasculineSingular = item.MasculineSingular;
                plural.MasculinePlural = item.MasculinePlural;
                plural.FeminineSingular = item.FeminineSingular;
                plural.FemininePlural = item.FemininePlural;
                plural.ExtraKey = item.ExtraKey;
                Library.Plurals.Add(plural);
            }
        }

        #endregion
    }
}
