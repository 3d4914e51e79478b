/*
 * Converts Word documents and HTML text between the field conventions of this content store, using
 * Word interop. There are three jobs: exporting a document to filtered HTML with each field's
 * displayed result replaced by a brace placeholder, upgrading content to the 9.0 field names, and
 * importing a Word file as a new template. ForEachStoryRange walks every story and shape text
 * frame, and it feeds both PrepareHtmlRange and UpgradeRange. UpgradeText parses the placeholders
 * PrepareHtmlRange writes, such as "{ACCORD_tag result}". Both mapping tables are static caches,
 * built from the current context on first use and shared by every later call.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.ValriRio.Fields;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using Microsoft.Office.Interop.Word;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace OBVATO.ValriRio.Word
{
    public static class ValriRioWordTools
    {
        #region Export HTML

        /// <summary>
        /// Opens docPath read-only, exports it through ExportDocToHtml and then closes it without
        /// saving, so the field-result changes made for the export never reach the source file.
        /// Returns false when the document cannot be opened or the export throws. Exceptions from
        /// the export and from the close are logged, not rethrown.
        /// </summary>
        public static bool ExportToHtml(string docPath, string htmlPath)
        {
            bool retVal = false;
            Microsoft.Office.Interop.Word.Document doc = WordApplicationHelper.OpenReadOnly(docPath, true);
            if (doc != null)
            {
                try
                {
                    retVal = ExportDocToHtml(doc, htmlPath);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex);
                }
                try
                {
                    doc.Close(false);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Rewrites every field result of the open document in memory, then saves a copy as
        /// filtered HTML at htmlPath. The caller decides whether the Word document itself is later
        /// saved. Returns false if an existing file at htmlPath cannot be deleted or if preparing
        /// or saving throws.
        /// </summary>
        public static bool ExportDocToHtml(Microsoft.Office.Interop.Word.Document doc, string htmlPath)
        {
            // An existing target is deleted first. If the delete fails, the method returns before
            // the document is touched.
            if (File.Exists(htmlPath))
            {
                try
                {
                    File.Delete(htmlPath);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex);
                    return false;
                }
            }

            try
            {
                ForEachStoryRange(doc, PrepareHtmlRange);

                doc.SaveAs(FileName: htmlPath,
                           FileFormat: Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatFilteredHTML,
                           LockComments: false,
                           AddToRecentFiles: false);
            }
            catch (Exception ex)
            {
                LoggerHelper.Exception(Log, ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Calls the action on every story of the document, each story of a type included (the
        /// headers and footers of later sections are linked to the first), and on the text frame
        /// of each shape anchored in it. A shape without a text frame throws, and that shape is
        /// skipped.
        /// </summary>
        public static void ForEachStoryRange(Microsoft.Office.Interop.Word.Document doc, Action<Microsoft.Office.Interop.Word.Range> action)
        {
            foreach (Microsoft.Office.Interop.Word.Range story in doc.StoryRanges)
            {
                // NextStoryRange follows the chain of further stories of the same type, such as
                // the header of each later section. The loop ends when it returns null.
                for (Microsoft.Office.Interop.Word.Range range = story; range != null; range = range.NextStoryRange)
                {
                    action(range);

                    // This outer catch covers a story whose ShapeRange cannot be read. That
                    // story's shapes are skipped, and the loop goes on to the next linked story.
                    try
                    {
                        foreach (Shape shape in range.ShapeRange)
                        {
                            try
                            {
                                action(shape.TextFrame.ContainingRange);
                            }
                            catch { }
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Replaces the visible result of each field in the range with a text placeholder, so the
        /// filtered HTML shows which field stood there. Fields whose code matches none of the three
        /// keywords keep their result. Any failure on one field skips only that field, except
        /// cancellation, which is rethrown to stop the whole export.
        /// </summary>
        private static void PrepareHtmlRange(Microsoft.Office.Interop.Word.Range range)
        {
            foreach (Field field in range.Fields)
            {
                try
                {
                    Microsoft.Office.Interop.Word.Range code = field.Code;
                    // TrimStart drops the whitespace before the keyword. The keyword tests below
                    // are ordinal-free, case-sensitive StartsWith calls against uppercase text.
                    string field_code = code.Text.TrimStart();

                    if (field_code.StartsWith("MERGEFIELD".ToUpper() + " "))
                    {
                        field.Result.Text = "{" + field_code + "}";
                    }
                    else if (field_code.StartsWith("JASK".ToUpper()))
                    {
                        field.Result.Text = "{" + field_code + "}";
                    }
                    else if (field_code.StartsWith("ACCORD".ToUpper() + " "))
                    {
                        // Index 7 skips "ACCORD " (six letters plus a space). For example, the
                        // code "ACCORD Civ \si Mme" gives the tag "Civ \si Mme", which becomes
                        // "Civ-si-Mme". With the current result "M.", the field then shows
                        // "{ACCORD_Civ-si-Mme M.}". Folding the switches into hyphens keeps the
                        // tag free of spaces, which lets UpgradeText later split the tag from the
                        // result at the first space.
                        string tag = field_code.Substring(7);
                        tag = tag.Replace(" \\si ", "-si-").Replace(" \\sr ", "-sr-");
                        field_code = "{" + "ACCORD".ToUpper() + "_" + tag + " " + field.Result.Text + "}";
                        field.Result.Text = field_code;
                    }
                }
                catch (OperationCanceledException) { throw; }
                catch { }
            }
        }

        #endregion

        #region Upgrade 9.0

        /// <summary>
        /// Cache of old field names mapped to new names, read once from Field90Mapping.csv. Keys
        /// compare case-insensitively. A value of "N/A" means the field is to be removed. Nothing
        /// in this class resets it, so a changed CSV is only seen by a new process.
        /// </summary>
        private static Dictionary<string, string> m_FieldMappings90;
        /// <summary>
        /// Cache of bloc field codes mapped to replacement field codes, built once from the Doc
        /// contents. Keys compare case-sensitively. Like the field mapping cache, nothing in this
        /// class resets it.
        /// </summary>
        private static Dictionary<string, string> m_BlocMappings90;

        /// <summary>
        /// Upgrades every stored item whose major version is below 9, in two passes. The first pass
        /// rewrites the Word files of docs, papers and templates in place. The second rewrites the
        /// HTML of texts and emails in memory. An item is stamped "9.0.4+" and saved only when its
        /// upgrade reports success. When toHtml is set, a third pass regenerates an HTML rendering
        /// for every template, whatever its version. This pass runs after the files have been
        /// upgraded.
        /// </summary>
        public static void UpgradeAllContentTo90(bool toHtml = true, string library = null)
        {
            var listof = ContentBaseCollection.GetContentOfTypes(Singleton<Contexts>.Instance.CurrentContext,
                                                                ContentType.Doc, ContentType.Paper, ContentType.Template);
            if (library != null)
            {
                // When a library is given, items of that library are kept, and so are items that
                // have no library at all.
                listof = listof.Where(x => x.Library == library || string.IsNullOrEmpty(x.Library)).ToList();
            }

            string jcpath_model = Core.Utils.JCPathHelper.GetJcSrvPathFromContext(Singleton<Contexts>.Instance.CurrentContext, Core.Utils.JCPathHelper.c_Modele);

            foreach (ContentBase cb in listof)
            {
                if (cb.VersionObj.Major < 9)
                {
                    string path = "";
                    if (cb is ContentDoc) path = Path.Combine(jcpath_model, cb.CastTo<ContentDoc>().Path);
                    else if (cb is ContentPaper) path = Path.Combine(jcpath_model, cb.CastTo<ContentPaper>().Path);
                    else if (cb is ContentTemplate) path = Path.Combine(jcpath_model, cb.CastTo<ContentTemplate>().Path);

                    // Items whose model file is missing are skipped and keep their old version, so
                    // a later run will try them again.
                    if (!string.IsNullOrEmpty(path) && File.Exists(path))
                    {
                        if (ValriRioWordTools.UpgradeToField90(path))
                        {
                            cb.Version = "9.0.4+";
                            cb.Save();
                        }
                    }
                }
            }

            listof = ContentBaseCollection.GetContentOfTypes(Singleton<Contexts>.Instance.CurrentContext,
                                                                ContentType.Text, ContentType.Email);
            if (library != null)
            {
                listof = listof.Where(x => x.Library == library || string.IsNullOrEmpty(x.Library)).ToList();
            }

            foreach (ContentBase cb in listof)
            {
                if (cb.VersionObj.Major < 9)
                {
                    string html = "";
                    if (cb is ContentText) html = cb.CastTo<ContentText>().Text;
                    else if (cb is ContentEmail) html = cb.CastTo<ContentEmail>().Text;

                    // The string is upgraded through ref, and it is written back to the item only
                    // if UpgradeText completed without throwing.
                    if (ValriRioWordTools.UpgradeHtmlToField90(ref html))
                    {
                        if (cb is ContentText) cb.CastTo<ContentText>().Text = html;
                        else if (cb is ContentEmail) cb.CastTo<ContentEmail>().Text = html;

                        cb.Version = "9.0.4+";
                        cb.Save();
                    }
                }
            }

            if (toHtml)
            {
                listof = ContentBaseCollection.GetContentOfTypes(Singleton<Contexts>.Instance.CurrentContext,
                                                                ContentType.Template);
                if (library != null)
                {
                    listof = listof.Where(x => x.Library == library || string.IsNullOrEmpty(x.Library)).ToList();
                }

                foreach (ContentTemplate ct in listof.OfType<ContentTemplate>())
                {
                    try
                    {
                        string path = Path.Combine(jcpath_model, ct.Path);

                        Microsoft.Office.Interop.Word.Document doc = null;

                        // A template linked to a paper starts from a new document based on the
                        // paper. The paper's stored Path is passed as it is. The template's own
                        // file is used only when there is no paper.
                        if (ct.PaperRef != null)
                        {
                            string paper_path = "";
                            if (ct.PaperRef is ContentPaper) paper_path = ((ContentPaper)ct.PaperRef).Path;
                            doc = WordApplicationHelper.NewDocument(paper_path, writable: false, context: Singleton<Contexts>.Instance.CurrentContext);
                        }
                        else
                        {
                            doc = WordApplicationHelper.NewDocument(path, writable: false, context: Singleton<Contexts>.Instance.CurrentContext);
                        }
                        var loader = new Fields.FieldLoader90(Singleton<Contexts>.Instance.CurrentContext);
                        loader.EnumerateBlocField();
                        var generator = new ValriRioWordGenerator(doc, loader, loader.Context);
                        if (ct.PaperRef != null)
                        {
                            // The selection is moved to the very end of the paper document before
                            // the template is merged in by FusionElem.
                            doc.ActiveWindow.Selection.EndKey(WdUnits.wdStory);
                            generator.FusionElem(ct);
                        }
                        // The generator is set to merge blocs only, and the fused document is
                        // exported next to the template file with an .html extension. The document
                        // is then closed without saving.
                        generator.OptMergeBlocOnly = true;
                        generator.FusionDocument();

                        ValriRioWordTools.ExportDocToHtml(doc, Path.ChangeExtension(path, ".html"));
                        WordApplicationHelper.CloseDocument(doc, false);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Opens the file, upgrades its fields and saves it, either in place or to saveTo. The
        /// document is closed without saving afterwards, since UpgradeDocToField90 has already
        /// saved it. Returns false if opening fails or if the upgrade throws, including a failure
        /// to load the mapping CSV.
        /// </summary>
        public static bool UpgradeToField90(string docPath, string saveTo = "")
        {
            bool retVal = false;
            Microsoft.Office.Interop.Word.Document doc = WordApplicationHelper.OpenDocument(docPath, false);
            if (doc != null)
            {
                try
                {
                    retVal = UpgradeDocToField90(doc, saveTo);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex);
                }
                try
                {
                    doc.Close(false);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex);
                }
            }

            return retVal;
        }

        public static bool UpgradeDocToField90(Microsoft.Office.Interop.Word.Document doc, string saveTo = "")
        {
            // The mappings are loaded outside the try block. If the CSV cannot be read, the
            // exception leaves this method instead of making it return false.
            var mappings = BuildFieldMappings90();

            try
            {
                ForEachStoryRange(doc, range =>
                {
                    try
                    {
                        // A failure in one story range is ignored, so the other stories are still
                        // upgraded and the document is still saved.
                        UpgradeRange(range, mappings);
                    }
                    catch { }
                });

                // An empty saveTo saves over the opened file. Otherwise the document is saved as
                // .docx at saveTo, and Word then treats that new file as the document's file.
                if (string.IsNullOrEmpty(saveTo))
                {
                    doc.Save();
                }
                else
                {
                    doc.SaveAs(FileName: saveTo,
                               FileFormat: Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatXMLDocument,
                               LockComments: false,
                               AddToRecentFiles: false);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Exception(Log, ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true and replaces html only when UpgradeText completes. On an exception, html
        /// keeps its old value, the error is logged and false is returned. A missing mapping file
        /// throws out of this method, because the mappings are loaded before the try.
        /// </summary>
        public static bool UpgradeHtmlToField90(ref string html)
        {
            var mappings = BuildFieldMappings90();
            try
            {
                html = UpgradeText(html, mappings);
                return true;
            }
            catch (Exception ex)
            {
                LoggerHelper.Exception(Log, ex);
                return false;
            }
        }

        /// <summary>
        /// Rewrites the MERGEFIELD, ACCORD and FILLIN fields of one range to their 9.0 form. The
        /// fields are copied to a list first, because the loop deletes fields and replaces field
        /// codes as it goes.
        /// </summary>
        private static void UpgradeRange(Microsoft.Office.Interop.Word.Range range, Dictionary<string, string> mappings)
        {
            char[] charsToTrim = { ' ', '"' };

            foreach (Field field in range.Fields.OfType<Field>().ToList())
            {
                try
                {
                    Microsoft.Office.Interop.Word.Range code = field.Code;
                    string field_code = code.Text.TrimStart();

                    if (field_code.StartsWith("MERGEFIELD".ToUpper() + " "))
                    {
                        // Index 10 skips "MERGEFIELD". Spaces and quotes are then trimmed from
                        // both ends. For example, ' MERGEFIELD "Nom" \* MERGEFORMAT' gives 'Nom"
                        // \* MERGEFORMAT'. The split at the first space then yields the name Nom
                        // and the argument '\* MERGEFORMAT'. If Nom maps to Name, the code becomes
                        // 'MERGEFIELD Name \* MERGEFORMAT' and the result becomes '{Name}'.
                        field_code = field_code.Substring(10).Trim(charsToTrim);

                        string field_first = field_code;
                        string field_arg = "";
                        int pos = field_code.IndexOf(" ");
                        if (pos > 0)
                        {
                            field_first = field_code.Substring(0, pos).Trim(charsToTrim);
                            field_arg = field_code.Substring(pos + 1).Trim(charsToTrim);
                        }

                        // Names starting with "BDO_" are looked up only in the bloc table, never
                        // in the CSV mappings. A match replaces the whole code and drops the
                        // arguments. The result still shows the old name.
                        if (field_first.StartsWith("BDO_"))
                        {
                            Dictionary<string, string> dico_blocs = BuildBlocMappings90();

                            string mapper = "";
                            if (dico_blocs.TryGetValue(field_first, out mapper))
                            {
                                field.Code.Text = mapper;
                                field.Result.Text = "{" + field_first + "}";
                            }
                        }
                        else
                        {
                            string mapper = "";
                            if (mappings.TryGetValue(field_first, out mapper))
                            {
                                // The "N/A" marker deletes the field along with its result. An
                                // unmapped name leaves the field untouched.
                                if (mapper == "N/A")
                                {
                                    field.Delete();
                                }
                                else
                                {
                                    // Trim removes the trailing space that is left when the field
                                    // had no arguments.
                                    field_code = ("MERGEFIELD".ToUpper() + " " + mapper + " " + field_arg).Trim();
                                    field.Code.Text = field_code;
                                    field.Result.Text = "{" + mapper + "}";
                                }
                            }
                        }
                    }
                    else if (field_code.StartsWith("ACCORD".ToUpper() + " "))
                    {
                        // Index 6 skips "ACCORD", and Trim removes the space. Unlike the
                        // MERGEFIELD branch, quotes are not trimmed, and "N/A" is not treated
                        // specially here. The mapped value is used as the new name.
                        field_code = field_code.Substring(6).Trim();

                        string field_first = field_code;
                        string field_arg = "";
                        int pos = field_code.IndexOf(" ");
                        if (pos > 0)
                        {
                            field_first = field_code.Substring(0, pos);
                            field_arg = field_code.Substring(pos + 1);
                        }

                        string mapper = "";
                        if (mappings.TryGetValue(field_first, out mapper))
                        {
                            field_code = ("ACCORD".ToUpper() + " " + mapper + " " + field_arg).Trim();
                            field.Code.Text = field_code;
                            // The displayed result can itself hold brace placeholders, so it goes
                            // through the same text upgrade as the HTML content.
                            field.Result.Text = UpgradeText(field.Result.Text, mappings);
                        }
                    }
                    else if (field_code.StartsWith("FILLIN "))
                    {
                        // The FILLIN field is replaced by the code JDAskOption produces. Both its
                        // question and its default answer come from the field's current result,
                        // and the original FILLIN switches are discarded.
                        var options = new JDAskOption();
                        options.Question = field.Result.Text;
                        options.DefaultAnswer = field.Result.Text;

                        field_code = options.Code;
                        field.Code.Text = field_code;
                    }
                }
                catch (OperationCanceledException) { throw; }
                catch { }
            }
        }

        /// <summary>
        /// Scans txt for each "{...}" token and rewrites it using the mappings. Plain tokens are
        /// read as merge field names. ACCORD_ tokens are read as a tag followed by text, and that
        /// text is upgraded recursively. Null gives an empty string. A '{' with no later '}' ends
        /// the scan. Replace substitutes every occurrence of the matched token text, so identical
        /// tokens elsewhere in txt change at the same time.
        /// </summary>
        private static string UpgradeText(string txt, Dictionary<string, string> mappings)
        {
            if (txt == null) return "";

            int pos = txt.IndexOf('{');
            int pos_close = pos < 0 ? -1 : txt.IndexOf('}', pos);
            while (pos >= 0 && pos_close >= 0)
            {
                string old_field = txt.Substring(pos + 1, pos_close - pos - 1);
                // A token's text may be interrupted by "<Run ...>" tags. When both an opening and
                // a closing tag are present, all "</Run>" closers are removed, and then each
                // "<Run" tag up to the position IndexOfEndingSequence gives for its '>'. Only the
                // parsed copy is cleaned; the span replaced in txt still includes the tags.
                if (old_field.Contains("<Run") && old_field.Contains("</Run>"))
                {
                    old_field = old_field.Replace("</Run>", "");
                    while (old_field.Contains("<Run"))
                    {
                        int start_pos = old_field.IndexOf("<Run");
                        int end_pos = old_field.IndexOfEndingSequence('<', '>', start_pos);
                        old_field = old_field.Remove(start_pos, end_pos - start_pos + 1);
                    }
                }

                if (old_field.TrimStart().StartsWith("ACCORD_", StringComparison.OrdinalIgnoreCase))
                {
                    // An ACCORD_ token can contain nested braced placeholders in its text, so its
                    // end is found with IndexOfEndingSequence from the opening brace, not at the
                    // first '}'.
                    pos_close = txt.IndexOfEndingSequence('{', '}', pos);
                    old_field = txt.Substring(pos + 1, pos_close - pos - 1).TrimStart();
                    if (old_field.Contains("<Run") && old_field.Contains("</Run>"))
                    {
                        old_field = old_field.Replace("</Run>", "");
                        while (old_field.Contains("<Run"))
                        {
                            int start_pos = old_field.IndexOf("<Run");
                            int end_pos = old_field.IndexOfEndingSequence('<', '>', start_pos);
                            old_field = old_field.Remove(start_pos, end_pos - start_pos + 1);
                        }
                    }

                    // A token with no space after its tag is left unchanged. In that case pos is
                    // not moved, and the search simply continues after the current brace.
                    int pos_op = old_field.IndexOf(' ');
                    if (pos_op > 0)
                    {
                        string tag_text = old_field.Substring(pos_op + 1);
                        old_field = old_field.Substring(0, pos_op);

                        // The ACCORD_ prefix is swapped for "MERGEFIELD " so that JDFieldOption
                        // can read the tag. On "N/A" or on no mapping, the prefix is swapped back,
                        // and the tag keeps its old name.
                        old_field = old_field.Trim().Replace("ACCORD_", "MERGEFIELD".ToUpper() + " ");
                        var options = new JDFieldOption(old_field);
                        string mapper = "";
                        if (mappings.TryGetValue(options.Tag, out mapper))
                        {
                            if (mapper == "N/A")
                            {
                                old_field = old_field.Replace("MERGEFIELD".ToUpper() + " ", "ACCORD_");
                            }
                            else
                            {
                                // Switches in the mapped name are folded into hyphens, the same
                                // way PrepareHtmlRange folds them. This keeps the new tag a single
                                // space-free word.
                                mapper = mapper.Replace(" \\si ", "-si-").Replace(" \\sr ", "-sr-");
                                old_field = "ACCORD_" + mapper;
                            }
                        }
                        else
                        {
                            old_field = old_field.Replace("MERGEFIELD".ToUpper() + " ", "ACCORD_");
                        }

                        string new_field = "{" + old_field + " " + UpgradeText(tag_text, mappings) + "}";

                        txt = txt.Replace(txt.Substring(pos, pos_close - pos + 1), new_field);
                        // Leaves pos on the closing brace of the new token, so the next search
                        // starts after it and does not scan the recursively upgraded text again.
                        pos += new_field.Length - 1;
                    }
                }
                else
                {
                    // Bare names such as "{Nom}" get the MERGEFIELD prefix, so that they parse the
                    // same way as tokens that already have it.
                    if (!old_field.TrimStart().StartsWith("MERGEFIELD".ToUpper() + " "))
                        old_field = "MERGEFIELD".ToUpper() + " " + old_field;

                    var options = new JDFieldOption(old_field);
                    string mapper = "";
                    if (mappings.TryGetValue(options.Tag, out mapper))
                    {
                        if (mapper == "N/A")
                        {
                            txt = txt.Replace(txt.Substring(pos, pos_close - pos + 1), "");
                            // Removing the token moves the following text back onto pos. Stepping
                            // back one keeps a brace that now sits at pos reachable by the search
                            // from pos + 1. For example, "a{X}{Y}" becomes "a{Y}". pos goes from 1
                            // to 0, and the search from 1 finds the '{' of the second token.
                            pos--;
                        }
                        else
                        {
                            options.Tag = mapper;
                            mapper = "{" + options.Code + "}";
                            txt = txt.Replace(txt.Substring(pos, pos_close - pos + 1), mapper);
                            // For example, if a token of length 6 replaces the match at pos 5, pos
                            // becomes 10, the new '}'. The next search then starts at 11.
                            pos += mapper.Length - 1;
                        }
                    }
                    else
                    {
                        mapper = "???";
                    }
                }

                // This guard keeps the start index of IndexOf within the string length.
                if (txt.Length >= pos + 1)
                    pos = txt.IndexOf('{', pos + 1);
                else
                    pos = -1;

                pos_close = pos < 0 ? -1 : txt.IndexOf('}', pos + 1);
            }

            return txt;
        }

        /// <summary>
        /// Reads the mapping file from the model folder of the context that is current at the first
        /// call. The file is read as ASCII, separated by semicolons, with a header row. Rows with
        /// fewer than two columns or an empty name or value are skipped, and a later row for the
        /// same name overrides an earlier one. The cache is assigned only after the whole file has
        /// been read, so a missing or unreadable file throws and leaves the cache empty for the
        /// next attempt.
        /// </summary>
        private static Dictionary<string, string> BuildFieldMappings90()
        {
            if (m_FieldMappings90 == null)
            {
                var mappings90 = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string sPath = Core.Utils.JCPathHelper.GetJcSrvPathFromContext(Singleton<Contexts>.Instance.CurrentContext, Core.Utils.JCPathHelper.c_Modele);
                sPath = Path.Combine(sPath, @"Field90Mapping.csv");
                FileStream fs = new FileStream(sPath, FileMode.Open, FileAccess.Read);
                using (CsvReader cr = new CsvReader(fs, false, Encoding.ASCII, ';'))
                {
                    cr.ReadHeader();
                    CsvRow row = null;
                    do
                    {
                        row = cr.ReadRow();
                        if (row != null && row.Count >= 2 && !string.IsNullOrEmpty(row[0]) && !string.IsNullOrEmpty(row[1]))
                        {
                            mappings90[row[0]] = row[1];
                        }
                    }
                    while (row != null);
                }
                m_FieldMappings90 = mappings90;
            }

            return m_FieldMappings90;
        }

        /// <summary>
        /// Builds bloc replacements from every Doc content. A doc with a repeat type becomes a
        /// JDAskOption that allows multiple answers, takes its question from the doc name and uses
        /// a tag chosen by repeat type, with "PER" as the fallback. Docs with one of three BDO_
        /// prefixes map to fixed MERGEFIELD codes. Other docs add no entry. A later doc with the
        /// same FieldCode overrides an earlier one.
        /// </summary>
        private static Dictionary<string, string> BuildBlocMappings90()
        {
            if (m_BlocMappings90 == null)
            {
                m_BlocMappings90 = new Dictionary<string, string>();

                var listof = ContentBaseCollection.GetContentOfTypes(Singleton<Contexts>.Instance.CurrentContext,
                                                                ContentType.Doc).OfType<ContentDoc>().ToList();
                foreach (ContentDoc cd in listof)
                {
                    if (cd.RepeatParamRef != null && !string.IsNullOrEmpty(cd.RepeatParamRef.RepeatType))
                    {
                        var options = new JDAskOption();
                        options.AllowMultiple = true;
                        options.Question = cd.Name;
                        // The PERCC type shares the PER tag, and it is told apart only by the
                        // suffix added to its question.
                        if (cd.RepeatParamRef.RepeatType == "PERCC")
                        {
                            options.Tag = "PER";
                            options.Question += " (copie conforme)";
                        }
                        else if (cd.RepeatParamRef.RepeatType == "ADMTO") options.Tag = "ADM";
                        else if (cd.RepeatParamRef.RepeatType == "DIRTO") options.Tag = "DIR";
                        else if (cd.RepeatParamRef.RepeatType == "SHRTO") options.Tag = "SHR";
                        else options.Tag = "PER";

                        options.BlocTag = cd.FieldCode;

                        m_BlocMappings90[cd.FieldCode] = options.Code;
                    }
                    else if (cd.FieldCode.StartsWith("BDO_Inscrire_-_", StringComparison.OrdinalIgnoreCase))
                    {
                        m_BlocMappings90[cd.FieldCode] = "MERGEFIELD BDO_Inscrire";
                    }
                    else if (cd.FieldCode.StartsWith("BDO_bloc_date_sans_jour", StringComparison.OrdinalIgnoreCase))
                    {
                        m_BlocMappings90[cd.FieldCode] = "MERGEFIELD BDO_bloc_date_sans_jour";
                    }
                    else if (cd.FieldCode.StartsWith("BDO_bloc_jour,_date", StringComparison.OrdinalIgnoreCase))
                    {
                        m_BlocMappings90[cd.FieldCode] = "MERGEFIELD BDO_bloc_jour,_date";
                    }
                }
            }

            return m_BlocMappings90;
        }

        #endregion

        #region Import omnis

        /// <summary>
        /// Upgrades the fields of fDoc, then stores it as a new user-imported template. The
        /// template is named after the file and saved as a .dotx in the folder of the Word template
        /// given for the context. The template is created whether or not the upgrade succeeded. The
        /// returned status is the initial value set here, because no later step assigns it.
        /// </summary>
        public static OBVATO.Core.DataObjects.Status ImportDocOmnis(string fDoc, Context context)
        {
            Status s = Status.GInitVal;
            Microsoft.Office.Interop.Word.Document doc = WordApplicationHelper.OpenDocument(fDoc, true);
            if (doc != null)
            {
                // UpgradeDocToField90 saves the upgraded document to this random temporary .docx,
                // so the file at fDoc is not overwritten.
                string temp_save = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx");
                try
                {
                    bool b = UpgradeDocToField90(doc, temp_save);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex);
                }

                ContentTemplate ct = new ContentTemplate(context);
                ct.Name = System.IO.Path.GetFileNameWithoutExtension(fDoc);
                ct.IsUserImported = true;

                // The new GUID serves both as the template's unique id and as the name of its
                // file.
                ct.UniqueGuid = Guid.NewGuid().ToString().Replace("{", "").Replace("}", "");

                string wpath = WordApplicationHelper.GetWordTemplate("", context);
                ct.Path = ct.UniqueGuid + ".dotx";
                string fPath = System.IO.Path.Combine(Path.GetDirectoryName(wpath), ct.Path);

                try
                {
                    // The record is saved only after the .dotx has been written. If the SaveAs
                    // throws, neither the record save nor the close runs, and the error is only
                    // logged.
                    doc.SaveAs(FileName: fPath,
                               FileFormat: Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatXMLTemplate);
                    ct.Save();
                    doc.Close(SaveChanges: false);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex);
                }
            }

            return s;
        }

        #endregion

        #region Internal

        private static OBVATO.Utilities.Logging.Logger m_logger;
        /// <summary>
        /// Creates the logger on first access and reuses it for every later log call in this class.
        /// </summary>
        private static OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.ValriRio.Word.JCWordTools");

                return m_logger;
            }
        }
        #endregion
    }
}
