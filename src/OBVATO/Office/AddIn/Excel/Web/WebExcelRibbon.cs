/*
 * Ribbon callbacks for an Excel add-in that decide the visibility, enabled state, labels, screen
 * tips and toggle state of ribbon controls and handle their clicks, mostly by switching on
 * control.Id. Most callbacks find the active workbook through GetRibbonDoc and map it to an
 * AddinWebSession through GetRibbonContext, then decide from that session's connection,
 * model-editing, template and save-format fields. Click handlers change session state or call
 * helpers, then call Refresh so the ribbon queries these callbacks again. Ids not handled here
 * fall through to the base WebRibbon implementation.
 */
using OBVATO.ValriRio.Word;
using OBVATO.Office.AddIn.Excel.Web.Properties;
using OBVATO.Office.Addin;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace OBVATO.Office.AddIn.Excel.Web
{
    [ComVisible(true)]
    public class WebExcelRibbon : WebRibbon
    {
        /// <summary>
        /// Casts the base m_documentManagement with "as", so this is null when that field is null
        /// or is another type; the two model click handlers call it without a null check.
        /// </summary>
        protected WebExcelDocumentManagement ExcelDocManagement { get { return m_documentManagement as WebExcelDocumentManagement; } }

        /// <summary>
        /// Reads Application from the control's context through dynamic and returns its
        /// ActiveWorkbook. Returns null when the context is null or its Application is not an Excel
        /// Application. GetRibbonContext releases the returned workbook after use.
        /// </summary>
        protected Workbook GetRibbonDoc(IRibbonControl control)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "GetRibbonDoc"))
            {
                Microsoft.Office.Interop.Excel.Workbook workbook = null;

                dynamic dynRibbonContext = control.Context;
                if (dynRibbonContext != null)
                {
                    if (dynRibbonContext.Application is Microsoft.Office.Interop.Excel.Application xlApp)
                    {
                        workbook = xlApp.ActiveWorkbook;
                    }

                    // Releases only the context wrapper, after Application has been read; the
                    // workbook reference obtained from it is a separate object.
                    Marshal.ReleaseComObject(dynRibbonContext);
                    dynRibbonContext = null;
                }

                return workbook;
            }
        }

        /// <summary>
        /// Yields null when there is no workbook or no Excel document management. needConnect is
        /// passed through to GetExcelWorkbookModel, and the third argument is always false here.
        /// </summary>
        protected override AddinWebSession GetRibbonContext(IRibbonControl control, bool needConnect = false)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "GetRibbonContext"))
            {
                AddinWebSession session = null;

                Workbook workbook = GetRibbonDoc(control);
                if (workbook != null && ExcelDocManagement != null)
                {
                    session = ExcelDocManagement.GetExcelWorkbookModel(workbook, needConnect, false);
                }
                // Releases the workbook whether or not the session lookup ran; only the session is
                // returned.
                if (workbook != null)
                    Marshal.ReleaseComObject(workbook);
                return session;
            }
        }
        /// <summary>
        /// Always reports the control as visible. As a side effect it captures the workbook now and
        /// schedules an auto-login attempt for it.
        /// </summary>
        public bool GetLoginVisible(IRibbonControl control)
        {
            Workbook workbook = GetRibbonDoc(control);
            // The work runs after a 100 ms Task.Delay through ContinueWithUI, so this callback
            // returns true at once; a successful TryAutoLogin refreshes the ribbon so the other
            // callbacks see the new session state.
            JCUIDispatcher.ContinueWithUI(Task.Delay(100), () =>
             {
                 if (workbook != null && ExcelDocManagement != null)
                 {
                     if (ExcelDocManagement.TryAutoLogin(workbook))
                     {
                         this.Refresh();
                     }
                 }
             }, false);
            return true;
        }

        /// <summary>
        /// With a session, exactly one of the two groups is shown: DocumentManagement when no model
        /// is being edited, ModelManagement when one is. Without a session, both are hidden.
        /// </summary>
        public override bool GetVisible(IRibbonControl control)
        {
            using (LoggerHelper.CreateMethodLogger(Log, $"GetVisible - {control.Id}"))
            {
                var ws = GetRibbonContext(control);
                switch (control.Id)
                {
                    case "DocumentManagement":
                        return ws != null && !ws.IsEditingModel;
                    case "ModelManagement":
                        return ws != null && ws.IsEditingModel;
                }
                return base.GetVisible(control);
            }
        }

        /// <summary>
        /// SaveModelButton reuses its label resource as its screen tip.
        /// </summary>
        public override string GetScreenTip(IRibbonControl control)
        {
            string screenTip = string.Empty;

            if (control.Id == "SaveModelButton")
            {
                screenTip = Resources.SaveModelButtonLabel;
            }
            else
            {
                screenTip = base.GetScreenTip(control);
            }

            return screenTip;
        }

        /// <summary>
        /// Save and CreateVersion also need unsaved changes, so wbk.Saved being true disables them.
        /// SaveModelButton further needs a non-zero TemplateId and model editing; a session with
        /// TemplateId 0 keeps it disabled even with unsaved changes.
        /// </summary>
        public override bool GetEnabled(IRibbonControl control)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "GetEnabled"))
            {
                var ws = GetRibbonContext(control);
                var wbk = GetRibbonDoc(control);
                switch (control.Id)
                {
                    case "PrintButton":
                    case "SaveAsButton":
                    case "OpenButton":
                        return (ws != null);
                    case "SaveButton":
                    case "CreateVersionButton":
                        return (ws != null && wbk != null && !wbk.Saved);

                    case "SaveModelButton":
                        return (ws != null && ws.TemplateId != 0 && ws.IsEditingModel && wbk != null && !wbk.Saved);
                    case "ModelManagementButton":
                        return (ws != null && ws.IsEditingModel);
                }
                return base.GetEnabled(control);
            }
        }
        /// <summary>
        /// Ids left with an empty label here, including unhandled ones, take the base label.
        /// </summary>
        public override string GetLabel(IRibbonControl control)
        {
            string label = string.Empty;
            using (LoggerHelper.CreateMethodLogger(Log, "GetLabel"))
            {

                switch (control.Id)
                {
                    // Both group labels append the connection details to their resource text.
                    case "DocumentManagement":
                        label = OBVATO.Office.Addin.Properties.Resources.DocManagementGroup;
                        label += GetConnectionDetails(control);
                        break;

                    case "ModelManagement":
                        label = Resources.ModelManagementGroup;
                        label += GetConnectionDetails(control);
                        break;

                    case "SaveModelButton":
                        label = Resources.SaveModelButtonLabel;
                        break;

                    case "ModelManagementButton":
                        label = Resources.ModelManagementLabel;
                        break;
                    // The label shows the save format, for example "(xlsm/pdf)" for Book.xlsm with
                    // WordAndPdf, "(pdf)" with OnlyPdf, and "(xlsx)" for a workbook whose name has
                    // no extension.
                    case "SaveButton":
                        string ext = "";
                        var wkb = GetRibbonDoc(control);
                        if (wkb != null && !string.IsNullOrEmpty(wkb.FullName))
                            ext = Path.GetExtension(wkb.FullName).Trim(new char[] { '.' });
                        if (string.IsNullOrEmpty(ext))
                            ext = "xlsx";
                        var ws = GetRibbonContext(control);
                        if (ws != null)
                        {
                            // WordAndPdf appends to the workbook's extension, while OnlyPdf
                            // replaces it.
                            if (ws.SaveFormat == (int)SaveFormatType.WordAndPdf)
                                ext += "/pdf";
                            else if (ws.SaveFormat == (int)SaveFormatType.OnlyPdf)
                                ext = "pdf";
                        }
                        label = $"{OBVATO.Office.Addin.Properties.Resources.SaveButtonLabel} ({ext})";
                        break;
                }
                if (string.IsNullOrEmpty(label))
                    label = base.GetLabel(control);
            }
            return label;
        }
        /// <summary>
        /// Format0 to Format2 behave as a radio group. Format0 is pressed for any SaveFormat other
        /// than the two PDF values, so unknown values show as Format0. Unknown ids and a missing
        /// session give false.
        /// </summary>
        public bool GetFormatPressed(IRibbonControl control)
        {
            bool pressed = false;
            using (LoggerHelper.CreateMethodLogger(Log, "GetPressed"))
            {
                var ws = GetRibbonContext(control, false);
                if (ws == null)
                    return false;
                switch (control.Id)
                {
                    case "Format0":
                        pressed = (ws.SaveFormat != (int)SaveFormatType.WordAndPdf && ws.SaveFormat != (int)SaveFormatType.OnlyPdf);
                        break;
                    case "Format1":
                        pressed = (ws.SaveFormat == (int)SaveFormatType.WordAndPdf);
                        break;
                    case "Format2":
                        pressed = (ws.SaveFormat == (int)SaveFormatType.OnlyPdf);
                        break;
                }
            }

            return pressed;
        }

        /// <summary>
        /// The pressed flag is ignored: clicking Format1 or Format2 sets that format even when it
        /// is being unpressed, and any other id sets Normal.
        /// </summary>
        public void SetFormat_Click(IRibbonControl control, bool pressed)
        {
            using (LoggerHelper.CreateMethodLogger(Log, nameof(ConnectButton_Click)))
            {
                var ws = GetRibbonContext(control);
                if (ws != null)
                {
                    switch (control.Id)
                    {
                        case "Format1":
                            ws.SaveFormat = (int)SaveFormatType.WordAndPdf;
                            break;
                        case "Format2":
                            ws.SaveFormat = (int)SaveFormatType.OnlyPdf;
                            break;
                        default:
                            ws.SaveFormat = (int)SaveFormatType.Normal;
                            break;
                    }
                }
                // Refreshes so the format toggles and the Save button label reflect the new
                // SaveFormat; this also runs when there is no session.
                this.Refresh();
            }
        }

        /// <summary>
        /// Both connect toggles reflect IsConnected, and the checkbox reflects OverrideSave.
        /// Unhandled ids return false rather than the base value.
        /// </summary>
        public override bool GetPressed(IRibbonControl control)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "GetPressed"))
            {
                var ws = GetRibbonContext(control, false);
                switch (control.Id)
                {
                    case "ConnectToggleValriRio":
                    case "ConnectToggleJaltetro":
                        return (ws != null) && ws.IsConnected;
                    case "OverrideSaveCheckbox":
                        return (ws != null) && ws.OverrideSave;
                }
            }

            return false;
        }

        public void ConnectButton_Click(IRibbonControl control, bool pressed)
        {
            using (var logger = LoggerHelper.CreateMethodLogger(Log, nameof(ConnectButton_Click)))
            {
                // pressed is passed as needConnect, so pressing the toggle lets the session lookup
                // connect. The explicit branch below runs only when pressed is false.
                var ws = GetRibbonContext(control, pressed);
                if (ws != null && !pressed)
                {
                    // An already connected session is disconnected and its last-session record
                    // reset. Otherwise ConnectSession is called with true.
                    if (ws.IsConnected)
                    {
                        WebAddinHelper.DisconnectSession(ws);
                        WebExcelAddinHelper.ResetLastSession(ws);
                    }
                    else
                    {
                        WebExcelAddinHelper.ConnectSession(ws, true);
                    }
                }
                else if (ws == null)
                {
                    logger.Debug("AddinWebSession from ribbon context is null.");
                }
                this.Refresh();
            }
        }

        /// <summary>
        /// Refreshes so SaveModelButton's enabled state, which depends on wbk.Saved, is evaluated
        /// again.
        /// </summary>
        public void SaveModelButton_Click(IRibbonControl control)
        {
            ExcelDocManagement.SaveModel();
            this.Refresh();
        }

        public void ModelManagementButton_Click(IRibbonControl control)
        {
            ExcelDocManagement.ManageModels();
        }

        /// <summary>
        /// Stores the checkbox state on the session and persists it with SetAddinSettings; the
        /// refresh lets GetPressed show the stored value.
        /// </summary>
        public void OverrideSaveCheckbox_Click(IRibbonControl control, bool pressed)
        {
            using (var logger = LoggerHelper.CreateMethodLogger(Log, nameof(OverrideSaveCheckbox_Click)))
            {
                var ws = GetRibbonContext(control, false);
                if (ws != null)
                {
                    ws.OverrideSave = pressed;
                    WebExcelAddinHelper.SetAddinSettings(ws);
                }
                else if (ws == null)
                {
                    logger.Debug("AddinWebSession from ribbon context is null.");
                }
                this.Refresh();
            }
        }

        #region Properties

        private Logger m_logger;

        /// <summary>
        /// Creates the logger on first use, named with this class's namespace-qualified name, and
        /// reuses it afterward.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger($"OBVATO.Office.AddIn.Excel.Web.{nameof(WebExcelRibbon)}");
                }
                return m_logger;
            }
        }

        #endregion
    }
}
