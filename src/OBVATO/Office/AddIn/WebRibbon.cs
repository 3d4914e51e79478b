/*
 * Provides the ribbon callbacks for a web-backed document-management add-in, a holder linking the
 * ribbon to its context, and the abstract WebDocumentManagement that the buttons call into.
 * GetCustomUI chooses an embedded XML for Outlook mail, report and explorer windows, Word, Excel
 * and PowerPoint presentations, and logs the ribbon ID when nothing matches. Office then queries
 * the Get* callbacks, which read the toggle, the save flag and an AddinWebSession returned by
 * GetRibbonContext. Concrete management classes implement opening, saving, versioning and loading;
 * SetMatter shows a matter picker, stores the choice in the session and refreshes the ribbon
 * through AddinInfo.AddinRibbon, so that link must be set first.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

using Microsoft.Office.Core;

using AlvoBex.Client;
using OBVATO.Office.AddIn;

namespace OBVATO.Office.Addin {
   /// <summary>
   /// Holds the ribbon that WebDocumentManagement refreshes after changing session data.
   /// </summary>
   public class AddinWebInformations {
      public AddinWebInformations() {
      }

      public WebRibbon AddinRibbon { get; set; }
   }

   [System.Runtime.InteropServices.ComVisible(true)]
   public class WebRibbon : IRibbonExtensibility {
      /// <summary>
      /// Null until Ribbon_Load runs; Refresh and the setters check it before invalidating.
      /// </summary>
      private IRibbonUI m_ribbon;
      private bool m_docManagementEnabled;
      private bool m_saveEnabled;
      private bool m_saveModelEnabled;
      /// <summary>
      /// Assigned through the write-only DocumentManagement property; handlers call it without a
      /// null check.
      /// </summary>
      protected WebDocumentManagement m_documentManagement;
      /// <summary>
      /// Protected so subclasses can set it; while true GetEnabled returns false for every control.
      /// </summary>
      protected bool m_allDisabled;
      private Version m_version;

      public WebRibbon() {
         m_docManagementEnabled = true;
         SaveVisible = true;
         OpenVisible = true;
         PrintVisible = false;
      }

      /// <summary>
      /// The method logger wraps the lookup; an empty or null result logs the ribbon ID at debug
      /// level so a host window without a matching XML can be identified.
      /// </summary>
      public string GetCustomUI(string ribbonID) {
         string ribbonXml = string.Empty;

         using (OBVATO.Utilities.Logging.MethodLogger logger = OBVATO.Utilities.Logging.LoggerHelper.CreateMethodLogger(Log, "GetCustomUI")) {
            if (ribbonID.StartsWith("Microsoft.Outlook.Mail")
               || ribbonID.StartsWith("Microsoft.Outlook.Report")
               || ribbonID.StartsWith("Microsoft.Outlook.Explorer")) {
               ribbonXml = GetResourceText("OBVATO.Office.AddIn.Web.WebOutlookRibbon.xml");
            }
            else if (ribbonID.StartsWith("Microsoft.Word")) {
               ribbonXml = GetResourceText("OBVATO.Office.AddIn.Web.WebWordRibbon.xml");
               PrintVisible = false;
            }
            else if (ribbonID.StartsWith("Microsoft.Excel")) {
               ribbonXml = GetResourceText("OBVATO.Office.AddIn.Web.WebExcelRibbon.xml");
               PrintVisible = false;
            }
            else if (ribbonID.StartsWith("Microsoft.PowerPoint.Presentation")) {
               ribbonXml = GetResourceText("OBVATO.Office.AddIn.Web.WebPowerPointRibbon.xml");
               PrintVisible = false;
            }

            if (string.IsNullOrEmpty(ribbonXml)) {
               logger.Debug("MISSING WEBRIBBON.XML");
               logger.Debug("Ribbon ID: " + ribbonID);
            }
         }
         return ribbonXml;
      }

      public AddinWebInformations Context { get; set; }

      public void SetUICulture(CultureInfo culture) {
         CultureInfo.CurrentCulture = culture;
         CultureInfo.CurrentUICulture = culture;
         CultureInfo.DefaultThreadCurrentCulture = culture;
         CultureInfo.DefaultThreadCurrentUICulture = culture;
      }

      /// <summary>
      /// Refresh the entire Ribbon. (must be used when visiblity are changed)
      /// </summary>
      public void Refresh() {
         if (m_ribbon != null) {
            m_ribbon.Invalidate();
         }
      }

      /// <summary>
      /// Refresh a Ribbon control. Should be used when it's possible to invalidate only one control.
      /// </summary>
      /// <param name="controlId">
      /// The ID of the control to refresh.
      /// </param>
      public void Refresh(string controlId) {
         if (m_ribbon != null) {
            m_ribbon.InvalidateControl(controlId);
         }
      }

      public WebDocumentManagement DocumentManagement {
         set { m_documentManagement = value; }
      }

      /// <summary>
      /// Keeps the handle Office supplies at load; both Refresh overloads go through it.
      /// </summary>
      public void Ribbon_Load(IRibbonUI ribbonUI) {
         m_ribbon = ribbonUI;
      }

      /// <summary>
      /// With management on, the add-in's Save As runs with the default file type and CancelDefault
      /// suppresses Office's command; otherwise Office proceeds. The sibling overrides change only
      /// the extension in InitialFileType.
      /// </summary>
      public void SaveAsOverride(IRibbonControl control, ref bool CancelDefault) {
         if (m_docManagementEnabled) {
            m_documentManagement.InitialFileType = "default";
            m_documentManagement.SaveAs();
            CancelDefault = true;
         }
         else {
            CancelDefault = false;
         }
      }

      public void SaveAsPdfOverride(IRibbonControl control, ref bool CancelDefault) {
         if (m_docManagementEnabled) {
            m_documentManagement.InitialFileType = ".pdf";
            m_documentManagement.SaveAs();
            CancelDefault = true;
         }
         else {
            CancelDefault = false;
         }
      }

      public void SaveAsDotxOverride(IRibbonControl control, ref bool CancelDefault) {
         if (m_docManagementEnabled) {
            m_documentManagement.InitialFileType = ".dotx";
            m_documentManagement.SaveAs();
            CancelDefault = true;
         }
         else {
            CancelDefault = false;
         }
      }

      public void SaveAsDocOverride(IRibbonControl control, ref bool CancelDefault) {
         if (m_docManagementEnabled) {
            m_documentManagement.InitialFileType = ".doc";
            m_documentManagement.SaveAs();
            CancelDefault = true;
         }
         else {
            CancelDefault = false;
         }
      }

      public void SaveAsOdtOverride(IRibbonControl control, ref bool CancelDefault) {
         if (m_docManagementEnabled) {
            m_documentManagement.InitialFileType = ".odt";
            m_documentManagement.SaveAs();
            CancelDefault = true;
         }
         else {
            CancelDefault = false;
         }
      }

      public void FileSaveAsExcelXlsb(IRibbonControl control, ref bool CancelDefault) {
         if (m_docManagementEnabled) {
            m_documentManagement.InitialFileType = ".xlsb";
            m_documentManagement.SaveAs();
            CancelDefault = true;
         }
         else {
            CancelDefault = false;
         }
      }

      public void FileSaveAsExcel97_2003(IRibbonControl control, ref bool CancelDefault) {
         if (m_docManagementEnabled) {
            m_documentManagement.InitialFileType = ".xls";
            m_documentManagement.SaveAs();
            CancelDefault = true;
         }
         else {
            CancelDefault = false;
         }
      }

      /// <summary>
      /// SaveButton_Click in this class does not call Refresh, so no ribbon update follows the save
      /// here.
      /// </summary>
      public void SaveOverride(IRibbonControl control, ref bool CancelDefault) {
         if (m_docManagementEnabled) {
            this.SaveButton_Click(control);
            CancelDefault = true;
         }
         else {
            CancelDefault = false;
         }
      }

      public void OpenOverride(IRibbonControl control, ref bool CancelDefault) {
         if (m_docManagementEnabled) {
            this.OpenButton_Click(control);
            CancelDefault = true;
         }
         else {
            CancelDefault = false;
         }
      }

      public virtual void CreateVersionButton_Click(IRibbonControl control) {
         m_documentManagement.CreateVersion();
      }

      public virtual void SaveAsButton_Click(IRibbonControl control) {
         m_documentManagement.InitialFileType = "default";
         m_documentManagement.SaveAs();
      }

      public void SaveButton_Click(IRibbonControl control) {
         m_documentManagement.Save();
      }

      public void OpenButton_Click(IRibbonControl control) {
         m_documentManagement.Open();
      }

      public void PrintButton_Click(IRibbonControl control) {
         m_documentManagement.Print();
      }

      /// <summary>
      /// The base SelectEntity and SelectMatter do nothing; only a subclass of
      /// WebDocumentManagement gives these buttons an effect.
      /// </summary>
      public void EntityButton_Click(IRibbonControl control) {
         m_documentManagement.SelectEntity();
      }

      public virtual void MatterButton_Click(IRibbonControl control) {
         m_documentManagement.SelectMatter();
      }


      /// <summary>
      /// The Jaltetro and ValriRio variants of the connect and matter controls share one label source,
      /// so one callback serves several ribbon XML files.
      /// </summary>
      public virtual string GetLabel(IRibbonControl control) {
         string docManLabel = string.Empty;

         switch (control.Id) {
            case "DocumentManagement":
               docManLabel = Properties.Resources.DocManagementGroup;
               break;
            // The three toggle variants share one text that depends on m_docManagementEnabled.
            case "ConnectToggle":
            case "ConnectToggleJaltetro":
            case "ConnectToggleValriRio":
               docManLabel = GetConnectToggleLabel();
               break;
            case "EntityButton":
               // Entity and matter labels are built from the session returned by GetRibbonContext.
               docManLabel = GetCurrentEntityLabel(control);
               break;
            case "MatterButton":
            case "MatterButtonJaltetro":
            case "MatterButtonValriRio":
               docManLabel = GetCurrentMatterLabel(control);
               break;
            case "SaveAsButton":
               docManLabel = Properties.Resources.SaveAsButtonLabel;
               break;
            case "SaveButton":
            case "JCSaveButton":
               docManLabel = Properties.Resources.SaveButtonLabel;
               break;
            case "CreateVersionButton":
               docManLabel = Properties.Resources.CreateVersionButtonLabel;
               break;
            case "OpenButton":
               docManLabel = Properties.Resources.OpenButtonLabel;
               break;
            case "PrintButton":
               docManLabel = Properties.Resources.PrintButtonLabel;
               break;
            case "FenmeRoTab":
               docManLabel = GetRibbonTabLabel();
               break;
            case "AddinSettings":
               docManLabel = Properties.Resources.AddinSettings;
               break;
            case "OverrideSaveCheckbox":
               docManLabel = Properties.Resources.OverrideSaveCheckbox;
               break;
            default:
               break;
         }

         return docManLabel;
      }

      /// <summary>
      /// Invalidate also refreshes the connect toggle label, which switches between connect and
      /// disconnect text with this flag.
      /// </summary>
      public void changeDocManagementFunction(IRibbonControl control, bool pressed) {
         m_docManagementEnabled = pressed;
         m_ribbon.Invalidate();
      }

      /// <summary>
      /// There is no exemption for the toggle, so any control bound to this callback is disabled
      /// when management is off. Save, Save As, CreateVersion and the JC save button also need
      /// m_saveEnabled.
      /// </summary>
      public virtual bool GetEnabled(IRibbonControl control) {
         bool enabled = !m_allDisabled;

         if (enabled) {
            enabled = m_docManagementEnabled;
         }

         switch (control.Id) {
            case "SaveAsButton":
            case "SaveButton":
            case "JCSaveButton":
            case "CreateVersionButton":
               if (enabled && !m_saveEnabled) {
                  enabled = false;
               }
               break;
            default:
               break;
         }

         return enabled;
      }

      /// <summary>
      /// Builds a new Bitmap from the resource image on each call; other IDs get null.
      /// </summary>
      public virtual System.Drawing.Bitmap GetImage(IRibbonControl control) {
         switch (control.Id) {
            case "EntityButton":
               return new System.Drawing.Bitmap(Properties.Resources.DatabaseIcon);
            case "MatterButton":
            case "MatterButtonJaltetro":
            case "MatterButtonValriRio":
               return new System.Drawing.Bitmap(Properties.Resources.MatterIcon);
            default:
               return null;
         }
      }

      public virtual bool GetPressed(IRibbonControl control) {
         return m_docManagementEnabled;
      }

      public virtual string GetScreenTip(IRibbonControl control) {
         string docManScreentip = string.Empty;

         switch (control.Id) {
            case "SaveAsButton":
               docManScreentip = Properties.Resources.SaveAsButtonTooltip;
               break;
            case "SaveButton":
            case "JCSaveButton":
               docManScreentip = Properties.Resources.SaveButtonTooltip;
               break;
            case "CreateVersionButton":
               docManScreentip = Properties.Resources.CreateVersionButtonTooltip;
               break;
            case "OpenButton":
               docManScreentip = Properties.Resources.OpenButtonTooltip;
               break;
            case "PrintButton":
               docManScreentip = Properties.Resources.PrintButtonTooltip;
               break;
            default:
               break;
         }
         return docManScreentip;
      }

      /// <summary>
      /// Controls not listed stay visible; CreateVersion and JC save follow SaveVisible.
      /// </summary>
      public virtual bool GetVisible(IRibbonControl control) {
         bool visible = true;

         switch (control.Id) {
            case "SaveButton":
            case "CreateVersionButton":
            case "JCSaveButton":
               visible = SaveVisible;
               break;
            case "OpenButton":
               visible = OpenVisible;
               break;
            case "FenmeRoTab":
               visible = true;
               break;
            case "PrintButton":
               visible = PrintVisible;
               break;
         }

         return visible;
      }

      /// <summary>
      /// Subclasses override this to supply the session; the base returns null, so entity and
      /// matter labels show the empty-filter name and connection details stay empty. No caller here
      /// passes needConnect.
      /// </summary>
      protected virtual AddinWebSession GetRibbonContext(IRibbonControl control, bool needConnect = false) {
         return null;
      }

      /// <summary>
      /// Invalidates so the save-related buttons re-run GetEnabled with the new value.
      /// </summary>
      public bool SaveEnabled {
         set {
            m_saveEnabled = value;
            if (m_ribbon != null) {
               m_ribbon.Invalidate();
            }
         }
      }

      public bool SaveVisible { get; set; }

      public bool OpenVisible { get; set; }

      public bool PrintVisible { get; set; }

      public bool SaveModelEnabled {
         set {
            m_saveModelEnabled = value;
            if (m_ribbon != null) {
               m_ribbon.Invalidate();
            }
         }
      }

      /// <summary>
      /// Invalidates so the tab label is recomputed with the new casing rule.
      /// </summary>
      public System.Version OfficeAppVersion {
         set {
            m_version = value;
            if (m_ribbon != null) {
               m_ribbon.Invalidate();
            }
         }
      }

      /// <summary>
      /// Case-insensitive match over the manifest names; returns null when none matches.
      /// </summary>
      private static string GetResourceText(string resourceName) {
         Assembly asm = Assembly.GetExecutingAssembly();
         string[] resourceNames = asm.GetManifestResourceNames();

         for (int i = 0; i < resourceNames.Length; ++i) {
            if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0) {
               using (StreamReader resourceReader
                         = new StreamReader(asm.GetManifestResourceStream(resourceNames[i]))) {
                  if (resourceReader != null) {
                     return resourceReader.ReadToEnd();
                  }
               }
            }
         }
         return null;
      }

      /// <summary>
      /// With product name "Abc", Version(16, 0) gives "ABC - WEB" and Version(14, 0) gives "Abc -
      /// WEB"; the suffix is added in every case.
      /// </summary>
      private string GetRibbonTabLabel() {
         string tabLabel = string.Empty;
         tabLabel = Utilities.Singleton<Utilities.Helpers.ProductID>.Instance.Name();
         if (m_version != null && m_version.Major >= 15) {
            tabLabel = tabLabel.ToUpper();
         }
         return tabLabel + " - WEB";
      }

      /// <summary>
      /// TxtConnectButton while management is on, TxtDisconnectButton when it is off.
      /// </summary>
      private string GetConnectToggleLabel() {
         string connectLabel = string.Empty;
         connectLabel = Properties.Resources.TxtConnectButton;
         if (!m_docManagementEnabled) {
            connectLabel = Properties.Resources.TxtDisconnectButton;
         }
         return connectLabel;
      }

      /// <summary>
      /// Two lines joined by Environment.NewLine: the change-entity caption, then the session's
      /// entity name or the empty-filter name when there is no session or no name.
      /// </summary>
      private string GetCurrentEntityLabel(IRibbonControl control) {
         AddinWebSession context = GetRibbonContext(control);
         string entityLabel = OBVATO.Core.CoreStrings.EmptyFilterItemName;
         if (context != null && !string.IsNullOrEmpty(context.EntityName)) {
            entityLabel = context.EntityName;
         }
         return Properties.Resources.TxtChangeEntity + System.Environment.NewLine + entityLabel;
      }

      /// <summary>
      /// Same two-line form: the matter type name, then MatterDescription (which SetMatter fills
      /// from the matter number) or the empty-filter name.
      /// </summary>
      private string GetCurrentMatterLabel(IRibbonControl control) {
         AddinWebSession context = GetRibbonContext(control);
         string matterLabel = OBVATO.Core.CoreStrings.EmptyFilterItemName;
         if (context != null && !string.IsNullOrEmpty(context.MatterDescription)) {
            matterLabel = context.MatterDescription;
         }
         return OBVATO.Core.CoreStrings.MatterClassTypeName + System.Environment.NewLine + matterLabel;
      }

      /// <summary>
      /// Yields " - " plus the default user name only when a session with an Api reports
      /// IsConnected; otherwise an empty string, so callers can append it unconditionally.
      /// </summary>
      protected string GetConnectionDetails(IRibbonControl control) {
         AddinWebSession context = GetRibbonContext(control);
         string connectionDetails = "";
         if (context != null && context.Api != null && context.IsConnected) {
            connectionDetails += " - " + context.DefaultUserName;
         }
         return connectionDetails;
      }

      private OBVATO.Utilities.Logging.Logger m_logger;
      /// <summary>
      /// Created on first access and reused afterwards.
      /// </summary>
      private OBVATO.Utilities.Logging.Logger Log {
         get {
            if (m_logger == null) {
               m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Office.AddIn.WebRibbon");
            }
            return m_logger;
         }
      }

   }

   /// <summary>
   /// Print, SelectEntity and SelectMatter default to doing nothing; InitialFileType starts empty
   /// and the ribbon sets it before each SaveAs.
   /// </summary>
   public abstract class WebDocumentManagement {
      public abstract void Open();
      public abstract void Save();
      public abstract void SaveAs();
      public abstract void CreateVersion();
      public abstract bool Load(string filename);

      public WebDocumentManagement(AddinWebInformations ai) {
         AddinInfo = ai;
         InitialFileType = String.Empty;
      }

      public virtual void Print() {
      }

      public virtual void SelectEntity() {
      }

      public virtual void SelectMatter() {
      }

      /// <summary>
      /// Requires a non-null docModel and AddinInfo.AddinRibbon. The matter list is built over the
      /// session's Api, and the optional emails are handed to the list form.
      /// </summary>
      public void SetMatter(AddinWebSession docModel, string[] emails = null) {
         OBVATO.Business.UI.WebIndexedMatterCollectionView matters = new OBVATO.Business.UI.WebIndexedMatterCollectionView(
            docModel.Api, new MatterListForm() { Emails = emails }, null);
         if (emails != null) {
            // In the callback passed to InitializeAsync, every assignee in the "custom_assignees"
            // filter is checked except the item whose Id text is "-1".
            matters.InitializeAsync(() => {
               var assigneesFilter = matters.CustomFilters.FirstOrDefault(x => x.Key == "custom_assignees") as OBVATO.WebApi.Client.MultiFilterViewModel;
               if (assigneesFilter != null) {
                  foreach (var assignee in assigneesFilter.Items.Where(x => x.Id.ToString() != "-1")) {
                     assignee.Checked = true;
                  }
               }

            });
         }
         else {
            matters.InitializeAsync();
         }

         // When a different matter replaces an existing one (MatterId non-zero), JaltetroDocId is reset
         // to 0 so the document is not kept linked to the old matter. Choosing a first matter
         // keeps JaltetroDocId.
         if (matters.ShowDialog()) {
            // A cancelled dialog or a selection that is not an IndexedMatterViewModel leaves the
            // session unchanged.
            IndexedMatterViewModel matter = matters.GetSelectedVirtualObject() as IndexedMatterViewModel;
            if (matter != null) {
               if (docModel.MatterId != 0 && docModel.MatterId != matter.Id) {
                  docModel.JaltetroDocId = 0;
               }

               docModel.MatterId = matter.Id;
               docModel.MatterDescription = matter.Number;
            }
         }

         // Runs whether or not a matter was chosen, so the matter label is re-read in every case.
         AddinInfo.AddinRibbon.Refresh();
      }

      public String InitialFileType { get; set; }

      public void SaveAs(String initialFilename, String initialPath = null) {
      }

      protected AddinWebInformations AddinInfo { get; set; }
   }
}
