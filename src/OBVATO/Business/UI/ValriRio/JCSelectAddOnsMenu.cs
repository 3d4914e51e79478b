/*
 * Builds a tile menu of tools for Word documents and sends each tile to a dialog that either edits
 * the field or block under the cursor or inserts a new one. ShowDialog clears TilesViewItems and
 * refills it through six Set*Menu methods, each adding one tile whose command reads the active
 * Word document through WordApplicationHelper only when clicked. Every tile follows the same flow:
 * stop if there is no active document, look for an existing item in the selection, then take an
 * Update path (prefill a dialog from that item, call an Edit* helper) or an Add path (start from
 * the selected text, call an Insert* helper). A single static JCDialog hosts the menu non-modally,
 * and PresetFieldOption carries the last inserted field selection from one insertion to the next.
 */
namespace OBVATO.Business.UI.ValriRio
{
    using OBVATO.Core.Conflict.BusinessAction;
    using OBVATO.Core.DocGenerator.DataObjects;
    using OBVATO.Core.DocGenerator.Enums;
    using OBVATO.Core.Types;
    using OBVATO.Core.UI;
    using OBVATO.FileSharing.Client.DataContract;
    using OBVATO.Jaltetro.Common;
    using OBVATO.Classes.ValriRio.Documents.Events;
    using OBVATO.ValriRio.Fields;
    using OBVATO.ValriRio.Word;
    using OBVATO.Utilities;
    using Microsoft.Office.Interop.Word;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using Field = Microsoft.Office.Interop.Word.Field;
    using Style = System.Windows.Style;

    public class JCSelectAddOnsMenu : JCCreateMenu
    {
        /// <summary>
        /// Static, so every instance shares one menu window; the Closed handler in ShowDialog
        /// resets it to null, which is what lets the next call create a fresh window instead of
        /// focusing a closed one.
        /// </summary>
        public static JCDialog Window
        {
            get { return m_Window; }
            set { m_Window = value; }
        }

        /// <summary>
        /// Read again on every access rather than cached, so each command sees the document active
        /// at click time; null when WordApplicationHelper exposes no Word application.
        /// </summary>
        public Document Document
        {
            get
            {
                var wordApplication = WordApplicationHelper.WordApplication;
                return wordApplication == null
                    ? null
                    : wordApplication.ActiveDocument;
            }
        }

        /// <summary>
        /// Selection string from the last field insertion the user accepted; passed to
        /// InitSelection before the next insertion. Edits of existing fields never change it.
        /// </summary>
        private string PresetFieldOption { get; set; }
       
        /// <summary>
        /// The base command opens the tile menu, and the container may close its parent window
        /// after a tile has run.
        /// </summary>
        public JCSelectAddOnsMenu(Core.DataObjects.Context context)
            : base(context)
        {
            DoCommand = new RelayCommand((rc) =>
            {
                ShowDialog();
            });

            ContainerManager.CanCloseParentWindow = true;

            ModelUniqueTag = "JCSelectAddOnMenu";
        }

        /// <summary>
        /// Bound to this model, so the tiles control displays TilesViewItems.
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            return new JCTemplateTilesControl()
            {
                DataContext = this
            };
        }

        private static JCDialog m_Window;

        /// <summary>
        /// Returns true only if CreatedObject was set before the method returns; it is reset to
        /// null first so an earlier call's result cannot leak through. The window is shown through
        /// ShowNonModal, so tile actions run later from that window.
        /// </summary>
        public bool ShowDialog()
        {
            CreatedObject = null;

            // Clearing first keeps the tiles from doubling when ShowDialog runs again on the same
            // instance; the six calls below set the list order of the tiles.
            TilesViewItems.Clear();

            SetFieldMenu();
            SetBlocMenu();
            SetDictionaryMenu();
            SetAccordMenu();
            SetAskMenu();
            SetPERLstMenu();

            // With exactly one tile, its command runs at once and no window is opened.
            if (TilesViewItems.Count == 1)
            {
                (TilesViewItems[0] as IJCTileItem).DoCommand.Execute(null);
            }
            else if (Window == null)
            {
                // Kept on top and placed 10 units from the top of the screen, with its size taken
                // from the tiles content.
                Window = new JCDialog
                {
                    JCIconPath =
                        Singleton<JCCoreResource>.Instance.Dictionary["ValriRioumentIcon"] as Style,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    Topmost = true,
                    WindowStartupLocation = WindowStartupLocation.Manual,
                    Top = 10
                };
                // Without this reset the static field would keep a closed window, and later calls
                // would only call Focus on it.
                Window.Closed += (x, y) =>
                {
                    Window = null;
                };
                ContainerManager.ShowNonModal(Window, "Fonction ValriRioument", ControlView, this);
            }
            else
            {
                Window.Focus();
            }
            
            return CreatedObject != null;
        }

        #region "Field"

        /// <summary>
        /// Adds the field tile. The field list is loaded again on every click, and ConvertAll casts
        /// each loaded item to JDField.
        /// </summary>
        private void SetFieldMenu()
        {
            var menu = new JCTileItemModel();
            menu.TileControl = new JDocFieldTileControl();
            menu.DoCommand = new RelayCommand((rc) =>
            {
                var collectionModel =
                    new JDocFieldCollectionModel(
                        new ObservableCollection<JDField>(
                            new FieldLoader90(Context).GetFieldList(false).ToList().ConvertAll(o => (JDField)o)), Context
                            );

                // Opening an item then behaves exactly like accepting the selection.
                collectionModel.OpenItemCommand = collectionModel.AcceptSelectionCommand;

                var document = Document;
                
                if (document != null)
                {
                    var fieldOption = WordApplicationHelper.GetSelectedFieldOption(document);
                    // A non-null option means the cursor is on an existing field, so it is edited;
                    // otherwise a new field is inserted, with the dialog preselected on the
                    // previous insertion's choice.
                    if (fieldOption != null)
                    {
                        UpdateField(collectionModel, fieldOption);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(PresetFieldOption))
                        {
                            collectionModel.InitSelection(PresetFieldOption, true);
                        }

                        // PresetFieldOption is replaced only when AddNewField returns true; a
                        // cancelled dialog keeps the previous preset.
                        if (AddNewField(collectionModel))
                        {
                            PresetFieldOption = collectionModel.GetSelection();
                        }
                    }
                }
            });
            
            TilesViewItems.Add(menu);
        }

        #endregion

        #region "Blocs"

        /// <summary>
        /// Adds the block tile. Blocks of types Doc and Text are loaded on each click, and the
        /// block found in the selection decides between editing and inserting.
        /// </summary>
        private void SetBlocMenu()
        {
            var menu = new JCTileItemModel();
            menu.TileControl = new JDocBlocksTileControl();
            menu.DoCommand = new RelayCommand((rc) =>
            {
                var blocs = ContentBaseCollection.GetContentOfTypes(Context, ContentType.Doc, ContentType.Text);

                var document = Document;
                
                if (document != null)
                {
                    var block = WordApplicationHelper.GetSelectedBlock(document, Context);
                    
                    if (block != null)
                    {
                        UpdateBlock(blocs, block);
                    }
                    else
                    {
                        // In this branch block is always null.
                        AddNewBlock(blocs, block);
                    }
                }
            });

            TilesViewItems.Add(menu);
        }
        
        #endregion
        
        #region "Dictionnaire"

        private void SetDictionaryMenu()
        {
            var menu = new JCTileItemModel();
            menu.TileControl = new JDocDictionaryTileControl();
            menu.DoCommand = new RelayCommand((rc) =>
            {
                // Passing null opens the dictionary without adding a prefilled entry.
                ShowDictionnary(null);
            });

            TilesViewItems.Add(menu);
        }

        #endregion
        
        #region "Accord et Genre"

        /// <summary>
        /// Adds the agreement tile. Its model is built from the field under the cursor when there
        /// is one, and from the selected text otherwise.
        /// </summary>
        private void SetAccordMenu()
        {
            var menu = new JCTileItemModel();
            menu.TileControl = new JDocAccordTileControl();
            menu.DoCommand = new RelayCommand((rc) =>
            {
                var document = Document;
                
                if (document != null)
                {
                    var field = WordApplicationHelper.GetCurrentFieldSelection(document);
                    
                    JDocAccordOptionModel accordModel = null;

                    if(field != null)
                    {
                        accordModel = new JDocAccordOptionModel(field, Context);                            
                    }
                    else
                    {
                        accordModel = new JDocAccordOptionModel(WordApplicationHelper.GetCurrentTextSelection(document), Context);
                    }

                    if (accordModel.ShowDialog())
                    {
                        // Field is passed even when null, so the helper receives both the text
                        // case and the field case.
                        WordApplicationHelper.AccordSelectionText(document, accordModel.Data, accordModel.DefaultText, field);
                        // When the check returns a non-empty string, the dictionary opens with
                        // DefaultText added as a new, preselected entry.
                        if (!string.IsNullOrEmpty(WordApplicationHelper.CheckIfAccordAlreadyInDictionary(accordModel.DefaultText, Context)))
                        {
                            ShowDictionnary(accordModel.DefaultText);
                        }
                    }
                }
            });

            TilesViewItems.Add(menu);
        }

        #endregion

        #region "Demande de clarification"

        /// <summary>
        /// Adds the clarification tile: it edits the field under the cursor or inserts a new one
        /// from the selected text.
        /// </summary>
        private void SetAskMenu()
        {
            var menu = new JCTileItemModel();
            menu.TileControl = new JDocAskTileControl();
            menu.DoCommand = new RelayCommand((rc) =>
            {
                var document = Document;
                if (document != null)
                {
                    var field = WordApplicationHelper.GetCurrentFieldSelection(document);
                    if(field != null)
                    {
                        UpdateAsk(field);
                    }
                    else
                    {
                        AddAsk();
                    }
                }
            });

            TilesViewItems.Add(menu);
        }

        private void UpdateAsk(Field field)
        {
            // The existing options are rebuilt from the field's code text, so the dialog opens
            // with the field's current values.
            var options = new JDAskOption(field.Code.Text);
            var askModel = new JDocAskModel(options, Context);
            if(askModel.ShowDialog())
            {
                // The document is read again after the dialog closes; if no document is active by
                // then, the edit is dropped without notice.
                var document = Document;
                if(document != null)
                {
                    WordApplicationHelper.EditAsk(askModel.Data, document);
                }
            }
        }

        private void AddAsk()
        {
            var document = Document;
            if(document != null)
            {
                // A new request starts from the currently selected text.
                var askModel = new JDocAskModel(WordApplicationHelper.GetCurrentTextSelection(document), Context);
                if (askModel.ShowDialog())
                {
                    WordApplicationHelper.InsertAsk(askModel.Data, document);
                }
            }
        }
        
        #endregion

        #region "Liste préétablie"

        /// <summary>
        /// Adds the preset-list tile, which follows the same edit-or-insert choice as the
        /// clarification tile.
        /// </summary>
        private void SetPERLstMenu()
        {
            var menu = new JCTileItemModel();
            menu.TileControl = new JDocPERLstTileControl();
            menu.DoCommand = new RelayCommand((rc) =>
            {
                var document = Document;

                if (document != null)
                {
                    var field = WordApplicationHelper.GetCurrentFieldSelection(document);

                    if (field != null)
                    {
                        UpdatePERLst(field);
                    }
                    else
                    {
                        AddPERLst();
                    }
                }
            });

            TilesViewItems.Add(menu);
        }

        private void UpdatePERLst(Field field)
        {
            // Parsed from the field code; after the dialog is accepted, the variable is replaced
            // by the object FillFieldOptionObject builds from the dialog state.
            JDLstOption option = new JDLstOption(field.Code.Text);
            JDocListOptionModel PERLstModel = new JDocListOptionModel(option, Context);
            if (PERLstModel.ShowDialog())
            {
                option = PERLstModel.FillFieldOptionObject();
                Document document = Document;
                if (document != null)
                {
                    WordApplicationHelper.EditPERLst(option, document);
                }
            }

        }

        private void AddPERLst()
        {
            Document document = Document;
            if(document != null)
            {
                // A new list starts from the selected text and is inserted only if the dialog is
                // accepted.
                JDocListOptionModel PERLstModel = new JDocListOptionModel(WordApplicationHelper.GetCurrentTextSelection(document), Context);
                if (PERLstModel.ShowDialog())
                {
                    WordApplicationHelper.InsertPERLst(PERLstModel.FillFieldOptionObject(), document);
                }
            }
        }
        #endregion

        #region "Methodes Communes"
        /// <summary>
        /// Nothing is shown unless Load returns Status.OK.
        /// </summary>
        private void ShowDictionnary(string ExistingText = null)
        {
            PluralFormCollection dictionary = new PluralFormCollection(Context);

            if (dictionary.Load() == Core.DataObjects.Status.OK)
            {
                JDocPluralFormCollectionModel accordCollectionModel = new JDocPluralFormCollectionModel(dictionary, Context);
                // With a text, a new entry is added to the loaded collection and selected, storing
                // the text lowercased as masculine singular; for example "Avocat" is stored as
                // "avocat".
                if (!string.IsNullOrEmpty(ExistingText))
                {
                    PluralForm translation = new PluralForm(Context);
                    translation.MasculineSingular = ExistingText.ToLower();
                    dictionary.Add(translation);
                    accordCollectionModel.SelectedItem = translation;
                }

                // Modal, so the steps below run only after the dictionary window closes.
                accordCollectionModel.ContainerManager.ShowModal(new JCEmptyWindow { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ValriRioumentIcon"] as Style }, JDUIStrings.DlglAccordTitle, accordCollectionModel.ControlView, accordCollectionModel);

                // Runs after the modal window has closed.
                accordCollectionModel.DetachCollection();
            }
        }

        /// <summary>
        /// Permet de modifier le bloc de la sélection.
        /// </summary>
        private void UpdateBlock(List<ContentBase> blocs, ContentBase Block)
        {
            // Skipped when no document is active; otherwise the dialog lists the blocks with the
            // matching block preselected.
            var document = Document;
            if (document != null)
            {
                var CollectionModel = new JDocBlockCollectionModel(blocs, Context);
                // The match ignores case through ToLower, so "BLOC1" finds "bloc1"; blocks with an
                // empty FieldCode are skipped. With no match, SelectedItem stays null and the
                // dialog opens with nothing preselected.
                CollectionModel.SelectedItem = blocs.FirstOrDefault(x => !string.IsNullOrEmpty(x.FieldCode) && x.FieldCode.ToLower() == Block.FieldCode.ToLower());

                if (CollectionModel.ShowDialog())
                {
                    if (CollectionModel.SelectedItem != null)
                    {
                        // The as cast skips a selection that is not a ContentBase, so EditBlock
                        // runs only for a real block.
                        var blockModel = CollectionModel.SelectedItem as ContentBase;
                        if (blockModel != null)
                        {
                            WordApplicationHelper.EditBlock(blockModel, document);
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Affiche la fenêtre de saisie du bloc à ajouter à la position courante.
        /// </summary>
        /// <param name="blocs">Liste de blocs</param>
        private void AddNewBlock(List<ContentBase> blocs, ContentBase block)
        {
            // Inserts the chosen block at the current position only if the dialog is accepted with
            // a ContentBase selected.
            var document = Document;
            if (document != null)
            {
                
                var collectionModel = new JDocBlockCollectionModel(blocs, Context);
                if (collectionModel.ShowDialog())
                {
                    if (collectionModel.SelectedItem != null)
                    {
                        var blockModel = collectionModel.SelectedItem as ContentBase;
                        if (blockModel != null)
                        {
                            WordApplicationHelper.InsertBlock(blockModel, document);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Méthode commune d'édition du métachamp. La sélection en cours est mise dans la collection.
        /// </summary>
        /// <param name="CollectionModel">Collection de métachamps</param>
        /// <param name="fieldOption">Métachamp à editer</param>
        private void UpdateField(JDocFieldCollectionModel CollectionModel, JDFieldOption fieldOption)
        {
            // Returns before any dialog when no document is active.
            var document = Document;
            if (document == null)
            {
                return;
            }

            // Exact, case-sensitive match of Code against the option Tag. When nothing matches, no
            // prefilling happens and the dialog below opens with no selection.
            JDField foundedField = (CollectionModel.Collection as ObservableCollection<JDField>).FirstOrDefault(x => x.Code == fieldOption.Tag);
            if (foundedField != null)
            {
                CollectionModel.SelectedItem = foundedField;

                // The model is built from fieldOption, and Data is then set to that same option.
                CollectionModel.JDocFieldOptionModel = new JDocFieldOptionModel(fieldOption, Context);
                CollectionModel.JDocFieldOptionModel.Data = fieldOption;

                // Every *Available list holds pairs: Item1 is the value stored in the field option
                // and Item2 is what the model property takes. In each lookup below, a value with
                // no match leaves that property at the model's default.
                var AddressFormat = CollectionModel.JDocFieldOptionModel.AddressFormatAvailable.FirstOrDefault(x => x.Item1 == fieldOption.FormatAddressValue);

                if (AddressFormat != null)
                {
                    CollectionModel.JDocFieldOptionModel.AddressFormat = AddressFormat.Item2;
                }

                var AddressSelection = CollectionModel.JDocFieldOptionModel.AddressSelectionAvailable.FirstOrDefault(x => x.Item1 == fieldOption.SelectedAddressValue);

                if (AddressSelection != null)
                {
                    CollectionModel.JDocFieldOptionModel.AddressSelection = AddressSelection.Item2;
                }

                // A date format found in the list is mapped; any other value is kept as a custom
                // .NET format string. For example, an unlisted "dd/MM/yyyy" sets DateFormatDotNet,
                // and the check below then selects the "[.NET]" entry.
                if (!string.IsNullOrEmpty(fieldOption.FormatDateValue))
                {
                    var DateFormat = CollectionModel.JDocFieldOptionModel.DateFormatAvailable.FirstOrDefault(x => x.Item1 == fieldOption.FormatDateValue);
                
                    if (DateFormat != null)
                    {
                        CollectionModel.JDocFieldOptionModel.DateFormat = DateFormat.Item2;
                    }
                    
                    else
                    {
                        CollectionModel.JDocFieldOptionModel.DateFormatDotNet = fieldOption.FormatDateValue;
                    }

                    // This checks the model property and not just the branch above, so any
                    // non-empty DateFormatDotNet switches the selection to "[.NET]". First throws
                    // if the list has no "[.NET]" entry.
                    if (!string.IsNullOrEmpty(CollectionModel.JDocFieldOptionModel.DateFormatDotNet))
                    {
                        CollectionModel.JDocFieldOptionModel.DateFormat = CollectionModel.JDocFieldOptionModel.DateFormatAvailable.First(x => x.Item1 == "[.NET]").Item2;
                    }
                }

                var EmailSelection = CollectionModel.JDocFieldOptionModel.EmailSelectionAvailable.FirstOrDefault(x => x.Item1 == fieldOption.SelectedEmailValue);

                if (EmailSelection != null)
                {
                    CollectionModel.JDocFieldOptionModel.EmailSelection = EmailSelection.Item2;
                }

                var IdSelection = CollectionModel.JDocFieldOptionModel.IdSelectionAvailable.FirstOrDefault(x => x.Item1 == fieldOption.SelectedIdValue);


                if (IdSelection != null)
                {
                    CollectionModel.JDocFieldOptionModel.IdSelection = IdSelection.Item2;
                }

                var IntervenorSelection = CollectionModel.JDocFieldOptionModel.IntervenorSelectionAvailable.FirstOrDefault(x => x.Item1 == fieldOption.SelectedIntervenorStatus);

                if (IntervenorSelection != null)
                {
                    CollectionModel.JDocFieldOptionModel.IntervenorSelection = IntervenorSelection.Item2;
                }

                var IntervenorRepSelection = CollectionModel.JDocFieldOptionModel.IntervenorRepSelectionAvailable.FirstOrDefault(x => x.Item1 == fieldOption.SelectedIntervenorRepStatus);

                if (IntervenorRepSelection != null)
                {
                    CollectionModel.JDocFieldOptionModel.IntervenorRepSelection = IntervenorRepSelection.Item2;
                }

                var ContactSelection = CollectionModel.JDocFieldOptionModel.ContactSelectionAvailable.FirstOrDefault(x => x.Item1 == fieldOption.SelectedContactRole);

                if (ContactSelection != null)
                {
                    CollectionModel.JDocFieldOptionModel.ContactSelection = ContactSelection.Item2;
                }

                var NameFormat = CollectionModel.JDocFieldOptionModel.NameFormatAvailable.FirstOrDefault(x => x.Item1 == fieldOption.FormatNameValue);

                if (NameFormat != null)
                {
                    CollectionModel.JDocFieldOptionModel.NameFormat = NameFormat.Item2;
                }


                // Number formats apply only when the model shows them.
                if (CollectionModel.JDocFieldOptionModel.IsNumberFormatAvailableVisible)
                {
                    var NumberFormat = CollectionModel.JDocFieldOptionModel.NumberFormatAvailable.FirstOrDefault(x => x.Item1 == fieldOption.NumFormat);

                    // An empty NumFormat selects the first listed format; any non-empty value is
                    // stored as a .NET format string, even one that matches a listed entry.
                    if (string.IsNullOrEmpty(fieldOption.NumFormat))
                    {
                        if (CollectionModel.JDocFieldOptionModel.NumberFormatAvailable.First() != null)
                        {
                            CollectionModel.JDocFieldOptionModel.NumberFormat = CollectionModel.JDocFieldOptionModel.NumberFormatAvailable.First().Item2;
                        }
                    }

                    else
                    {
                        CollectionModel.JDocFieldOptionModel.NumberFormatDotNet = fieldOption.NumFormat;
                    }
                    
                    // As with dates, a non-empty .NET number format forces the "[.NET]" entry.
                    if (!string.IsNullOrEmpty(CollectionModel.JDocFieldOptionModel.NumberFormatDotNet))
                    {
                        CollectionModel.JDocFieldOptionModel.NumberFormat = CollectionModel.JDocFieldOptionModel.NumberFormatAvailable.First(x => x.Item1 == "[.NET]").Item2;
                    }
                }

                var PhoneSelection = CollectionModel.JDocFieldOptionModel.PhoneSelectionAvailable.FirstOrDefault(x => x.Item1 == fieldOption.SelectedPhoneValue);

                if (PhoneSelection != null)
                {
                    CollectionModel.JDocFieldOptionModel.PhoneSelection = PhoneSelection.Item2;
                }
            }

            // The dialog opens whether or not the field was found; the field is rewritten only
            // when the user accepts with a selection and FillFieldOptionObject returns an object.
            if (CollectionModel.ShowDialog())
            {
                if (CollectionModel.SelectedItem != null)
                {
                    var newFieldOption = CollectionModel.JDocFieldOptionModel.FillFieldOptionObject();

                    if (newFieldOption != null)
                    {
                        WordApplicationHelper.EditFieldOption(newFieldOption, document);
                    }
                }
            }
        }

        /// <summary>
        ///  Méthode commune d'ajout d'un nouveau métachamp.
        /// </summary>
        /// <param name="CollectionModel">Collection de métachamps</param>
        /// <returns>true si un métachamp a été sélectionné</returns>
        private bool AddNewField(JDocFieldCollectionModel CollectionModel)
        {
            // Because of the && short-circuit, no dialog opens when no document is active. The
            // method returns true whenever the dialog is accepted with a selection, even if
            // FillFieldOptionObject returned null and nothing was inserted.
            var document = Document;
            
            if (document != null && CollectionModel.ShowDialog())
            {
                if (CollectionModel.SelectedItem != null)
                {
                    var newFieldOption = CollectionModel.JDocFieldOptionModel.FillFieldOptionObject();
                    if (newFieldOption != null)
                    {
                        WordApplicationHelper.InsertFieldOption(newFieldOption, document);
                    }
                    return true;
                }
            }
            
            return false;
        }

        #endregion
    }
}
