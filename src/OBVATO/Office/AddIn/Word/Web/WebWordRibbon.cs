/*
 * Supplies the Word ribbon's callbacks: each query resolves the Word document behind the clicked
 * or queried control, maps it to an AddinWebSession through the Word document management, and
 * answers visibility, enabled state, label, image, tooltip or pressed state from that session's
 * flags. Click handlers either change session state (connection, save format, override-save) or
 * forward to a document-management action, and most then call Refresh so the ribbon asks all these
 * callbacks again. Control Ids not handled here fall through to the base ribbon. The session
 * fields SaveFormat, DocSaved, OverrideSave, IsEditingModel, IsConnected and TemplateId are the
 * state shared between the query and click callbacks.
 */
using OBVATO.Office.Addin.Properties;
using Microsoft.Office.Core;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Forms = System.Windows.Forms;
using Word = Microsoft.Office.Interop.Word;
using System.Threading.Tasks;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Office.AddIn.Word.Web
{
    // Inside this namespace "Word" names OBVATO.Office.AddIn.Word first: the interop alias is repeated here.
    using Word = Microsoft.Office.Interop.Word;

    /// <summary>
    /// Defines the OBVATO.Web Word v2 addin ribbon.
    /// </summary>
    [ComVisible(true)]
    public class WebWordRibbon : Addin.WebRibbon
    {

        #region Properties

        /// <summary>
        /// Gets the document management.
        /// </summary>
        protected WebWordDocumentManagement WordDocManagement
        {
            // Uses an "as" cast on the base class's document management, so this is null when that
            // object is not a WebWordDocumentManagement; the callbacks below test for null where
            // they depend on it.
            get { return m_documentManagement as WebWordDocumentManagement; }
        }

        /// <summary>
        /// Backing field for Log; stays null until the logger is first requested.
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Gets the logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                // Creates the logger on first use and reuses it for every later call.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Office.AddIn.Word.Web.WebWordRibbon");
                }

                return m_logger;
            }
        }

        #endregion Properties

        #region Methodes

        /// <summary>
        /// Gets the ribbon document.
        /// </summary>
        /// <returns></returns>
        protected Word.Document GetRibbonDoc(IRibbonControl control)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "GetRibbonDoc"))
            {
                Word.Document doc = null;

                // The ribbon context is read late-bound through dynamic, so the Application and
                // Document members are resolved at run time on the COM object.
                dynamic context = control.Context;
                if (context != null)
                {
                    // A document is only returned when the context's Application is a Word
                    // application; any other host yields null.
                    if (context.Application is Word.Application)
                    {
                        doc = context.Document as Word.Document;
                    }

                    // Releases the context's COM wrapper once the document has been read from it;
                    // the returned document reference is kept and handed to the caller.
                    Marshal.ReleaseComObject(context);
                    context = null;
                }

                return doc;
            }
        }

        /// <summary>
        /// Gets the ribbon jc web context.
        /// </summary>
        /// <returns></returns>
        protected override AddinWebSession GetRibbonContext(IRibbonControl control, bool needConnect = false)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "GetRibbonContext"))
            {
                AddinWebSession session = null;

                // Returns null when no Word document is behind the control or when the document
                // management is not the Word variant.
                var doc = GetRibbonDoc(control);
                if (doc != null && WordDocManagement != null)
                {
                    // needConnect is passed through unchanged; the third argument is always false
                    // from this ribbon.
                    session = WordDocManagement.GetWordDocModel(doc, needConnect, false);
                }

                return session;
            }
        }

        /// <summary>
        /// Ribbon control callback for visibility
        /// </summary>
        /// <param name="control">control reference</param>
        /// <returns>True for visible</returns>
        public bool GetLoginVisible(IRibbonControl control)
        {
            // The document is resolved now, before the delay, so the delayed callback works on the
            // document that was current when the ribbon asked.
            Word.Document doc = GetRibbonDoc(control);
            //Need to keep this for debug issue... Otherwise plugin UI is blocked...
            JCUIDispatcher.ContinueWithUI(Task.Delay(100), () =>
            {
                // After a 100 ms delay the continuation tries an automatic login for that document
                // and refreshes the ribbon only if the login reports success.
                if (doc != null && WordDocManagement != null)
                {
                    if (WordDocManagement.TryAutoLogin(doc))
                    {
                        Refresh();
                    }
                }
            });
            // Always reports the control as visible; the callback is used for the auto-login side
            // effect.
            return true;
        }

        /// <summary>
        /// Getss the image.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns></returns>
        public override Bitmap GetImage(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "InsertFieldButton":
                    // A new Bitmap is built from the resource on every call, so the ribbon gets
                    // its own image object each time.
                    return new Bitmap(Resources.InsertFieldImg);
                case "InsertBlockButton":
                case "InsertDocBlockButton":
                    // Both block buttons share the same image.
                    return new Bitmap(Resources.InsertBlocImg);
                case "FuseButton":
                    return new Bitmap(Resources.PreviewBtnImg);
                default:
                    return base.GetImage(control);
            }
        }

        /// <summary>
        /// Gets the visible.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns></returns>
        public override bool GetVisible(IRibbonControl control)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "GetVisible - " + control.Id))
            {
                var session = GetRibbonContext(control);

                switch (control.Id)
                {
                    case "DocumentManagement":
                        // Shown when there is no session or the session is not editing a model.
                        return session == null || (session != null && !session.IsEditingModel);
                    case "ModelManagement":
                        // Exactly the negation of the DocumentManagement case, so for any session
                        // one of the two groups is visible and the other hidden.
                        return !(session == null || (session != null && !session.IsEditingModel));
                    default:
                        return base.GetVisible(control);
                }
            }
        }

        public override string GetScreenTip(IRibbonControl control)
        {
            // Ids other than SaveModelButton take their tooltip from the base ribbon.
            string screenTip = string.Empty;

            switch (control.Id)
            {
                case "SaveModelButton":
                    screenTip = Properties.Resources.SaveModelButtonTooltip;
                    break;
                default:
                    screenTip = base.GetScreenTip(control);
                    break;
            }

            return screenTip;
        }

        /// <summary>
        /// Gets the enabled.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns></returns>
        public override bool GetEnabled(IRibbonControl control)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "GetEnabled"))
            {
                // Both the session and the document are looked up once per call and shared by all
                // the cases below.
                var session = GetRibbonContext(control);
                var doc = GetRibbonDoc(control);

                switch (control.Id)
                {
                    case "PrintButton":
                    case "SaveAsButton":
                    case "OpenButton":
                    case "InsertDocBlockButton":
                    case "AddinSettings":
                        // These buttons only need a session; connection and model-editing state
                        // are not checked.
                        return session != null;
                    case "SaveButton":
                    case "CreateVersionButton":
                    case "JCSaveButton":
                        // Without a session the save buttons are always disabled.
                        if (session != null)
                        {
                            //Document is now saved after VSTO call
                            //Update the session accordingly
                            if (session.DocSaved && !doc.Saved)
                            {
                                // A session still marked as saved while Word reports unsaved
                                // changes is marked unsaved again, so the save buttons re-enable
                                // after the user edits a document that was saved earlier.
                                session.DocSaved = false;
                            }

                            // Enabled only when a document exists and the session no longer
                            // considers it saved.
                            return !(doc is null) && !session.DocSaved;
                        }
                        else
                            return false;
                    case "SaveModelButton":
                        // Enabled only when a session exists, its TemplateId is non-zero, it is
                        // editing a model, a document exists and Word reports unsaved changes; any
                        // failing condition disables the button.
                        return !(session == null || session.TemplateId == 0 || !session.IsEditingModel || doc is null || doc.Saved);
                    case "FuseButton":
                    case "InsertFieldButton":
                    case "InsertBlockButton":
                    case "InsertQuestionButton":
                    case "InsertListButton":
                    case "InsertAccordButton":
                        // The insert and preview buttons need a session with a non-zero TemplateId
                        // that is both editing a model and connected.
                        return !(session == null || session.TemplateId == 0 || !session.IsEditingModel || !session.IsConnected);
                    case "ModelManagementButton":
                    case "DictionaryButton":
                        // Unlike the insert buttons, these two do not require a non-zero
                        // TemplateId.
                        return !(session == null || !session.IsEditingModel || !session.IsConnected);
                    default:
                        return base.GetEnabled(control);
                }
            }
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns></returns>
        public override string GetLabel(IRibbonControl control)
        {
            // An empty label after the switch is the signal to fall back to the base label, so
            // unknown Ids and any case that yields an empty resource use the base ribbon's text.
            string label = string.Empty;

            using (LoggerHelper.CreateMethodLogger(Log, "GetLabel"))
            {
                switch (control.Id)
                {
                    case "DocumentManagement":
                        label = Addin.Properties.Resources.DocManagementGroup;
                        // The group caption is followed by the connection details from the base
                        // ribbon.
                        label += base.GetConnectionDetails(control);
                        break;
                    case "ModelManagement":
                        label = Properties.Resources.ModelManagementGroup;
                        label += base.GetConnectionDetails(control);
                        break;
                    case "ConnectButton":
                        label = Properties.Resources.lblConnectButton;
                        break;
                    case "SaveModelButton":
                        label = Properties.Resources.SaveModelButtonLabel;
                        break;
                    case "FuseButton":
                        label = Properties.Resources.PreviewLabel;
                        break;
                    case "InsertFieldButton":
                        label = Properties.Resources.InsertFieldLabel;
                        break;
                    case "InsertBlockButton":
                    case "InsertDocBlockButton":
                        label = Properties.Resources.InsertBlockLabel;
                        break;
                    case "InsertQuestionButton":
                        label = Properties.Resources.InsertQuestionLabel;
                        break;
                    case "InsertListButton":
                        label = Properties.Resources.InsertListLabel;
                        break;
                    case "InsertAccordButton":
                        label = Properties.Resources.InsertAccordLabel;
                        break;
                    case "ModelManagementButton":
                        label = Properties.Resources.ModelManagementLabel;
                        break;
                    case "DictionaryButton":
                        label = Properties.Resources.DictionaryLabel;
                        break;
                    case "SaveButton":
                        // The save label shows the target format, built from the document's file
                        // extension and the session's SaveFormat.
                        string ext = "";
                        var doc = GetRibbonDoc(control);
                        if (doc != null)
                        {
                            if (!string.IsNullOrEmpty(doc.FullName))
                            {
                                // The leading dot is trimmed, so a document named Contract.dotx
                                // gives "dotx".
                                ext = Path.GetExtension(doc.FullName).Trim(new char[] { '.' });
                            }
                        }

                        // Unnamed documents and names without an extension default to "docx".
                        if (string.IsNullOrEmpty(ext))
                        {
                            ext = "docx";
                        }

                        var session = GetRibbonContext(control);
                        if (session != null)
                        {
                            // SaveFormat 1 appends "/pdf", giving for example "dotx/pdf", while
                            // SaveFormat 2 replaces the extension with "pdf"; any other value
                            // keeps the extension alone.
                            if (session.SaveFormat == 1)
                            {
                                ext += "/pdf";
                            }
                            else if (session.SaveFormat == 2)
                            {
                                ext = "pdf";
                            }
                        }

                        // The extension appears in brackets after the resource label, for example
                        // "(docx/pdf)".
                        label = $"{Addin.Properties.Resources.SaveButtonLabel} ({ext})";
                        break;
                }

                if (string.IsNullOrEmpty(label))
                {
                    label = base.GetLabel(control);
                }

            }

            return label;
        }

        /// <summary>
        /// Gets the pressed.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns></returns>
        public override bool GetPressed(IRibbonControl control)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "GetPressed"))
            {
                var session = GetRibbonContext(control);

                switch (control.Id)
                {
                    case "ConnectToggleJaltetro":
                    case "ConnectToggleValriRio":
                        // Both connection toggles show as pressed only while a session exists and
                        // is connected.
                        return session != null && session.IsConnected;
                    case "OverrideSaveCheckbox":
                        return session != null && session.OverrideSave;
                    default:
                        // Unhandled Ids report not pressed; this callback does not defer to the
                        // base ribbon.
                        return false;
                }
            }
        }

        public bool GetFormatPressed(IRibbonControl control)
        {
            // Without a session every format option reports not selected.
            bool isSelected = false;

            using (LoggerHelper.CreateMethodLogger(Log, "GetPressed"))
            {
                var session = GetRibbonContext(control);
                if (session != null)
                {
                    switch (control.Id)
                    {
                        case "Format0":
                            // Format0 is selected for any SaveFormat other than 1 or 2, so with a
                            // session exactly one of the three format options is selected.
                            isSelected = session.SaveFormat != 1 && session.SaveFormat != 2;
                            break;
                        case "Format1":
                            isSelected = session.SaveFormat == 1;
                            break;
                        case "Format2":
                            isSelected = session.SaveFormat == 2;
                            break;
                    }
                }
            }

            return isSelected;
        }

        /// <summary>
        /// Connects the button_ click.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="pressed">if set to <c>true</c> [pressed].</param>
        public void ConnectButton_Click(IRibbonControl control, bool pressed)
        {
            using (var logger = LoggerHelper.CreateMethodLogger(Log, "ConnectButton_Click"))
            {
                // pressed is passed as the needConnect argument when looking up the session.
                var session = GetRibbonContext(control, pressed);

                // The toggle only acts on the session when pressed is false; a pressed toggle does
                // nothing beyond the session lookup and the refresh.
                if (session != null && !pressed)
                {
                    if (session.IsConnected)
                    {
                        // Disconnecting also resets the last session in the Word helper.
                        WebAddinHelper.DisconnectSession(session);
                        WebWordAddinHelper.ResetLastSession(session);
                    }
                    else
                    {
                        WebWordAddinHelper.ConnectSession(session, true);
                    }
                }
                else if (session == null)
                {
                    logger.Debug("AddinWebSession from ribbon context is null.");
                }

                // The ribbon is refreshed in every case so the toggle and the connection-dependent
                // buttons reflect the new state.
                Refresh();
            }
        }

        /// <summary>
        /// Handles when a save format button is clicked
        /// </summary>
        /// <param name="control"> the control</param>
        /// <param name="pressed"> the status of the button </param>
        public void SetFormat_Click(IRibbonControl control, bool pressed)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "ConnectButton_Click"))
            {
                // The pressed argument is not used; the control Id alone decides the format.
                var session = GetRibbonContext(control);

                if (session != null)
                {
                    switch (control.Id)
                    {
                        case "Format1":
                            session.SaveFormat = 1;
                            break;
                        case "Format2":
                            session.SaveFormat = 2;
                            break;
                        default:
                            // Any Id other than Format1 or Format2 resets SaveFormat to 0.
                            session.SaveFormat = 0;
                            break;
                    }
                }

                // Refreshing makes GetFormatPressed and the Save button label pick up the new
                // format.
                Refresh();
            }
        }

        /// <summary>
        /// Handles when the saveck button is clicked
        /// </summary>
        /// <param name="control"> the control</param>
        public void SaveModelButton_Click(IRibbonControl control)
        {
            // The refresh after saving lets GetEnabled re-read the document's saved state for the
            // save buttons.
            WordDocManagement.SaveModel();
            Refresh();
        }

        /// <summary>
        /// Handles when the cancel button is clicked
        /// </summary>
        /// <param name="control"> the control</param>
        public void CancelButton_Click(IRibbonControl control)
        {
            WordDocManagement.CancelDoc();
        }

        /// <summary>
        /// Handles when the fuse button is clicked
        /// </summary>
        /// <param name="control"> the control</param>
        public void FuseButton_Click(IRibbonControl control)
        {
            WordDocManagement.FuseModel();
        }

        public void InsertFieldButton_Click(IRibbonControl control)
        {
            WordDocManagement.InsertField();
        }

        public void InsertBlockButton_Click(IRibbonControl control)
        {
            // The false argument distinguishes a plain block insert from
            // InsertAndFuseBlockButton_Click, which passes true.
            WordDocManagement.InsertBlock(false);
        }

        public void InsertAndFuseBlockButton_Click(IRibbonControl control)
        {
            WordDocManagement.InsertBlock(true);
        }

        public void InsertQuestionButton_Click(IRibbonControl control)
        {
            WordDocManagement.InsertQuestion();
        }

        public void InsertListButton_Click(IRibbonControl control)
        {
            WordDocManagement.InsertList();
        }

        public void InsertAccordButton_Click(IRibbonControl control)
        {
            WordDocManagement.InsertAccord();
        }

        public void ModelManagementButton_Click(IRibbonControl control)
        {
            WordDocManagement.ManageModels();
        }

        /// <summary>
        /// Handles the Click event of the DictionaryButton control.
        /// </summary>
        /// <param name="control">The <see cref="IRibbonControl"/> instance containing the event data.</param>
        public void DictionaryButton_Click(IRibbonControl control)
        {
            WordDocManagement.ShowDictionary();
        }

        /// <summary>
        /// Stores the checkbox state on the session and persists it through the Word helper's
        /// settings call.
        /// </summary>
        public void OverrideSaveCheckbox_Click(IRibbonControl control, bool pressed)
        {
            using (var logger = LoggerHelper.CreateMethodLogger(Log, "OverrideSaveCheckbox_Click"))
            {
                var session = GetRibbonContext(control);

                // Without a session the checkbox state is not stored anywhere and only a debug
                // message is written.
                if (session != null)
                {
                    session.OverrideSave = pressed;

                    WebWordAddinHelper.SetAddinSettings(session);
                }
                else if (session == null)
                {
                    logger.Debug("AddinWebSession from ribbon context is null.");
                }

                // The refresh makes GetPressed report the stored OverrideSave value for the
                // checkbox.
                Refresh();
            }
        }


        #endregion Methodes
    }
}
