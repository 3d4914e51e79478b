using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;
using OBVATO.ValriRio.Fields;
using AlvoBex.Client;
using Microsoft.Office.Interop.Word;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OBVATO.ValriRio.Word
{
    /// <summary>
    /// Document generation in Word: a template (with its paper) is put in a new document, the
    /// generator merges its fields and blocs, and the document is left open for the user. The
    /// desktop generation reads the database through FieldLoader90; the web one reads the web
    /// service through FieldLoaderWeb90 and works on bloc files downloaded to a temp folder.
    /// </summary>
    public static class ValriRioWordHelper
    {
        /// <summary>
        /// The merge fields that stand for an input area of the document (the 9.0 upgrade turns
        /// the "BDO_Inscrire" and date blocs into these fields): each is replaced with a content
        /// control, a date picker with its display format or a rich text area (null format).
        /// </summary>
        private static readonly Dictionary<string, string> c_InputFields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "BDO_Inscrire", null },
            { "BDO_bloc_date_sans_jour", "d MMMM yyyy" },
            { "BDO_bloc_jour,_date", "dddd, d MMMM yyyy" },
        };

        private static readonly HashSet<OBVATO.Core.Storage.DbStorage> s_RegisteredStorages = new HashSet<OBVATO.Core.Storage.DbStorage>();

        /// <summary>
        /// Registers the storage schemas of the document generator (contents, plural forms, text
        /// values and their indexed views) in the storage of the context, once per storage; a
        /// null context is the current one. False when there is no storage or the registration
        /// fails.
        /// </summary>
        public static bool CheckDocGeneratorContext(Context context = null)
        {
            if (context == null)
                context = Singleton<Contexts>.Instance.CurrentContext;
            if (context == null || context.Storage == null)
                return false;

            lock (s_RegisteredStorages)
            {
                if (s_RegisteredStorages.Contains(context.Storage))
                    return true;
                if (context.Storage.RegisterSchema(new DocGeneratorSchema_1_7()) != Status._Ok)
                    return false;
                context.Storage.RegisterSchema(new DocGeneratorIndexedSchema_1_1());
                s_RegisteredStorages.Add(context.Storage);
                return true;
            }
        }

        /// <summary>
        /// The local folder of the model and bloc files downloaded from the web service, created
        /// when missing.
        /// </summary>
        public static string GetTempModelDir()
        {
            string temp = Path.Combine(Path.GetTempPath(), "JCMODEL");
            if (!Directory.Exists(temp))
                Directory.CreateDirectory(temp);
            return temp;
        }

        #region Desktop generation
        /// <summary>
        /// Generates one document from a template, its fields forced to the related objects
        /// (matter, actor...). init sets the generator's question and preview handlers before the
        /// merge. Null when the generator is refused or Word cannot create the document.
        /// </summary>
        public static Document Generate(ContentTemplate template, Action<ValriRioWordGenerator> init, params object[] relatedToObjs)
        {
            Context context = template.Context;
            if (!CheckDocGeneratorContext(context))
                return null;

            var loader = new FieldLoader90(context);
            loader.EnumerateBlocField();
            if (relatedToObjs != null && relatedToObjs.Length > 0)
                loader.ForceValues(relatedToObjs);

            bool withPaper;
            Document doc = CreateDocument(template, context, out withPaper);
            if (doc == null)
                return null;

            var generator = new ValriRioWordGenerator(doc, loader, context);
            HookInsertBlock(generator);
            init?.Invoke(generator);

            // With a paper, the document is the paper and the template goes at its end.
            if (withPaper)
            {
                doc.ActiveWindow.Selection.EndKey(WdUnits.wdStory);
                generator.FusionElem(template);
            }
            generator.FusionDocument();
            doc.ActiveWindow.Selection.HomeKey(WdUnits.wdStory);
            return doc;
        }

        /// <summary>
        /// Mail merge: the template once for each record of the repeater, one after the other in
        /// one document, each on a new page. init runs before the first record (it may give the
        /// repeater the loader it fills).
        /// </summary>
        public static Document GenerateWithRepeater(ContentTemplate template, IFieldRepeater repeater, Action<ValriRioWordGenerator> init)
        {
            Context context = template.Context;
            if (!CheckDocGeneratorContext(context))
                return null;

            var loader = new FieldLoader90(context);
            loader.EnumerateBlocField();

            ContentPaper paper = template.PaperRef;
            Document doc = paper != null
                ? WordApplicationHelper.NewDocument(paper.Path, false, context)
                : WordApplicationHelper.NewDocument(true);
            if (doc == null)
                return null;

            var generator = new ValriRioWordGenerator(doc, loader, context);
            HookInsertBlock(generator);
            init?.Invoke(generator);

            bool first = true;
            repeater.InitRepeater(null);
            while (repeater.NextRepeatRecord(false))
            {
                doc.ActiveWindow.Selection.EndKey(WdUnits.wdStory);
                if (!first)
                    doc.ActiveWindow.Selection.TypeText("\f");
                first = false;
                generator.FusionElem(template);
                generator.FusionDocument();
            }
            doc.ActiveWindow.Selection.HomeKey(WdUnits.wdStory);
            return doc;
        }

        /// <summary>
        /// A template with a paper starts from the paper (withPaper: the template is still to be
        /// put at its end); one without starts from the template itself.
        /// </summary>
        private static Document CreateDocument(ContentTemplate template, Context context, out bool withPaper)
        {
            ContentPaper paper = template.PaperRef;
            withPaper = paper != null;
            return WordApplicationHelper.NewDocument(withPaper ? paper.Path : template.Path, false, context);
        }

        /// <summary>
        /// The planning's fields (PIN_) are merged from that planning.
        /// </summary>
        public static void InitFusionEntente(ValriRioWordGenerator generator, Planning planning)
        {
            generator.FieldLoader.ForceValue(JDFieldGroup.PIN.ToString(), planning);
        }

        /// <summary>
        /// The input fields (see c_InputFields) of the merged document become content controls.
        /// </summary>
        public static void HookInsertBlock(ValriRioWordGenerator generator)
        {
            foreach (var input in c_InputFields)
            {
                string format = input.Value;
                generator.SetTagReplacement(input.Key, new ValriRioWordGenerator.ReplaceRangeFunc((range, wf) =>
                {
                    InsertInputControl(range, format);
                    return false;
                }));
            }
        }

        /// <summary>
        /// Replaces the range with a content control: a date picker when a display format is
        /// given, else a rich text area; its placeholder is shown until it is filled.
        /// </summary>
        private static void InsertInputControl(Range range, string dateFormat)
        {
            range.Text = "";
            ContentControl control;
            string placeholder;
            if (dateFormat != null)
            {
                control = range.ContentControls.Add(WdContentControlType.wdContentControlDate, range);
                control.DateDisplayFormat = dateFormat;
                placeholder = "Cliquez ici pour entrer une date";
            }
            else
            {
                control = range.ContentControls.Add(WdContentControlType.wdContentControlRichText, range);
                placeholder = "Cliquez ici pour entrer du texte";
            }
            control.SetPlaceholderText(null, null, placeholder);
            control.Range.HighlightColorIndex = WdColorIndex.wdYellow;
        }
        #endregion

        #region Web generation
        /// <summary>
        /// The web generator's replacement of an input field (see c_InputFields); null for any
        /// other tag, which is then merged as usual.
        /// </summary>
        public static WebValriRioWordGenerator.ReplaceRangeFunc OverrideFieldsWeb(string tag)
        {
            string format;
            if (tag == null || !c_InputFields.TryGetValue(tag, out format))
                return null;
            return (range) => InsertInputControl(range, format);
        }

        public static void GenerateWeb(AlvoBexClient api, string basePath, int templateId, Action<WebValriRioWordGenerator> init, bool multipleFusion, params Tuple<int, int, string>[] refs)
        {
            ContentBaseViewModel template = ATDocGenerator.GetTemplate(api, templateId);
            if (template == null)
            {
                Log.Error("GenerateWeb: template {0} not found", templateId);
                return;
            }
            GenerateWeb(api, basePath, template, init, multipleFusion, refs);
        }

        /// <summary>
        /// Generates from a template of the web service, its fields read for the objects
        /// referred to ((class id, id, name) each). With multipleFusion each object gets its own
        /// document; otherwise one document is merged with all of them.
        /// </summary>
        public static void GenerateWeb(AlvoBexClient api, string basePath, ContentBaseViewModel template, Action<WebValriRioWordGenerator> init, bool multipleFusion, params Tuple<int, int, string>[] refs)
        {
            refs = refs ?? new Tuple<int, int, string>[0];
            foreach (string file in ATDocGenerator.ParseBlocFiles(template))
            {
                ATDocGenerator.DownloadBloc(api, basePath, file, true);
            }

            if (multipleFusion && refs.Length > 1)
            {
                foreach (var objectRef in refs)
                {
                    GenerateWebDocument(api, basePath, template, init, multipleFusion, new[] { objectRef });
                }
            }
            else
            {
                GenerateWebDocument(api, basePath, template, init, multipleFusion, refs);
            }
        }

        private static Document GenerateWebDocument(AlvoBexClient api, string basePath, ContentBaseViewModel template, Action<WebValriRioWordGenerator> init, bool multipleFusion, Tuple<int, int, string>[] refs)
        {
            var loader = new FieldLoaderWeb90(api);
            foreach (var objectRef in refs)
            {
                loader.SetRef(null, objectRef.Item1, objectRef.Item2);
            }

            // A template with a paper starts from the paper, and the template goes at its end.
            Document doc;
            ContentTemplateViewModel tpl = template as ContentTemplateViewModel;
            if (tpl != null && tpl.Paper != null && !string.IsNullOrEmpty(tpl.Paper.Path))
            {
                ATDocGenerator.DownloadBloc(api, basePath, tpl.Paper.Path, false);
                doc = WordApplicationHelper.NewDocument(Path.Combine(basePath, tpl.Paper.Path), false);
                if (doc != null)
                    doc.ActiveWindow.Selection.EndKey(WdUnits.wdStory);
            }
            else
            {
                doc = WordApplicationHelper.NewDocument(true);
            }
            if (doc == null)
                return null;

            var generator = new WebValriRioWordGenerator(doc, loader, api)
            {
                ModelBasePath = basePath,
                OnOverrideField = OverrideFieldsWeb,
                IsMultipleFusion = multipleFusion,
            };
            init?.Invoke(generator);

            generator.SetBloc(template);
            generator.FusionDocument();
            doc.ActiveWindow.Selection.HomeKey(WdUnits.wdStory);
            return doc;
        }
        #endregion

        private static Logger m_logger;
        private static Logger Log { get { if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.ValriRio.Word.ValriRioWordHelper"); return m_logger; } }
    }
}
