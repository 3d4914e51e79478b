/*
 * Supplies the Office ribbon callbacks for a document-management group. GetCustomUI picks an
 * embedded ribbon XML by the host's ribbon ID, and Office then calls the Get* methods for labels,
 * tips, enabled, pressed and visible state. Built-in Save, Save As and Open commands are routed to
 * the DocumentManagement object while the toggle is pressed, and handed back to Office when it is
 * not. The toggle, save flag, all-disabled flag and selected instance index are shared state that
 * the getters re-read after each Invalidate, which needs Ribbon_Load to have stored the ribbon
 * handle first.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using OBVATO.Core;
using OBVATO.Utilities;
using Microsoft.Office.Core;

namespace OBVATO.Office.Addin
{
	[ComVisible(true)]
	public class Ribbon : IRibbonExtensibility
	{
		/// <summary>
		/// Handle passed to Ribbon_Load; null until then, which is why Refresh and the property
		/// setters test it before invalidating.
		/// </summary>
		private IRibbonUI m_ribbon;
		/// <summary>
		/// Toggle state, true from construction; when false the Override handlers let Office run
		/// its own command and GetEnabled disables the group's controls.
		/// </summary>
		private bool m_docManagementEnabled;
		/// <summary>
		/// Starts false, so Save and Save As stay disabled until SaveEnabled is set to true.
		/// </summary>
		private bool m_saveEnabled;
		protected DocumentManagement m_documentManagement;
		/// <summary>
		/// Index into Context.Instances for the dropdown selection; each reader checks it against
		/// the list count before indexing.
		/// </summary>
		private int m_currentInstanceIndex;
		/// <summary>
		/// Set by Refresh when no current instance is chosen; while true GetEnabled returns false
		/// for every control, the toggle included.
		/// </summary>
		protected bool m_allDisabled;
		/// <summary>
		/// Office application version from OfficeAppVersion; read only by GetRibbonTabLabel to
		/// choose the tab label casing.
		/// </summary>
		private Version m_version;

		public Ribbon()
		{
			m_docManagementEnabled = true;
			m_currentInstanceIndex = 0;
			SaveVisible = true;
			OpenVisible = true;
			PrintVisible = false;
			AttachVisible = false;
			SendAndSaveVisible = false;
		}

		/// <summary>
		/// Outlook mail and report windows, Word and Excel each get their own embedded XML; any
		/// other ID returns an empty string, and a name with no matching resource returns null.
		/// PrintVisible is forced off for Word and Excel.
		/// </summary>
		public string GetCustomUI(string ribbonID)
		{
			string ribbonXml = string.Empty;
			if (ribbonID.StartsWith("Microsoft.Outlook.Mail")
				|| ribbonID.StartsWith("Microsoft.Outlook.Report"))
			{
				ribbonXml = GetResourceText("OBVATO.Office.AddIn.Ribbon.xml");
			}
			else if (ribbonID.StartsWith("Microsoft.Word"))
			{
				ribbonXml = GetResourceText("OBVATO.Office.AddIn.WordRibbon.xml");
				PrintVisible = false;
			}else if (ribbonID.StartsWith("Microsoft.Excel"))
			{
				ribbonXml = GetResourceText("OBVATO.Office.AddIn.ExcelRibbon.xml");
				PrintVisible = false;
			}
			return ribbonXml;
		}

		/// <summary>
		/// Compares manifest names case-insensitively instead of requesting the stream by exact
		/// name, so a name differing only in case still loads; returns null when no resource
		/// matches.
		/// </summary>
		private static string GetResourceText(string resourceName)
		{
			Assembly asm = Assembly.GetExecutingAssembly();
			string[] resourceNames = asm.GetManifestResourceNames();

			for (int i = 0; i < resourceNames.Length; ++i)
			{
				if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
				{
					using (StreamReader resourceReader
						= new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
					{
						if (resourceReader != null)
						{
							return resourceReader.ReadToEnd();
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Sets the current thread's cultures and the defaults for threads created later, so
		/// Properties.Resources lookups on either return the chosen language.
		/// </summary>
		public void SetUICulture(CultureInfo culture)
		{
			CultureInfo.CurrentCulture = culture;
			CultureInfo.CurrentUICulture = culture;
			CultureInfo.DefaultThreadCurrentCulture = culture;
			CultureInfo.DefaultThreadCurrentUICulture = culture;
		}

		/// <summary>
		/// Requires Context to be set. An empty or whitespace current instance turns every control
		/// off; this method only ever moves the two flags toward the disabled state.
		/// </summary>
		public void Refresh()
		{
			if (string.IsNullOrWhiteSpace(Context.CurrentInstance))
			{
				m_allDisabled = true;
				m_docManagementEnabled = false;
			}
			if (m_ribbon != null)
			{
				m_ribbon.Invalidate();
			}
		}

		/// <summary>
		/// Keeps the handle Office supplies at load; every later Invalidate goes through it.
		/// </summary>
		public void Ribbon_Load(IRibbonUI ribbonUI)
		{
			this.m_ribbon = ribbonUI;
		}

		/// <summary>
		/// With management on, the add-in's own Save As runs with the default file type and
		/// CancelDefault stops Office's built-in command; with it off, Office proceeds normally.
		/// The other Save As overrides differ only in the extension placed in InitialFileType
		/// before SaveAs.
		/// </summary>
		public void SaveAsOverride(IRibbonControl control, ref bool CancelDefault)
		{
			if (m_docManagementEnabled)
			{
				m_documentManagement.InitialFileType = "default";
				m_documentManagement.SaveAs();
				CancelDefault = true;
			}
			else
			{
				CancelDefault = false;
			}
		}

		public void SaveAsPdfOverride(IRibbonControl control, ref bool CancelDefault)
		{
			if (m_docManagementEnabled)
			{
				m_documentManagement.InitialFileType = ".pdf";
				m_documentManagement.SaveAs();
				CancelDefault = true;
			}
			else
			{
				CancelDefault = false;
			}
		}

		public void SaveAsDotxOverride(IRibbonControl control, ref bool CancelDefault)
		{
			if (m_docManagementEnabled)
			{
				m_documentManagement.InitialFileType = ".dotx";
				m_documentManagement.SaveAs();
				CancelDefault = true;
			}
			else
			{
				CancelDefault = false;
			}
		}

		public void SaveAsDocOverride(IRibbonControl control, ref bool CancelDefault)
		{
			if (m_docManagementEnabled)
			{
				m_documentManagement.InitialFileType = ".doc";
				m_documentManagement.SaveAs();
				CancelDefault = true;
			}
			else
			{
				CancelDefault = false;
			}
		}

		public void SaveAsOdtOverride(IRibbonControl control, ref bool CancelDefault)
		{
			if (m_docManagementEnabled)
			{
				m_documentManagement.InitialFileType = ".odt";
				m_documentManagement.SaveAs();
				CancelDefault = true;
			}
			else
			{
				CancelDefault = false;
			}
		}

		public void FileSaveAsExcelXlsb(IRibbonControl control, ref bool CancelDefault)
		{
			if (m_docManagementEnabled)
			{
				m_documentManagement.InitialFileType = ".xlsb";
				m_documentManagement.SaveAs();
				CancelDefault = true;
			}
			else
			{
				CancelDefault = false;
			}
		}

		public void FileSaveAsExcel97_2003(IRibbonControl control, ref bool CancelDefault)
		{
			if (m_docManagementEnabled)
			{
				m_documentManagement.InitialFileType = ".xls";
				m_documentManagement.SaveAs();
				CancelDefault = true;
			}
			else
			{
				CancelDefault = false;
			}
		}

		/// <summary>
		/// Goes through SaveButton_Click, so the ribbon is also refreshed after saving, which the
		/// Save As overrides do not do.
		/// </summary>
		public void SaveOverride(IRibbonControl control, ref bool CancelDefault)
		{
			if (m_docManagementEnabled)
			{
				this.SaveButton_Click(control);
				CancelDefault = true;
			}
			else
			{
				CancelDefault = false;
			}
		}

		public void OpenOverride(IRibbonControl control, ref bool CancelDefault)
		{
			if (m_docManagementEnabled)
			{
				this.OpenButton_Click(control);
				CancelDefault = true;
			}
			else
			{
				CancelDefault = false;
			}
		}

		/// <summary>
		/// Refresh afterwards makes Office re-read the callbacks, and can disable everything if the
		/// action left no current instance.
		/// </summary>
		public void SaveAsButton_Click(IRibbonControl control)
		{
			m_documentManagement.InitialFileType = "default";
			m_documentManagement.SaveAs();
			Refresh();
		}

		public void SaveButton_Click(IRibbonControl control)
		{
			m_documentManagement.Save();
			Refresh();
		}

		public void OpenButton_Click(IRibbonControl control)
		{
			m_documentManagement.Open();
			Refresh();
		}

		public void PrintButton_Click(IRibbonControl control)
		{
			m_documentManagement.Print();
			Refresh();
		}

		/// <summary>
		/// Both send buttons share SendAndSave and differ only in the flag: false here, true in
		/// SendNotifyButton_Click.
		/// </summary>
		public void SendAndSaveButton_Click(IRibbonControl control)
		{
			m_documentManagement.SendAndSave(false);
			Refresh();
		}

		public void SendNotifyButton_Click(IRibbonControl control)
		{
			m_documentManagement.SendAndSave(true);
			Refresh();
		}

		/// <summary>
		/// Unknown control IDs get an empty string. The group label appends the selected instance
		/// in brackets: with group text "Docs" and instance "Main" at the current index it reads
		/// "Docs - [Main]"; out of range, only "Docs".
		/// </summary>
		public virtual string GetLabel(IRibbonControl control)
		{
			string docManLabel = string.Empty;

			switch (control.Id)
			{
				case "DocumentManagement":
					docManLabel = Properties.Resources.DocManagementGroup;
					if (Context != null && Context.Instances != null
                        && Context.Instances.Count > m_currentInstanceIndex)
					{
						docManLabel += " - [" + Context.Instances[m_currentInstanceIndex] + "]";
					}
					break;
				case "SaveAsButton":
					docManLabel = Properties.Resources.SaveAsButtonLabel;
					break;
				case "SaveButton":
					docManLabel = Properties.Resources.SaveButtonLabel;
					break;
				case "OpenButton":
					docManLabel = Properties.Resources.OpenButtonLabel;
					break;
				case "DocManagementToggle":
					docManLabel = Properties.Resources.DocManagementEnabled;
					break;
				case "AttachButton":
					docManLabel = Properties.Resources.AttachButtonLabel;
					break;
				case "PrintButton":
					docManLabel = Properties.Resources.PrintButtonLabel;
					break;
				case "SendAndSaveButton":
					docManLabel = Properties.Resources.SendSaveButtonLabel;
					break;
				case "SendNotifyButton":
					docManLabel = Properties.Resources.SendNotifyButtonLabel;
					break;
				case "FenmeRoTab":
					docManLabel = GetRibbonTabLabel();
					break;
				default:
					break;
			}

			return docManLabel;
		}

		/// <summary>
		/// Callback of the toggle; Invalidate makes every control re-query GetEnabled and
		/// GetPressed. Needs Ribbon_Load to have run.
		/// </summary>
		public void changeDocManagementFunction(IRibbonControl control, bool pressed)
		{
			m_docManagementEnabled = pressed;
			m_ribbon.Invalidate();
		}

		/// <summary>
		/// All-disabled wins, then the toggle decides; Save and Save As also need m_saveEnabled.
		/// The toggle ignores its own state so it can be switched back on: with m_allDisabled false
		/// and the toggle off, SaveButton returns false and DocManagementToggle returns true.
		/// </summary>
		public virtual bool GetEnabled(IRibbonControl control)
		{
			bool enabled = !m_allDisabled;

			if (enabled)
			{
				enabled = m_docManagementEnabled;
			}

			switch (control.Id)
			{
				case "SaveAsButton":
				case "SaveButton":
					if (enabled && !m_saveEnabled)
					{
						enabled = false;
					}
					break;
				case "DocManagementToggle":
					enabled = !m_allDisabled;
					break;
				default:
					break;
			}

			return enabled;
		}

		/// <summary>
		/// Every control that asks is given the toggle state.
		/// </summary>
		public virtual bool GetPressed(IRibbonControl control)
		{
			return m_docManagementEnabled;
		}

		/// <summary>
		/// The instance dropdown's tip is the selected instance name, or empty when the index is
		/// past the list.
		/// </summary>
		public string GetScreenTip(IRibbonControl control)
		{
			string docManScreentip = string.Empty;

			switch (control.Id)
			{
				case "SaveAsButton":
					docManScreentip = Properties.Resources.SaveAsButtonTooltip;
					break;
				case "SaveButton":
					docManScreentip = Properties.Resources.SaveButtonTooltip;
					break;
				case "OpenButton":
					docManScreentip = Properties.Resources.OpenButtonTooltip;
					break;
				case "DocManagementToggle":
					docManScreentip = Properties.Resources.DocManagementEnabledTooltip;
					break;
				case "InstanceDropDown":
					if (Context.Instances != null && Context.Instances.Count > m_currentInstanceIndex)
					{
						docManScreentip = Context.Instances[m_currentInstanceIndex];
					}
					break;
				case "AttachButton":
					docManScreentip = Properties.Resources.AttachButtonTooltip;
					break;
				case "PrintButton":
					docManScreentip = Properties.Resources.PrintButtonTooltip;
					break;
				case "SendAndSaveButton":
					docManScreentip = Properties.Resources.SendSaveButtonTooltip;
					break;
				case "SendNotifyButton":
					docManScreentip = Properties.Resources.SendNotifyButtonTooltip;
					break;
				default:
					break;
			}

			return docManScreentip;
		}

		/// <summary>
		/// Zero items when the instance list is null.
		/// </summary>
		public int InstanceDropDown_GetItemCount(IRibbonControl control)
		{
			int instanceCount = 0;

            if (Context.Instances != null)
            {
                instanceCount = Context.Instances.Count;
            }

			return instanceCount;
		}

		/// <summary>
		/// The index is stored even when out of range, but CurrentInstance changes only for a valid
		/// one; the full Invalidate updates the group label and tooltip too.
		/// </summary>
		public virtual void InstanceDropDown_SelectedIndex(IRibbonControl control, string selectedId,
			int selectedIndex)
		{
			m_currentInstanceIndex = selectedIndex;
			if (Context.Instances != null && Context.Instances.Count > m_currentInstanceIndex)
			{
				Context.CurrentInstance = Context.Instances[m_currentInstanceIndex];
			}
			m_ribbon.Invalidate();
		}

		/// <summary>
		/// Returns an empty string for an index past the end of the list.
		/// </summary>
		public string InstanceDropDown_GetLabel(IRibbonControl control, int index)
		{
			string instanceLabel = string.Empty;

            if (Context.Instances != null && Context.Instances.Count > index)
            {
                instanceLabel = Context.Instances[index];
            }

			return instanceLabel;
		}

		public virtual int InstanceDropDown_GetSelectedItemIndex(IRibbonControl control)
		{
			return m_currentInstanceIndex;
		}

		/// <summary>
		/// Controls not listed stay visible; both send buttons follow SendAndSaveVisible.
		/// </summary>
		public virtual bool GetVisible(IRibbonControl control)
		{
			bool visible = true;

			switch (control.Id)
			{
				case "SaveButton":
					visible = SaveVisible;
					break;
				case "OpenButton":
					visible = OpenVisible;
					break;
				case "FenmeRoTab":
					visible = true;
					break;
				case "AttachButton":
					visible = AttachVisible;
					break;
				case "PrintButton":
					visible = PrintVisible;
					break;
				case "SendAndSaveButton":
				case "SendNotifyButton":
					visible = SendAndSaveVisible;
					break;
				default:
					break;
			}

			return visible;
		}

		/// <summary>
		/// Write-only; must be set before any click or override handler runs, since they call into
		/// it without a null check.
		/// </summary>
		public DocumentManagement DocumentManagement
		{
			set { m_documentManagement = value; }
		}

		public AddinInformations Context { get; set; }

		/// <summary>
		/// Invalidating makes Office re-evaluate GetEnabled for the Save buttons with the new
		/// value.
		/// </summary>
		public bool SaveEnabled
		{
			set
			{
				m_saveEnabled = value;
				if (m_ribbon != null)
				{
					m_ribbon.Invalidate();
				}
			}
		}

		public bool SaveVisible { get; set; }

		public bool OpenVisible { get; set; }

		public bool AttachVisible { get; set; }

		public bool PrintVisible { get; set; }

		public bool SendAndSaveVisible { get; set; }

		public Version OfficeAppVersion
		{
			set
			{
				m_version = value;
				if (m_ribbon != null)
				{
					m_ribbon.Invalidate();
				}
			}
		}

		/// <summary>
		/// Upper-cases the product name for major version 15 or later: Version(16, 0) gives the
		/// upper-case name, Version(14, 0) leaves it as is, and a null version leaves it unchanged.
		/// </summary>
		private string GetRibbonTabLabel()
		{
			string tabLabel = string.Empty;
			tabLabel = Singleton<OBVATO.Utilities.Helpers.ProductID>.Instance.Name();
			if (m_version != null && m_version.Major >= 15)
			{
				tabLabel = tabLabel.ToUpper();
			}
			return tabLabel;
		}
	}
}
