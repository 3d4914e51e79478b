/*
 * Builds Word documents through Office interop and manages stored generator content.
 * CreateWordFieldDoc writes the loaded merge fields, grouped by group code, into a three-column
 * table with a live MERGEFIELD for each field. GenerateNCPCPiece fills most fields with
 * placeholder text, merges each qualifying template into its paper model, and saves the result as
 * a .dotx under a library and help-id folder. It then writes an SQL script listing the saved
 * documents, and all of that work runs inside a progress model's start action. ResetContent
 * empties the content table in a storage transaction, InsertTextContent swaps the selection for a
 * content control, and NcpcDoc and JCDocSource are plain data carriers.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Messages;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.ValriRio.Fields;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using AlvoBex.Client;
using Microsoft.Office.Interop.Word;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace OBVATO.ValriRio.Word
{
    public static class FieldsTools
    {
        static bool isinitialized = false;

        static bool CheckDocGeneratorContext()
        {
            return true;
        }

        /// <summary>
        /// Opens a hidden document, sizes a table from the field groups, fills it row by row by
        /// index, and only then makes the window visible.
        /// </summary>
        public static void CreateWordFieldDoc()
        {
            CheckDocGeneratorContext();
            var context = Singleton<Contexts>.Instance.CurrentContext;
            Microsoft.Office.Interop.Word.Documents documents = WordApplicationHelper.WordApplication.Documents;

            Microsoft.Office.Interop.Word._Document docaide;

            // The fourth argument of Documents.Add is Visible, so the document stays hidden until
            // the last line of this method shows its window.
            docaide = documents.Add(Type.Missing, Type.Missing, Type.Missing, false);

            var loader = new FieldLoader90(context);
            loader.EnumerateBlocField();
            // The query is lazy and is grouped twice below; both passes see the same order, so the
            // row count computed first matches the rows written second.
            var l_Fields = loader.GetFieldList(false).Where(x => x.GroupCode != "BDO");

            // One header row per group plus one row per field; groups A with 3 fields and B with 2
            // give 2 + 5 = 7 rows. Rows are later addressed by index, so the table must have
            // exactly this many.
            int nCountRow = 0;
            foreach (var groupes in l_Fields.GroupBy(x => x.GroupCode))
            {
                nCountRow += 1 + groupes.Count();
            }

            Microsoft.Office.Interop.Word.Tables tables = docaide.Tables;
            // Columns are field code, description and the merge field; the table goes at the
            // selection, which is the start of the new empty document.
            Microsoft.Office.Interop.Word.Table tbl = tables.Add(docaide.ActiveWindow.Selection.Range, nCountRow, 3, Type.Missing, Type.Missing);
            // Selecting the whole table makes the paragraph settings on the next lines apply to
            // every cell at once.
            tbl.Select();
            docaide.ActiveWindow.Selection.ParagraphFormat.SpaceAfter = 0;
            docaide.ActiveWindow.Selection.ParagraphFormat.SpaceBefore = 0;
            docaide.ActiveWindow.Selection.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphLeft;
            tbl.Borders.OutsideLineStyle = Microsoft.Office.Interop.Word.WdLineStyle.wdLineStyleSingle;
            tbl.Borders.OutsideColorIndex = Microsoft.Office.Interop.Word.WdColorIndex.wdBlack;
            tbl.Borders.InsideLineStyle = Microsoft.Office.Interop.Word.WdLineStyle.wdLineStyleSingle;
            tbl.Borders.InsideColorIndex = Microsoft.Office.Interop.Word.WdColorIndex.wdBlack;
            // Word table rows are numbered from 1.
            int nIndexRow = 1;
            foreach (var groupes in l_Fields.GroupBy(x => x.GroupCode))
            {
                Microsoft.Office.Interop.Word.Row r1 = tbl.Rows[nIndexRow];
                // After the merge the header row holds a single cell spanning all three columns,
                // so its range takes the whole group title.
                r1.Cells.Merge();
                r1.Range.Text = groupes.Key + " - " + groupes.First().GroupDescription;
                r1.Range.Font.Bold = 1;
                r1.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
                r1.Shading.Texture = WdTextureIndex.wdTextureNone;
                r1.Shading.BackgroundPatternColorIndex = WdColorIndex.wdGray25;
                r1.Height = 20f;
                nIndexRow++;
                // Groups come out in the order their first field appears; inside a group, fields
                // are sorted by code.
                foreach (var field in groupes.OrderBy(x => x.Code))
                {
                    var cnt = tbl.Cell(nIndexRow, 1);
                    cnt.Range.Text = field.Code;
                    cnt = tbl.Cell(nIndexRow, 2);
                    cnt.Range.Text = field.Description;
                    cnt = tbl.Cell(nIndexRow, 3);
                    var range = cnt.Range;
                    // Collapsing to the start puts the field inside the cell instead of replacing
                    // the cell range with its end-of-cell mark.
                    range.Collapse(Microsoft.Office.Interop.Word.WdCollapseDirection.wdCollapseStart);
                    // With wdFieldEmpty, Word reads the field type from the text, so "MERGEFIELD "
                    // plus the code yields a merge field named after the code.
                    docaide.Fields.Add(range, Microsoft.Office.Interop.Word.WdFieldType.wdFieldEmpty, "MERGEFIELD " + field.Code, false);
                    nIndexRow++;
                }
            }
            docaide.ActiveWindow.Visible = true;
        }

        public static void CheckContentReference(string refByFileName, string refToFileName)
        {

        }



        public static void GenerateWordDoc(bool asModele)
        {

        }

        

        public static void GenerateNCPCPiece()
        {
            CheckDocGeneratorContext();
            var context = Singleton<Contexts>.Instance.CurrentContext;
            var pieces = ContentBaseCollection.GetContentOfTypes(null, ContentType.Doc).ToList();

            var destPath = JCPathHelper.GetJcDocumentPathFromContext(context);
            // Output root is a "_NCPC" folder under the document path. It is removed recursively
            // first; if that fails the error is ignored and generation goes on over whatever is
            // still there.
            destPath = Path.Combine(destPath, "_NCPC");
            if (Directory.Exists(destPath))
            {
                try
                {
                    Directory.Delete(destPath, true);
                }
                catch
                {
                }
            }
            Directory.CreateDirectory(destPath);
            var modelPath = JCPathHelper.GetJcSrvPathFromContext(Singleton<Contexts>.Instance.CurrentContext, JCPathHelper.c_Modele);
            var forms = new PluralFormCollection(null);
            forms.Load();
            var loaderDoc = new FieldLoader90(context);

            // Values are loaded first and then mostly overwritten below, so only the fields the
            // conditions skip keep their loaded value.
            loaderDoc.LoadAllValue();
            foreach (var field in loaderDoc.GetFieldList(false))
            {
                // "_Status" is 7 characters, so these codes are "W" plus two characters plus
                // "_Status", e.g. "W12_Status"; the first three characters ("W12") are the
                // resource key for the value.
                if (field.Code.StartsWith("W") && field.Code.EndsWith("_Status") && field.Code.Length == 10)
                {
                    field.Value = OBVATO.ValriRio.Fields.WordFieldDesc.ResourceManager.GetString(field.Code.Substring(0, 3));
                }
                else if (!field.Code.Contains("_GN_")
                    && (!field.Code.StartsWith("GEN_") || (field.Code.StartsWith("GEN_") && field.Code == "GEN_City")))
                    field.Value = "<pv>[INSCRIRE " + field.Description + "]</pv>";
            }
            // Bloc fields are enumerated after the values are set.
            loaderDoc.EnumerateBlocField();
            var m_Progress = new JCProgressModel(new OBVATO.Core.Types.JCProgress());
            m_Progress.Title = "Création des documents du NCPC";
            m_Progress.Progress.Description = "";

            // Only templates with a library other than "Bureau" and a tutorial help id qualify,
            // sorted by name. The query is lazy and is evaluated again by Count and by the loop.
            var templateNums = pieces.OfType<ContentTemplate>().Where(x=> !string.IsNullOrEmpty(x.Library) && x.Library != "Bureau" && !string.IsNullOrEmpty(x.TutorialHelpId)).OrderBy(x=>x.Name);
            var nicpPieces = new List<NcpcDoc>();
            // The loop moves the progress one step per template; the maximum has one step beyond
            // that.
            m_Progress.Progress.Maximum = templateNums.Count() + 1;
            // Nothing runs until Start at the end of the method; the work is handed to
            // JCUIDispatcher.ExecuteTask from the start action.
            m_Progress.OnStartAction = () =>
            {
                JCUIDispatcher.ExecuteTask(() =>
                {
                    foreach (var template in templateNums)
                    {
                        m_Progress.Progress.IncrementValue(template.Name);
                        // This cast and the folder creation come before the try, so an exception
                        // thrown here is not handled by the per-template catch below.
                        ContentPaper paper = (ContentPaper)template.PaperRef;
                        // Layout is root\library (alphanumeric only)\help id\template name.dotx.
                        var libpath = Path.Combine(destPath, template.Library.ToAlphaNumeric());
                        var infopath = Path.Combine(libpath, template.TutorialHelpId);
                        Directory.CreateDirectory(infopath);

                        var sTemplatePathModel = Path.Combine(modelPath, template.Path);
                        var sPaperPathModel = Path.Combine(modelPath, paper.Path);

                        try
                        {

                            var doc = WordApplicationHelper.NewDocument(sPaperPathModel, false, context);
                            var loaderModele = new JCUndetermintateWizardModel("");

                            var docbuild = new ValriRioWordGenerator(doc, loaderDoc, context);

                            ValriRioWordHelper.HookInsertBlock(docbuild);

                            docbuild.OptMergeBlocOnly = false;
                            docbuild.OptDisableAccord = true;

                            // Moving the selection to the end of the story makes the template
                            // merge append after the paper model's content.
                            doc.ActiveWindow.Selection.EndKey(WdUnits.wdStory);
                            docbuild.FusionElem(template);
                            docbuild.FusionDocument();
                            doc.ActiveWindow.Selection.HomeKey(WdUnits.wdStory);
                            var cname = template.Name.CapitalizeEachFirstLetterFromPhrase().ToAlphaNumeric();
                            // Names longer than 100 characters are cut to 100 before the extension
                            // is added.
                            if (cname.Length > 100)
                                cname = cname.Substring(0, 100);
                            var modelename = Path.Combine(infopath, cname + ".dotx");

                            doc.SaveAs(modelename, WdSaveFormat.wdFormatXMLTemplate);
                            // Pages are counted from the saved result; Close(false) then discards
                            // any later change without saving again.
                            var page = doc.ComputeStatistics(WdStatistic.wdStatisticPages);
                            doc.Close(false);
                            var npc = new NcpcDoc(false);
                            npc.Guid = "DOC-" + template.Path ;
                            npc.Name = template.Name;
                            npc.Page = page;
                            // Path is stored relative to the root: with root "C:\x\_NCPC" and file
                            // "C:\x\_NCPC\Lib\H1\Name.dotx", the +1 skips the separator and leaves
                            // "Lib\H1\Name.dotx".
                            npc.Path = modelename.Substring(destPath.Length + 1);
                            npc.HelpId = template.TutorialHelpId;
                            // Plus signs and spaces are trimmed from both ends, so "1.2+ " becomes
                            // "1.2".
                            npc.Version = template.Version.Trim("+ ".ToCharArray());
                            nicpPieces.Add(npc);
                        }
                        catch (Exception e)
                        {
                            // A failing template is reported by name and skipped; no NcpcDoc is
                            // added, so it is left out of the script and the loop goes on.
                            var sMessage = e.Message;
                            JCMsgBox.ShowError(template.Name + " : " + sMessage);
                        }
                    }


                    // The script clears t_documents and inserts every saved document in one
                    // multi-row INSERT; a comma is put before each row but the first. With no
                    // documents, VALUES is followed directly by ";".
                    var first = true;
                    var stb = new StringBuilder();
                    stb.AppendLine(@"DELETE FROM t_documents;");
                    stb.AppendLine(@"INSERT INTO t_documents (id_document, titre, page_count, guide_ref, doc_version, format, relative_path) VALUES");
                    foreach (var p in nicpPieces)
                    {
                        if (!first)
                        {
                            stb.Append(",");
                        }
                        else
                        {
                            first = false;
                        }
                        // Single quotes in string values are doubled for SQL literals, and the
                        // page count goes in unquoted. The format column is "JE" or "Word" from
                        // IsJe, and documents built above pass false, giving "Word".
                        stb.AppendLine(string.Format(" ('{0}', '{1}', {2}, '{3}', '{4}', '{5}', '{6}' ) ", p.Guid.Replace("'", "''"), p.Name.Replace("'", "''"), p.Page, p.HelpId.Replace("'", "''"), p.Version.Replace("'", "''"), p.IsJe ? "JE" : "Word", p.Path.Replace("'", "''")));
                    }
                    stb.AppendLine(";");
                    File.WriteAllText(Path.Combine(destPath, "ncpc_documents.sql"), stb.ToString());
                    // The progress ends only after the script file is written.
                    m_Progress.End();
                });
            };
            m_Progress.Start();
        }

        #region Remise à zéro de l'arbre

        public static void GeneratePartsDoc()
        {

        }

        /// <summary>
        /// Returns false after showing an error if the transaction throws, and true otherwise.
        /// </summary>
        public static bool ResetContent()
        {
            CheckDocGeneratorContext();
            var context = Singleton<Contexts>.Instance.CurrentContext;
            try
            {
                context.Storage.Transaction(() =>
               {
                   using (DbCommand l_Cmd = context.Storage.CreateCommand())
                   {
                       // In PostgreSQL, CASCADE also truncates every table that references
                       // docgenerator.content by foreign key.
                       l_Cmd.CommandText = @"TRUNCATE docgenerator.content CASCADE;";
                       l_Cmd.ExecuteNonQuery();
                   }
                   return Status.OK;
               }, false, true);
            }
            catch
            {
                JCMsgBox.ShowError("Impossible de supprimer les éléments");
                return false;
            }
            return true;
        }
        #endregion

        #region ** Insertion de champs spéciaux dans le document **

        /// <summary>
        /// The selection is deleted and a control is added where it was. "datesansjour" gives a
        /// date without weekday, "jourdate" one with the weekday name, and any other value a
        /// rich-text control.
        /// </summary>
        public static void InsertTextContent(string contenttype)
        {
            Document currentDocument = WordApplicationHelper.WordApplication.ActiveDocument;
            Range monRange = currentDocument.ActiveWindow.Selection.Range;
            monRange.Delete(Type.Missing, Type.Missing);

            ContentControl monControle = null;

            String texte = "";
            if (contenttype == "datesansjour")
            {
                texte = "Cliquez ici pour entrer une date";
                monControle = currentDocument.ActiveWindow.Selection.Range.ContentControls.Add(WdContentControlType.wdContentControlDate);
                monControle.DateDisplayFormat = "d MMMM yyyy";
            }
            else if (contenttype == "jourdate")
            {
                texte = "Cliquez ici pour entrer une date";
                monControle = currentDocument.ActiveWindow.Selection.Range.ContentControls.Add(WdContentControlType.wdContentControlDate);
                monControle.DateDisplayFormat = "dddd, d MMMM yyyy";
            }
            else
            {
                texte = "Cliquez ici pour entrer du texte";
                monControle = currentDocument.ActiveWindow.Selection.Range.ContentControls.Add(WdContentControlType.wdContentControlRichText);
            }
            monControle.SetPlaceholderText(null, null, texte);
            // Automatic font colour and yellow highlight make the placeholder stand out in the
            // page.
            monControle.Range.Font.ColorIndex = WdColorIndex.wdAuto;
            monControle.Range.HighlightColorIndex = WdColorIndex.wdYellow;
            //Laisse le contrôle visible
            monControle.Range.Font.Hidden = 0;


            // Moving to the end of the document and typing a paragraph takes the cursor out of the
            // new control, so later typing does not go into it.
            currentDocument.ActiveWindow.Selection.EndKey(WdUnits.wdStory);
            currentDocument.ActiveWindow.Selection.TypeParagraph();

        }

        #endregion


    }


    /// <summary>
    /// Holds one saved document for a row of the SQL script; IsJe picks the value of the format
    /// column.
    /// </summary>
    public class NcpcDoc
    {
        public NcpcDoc(bool isje)
        {
            IsJe = isje;
        }

        public string Guid { get; set; }

        public string Name { get; set; }
        public int Page { get; set; }

        public string Path { get; set; }
        public string HelpId { get; set; }
        public bool IsJe { get; set; }
        public string Version { get; set; }
    }

    public class JCDocSource
    {
        public JCDocSource()
        {
            TimeStamp = DateTime.Now;
        }
        /// <summary>
        /// TimeStamp is set to the local time at construction; SessionToken, IsModel and
        /// Classifications are left for the caller to set.
        /// </summary>
        public JCDocSource(Context context, string matterNum = null)
        {
            TimeStamp = DateTime.Now;
            Instance  = JCPathHelper.GetInstanceFromContext(context);
            LoginId   = context.CurrentLoginId;
            MatterNum = matterNum;
        }
        /// <summary>
        /// Nom de l'instance de travail de ce poste
        /// </summary>
        public String Instance { get; set; }

        /// <summary>
        /// Token de session pour l'authentification SSO
        /// </summary>
        public String SessionToken { get; set; }

        /// <summary>
        /// Identifiant d'utilisateur (login_id)
        /// </summary>
        public Int32 LoginId { get; set; }

        /// <summary>
        /// Libellé du dossier courant
        /// </summary>
        public String MatterNum { get; set; }

        /// <summary>
        /// Indique si le document est un modèle
        /// </summary>
        public Boolean IsModel { get; set; }

        public String Classifications { get; set; }

        /// <summary>
        /// Indique la date de création de cet objet
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Returns an empty string instead of throwing if serialization fails.
        /// </summary>
        public String AsJSON()
        {
            var result = "";

            try
            {
                result = Newtonsoft.Json.JsonConvert.SerializeObject(this);
            }
            catch
            {
                // NOP
            }

            return result;
        }

        /// <summary>
        /// Returns null if the JSON cannot be read. Json.NET calls the parameterless constructor
        /// and then sets properties, so a TimeStamp in the JSON replaces the construction time.
        /// </summary>
        public static JCDocSource FromJSON(String json)
        {
            JCDocSource result = null;

            try
            {
                result = Newtonsoft.Json.JsonConvert.DeserializeObject<JCDocSource>(json);
            }
            catch
            {
                // NOP
            }

            return result;
        }
    }
}
