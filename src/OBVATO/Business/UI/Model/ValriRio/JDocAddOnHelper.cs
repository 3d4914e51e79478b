/*
 * Runs the dialogs behind a Word add-in and writes the results into the open Word document through
 * WordApplicationHelper. Most public methods follow one pattern: look at the current selection to
 * decide between editing an existing item and inserting a new one, open a model's dialog, and,
 * when it returns true, call the matching Edit or Insert helper. Two static values are shared
 * across calls: the matter number cached by GetAddOnMatter, and the last field choice, which
 * preselects the next new field. InsertBlocInDoc takes a different path and merges a content block
 * straight into the document for a given matter. ShowDictionnary opens the plural-form dictionary,
 * either on its own or from SetAccord.
 */
using System.Collections.ObjectModel;
using System.Linq;
using OBVATO.Business.Model.ValriRio;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Types.ValriRio.Module;
using OBVATO.Core.UI;
using OBVATO.DataContracts.ImportExport.Core.Version100.DataAccess.Data;
using OBVATO.ValriRio.Fields;
using OBVATO.ValriRio.Word;
using OBVATO.Reporting;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using Microsoft.Office.Interop.Word;
using System;
using OBVATO.Business.UI.Model.ValriRio;
using OBVATO.Business.UI.ValriRio;

namespace OBVATO.Business.UI.Model.ValriRio
{
    public static class JDocAddOnHelper
    {
        #region Matter management

        /// <summary>
        ///     Matter for addon
        /// </summary>
        private static string m_AddOnMatter;

        /// <summary>
        ///     Get matter number
        /// </summary>
        /// <param name="context"></param>
        public static string GetAddOnMatter(Context context)
        {
            if (string.IsNullOrEmpty(m_AddOnMatter))
            {
                Core.DataObjects.Matter matter = null;
                // Without read access the method shows an error and returns null without caching,
                // so the access check runs again on every later call.
                if (!Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.MatterManageMattersFeature, BTFeaturePermission.Actions.Read, context))
                {
                    JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                    return null;
                }
                else
                {
                    var window = new MatterReportView(null, true, context);
                    // Only one matter may be picked, because the cache holds a single number.
                    window.AllowSelectionMultiple = false;
                    window.InitializeAsync();
                    if (window.ShowDialog())
                    {
                        matter = window.GetSelectedMatter();
                    }
                    // The collection is detached whether the dialog was confirmed or cancelled.
                    window.DetachCollection();
                }
                // A confirmed pick is cached for all later calls in the process; a cancel stores
                // string.Empty, which the check above treats as still unset.
                m_AddOnMatter = matter != null ? matter.Number : string.Empty;
            }
            return m_AddOnMatter;
        }

        #endregion

        #region Option handle

        /// <summary>
        /// Set prededined field
        /// </summary>
        private static string PresetFieldOption { get; set; }

        /// <summary>
        ///  Set DocGenerator option
        /// </summary>
        /// <param name="context"></param>
        public static void SetField(Microsoft.Office.Interop.Word.Document doc, Context context)
        {
            // Offers every field from FieldLoader90's GetFieldList(false), cast to JDField, as the
            // choice list.
            var model = new JDocFieldCollectionModel(
                new System.Collections.ObjectModel.ObservableCollection<JDField>( new OBVATO.ValriRio.Fields.FieldLoader90(context).GetFieldList(false).ToList().ConvertAll(o => (JDField)o)),
                context);
            // Opening an item behaves like accepting the selection, so it ends the dialog with
            // that item chosen.
            model.OpenItemCommand = model.AcceptSelectionCommand;
           
            // A field option under the selection is edited in place; otherwise a new field is
            // inserted.
            var fieldOption = WordApplicationHelper.GetSelectedFieldOption(doc);
            if (fieldOption != null)
            {
                //Edit selected Field
                UpdateField(doc, context, model, fieldOption);
                
            }
            else
            {
                if (!string.IsNullOrEmpty(PresetFieldOption))
                {
                    // Preselects the field chosen on the last successful insertion.
                    model.InitSelection(PresetFieldOption, true);
                }

                //Add new Field
                if (AddNewField(doc, context, model))
                {
                    // The choice is remembered only when AddNewField returns true, so a cancelled
                    // dialog keeps the previous preset.
                    PresetFieldOption = model.GetSelection();
                }
            }
        }


        /// <summary>
        /// Edition selected field option
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="context"></param>
        /// <param name="CollectionModel"></param>
        /// <param name="fieldOption"></param>
        private static void UpdateField(Microsoft.Office.Interop.Word.Document doc, Context context, JDocFieldCollectionModel CollectionModel, JDFieldOption fieldOption)
        {
            // The existing option is matched to a field by Code equal to its Tag. With no match,
            // none of the initialization below runs, but the dialog still opens.
            var field = (CollectionModel.Collection as ObservableCollection<JDField>).FirstOrDefault(x => x.Code == fieldOption.Tag);
            if (field != null)
            {
                CollectionModel.SelectedItem = field;

                // The option model is built from the existing option, and that option is then
                // assigned again as its Data.
                CollectionModel.JDocFieldOptionModel = new JDocFieldOptionModel(fieldOption, context);
                CollectionModel.JDocFieldOptionModel.Data = fieldOption;

                #region Initialize base objects


                //Initialize Address
                var addr = CollectionModel.JDocFieldOptionModel.AddressFormatAvailable.FirstOrDefault(x => x.Item1 == fieldOption.FormatAddressValue);
                // Each option list here is searched by Item1 against the stored value, and the
                // paired Item2 is assigned. A value with no match leaves the model's own default
                // in place.
                if (addr != null)
                {
                    CollectionModel.JDocFieldOptionModel.AddressFormat = addr.Item2;
                }
                var addsel = CollectionModel.JDocFieldOptionModel.AddressSelectionAvailable.FirstOrDefault(x => x.Item1 == fieldOption.SelectedAddressValue);
                if (addsel != null)
                {
                    CollectionModel.JDocFieldOptionModel.AddressSelection = addsel.Item2;
                }

                //Initialize Date
                if (!string.IsNullOrEmpty(fieldOption.FormatDateValue))
                {
                    // A known date format is selected directly; any other non-empty value is kept
                    // as a custom .NET format string. For example, an unlisted "dd/MM/yyyy" goes
                    // into DateFormatDotNet.
                    var datef = CollectionModel.JDocFieldOptionModel.DateFormatAvailable.FirstOrDefault(x => x.Item1 == fieldOption.FormatDateValue);
                    if (datef != null)
                    {
                        CollectionModel.JDocFieldOptionModel.DateFormat = datef.Item2;
                    }
                    else
                        CollectionModel.JDocFieldOptionModel.DateFormatDotNet = fieldOption.FormatDateValue;

                    // Whenever the model holds a .NET format string, the selector is switched to
                    // the "[.NET]" entry. First throws if that entry is absent from the list.
                    if (!string.IsNullOrEmpty(CollectionModel.JDocFieldOptionModel.DateFormatDotNet))
                        CollectionModel.JDocFieldOptionModel.DateFormat = CollectionModel.JDocFieldOptionModel.DateFormatAvailable.First(x => x.Item1 == "[.NET]").Item2;


                }

                //Initialize Email
                var email = CollectionModel.JDocFieldOptionModel.EmailSelectionAvailable.FirstOrDefault(x => x.Item1 == fieldOption.SelectedEmailValue);
                if (email != null)
                {
                    CollectionModel.JDocFieldOptionModel.EmailSelection = email.Item2;
                }

                //Initialize included
                var include = CollectionModel.JDocFieldOptionModel.IdSelectionAvailable.FirstOrDefault(x => x.Item1 == fieldOption.SelectedIdValue);
                if (include != null) CollectionModel.JDocFieldOptionModel.IdSelection = include.Item2;

                //Initialize Intevenor
                var inter = CollectionModel.JDocFieldOptionModel.IntervenorSelectionAvailable.FirstOrDefault(x => x.Item1 == fieldOption.SelectedIntervenorStatus);
                if (inter != null) CollectionModel.JDocFieldOptionModel.IntervenorSelection = inter.Item2;

                //Initialize Intevenor representant
                var intrep = CollectionModel.JDocFieldOptionModel.IntervenorRepSelectionAvailable.FirstOrDefault(x => x.Item1 == fieldOption.SelectedIntervenorRepStatus);
                if (intrep != null) CollectionModel.JDocFieldOptionModel.IntervenorRepSelection = intrep.Item2;

                //Initialize contact
                var cont = CollectionModel.JDocFieldOptionModel.ContactSelectionAvailable.FirstOrDefault(x => x.Item1 == fieldOption.SelectedContactRole);
                if (cont != null) CollectionModel.JDocFieldOptionModel.ContactSelection = cont.Item2;

                //Initialize Name
                var name = CollectionModel.JDocFieldOptionModel.NameFormatAvailable.FirstOrDefault(x => x.Item1 == fieldOption.FormatNameValue);
                if (name != null)
                {
                    CollectionModel.JDocFieldOptionModel.NameFormat = name.Item2;
                }
                var cotitle = CollectionModel.JDocFieldOptionModel.CorpoTitleSelectionAvailable.FirstOrDefault(x => x.Item1 == fieldOption.SelectedCorpoTitle);
                if (cotitle != null) CollectionModel.JDocFieldOptionModel.CorpoTitleSelection = cotitle.Item2;

                var cotitlefunc = CollectionModel.JDocFieldOptionModel.CorpoFunctionSelectionAvailable.FirstOrDefault(x => x.Item1 == fieldOption.SelectedCorpoFunction);
                if (cotitlefunc != null) CollectionModel.JDocFieldOptionModel.CorpoFunctionSelection = cotitlefunc.Item2;

                //Initialize Number
                if (CollectionModel.JDocFieldOptionModel.IsNumberFormatAvailableVisible)
                {
                    var df = CollectionModel.JDocFieldOptionModel.NumberFormatAvailable.FirstOrDefault(x => x.Item1 == fieldOption.NumFormat);

                    // An empty NumFormat selects the first available number format. Any non-empty
                    // value, even one that is listed, is stored as a .NET format string. For
                    // example, "#,##0.00" sets NumberFormatDotNet, and the check below then
                    // selects "[.NET]".
                    if (string.IsNullOrEmpty(fieldOption.NumFormat))
                    {
                        var oldf = CollectionModel.JDocFieldOptionModel.NumberFormatAvailable.First();
                        if (oldf != null)
                        {
                            CollectionModel.JDocFieldOptionModel.NumberFormat = CollectionModel.JDocFieldOptionModel.NumberFormatAvailable.First().Item2;
                        }
                    }
                    else
                        CollectionModel.JDocFieldOptionModel.NumberFormatDotNet = fieldOption.NumFormat;

                    if (!string.IsNullOrEmpty(CollectionModel.JDocFieldOptionModel.NumberFormatDotNet))
                        CollectionModel.JDocFieldOptionModel.NumberFormat = CollectionModel.JDocFieldOptionModel.NumberFormatAvailable.First(x => x.Item1 == "[.NET]").Item2;
                }

                //Initialize Phone
                var phone = CollectionModel.JDocFieldOptionModel.PhoneSelectionAvailable.FirstOrDefault(x => x.Item1 == fieldOption.SelectedPhoneValue);
                if (phone != null)
                {
                    CollectionModel.JDocFieldOptionModel.PhoneSelection = phone.Item2;
                }

                #endregion
            }


            // The document is written only when the dialog is confirmed, an item is selected and
            // FillFieldOptionObject returns something.
            if (CollectionModel.ShowDialog() && (CollectionModel.SelectedItem != null))
            {
                var newfieldOption = CollectionModel.JDocFieldOptionModel.FillFieldOptionObject();
                if(newfieldOption != null)
                    WordApplicationHelper.EditFieldOption(newfieldOption, doc);
            }
        }
    
        /// <summary>
        /// Add new field option
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="context"></param>
        /// <param name="CollectionModel"></param>
        private static bool AddNewField(Microsoft.Office.Interop.Word.Document doc, Context context, JDocFieldCollectionModel CollectionModel)
        {

            // A null document returns false without showing a dialog. The method returns true on
            // any confirmed selection, even when no option object is produced, so the preset is
            // still updated.
            if (doc != null && (CollectionModel.ShowDialog() && (CollectionModel.SelectedItem != null)))
            {
                var fieldOption = CollectionModel.JDocFieldOptionModel.FillFieldOptionObject();
                if(fieldOption != null)
                        WordApplicationHelper.InsertFieldOption(fieldOption, doc);
                return true;
            }
            return false;
        }
        #endregion

        #region Block management

        /// <summary>
        /// Insert bloc
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="context"></param>
        public static void InsertBlocInDoc(Microsoft.Office.Interop.Word.Document doc, Context context, Core.DataObjects.Matter matter)
        {
            // Offers content of the Doc and Text types as blocks.
            var model = new JDocBlockCollectionModel(ContentBaseCollection.GetContentOfTypes(context, ContentType.Doc, ContentType.Text), context);
            if (model.ShowDialog() && (model.SelectedItem != null) && (model.SelectedItem is ContentBase))
            {
                var Block = (model.SelectedItem as ContentBase);

                if (Block != null)
                {
                    var currentRange = doc.ActiveWindow.Selection.Range;
                    // The start of the selection is saved before the merge so the inserted content
                    // can be located afterwards.
                    int pos = currentRange.Start;
                    var loader = new OBVATO.ValriRio.Fields.FieldLoader90(context);
                    // Block fields are enumerated, and "MAT" is forced to the given matter so
                    // matter fields resolve to it instead of being looked up.
                    loader.EnumerateBlocField();
                    loader.ForceValue("MAT", matter);

                    ValriRioWordGenerator generator = new ValriRioWordGenerator(doc, loader, loader.Context);
                    // The block-insertion hook is installed on the generator before FusionElem
                    // runs.
                    ValriRioWordHelper.HookInsertBlock(generator);

                    object blocElem = Block;
                    generator.FusionElem(blocElem);

                    var start = generator.Doc.Application.Selection.Start;
                    try
                    {

                        // Moving the selection start back to the saved position makes the
                        // selection run from there to its current end. If Word rejects that, the
                        // whole document is selected instead.
                        generator.Doc.Application.Selection.Start = pos;
                        currentRange = generator.Doc.Application.Selection.Range;
                    }
                    catch
                    {
                        generator.Doc.Application.Selection.WholeStory();

                        currentRange = generator.Doc.Application.Selection.Range;
                    }

                    // Fields in that range are merged first; shapes anchored in the range are then
                    // merged one by one through their text frames.
                    generator.FusionRange(currentRange);


                    //fusion
                    foreach (Microsoft.Office.Interop.Word.Shape item in currentRange.ShapeRange)
                    {
                        // A failure on one shape is swallowed, so the remaining shapes are still
                        // processed.
                        try
                        {
                            generator.FusionRange(item.TextFrame.ContainingRange);

                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Manage blocs
        /// </summary>
        /// <param name="context"></param>
        public static void InsertBlocInTemplate(Microsoft.Office.Interop.Word.Document doc, Context context)
        {
            // The content list is loaded once and used both to find the preselection and to fill
            // the dialog.
            var content = ContentBaseCollection.GetContentOfTypes(context, ContentType.Doc, ContentType.Text);
            if(doc != null)
            {
                // A block under the selection is edited in place; otherwise the chosen block is
                // inserted.
                var Block = WordApplicationHelper.GetSelectedBlock(doc, context);
                if (Block != null)
                {
                    var model = new JDocBlockCollectionModel(content, context);

                    // The field codes are compared case-insensitively and empty codes are skipped.
                    // With no match, SelectedItem becomes null and the dialog opens with nothing
                    // selected.
                    var field = content.FirstOrDefault(x => !string.IsNullOrEmpty(x.FieldCode)  && x.FieldCode.ToLower() == Block.FieldCode.ToLower());
                    model.SelectedItem = field;

                    if (model.ShowDialog() && (model.SelectedItem != null) && (model.SelectedItem is ContentBase))
                    {
                        var block = (model.SelectedItem as ContentBase);

                        if (block != null)
                        {
                            WordApplicationHelper.EditBlock(block, doc);
                        }
                    }
                }
                else
                {
                    var model = new JDocBlockCollectionModel(content, context);
                    if (model.ShowDialog() && (model.SelectedItem != null) && (model.SelectedItem is ContentBase))
                    {
                        var block = (model.SelectedItem as ContentBase);

                        if (block != null)
                        {
                            
                            WordApplicationHelper.InsertBlock(block, doc);
                        }
                    }
                }
            }
        }
        #endregion

        #region Audience management


        /// <summary>
        /// Add / Edit Audience
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="context"></param>
        public static void SetASK(Microsoft.Office.Interop.Word.Document doc, Context context)
        {
            var asked = WordApplicationHelper.GetCurrentFieldSelection(doc);
            if (asked != null)
            {
                // The existing field's code text is parsed into an ASK option so the dialog opens
                // with its current settings.
                var model = new JDocAskModel(new JDAskOption(asked.Code.Text), context);
                if (model.ShowDialog())
                {
                    WordApplicationHelper.EditAsk(model.Data, doc);
                }
            }
            else
            {
                // With no field under the selection, the selected text seeds the new ASK.
                var model = new JDocAskModel(WordApplicationHelper.GetCurrentTextSelection(doc), context);
                if (model.ShowDialog())
                {
                    WordApplicationHelper.InsertAsk(model.Data, doc);
                }
            }
        }

        #endregion

        #region Accord management

        /// <summary>
        /// Manage accord directory
        /// </summary>
        /// <param name="context"></param>
        public static void SetAccord(Microsoft.Office.Interop.Word.Document doc, Context context)
        {
            var accordField = WordApplicationHelper.GetCurrentFieldSelection(doc);
            JDocAccordOptionModel model = null;
            // A field is treated as an accord only if its trimmed code starts with "ACCORD",
            // case-insensitively. Any other field falls back to the selected text, yet accordField
            // is still passed to AccordSelectionText below.
            if (accordField != null && accordField.Code.Text.Trim().StartsWith("ACCORD", System.StringComparison.InvariantCultureIgnoreCase))
            {
                model = new JDocAccordOptionModel(accordField, context);
            }
            else
            {
                model = new JDocAccordOptionModel(WordApplicationHelper.GetCurrentTextSelection(doc), context);
            }

            if (model.ShowDialog())
            {
                WordApplicationHelper.AccordSelectionText(doc, model.Data, model.DefaultText, accordField);
                // When the dictionary check returns a non-empty result, the dictionary dialog
                // opens with the default text prefilled.
                if (!string.IsNullOrEmpty(WordApplicationHelper.CheckIfAccordAlreadyInDictionary(model.DefaultText, context)))
                {
                    ShowDictionnary(doc, context, model.DefaultText);
                }
            }

        }

        /// <summary>
        /// Accord dictionary
        /// </summary>
        /// <param name="context"></param>
        public static void ShowDictionnary(Microsoft.Office.Interop.Word.Document doc, Context context, string ExistingText = null)
        {
            var collection = new PluralFormCollection(context);
            // The dialog opens only if the plural forms load with status Ok; any other status does
            // nothing.
            if (collection.Load() == Core.DataObjects.Status.Ok)
            {
                var ctrl = new JDocPluralFormCollectionModel(collection, context, false);
                if (!string.IsNullOrEmpty(ExistingText))
                {
                    // The existing text, lowercased, becomes the masculine singular of a new entry
                    // that is added and selected. For example, "Avocat" gives "avocat".
                    var nc = new PluralForm(context) { MasculineSingular = ExistingText.ToLower() };
                    collection.Add(nc);
                    ctrl.SelectedItem = nc;
                }
                ctrl.ContainerManager.ShowModal(new Core.UI.JCEmptyWindow { JCIconPath = (Singleton<JCCoreResource>.Instance.Dictionary["ValriRioumentIcon"]) as System.Windows.Style }, JDUIStrings.DlglAccordTitle, ctrl.ControlView, ctrl);
                // The collection is detached after the modal closes, whatever its result.
                ctrl.DetachCollection();
            }
        }

        #endregion

        #region List management
        /// <summary>
        /// Add / Edit List
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="context"></param>
        public static void SetList(Microsoft.Office.Interop.Word.Document doc, Context context)
        {
            var lst = WordApplicationHelper.GetCurrentFieldSelection(doc);
            if (lst != null)
            {
                // The existing list field's code text is parsed so the dialog can edit it; the
                // model's FillFieldOptionObject result is written back.
                var model = new JDocListOptionModel(new JDLstOption(lst.Code.Text), context);
                if (model.ShowDialog())
                {
                    WordApplicationHelper.EditPERLst(model.FillFieldOptionObject(), doc);
                }

            }
            else
            {
                // With no field under the selection, the selected text seeds a new list that is
                // inserted on confirmation.
                var model = new JDocListOptionModel(WordApplicationHelper.GetCurrentTextSelection(doc), context);
                if (model.ShowDialog())
                {
                    WordApplicationHelper.InsertPERLst(model.FillFieldOptionObject(), doc);
                }
            }
        }
        #endregion
    }
}
