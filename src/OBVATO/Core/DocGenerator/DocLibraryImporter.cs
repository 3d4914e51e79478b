/*
 * Imports a document library into the local store and then writes its model files to disk.
 * ImportData fills missing content versions from the library version, then imports plural forms
 * and then contents. Content import decides, per item, whether to create, update or skip a record,
 * and queues model files as pairs of archive name and target path in m_Files. ImportFiles later
 * reads that queue and extracts the matching entries under "Doc/" from the zip, plus every entry
 * under "Html/". File writes therefore only cover contents processed before ImportFiles runs.
 */
using Ionic.Zip;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;
using Ionic;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Classes;

namespace OBVATO.Core.DocGenerator
{
    public class DocLibraryImporter : LibraryImporter
    {
        public DocLibraryImporter(Library_2_0 library, Context context)
            : base(library, context)
        {
            // Stores the context again on this class so the import helpers below can pass it to
            // every entity they create.
            Context = context;
        }

        public override Status ImportData(Library_2_0 library)
        {
            // This status is never reassigned, so ImportData returns Success whatever the plural
            // or content import did.
            Status st = Status.Success;
            DocLibrary_2_0 docLibrary = library.CastTo<DocLibrary_2_0>();

            foreach (Content_1_0 item in docLibrary.Contents)
            {
                // Items without their own version inherit the library version, so later version
                // comparisons always have a value to parse when the library has one.
                if (string.IsNullOrEmpty(item.Version)) item.Version = docLibrary.Version;
            }

            // Plurals are imported before contents; the two steps share no state.
            ImportLibraryPlural(docLibrary.Plurals);
            ImportLibraryContents(docLibrary.Contents,docLibrary.License);
            return st;
        }

        public override Status ImportFiles(ZipFile zip)
        {
            Status st = Status.Success;
            // If the default dotx model is missing from ModelPath, it is queued so that
            // "Doc/jcbloc.dotx" is extracted along with the content models.
            string defaultDotxModel = Path.Combine(ModelPath, "jcbloc.dotx");
            if (!File.Exists(defaultDotxModel)) m_Files.Add(new Tuple<string, string>("jcbloc.dotx", defaultDotxModel));
            foreach (Tuple<string, string> fileMap in m_Files)
            {
                // Archive names are matched with case-sensitive equality, so "doc/x" would not
                // match "Doc/x".
                string pack1 = "Doc/" + fileMap.Item1;
                ZipEntry ze1 = zip.Entries.FirstOrDefault(x => x.FileName == pack1);
                // Queued files whose entry is absent from the zip are skipped without changing the
                // status, and targets that do not resolve under ModelPath are skipped as well.
                if (ze1 != null && IsInsideModelPath(fileMap.Item2))
                {
                    try
                    {
                        // The existing file is deleted first and then recreated with
                        // FileMode.Create, so the extracted entry fully replaces it.
                        if (File.Exists(fileMap.Item2))
                        {
                            File.Delete(fileMap.Item2);
                        }

                        using (var fs = new System.IO.FileStream(fileMap.Item2, System.IO.FileMode.Create))
                        {
                            ze1.Extract(fs);
                        }
                    }
                    catch (Exception) { st = Status.ErrorDocGeneratorFolderNotExists; }
                }
            }

            // Html entries are matched case-insensitively and flattened into ModelPath:
            // "Html/sub/page.css" becomes ModelPath/page.css, so two entries with the same file
            // name overwrite each other and the last one wins.
            foreach (ZipEntry entry in zip.Entries.Where(x => x.FileName.StartsWith("Html/", StringComparison.OrdinalIgnoreCase)))
            {
                string fileName = Path.Combine(ModelPath, Path.GetFileName(entry.FileName));
                try
                {
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                    string ext = Path.GetExtension(fileName);
                    // A variant such as "page.html_w" or "page.html_h" also removes "page.html"
                    // from ModelPath, so the plain file cannot remain alongside the new variant.
                    if (ext.Equals(".html_w", StringComparison.InvariantCultureIgnoreCase) || ext.Equals(".html_h", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string fileNameModel = Path.ChangeExtension(fileName, ".html");
                        if (File.Exists(fileNameModel)) File.Delete(fileNameModel);
                    }
                    using (FileStream fs = new FileStream(fileName, FileMode.Create))
                    {
                        entry.Extract(fs);
                    }
                }
                catch (Exception) { }
            }

            return st;
        }

        protected void ImportLibraryPlural(List<Plural_1_0> plurals)
        {
            // Builds the lookup key as form and extra key joined by "|", for example ("cheval",
            // "animal") gives "cheval|animal"; any "\n\r" sequence also becomes "|".
            Func<string, string, string> funcKey = (f, k) => (f + "|" + k).Replace("\n\r", "|");

            PluralFormCollection pluralForms = new PluralFormCollection(Context);
            pluralForms.Load();

            Dictionary<string, PluralForm> pluralDict = null;

            // Distinct uses the same case-insensitive key as the dictionary, so stored forms that
            // differ only in case collapse to the first one instead of making ToDictionary throw.
            pluralDict = pluralForms.Distinct(new DelegateEquity<PluralForm>((x, y) => funcKey(x.MasculineSingular, x.ExtraKey).Equals(funcKey(y.MasculineSingular, y.ExtraKey), StringComparison.OrdinalIgnoreCase),
                            x => funcKey(x.MasculineSingular, x.ExtraKey).ToUpper().GetHashCode())).
                            ToDictionary(x => funcKey(x.MasculineSingular, x.ExtraKey), StringComparer.OrdinalIgnoreCase);

            foreach (Plural_1_0 item in plurals)
            {
                string funcKeyLabel = funcKey(item.MasculineSingular, item.ExtraKey);
                // Only unknown keys are created; an existing plural form with the same key is left
                // as it is, even if its other forms differ.
                if (!pluralDict.ContainsKey(funcKeyLabel))
                {
                    PluralForm plural = new PluralForm(Context);
                    plural.MasculineSingular = item.MasculineSingular;
                    plural.MasculinePlural = item.MasculinePlural;
                    plural.FeminineSingular = item.FeminineSingular;
                    plural.FemininePlural = item.FemininePlural;
                    plural.ExtraKey = item.ExtraKey;
                    plural.Save();
                    // Registering the new form prevents a second incoming plural with the same key
                    // from being saved twice in one import.
                    pluralDict[funcKeyLabel] = plural;
                }
            }
        }

        protected void ImportLibraryContents(List<Content_1_0> contents,string license)
        {
            #region key
            Dictionary<string, ClassificationItem> keyDict = null;
            ClassificationDef cDef = BTClassification.GetClassificationDef(Context, ClassificationSystemIds.ContentKeywords, true);
            if (cDef != null)
            {
                // The keyword tree is flattened, so nested keywords can be matched by label just
                // like top-level ones.
                List<ClassificationItem> allItems = cDef.Items.GetRecursiveList();

                // Keywords are first keyed by their French label, case-insensitively, with the
                // first item kept when labels collide.
                keyDict = allItems.Distinct(new DelegateEquity<ClassificationItem>(
                       (x, y) => x.Value["fr"].Equals(y.Value["fr"], StringComparison.OrdinalIgnoreCase),
                       x => x.Value["fr"].ToUpper().GetHashCode())).
                       ToDictionary(x => x.Value["fr"], StringComparer.OrdinalIgnoreCase);

                foreach (var item in allItems)
                {
                    // English labels are then added only where no entry exists yet, so an incoming
                    // keyword matches in either language and French wins a clash.
                    if (!keyDict.ContainsKey(item.Value["en"]))
                    {
                        keyDict[item.Value["en"]] = item;
                    }
                }
            }
            #endregion key

            #region system classifications
            Dictionary<string, ClassificationItem> systemClassificationsDict = new Dictionary<string, ClassificationItem>();
            ClassificationDef cDefLib = new ClassificationDef(Context);
            Criterion critLib = new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, ClassificationSystemIds.DocumentType);
            var gBError = cDefLib.Load(critLib);
            // If the document-type definition fails to load, the dictionary stays empty and no
            // template receives a classification.
            if (gBError == Status.Success)
            {
                // Unlike the other lookups, this one is case-sensitive, so an incoming
                // classification must match the French label exactly.
                systemClassificationsDict = cDefLib.Items.Distinct(new DelegateEquity<ClassificationItem>((x, y) => string.Equals(x.Value["fr"], y.Value["fr"]), x => x.Value["fr"].GetHashCode()))
                    .ToDictionary(x => x.Value["fr"]);
            }

            #endregion

            #region current file
            Dictionary<string, ContentBase> currentFiles = null;

            ContentBaseCollection currentContents = new ContentBaseCollection(Context);
            currentContents.Load();
            // Existing contents are keyed as "ElemType:Name", for example "Template:Invoice",
            // case-insensitively. The key decides between creating and updating, and also resolves
            // parent papers and chain parts.
            var contentDict = currentContents.Distinct(new DelegateEquity<ContentBase>((x, y) => string.Equals(x.ElemType.ToString() + ":" + x.Name, y.ElemType.ToString() + ":" + y.Name, StringComparison.OrdinalIgnoreCase),
                                                                                x => (x.ElemType.ToString() + ":" + x.Name).ToUpper().GetHashCode())).
                                                                                ToDictionary(x => x.ElemType.ToString() + ":" + x.Name, StringComparer.OrdinalIgnoreCase);

            // File-backed contents are also indexed by Path, which the code below sets to the
            // item's FileGuid. A Path shared by two contents makes Add throw and stops the import.
            currentFiles = new Dictionary<string, ContentBase>();
            currentContents.OfType<ContentDoc>().ToList().ForEach(x => currentFiles.Add(x.Path, x));
            currentContents.OfType<ContentPaper>().ToList().ForEach(x => currentFiles.Add(x.Path, x));
            currentContents.OfType<ContentTemplate>().ToList().ForEach(x => currentFiles.Add(x.Path, x));
            #endregion

            ContentBase baseCon;
            foreach (Content_1_0 item in contents)
            {
                ContentType content;
                // Items whose ContentType is not an exact enum name are skipped entirely.
                if (Enum.TryParse(item.ContentType, out content))
                {
                    baseCon = null;
                    string key = content.ToString() + ":" + item.ContentName;
                    if (!contentDict.ContainsKey(key))
                    {
                        ContentBase baseParentCon = null;
                        switch (content)
                        {
                            case ContentType.Doc:
                                ContentDoc doc = new ContentDoc(Context);
                                doc.Path = item.FileGuid;
                                doc.UniqueGuid = item.FileGuid;
                                if (item.RepeatParams != null)
                                {
                                    doc.IsRepeat = true;
                                    doc.RepeatParamRef.RepeatFormat = item.RepeatParams.RepeatFormat;
                                    doc.RepeatParamRef.RepeatType = item.RepeatParams.RepeatType;
                                }
                                baseCon = doc;
                                baseCon.ElemType = ContentType.Doc;
                                break;
                            case ContentType.Text:
                                ContentText txt = null;
                                if (!string.IsNullOrEmpty(item.UniqueGuid))
                                {
                                    // A text can reuse an existing record with the same UniqueGuid
                                    // even when no content with its type and name exists.
                                    txt = currentContents.FirstOrDefault(x => x.UniqueGuid == item.UniqueGuid) as ContentText;
                                }
                                if (txt != null)
                                {
                                    Version vers = null;
                                    if (Version.TryParse(item.Version, out vers))
                                    {
                                        // If the incoming version is not newer, for example 1.2
                                        // against a stored 1.2, the item is skipped. An
                                        // unparseable incoming version lets the text be
                                        // overwritten.
                                        if (vers <= txt.VersionObj) continue;
                                    }
                                }
                                if (txt == null) txt = new ContentText(Context);
                                txt.Text = item.Text;
                                txt.NoConfirmation = item.TextNoConfirmation;
                                baseCon = txt;
                                baseCon.ElemType = ContentType.Text;
                                break;
                            case ContentType.Email:
                                ContentEmail mail = null;
                                if (!string.IsNullOrEmpty(item.UniqueGuid))
                                {
                                    mail = currentContents.FirstOrDefault(x => x.UniqueGuid == item.UniqueGuid) as ContentEmail;
                                }
                                // Emails reuse a record with the same UniqueGuid like texts do,
                                // but without any version check, so the incoming text and subject
                                // always apply.
                                if (mail == null) mail = new ContentEmail(Context);
                                mail.Text = item.Text;
                                mail.Subject = item.Subject;
                                baseCon = mail;
                                baseCon.ElemType = ContentType.Email;
                                break;
                            case ContentType.Group:
                                // Group items create nothing: baseCon stays null, so nothing is
                                // saved or queued.
                                break;
                            case ContentType.Paper:
                                ContentPaper paper = new ContentPaper(Context);
                                paper.Path = item.FileGuid;
                                paper.UniqueGuid = item.FileGuid;
                                baseCon = paper;
                                baseCon.ElemType = ContentType.Paper;
                                break;
                            case ContentType.Template:
                                ContentTemplate template = new ContentTemplate(Context);
                                template.Path = item.FileGuid;
                                template.UniqueGuid = item.FileGuid;
                                template.TutorialHelpId = item.TutorialHelpId;
                                if (!string.IsNullOrEmpty(item.Paper))
                                {

                                    // A template that names a paper is created only if "Paper:"
                                    // plus that name is already in contentDict. Papers created
                                    // earlier in the same loop count, so papers must come before
                                    // their templates in the list.
                                    if (contentDict.TryGetValue("Paper:" + item.Paper, out baseParentCon))
                                    {
                                        template.PaperId = baseParentCon.Id;
                                        baseCon = template;
                                        baseCon.ElemType = ContentType.Template;
                                    }
                                }
                                else
                                {
                                    // A template without a paper is marked as user imported and
                                    // always created.
                                    template.IsUserImported = true;
                                    baseCon = template;
                                    baseCon.ElemType = ContentType.Template;
                                }
                                // This runs even when the paper was not found and the template
                                // will not be saved. For a new template the links are only added
                                // to its collection.
                                AssignClassifications(template, item.Classifications, systemClassificationsDict);
                                break;
                            case ContentType.Chain:
                                ContentChain chain = new ContentChain(Context);
                                foreach (var item2 in item.Childs)
                                {
                                    // Each child is resolved as "Template:" plus its name;
                                    // unresolved children are dropped, so templates must precede
                                    // the chain to be linked.
                                    if (contentDict.TryGetValue("Template:" + item2, out baseParentCon)) chain.Parts.Add(new ContentParts(Context) { ContentId = baseParentCon.Id });
                                }
                                baseCon = chain;
                                baseCon.ElemType = ContentType.Chain;
                                chain.TutorialHelpId = item.TutorialHelpId;
                                break;
                        }
                        // If another content already owns this FileGuid, no new record is created;
                        // only the existing record's version and its model file are handled.
                        if (baseCon != null && !string.IsNullOrEmpty(item.FileGuid))
                        {
                            ContentBase currentFile = null;
                            if (currentFiles.TryGetValue(item.FileGuid, out currentFile))
                            {
                                string destinationModelName = Path.Combine(ModelPath, item.FileGuid);
                                // When the model is missing on disk, or in the test environment,
                                // the existing record takes the incoming version and the model is
                                // queued to overwrite ModelPath/FileGuid.
                                if (!File.Exists(destinationModelName) || Context.Environment == ContextEnvironment.Test)
                                {
                                    currentFile.Version = item.Version;
                                    currentFile.Save();
                                    m_Files.Add(new Tuple<string, string>(item.FileGuid, destinationModelName));
                                }
                                else
                                {
                                    // A record without a version counts as "1.0", so any parseable
                                    // incoming version above it counts as an update.
                                    if (string.IsNullOrEmpty(currentFile.Version)) currentFile.Version = "1.0";
                                    Version currentVersion = null;
                                    Version newVersion = null;
                                    // Version compares fields numerically: "1.10" is newer than
                                    // "1.2". If either side fails to parse, nothing is queued.
                                    if (Version.TryParse(currentFile.Version, out currentVersion) && Version.TryParse(item.Version, out newVersion))
                                    {
                                        if (newVersion > currentVersion)
                                        {
                                            string destinationModelFolder = Path.Combine(ModelPath, "MAJ");
                                            if (!Directory.Exists(destinationModelFolder))
                                            {
                                                try
                                                {
                                                    // A failure here is ignored; the later extraction
                                                    // into the missing folder then fails and sets the
                                                    // error status in ImportFiles.
                                                    Directory.CreateDirectory(destinationModelFolder);
                                                }
                                                catch { }
                                            }
                                            // The newer model is queued beside the live one rather
                                            // than over it, for example FileGuid "abc" at 2.1 goes
                                            // to MAJ/abc.2_1.
                                            string uptDst = Path.Combine(destinationModelFolder, item.FileGuid + "." + newVersion.ToString().Replace('.', '_'));
                                            m_Files.Add(new Tuple<string, string>(item.FileGuid, uptDst));
                                        }
                                    }
                                }
                                // Clearing baseCon stops the item from also being saved as a new
                                // record below.
                                baseCon = null;
                            }
                        }
                        if (baseCon != null)
                        {
                            baseCon.Name = item.ContentName;
                            baseCon.Description = item.Description;
                            baseCon.Version = item.Version;
                            baseCon.LicenceCode = license;
                            // Doc, Paper and Template records already carry their FileGuid, and
                            // reused texts or emails keep their own guid, so the item's UniqueGuid
                            // fills only the blanks.
                            if (string.IsNullOrEmpty(baseCon.UniqueGuid)) baseCon.UniqueGuid = item.UniqueGuid;
                            if (m_Library != null) baseCon.Library = m_Library.LibraryName;
                            AssignKeywords(baseCon, item.Keywords, keyDict);
                            // A failed save does not stop the loop, and the object is still
                            // registered in contentDict below.
                            Status st = baseCon.Save();
                            if (st != Status.Success)
                            {
                                string[] body = baseCon.ValidationManager.GetErrorMessages();
                            }
                            // Registering the new content lets later items in the same list find
                            // it as a parent paper or chain part, and treats a repeated key as an
                            // update.
                            contentDict[key] = baseCon;
                            if (!string.IsNullOrEmpty(item.FileGuid))
                            {
                                string destinationModelName = Path.Combine(ModelPath, item.FileGuid);
                                // A newly created file-backed content always queues its model into
                                // ModelPath, replacing any file of that name.
                                m_Files.Add(new Tuple<string, string>(item.FileGuid, destinationModelName));
                            }
                        }
                    }
                    else
                    {
                        // The update branch changes only the tutorial id when one is given,
                        // template classifications, and text or email bodies; name, description
                        // and keywords stay as stored.
                        baseCon = contentDict[key];
                        if (!string.IsNullOrEmpty(item.TutorialHelpId))
                        {
                            baseCon.TutorialHelpId = item.TutorialHelpId;
                        }
                        // The cast yields null for non-templates, and AssignClassifications then
                        // returns without doing anything.
                        AssignClassifications(baseCon as ContentTemplate, item.Classifications, systemClassificationsDict);
                        if (baseCon is ContentText)
                        {
                            (baseCon as ContentText).Text = item.Text;
                            (baseCon as ContentText).NoConfirmation = item.TextNoConfirmation;
                        }
                        if (baseCon is ContentEmail)
                        {
                            (baseCon as ContentEmail).Text = item.Text;
                            (baseCon as ContentEmail).Subject = item.Subject;
                        }
                        Status st = baseCon.Save();
                        if (st != Status.Success)
                        {
                            string[] body = baseCon.ValidationManager.GetErrorMessages();
                        }

                        if (!string.IsNullOrEmpty(item.FileGuid))
                        {
                            string destinationModelName = Path.Combine(ModelPath, item.FileGuid);
                            // This mirrors the shared-file case: a missing model or the test
                            // environment refreshes the stored version and queues an overwrite.
                            if (!File.Exists(destinationModelName) || Context.Environment == ContextEnvironment.Test)
                            {
                                baseCon.Version = item.Version;
                                if (m_Library != null) baseCon.Library = m_Library.LibraryName;
                                baseCon.Save();
                                m_Files.Add(new Tuple<string, string>(item.FileGuid, destinationModelName));
                            }
                            else
                            {
                                string destinationModelFolder = Path.Combine(ModelPath, "MAJ");
                                if (!Directory.Exists(destinationModelFolder))
                                {
                                    try
                                    {
                                        Directory.CreateDirectory(destinationModelFolder);
                                    }
                                    catch { }
                                }
                                // This is the record just saved, and its stored Version is not
                                // changed on this path, so a newer model is queued to MAJ instead
                                // of replacing the live file.
                                ContentBase currentFile = contentDict[key];
                                if (string.IsNullOrEmpty(currentFile.Version)) currentFile.Version = "1.0";
                                Version currentVersion = null;
                                Version newVersion = null;
                                if (Version.TryParse(currentFile.Version, out currentVersion) && Version.TryParse(item.Version, out newVersion))
                                {
                                    if (newVersion > currentVersion)
                                    {
                                        string uptDst = Path.Combine(destinationModelFolder, item.FileGuid + "." + newVersion.ToString().Replace('.', '_'));
                                        m_Files.Add(new Tuple<string, string>(item.FileGuid, uptDst));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private bool IsInsideModelPath(string path)
        {
            try
            {
                // An empty ModelPath falls back to the current directory.
                string basePath = Path.GetFullPath(string.IsNullOrEmpty(ModelPath) ? "." : ModelPath);
                // The trailing separator makes "C:\ModelsOld\a" fail against base "C:\Models",
                // which a bare prefix test would accept.
                if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString())) basePath += Path.DirectorySeparatorChar;
                // Both paths are made absolute first, so "C:\Models\..\x.docx" becomes "C:\x.docx"
                // and is rejected. Any exception from path resolution also gives false.
                return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void AssignKeywords(ContentBase c, List<string> list, Dictionary<string, ClassificationItem> keyDict)
        {
            if (c != null)
            {
                // The obligatory-classification rule is turned off so the content can be saved
                // with only keyword links.
                c.Classifications.DisableObligatoryRule = true;
            }
            // Duplicate keywords in the item collapse; lookup goes through keyDict's own comparer.
            foreach (string itemKeyword in list.Distinct())
            {
                ClassificationItem currentKeyword;
                if (!keyDict.TryGetValue(itemKeyword, out currentKeyword))
                {
                    // An unknown keyword is created with the same text as both its French and
                    // English label.
                    Dictionary<string, string> dict = new Dictionary<string, string>()
                                        {
                                            { "fr", itemKeyword},
                                            {"en", itemKeyword}
                                         };
                    var cDef = BTClassification.GetClassificationDef(Context, ClassificationSystemIds.ContentKeywords, false);
                    currentKeyword = BTClassification.CreateClassificationItem(cDef, dict, Context);
                    currentKeyword.Save();
                    // Caching the new item keeps later contents in the same import from creating
                    // it again.
                    keyDict[itemKeyword] = currentKeyword;
                }
                var keywordLink = new ClassificationItemLink(Context);
                keywordLink.ClassificationItem = currentKeyword;
                // A link is added for each keyword without checking existing links, so repeating
                // an import on a content can add the same keyword again.
                c.Classifications.Add(keywordLink);
            }
        }

        private void AssignClassifications(ContentTemplate c, List<string> list, Dictionary<string, ClassificationItem> systemClassificationsDict)
        {
            bool isAssign = false;
            if (c != null)
            {
                // The rule is disabled before the early return so it is off even when nothing is
                // assigned.
                c.Classifications.DisableObligatoryRule = true;
            }
            if (c == null || list == null || list.Count == 0) return;

            // A template that already has any document-type classification is left alone, so
            // existing ones are never replaced or extended.
            if (c.Classifications.Any(x => systemClassificationsDict.Values.Any(y => y.Id == x.ClassificationItemId))) return;
            foreach (string itemClassification in list.Distinct())
            {
                // Names not found among the document types are ignored.
                if (systemClassificationsDict.TryGetValue(itemClassification, out ClassificationItem systemClassification))
                {
                    ClassificationItemLink classificationItemLink = new ClassificationItemLink(Context);
                    classificationItemLink.ClassificationItem = systemClassification;
                    classificationItemLink.SyncWithRelatedObject(c, ClassificationItemLinkAttributes.ObjectId);
                    c.Classifications.Add(classificationItemLink);
                    isAssign = true;
                }
            }
            // Links are saved here only for a template that already exists; a new template gets no
            // separate save of them here.
            if (isAssign && !c.IsNew) c.Classifications.Save();
        }
    }
}
