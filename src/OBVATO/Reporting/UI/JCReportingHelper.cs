/*
 * Builds Stimulsoft reports from an IReportBuilder and shows them in a modeless window, in a modal
 * dialog, or as a detached view, and also writes filter summaries for report subtitles. Each path
 * picks a template file, gets a compiled report, lets the builder assign data and initialise the
 * report under the builder's culture, then renders it into a viewer. Show and ShowDialog assign
 * data inside JCUIDispatcher.ExecuteTask and render in a ContinueWithUI continuation. The two
 * steps pass failures through a captured message string. AllowDesign reads a config file on first
 * use and caches the result, and it gates both the Ctrl-key designer shortcut and dictionary
 * synchronisation.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using OBVATO.Core.Types;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Resources;
using Stimulsoft.Report;
using OBVATO.Core.Utils;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Viewer;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Core.UI;
using OBVATO.Classes;
using OBVATO.Business.Model;
using System.Diagnostics;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;

namespace OBVATO.Reporting.UI
{
	public static class JCReportingHelper
	{
		#region Publics
		/// <summary>
		/// Receives the key of the first drill-down parameter of a clicked component and its value
		/// converted with ToString, as forwarded by CompiledReport_Click.
		/// </summary>
		public delegate void DrillDownHandler(string DrillType, string DrillParam);

		public delegate string AskPdfFileFunc(IReportBuilder report, string ext, string defName = "");
		/// <summary>
		/// Replaceable hook that starts out pointing at AskPdfFileName, so assigning another
		/// AskPdfFileFunc changes how output file names are chosen.
		/// </summary>
		public static AskPdfFileFunc SaveReportAs = AskPdfFileName;

		public static void Design(IReportBuilder builder)
		{
			// Do Nothing for the Moment
		}

		/// <summary>
		/// Returns null when the template is an .xltm workbook or when the user opens the designer.
		/// Otherwise it returns the view model right away, while data assignment and rendering are
		/// still pending, so callers must check HasErrors later rather than on return.
		/// </summary>
		public static JCReportingView Show(IReportBuilder builder, DrillDownHandler handler = null)
		{
			var mrtFileName = builder.TemplateFileName;
			// Falls back to the builder's UnavailableFileName when the template path is empty or
			// the file is missing; the fallback path is not checked itself.
			if (string.IsNullOrEmpty(mrtFileName) || !File.Exists(mrtFileName))
			{
				mrtFileName = builder.UnavailableFileName;
			}

			// The compiled report is fetched before the extension test, so it is also built on the
			// .xltm path even though that path never uses it.
			StiReport report = BTStiReport.GetCompiledReport(mrtFileName, builder.LanguageCode);

			// The test runs on the resolved name, so the workbook route is taken only when the
			// template or fallback file itself ends in .xltm, in any letter case.
			if (Path.GetExtension(mrtFileName).Equals(".xltm", StringComparison.OrdinalIgnoreCase))
			{
				// on intercepte ce format un peu compliqué à rapparier dans un mrt. mieux vaut passer directement par un export de stream
				// puis par l'utilisateur d'un wb excel
				var report1 = builder.FetchData(null) as Stream;
				// The temp file is named after the template, and .xltm is appended when missing: a
				// template named Budget gives Budget.xltm in the temp folder, and that name then
				// goes through FileHelper.GetUniqueName.
				var tempFileName = Path.Combine(Path.GetTempPath(), builder.TemplateRef.Name.ToString());
				if (!tempFileName.EndsWith(".xltm", StringComparison.OrdinalIgnoreCase)) tempFileName += ".xltm";
				tempFileName = FileHelper.GetUniqueName(tempFileName, false);

				using (var fstm = new FileStream(tempFileName, FileMode.OpenOrCreate, FileAccess.Write))
				{
					report1.CopyTo(fstm);
					// The fetched stream is disposed right after its content is copied, while the
					// file stream is still open.
					report1.Dispose();
				}

				// Process.Start with a file path hands it to the shell, which opens it in the
				// application registered for .xltm files.
				Process.Start(tempFileName);

				return null;
			}
			else
			{
				try
				{
					// The designer is offered only when AllowDesign is true and a Ctrl key is down
					// at the moment Show is called. Any exception in this block is swallowed and
					// the normal preview follows.
					if (AllowDesign && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
					{
						if (JCMsgBox.ShowYesNo("Désirez-vous modifier l'apparence du rapport ?") == System.Windows.MessageBoxResult.Yes)
						{
							CheckReferencedAssemblies(report);
							// Reloads the template from disk so the designer edits the file rather
							// than the compiled instance, before the builder registers fresh data
							// sources and Synchronize rebuilds the dictionary.
							report.Load(mrtFileName);
							// reset old connections
							report.Dictionary.Relations.Clear();
							report.Dictionary.DataSources.Clear();
							builder.AssignReportData(report);
							report.Dictionary.Synchronize();
							report.DesignWithWpf();
							return null;
						}
					}
				}
				catch { }


				// Shared by the background task and the UI continuation: an empty string means
				// success, and any text means an error to report.
				string exceptionMessage = "";
				JCEmptyWindow wnd = new JCEmptyWindow
				{ JCIconPath = JCCoreControl.ResourceDictionary["PrintPreviewIcon"] as System.Windows.Style };
				wnd.Title = null != builder.TemplateRef ? builder.TemplateRef.Name.ToString() : "Rapport";
				JCReportingView model = new JCReportingView(builder, report);
				// Stays true until the continuation ends, whether rendering succeeded or not.
				model.Model.IsComputing = true;
				JCReportingControl userControl = new JCReportingControl();
				userControl.DataContext = model;
				model.ControlView = userControl;
				StiWpfViewerControl viewer = userControl.StiWpfViewer;
				viewer.ShowMainToolBar = false;
				viewer.ShowStatusBar = false;
				viewer.ShowBookmarks = false;
				viewer.PageViewMode = StiPageViewMode.Continuous;
				// The report and the viewer reference each other before the window gets its
				// content.
				report.ViewerControl = viewer;
				wnd.Content = userControl;
				viewer.Report = report;
               
				// The window appears before any data is loaded, so the user sees the computing
				// state while the task runs.
				wnd.Show();

				var task = JCUIDispatcher.ExecuteTask(() =>
				{
					try
					{
						// The report culture is cleared and the UI culture is overridden from the
						// current context and the builder's language, only for the duration of the
						// using block.
						report.Culture = "";
						using (new OverrideCurrentUICulture(
							ContextCultureInfoHelper.CreateCulture(Singleton<Contexts>.Instance.CurrentContext, builder.LanguageCode)))
						{
							builder.AssignReportData(report);
							CheckReferencedAssemblies(report);
							builder.InitCompiledReport(report);
						}
						// A Click subscription is added only when a handler was given; each click
						// on a component goes through CompiledReport_Click.
						if (null != handler) report.Click += (x, y) => CompiledReport_Click(x, y, handler);
					}
					catch (Exception error)
					{
						Log.Exception(error);
						string text = "Une erreur est survenue lors de la génération du rapport";
                        text += Environment.NewLine + Environment.NewLine + error.Message;
						exceptionMessage = text;
					}
				});
				task.ContinueWithUI(() =>
				{
					if (string.IsNullOrEmpty(exceptionMessage))
					{
						try
						{
							// The title becomes the report's RAP_Title value; a failed cast there
							// lands in the catch below like any render error.
							wnd.Title = (string)report["RAP_Title"];
							using (new OverrideCurrentUICulture(
							   ContextCultureInfoHelper.CreateCulture(Singleton<Contexts>.Instance.CurrentContext, builder.LanguageCode)))
							{
								// Rendering runs on the UI thread under the same culture override
								// used for data assignment. ReplaceOldReport and Refresh must
								// follow it for the viewer to show the new pages.
								report.RenderWithWpf(false);
                                viewer.ReplaceOldReport();

								// Attention le Refresh a un reset des Templates
								viewer.Refresh();
							}
						}
						catch (Exception error)
						{
							Log.Exception(error);
							string text = "Une erreur est survenue lors de la génération du rapport";
							text += Environment.NewLine + Environment.NewLine + error.Message;
							exceptionMessage = text;
						}
						
					}

					model.Model.IsComputing = false;
					if (!string.IsNullOrEmpty(exceptionMessage))
					{
						// On failure the caller's model is flagged, the window closes, and the
						// message is shown, even though Show has already returned the model.
						model.HasErrors = true;
						wnd.Close();
						JCMsgBox.ShowError(exceptionMessage);
					}


				});
				return model;
			}
		}

		/// <summary>
		/// Runs the same pipeline as Show but blocks on a modal window, and the handler argument is
		/// required here. The continuation runs while ShowDialog's message loop is active, and the
		/// model is returned after the window closes.
		/// </summary>
		public static JCReportingView ShowDialog(IReportBuilder builder, DrillDownHandler handler)
		{
			var mrtFileName = builder.TemplateFileName;
			if (string.IsNullOrEmpty(mrtFileName) || !File.Exists(mrtFileName))
			{
				mrtFileName = builder.UnavailableFileName;
			}


			StiReport report = BTStiReport.GetCompiledReport(mrtFileName, builder.LanguageCode);

			try
			{
				if (AllowDesign && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
				{
					if (JCMsgBox.ShowYesNo("Désirez-vous modifier l'apparence du rapport ?") == System.Windows.MessageBoxResult.Yes)
					{
						CheckReferencedAssemblies(report);
						report.Load(mrtFileName);
						// reset old connections
						report.Dictionary.Relations.Clear();
						report.Dictionary.DataSources.Clear();
						builder.AssignReportData(report);
						report.Dictionary.Synchronize();
						report.DesignWithWpf();
						return null;
					}
				}
			}
			catch { }

			string exceptionMessage = "";
			JCEmptyWindow wnd = new JCEmptyWindow
			{ JCIconPath = JCCoreControl.ResourceDictionary["PrintPreviewIcon"] as System.Windows.Style };
			wnd.Title = null != builder.TemplateRef ? builder.TemplateRef.Name.ToString() : "Rapport";
			JCReportingView model = new JCReportingView(builder, report);
			model.Model.IsComputing = true;
			JCReportingControl userControl = new JCReportingControl();
			userControl.DataContext = model;
			model.ControlView = userControl;
			StiWpfViewerControl viewer = userControl.StiWpfViewer;
			viewer.ShowMainToolBar = false;
			viewer.ShowStatusBar = false;
			viewer.ShowBookmarks = false;
			viewer.PageViewMode = StiPageViewMode.Continuous;
			report.ViewerControl = viewer;
			wnd.Content = userControl;
			viewer.Report = report;

			
			var task = JCUIDispatcher.ExecuteTask(() =>
			{
				try
				{
					report.Culture = "";
					using (new OverrideCurrentUICulture(
						ContextCultureInfoHelper.CreateCulture(Singleton<Contexts>.Instance.CurrentContext, builder.LanguageCode)))
					{
						builder.AssignReportData(report);
						CheckReferencedAssemblies(report);
						builder.InitCompiledReport(report);
					}
					if (null != handler) report.Click += (x, y) => CompiledReport_Click(x, y, handler);
				}
				catch (Exception error)
				{
					Log.Exception(error);
					string text = "Une erreur est survenue lors de la génération du rapport";
					text += Environment.NewLine + Environment.NewLine + error.Message;
					exceptionMessage = text;
				}
			});
			task.ContinueWithUI(() =>
			{
				if (string.IsNullOrEmpty(exceptionMessage))
				{
					try
					{
						wnd.Title = (string)report["RAP_Title"];
						using (new OverrideCurrentUICulture(
						   ContextCultureInfoHelper.CreateCulture(Singleton<Contexts>.Instance.CurrentContext, builder.LanguageCode)))
						{
							report.RenderWithWpf(false);
							viewer.ReplaceOldReport();
							// Attention le Refresh a un reset des Templates
							viewer.Refresh();
						}
					}
					catch (Exception error)
					{
						Log.Exception(error);
						string text = "Une erreur est survenue lors de la génération du rapport";
						text += Environment.NewLine + Environment.NewLine + error.Message;
						exceptionMessage = text;
					}
				}

				model.Model.IsComputing = false;
				if (!string.IsNullOrEmpty(exceptionMessage))
				{
					model.HasErrors = true;
					try
					{
						// In WPF, setting DialogResult closes a modal window but throws when the
						// window is not shown as a dialog, so Close is the fallback.
						wnd.DialogResult = true;
					}
					catch
					{
						wnd.Close();

					}
					
					JCMsgBox.ShowError(exceptionMessage);
				}


			});

			// The task is started before the modal loop begins, so loading and the error path may
			// finish while the dialog is already open.
			wnd.ShowDialog();
			return model;
		}

		/// <summary>
		/// Builds and renders a view synchronously without opening a window. A null template name
		/// swaps in an AvailableSoonReport builder, and a missing file shows an error and returns
		/// an empty view with a bare control.
		/// </summary>
		public static JCReportingView CreateReportingView(IReportBuilder builder)
		{
			StiReport report = null;
			var mrtFileName = builder.TemplateFileName;
			if (null == mrtFileName)
			{
				builder = new Builder.AvailableSoonReport(builder.Context);
				mrtFileName = builder.TemplateFileName;
			}
			// An empty template name is not replaced here, unlike in Show, so it fails this
			// existence check and takes the error route.
			if (!File.Exists(mrtFileName))
			{
				JCMsgBox.ShowError(string.Format(JCReportingStrings.UnableToFindMRT, Path.GetFileName(mrtFileName)));
				var result = new JCReportingView();
				result.ControlView = new JCReportingControl();
				return result;
			}
			report = BTStiReport.GetCompiledReport(mrtFileName, builder.LanguageCode);
			report.Culture = "";
			using (new OverrideCurrentUICulture(
				ContextCultureInfoHelper.CreateCulture(Singleton<Contexts>.Instance.CurrentContext, builder.LanguageCode)))
			{
				builder.AssignReportData(report);
				// The dictionary is synchronised only when design is allowed, so the designer can
				// later see the assigned sources.
				if (AllowDesign)
				{
					report.Dictionary.Synchronize();
				}
				CheckReferencedAssemblies(report);
				builder.InitCompiledReport(report);
			}


			JCReportingView model = new JCReportingView(builder, report);
			JCReportingControl userControl = new JCReportingControl();
			userControl.DataContext = model;
			StiWpfViewerControl viewer = userControl.StiWpfViewer;
			viewer.ShowMainToolBar = false;
			viewer.ShowStatusBar = false;
			viewer.ShowBookmarks = false;
			viewer.PageViewMode = StiPageViewMode.Continuous;
			report.ViewerControl = viewer;
			viewer.Report = report;
			using (new OverrideCurrentUICulture(
				  ContextCultureInfoHelper.CreateCulture(Singleton<Contexts>.Instance.CurrentContext, builder.LanguageCode)))
			{
				report.RenderWithWpf(false);
			}
           
			viewer.Refresh();
			// ControlView is set only after rendering and Refresh have completed.
			model.ControlView = userControl;

			return model;
		}


		/// <summary>
		/// Only the first drill-down parameter is forwarded; any further parameters on the
		/// component are ignored.
		/// </summary>
		static void CompiledReport_Click(object sender, EventArgs e, DrillDownHandler handler)
		{
			if (sender is StiComponent)
			{
				var drilldown = (sender as StiComponent).DrillDownParameters;
				if (null != drilldown && drilldown.Any())
				{
					handler(drilldown.First().Key, drilldown.First().Value.ToString());
				}
			}
		}

		/// <summary>
		/// Shows the first drill-down key and value in a message box instead of forwarding them.
		/// </summary>
		public static void ProcessEvent(object sender, EventArgs e)
		{
			if (sender is StiComponent)
			{
				var drilldown = (sender as StiComponent).DrillDownParameters;
				if (drilldown.Any())
				{
					var item = drilldown.First();
					JCMsgBox.Show("Drill Down to : " + item.Key + " -> " + item.Value);
				}
			}
		}

		public static void CheckReferencedAssemblies(StiReport report)
		{
			BTStiReport.CheckReferencedAssemblies(report);
		}

		#endregion

		#region Privates

		/// <param name="report">report</param>
		/// <returns>String filename selected</returns>
		public static string AskPdfFileName(IReportBuilder report, string ext, string defName = "")
		{
			// Stays empty when the dialog is cancelled, so callers get an empty string rather than
			// null.
			string fileName = "";
			if (!string.IsNullOrEmpty(defName))
			{
				// The extension is appended only when missing, compared without regard to case:
				// defName Report with ext .pdf gives Report.pdf, while Report.PDF is kept as is.
				if (!Path.GetExtension(defName).Equals(ext, StringComparison.OrdinalIgnoreCase)) defName += ext;
			}
			// Configure save file dialog box
			System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
			dlg.FileName = defName;
			dlg.DefaultExt = ".pdf";
			// Only .xls selects the Excel filter; every other ext value shows the PDF filter, and
			// DefaultExt is .pdf in both cases.
			if (".xls".Equals(ext, StringComparison.OrdinalIgnoreCase))
				dlg.Filter = "Fichier Excel|*.xls";
			else
				dlg.Filter = "Fichier PDF|*.pdf";
			dlg.InitialDirectory = "";
			dlg.ValidateNames = true;
			dlg.CheckPathExists = true;

			// Show save file dialog box
			System.Windows.Forms.DialogResult result = dlg.ShowDialog();

			// Process save file dialog box results
			if (result == System.Windows.Forms.DialogResult.OK)
			{
				// Save document
				fileName = dlg.FileName;
			}
			return fileName;
		}

		/// <summary>
		/// Builds a line-per-criterion summary: the active state, the search text, then each filter
		/// that has input. Every part is prefixed with a newline and the final Trim removes the
		/// leading one, so active-only plus search abc gives two lines, and no criteria gives an
		/// empty string.
		/// </summary>
		public static string GetFilterSubTitle(bool? ShowFilterActive, string Filter, FilterCollection CustomFilters)
		{
         string subtitle = "";
			if (ShowFilterActive != null)
			{
				subtitle = subtitle + Environment.NewLine + ((bool)ShowFilterActive ?
					((string)ModelStrings.TxtFilterActiveOnly) : ((string)ModelStrings.TxtFilterInactiveOnly));
			}

			if (!string.IsNullOrEmpty(Filter))
			{
				subtitle = subtitle + Environment.NewLine +
					     ((string)ModelStrings.TxtFilterSearch) + " : " + Filter;
			}

			foreach (var f in CustomFilters.Where(x => x.HasInput))
			{
				if (f is MultiFilter)
				{
					subtitle = subtitle + Environment.NewLine +
					   ((MultiFilter)(object)f).DetailedName + " : " +
					   string.Join(",", ((MultiFilter)(object)f).GetSelectedItems().Select(x => x.Name));
				}
				else if (f is DateRangeFilter)
				{
					var ldatax = (f as DateRangeFilter);
					// A date range is listed only when at least one bound is set; a missing bound
					// prints TxtFilterDateNA, so a set Min and an unset Max read From <min date>
					// To <NA text>.
					if (ldatax.Min.HasValue || ldatax.Max.HasValue)
					{
						subtitle = subtitle + Environment.NewLine + f.Name + " : " +
							((string)ModelStrings.TxtFilterDateFrom) + " " +
							(ldatax.Min.HasValue ? ldatax.Min.Value.ToShortDateString() :
							((string)ModelStrings.TxtFilterDateNA)) + " " +
							((string)ModelStrings.TxtFilterDateTo) + " " +
							(ldatax.Max.HasValue ? ldatax.Max.Value.ToShortDateString() :
							((string)ModelStrings.TxtFilterDateNA));
					}
				}
				else if (f is MultiDateRangeFilter)
				{
					var ldatax = (f as MultiDateRangeFilter);
					if (ldatax.Min.HasValue || ldatax.Max.HasValue)
					{
						subtitle = subtitle + Environment.NewLine + f.Name + " : " +
							((string)ModelStrings.TxtFilterDateFrom) + " " +
							(ldatax.Min.HasValue ? ldatax.Min.Value.ToShortDateString() :
							((string)ModelStrings.TxtFilterDateNA)) + " " +
							((string)ModelStrings.TxtFilterDateTo) + " " +
							(ldatax.Max.HasValue ? ldatax.Max.Value.ToShortDateString() :
							((string)ModelStrings.TxtFilterDateNA));
					}
				}
			}

			return subtitle.Trim();
		}

		/// <summary>
		/// Same summary as the FilterCollection overload, but a filter is included when its
		/// SelectedValues is non-empty, and JCDelegateFilter and JCFilter entries are listed by the
		/// comma-joined labels of their checked items.
		/// </summary>
		public static string GetFilterSubTitle(bool? ShowFilterActive, string Filter, JCFilters CustomFilters, IList Collection)
		{
            string subtitle = "";
			if (ShowFilterActive != null)
			{
				subtitle = subtitle + Environment.NewLine + ((bool)ShowFilterActive ?
					((string)ModelStrings.TxtFilterActiveOnly) : ((string)ModelStrings.TxtFilterInactiveOnly));
			}

			if (!string.IsNullOrEmpty(Filter))
			{
				subtitle = subtitle + Environment.NewLine +
					     ((string)ModelStrings.TxtFilterSearch) + " : " + Filter;
			}
			foreach (var f in CustomFilters.Where(x => !string.IsNullOrEmpty(x.SelectedValues)))
			{
				if (f is MultiFilter)
				{
					subtitle = subtitle + Environment.NewLine +
					   ((MultiFilter)(object)f).DetailedName + " : " +
					   string.Join(",", ((MultiFilter)(object)f).GetSelectedItems().Select(x => x.Name));
				}
				else if (f is DateRangeFilter)
				{
					var ldatax = (f as DateRangeFilter);
					if (ldatax.Min.HasValue || ldatax.Max.HasValue)
					{
						subtitle = subtitle + Environment.NewLine + f.Name + " : " +
							((string)ModelStrings.TxtFilterDateFrom) + " " +
							(ldatax.Min.HasValue ? ldatax.Min.Value.ToShortDateString() :
							((string)ModelStrings.TxtFilterDateNA)) + " " +
							((string)ModelStrings.TxtFilterDateTo) + " " +
							(ldatax.Max.HasValue ? ldatax.Max.Value.ToShortDateString() :
							((string)ModelStrings.TxtFilterDateNA));
					}
				}
				else if (f is MultiDateRangeFilter)
				{
					var ldatax = (f as MultiDateRangeFilter);
					if (ldatax.Min.HasValue || ldatax.Max.HasValue)
					{
						subtitle = subtitle + Environment.NewLine + f.Name + " : " +
							((string)ModelStrings.TxtFilterDateFrom) + " " +
							(ldatax.Min.HasValue ? ldatax.Min.Value.ToShortDateString() :
							((string)ModelStrings.TxtFilterDateNA)) + " " +
							((string)ModelStrings.TxtFilterDateTo) + " " +
							(ldatax.Max.HasValue ? ldatax.Max.Value.ToShortDateString() :
							((string)ModelStrings.TxtFilterDateNA));
					}
				}
				else if (f is JCDelegateFilter)
				{
					// The delegate filter is duplicated against Collection before its checked
					// items are read, and the labels come from that copy.
					var ldfilter = (f as JCDelegateFilter).DuplicateFilter(Collection);
					var li = ldfilter.Items.Where(x => x.Checked).ToList();
					var lSel = string.Join(",", li.Select(x => x.Label));
					subtitle = subtitle + Environment.NewLine +
								 (f.GetCurrentCultureName() + " : " + lSel);
				}
				else if (f is JCFilter)
				{
					var ldfilter = f as JCFilter;
					var li = ldfilter.Items.Where(x => x.Checked).ToList();
					var lSel = string.Join(",", li.Select(x => x.Label));
					subtitle = subtitle + Environment.NewLine +
								 (f.GetCurrentCultureName() + " : " + lSel);
				}
				
			}

			return subtitle.Trim();
		}

		/// <summary>
		/// Creates the logger on first use and reuses it afterwards.
		/// </summary>
		static Logger Log { get { if (null == m_logger) m_logger = Logger.GetLogger("JCReportingHelper"); return m_logger; } }
		static Logger m_logger = null;
		#endregion


		private static bool? m_AllowDesign = null;
		/// <summary>
		/// True only when a current context exists, its Config folder holds reportlibrary.cfg, and
		/// one line equals Editing=1 exactly, ignoring case. The first result is cached, including
		/// a false read before any context exists, and any exception leaves the value reached so
		/// far.
		/// </summary>
		public static bool AllowDesign
		{
			get
			{
				if (null != m_AllowDesign) return m_AllowDesign.Value;
				bool result = false;
				try
				{
					var context = Singleton<Contexts>.Instance.CurrentContext;
					if (null != context)
					{
						// Vérifier si le fichier de contrôle existe et est valide
						var _cfgFile = JCPathHelper.GetJcSrvPathFromContext(
							Singleton<Contexts>.Instance.CurrentContext, "Config");
						if (!string.IsNullOrEmpty(_cfgFile) && System.IO.Directory.Exists(_cfgFile))
						{
							_cfgFile = Path.Combine(_cfgFile, "reportlibrary.cfg");
							if (File.Exists(_cfgFile))
							{
								var lines = File.ReadAllLines(_cfgFile);
								if (lines.Length > 0)
								{
									if (lines.Any(x => x.Equals("Editing=1", StringComparison.OrdinalIgnoreCase)))
									{ result = true;
									}
								}
							}
						}

						// When design is enabled, this ensures a ClassificationDefLink ties the
						// DocumentType classification to ReportTemplate, saving a new link if the
						// lookup finds none, as a side effect of the first read.
						if (result)
						{
							var clsDocType = BTClassification.GetClassificationDef(
								   Singleton<Contexts>.Instance.CurrentContext,
								   ClassificationSystemIds.DocumentType);
							if (clsDocType != null)
							{
								var lDocType = new ClassificationDefLinkCollection(
									Singleton<Contexts>.Instance.CurrentContext);
								Criteria cr = new Criteria();
								cr.Add(new Criterion(ListEntity.ClassificationDefLink, ClassificationDefLinkAttributes.ObjectClassId, ClassIds.Get(typeof(OBVATO.Core.DocGenerator.DataObjects.ReportTemplate))));
								cr.Add(new Criterion(ListEntity.ClassificationDefLink, ClassificationDefLinkAttributes.ClassificationDefId, clsDocType.Id));
								lDocType.Load(cr);
								if (!lDocType.Any())
								{
									var linkDocType = new ClassificationDefLink(
										Singleton<Contexts>.Instance.CurrentContext);
									linkDocType.Definition = clsDocType;
									linkDocType.ObjectClassId = ClassIds.Get(typeof(OBVATO.Core.DocGenerator.DataObjects.ReportTemplate));
									linkDocType.Save();
								}
							}
						 }
					}
				}
				catch {  }
			    m_AllowDesign = result;
				return m_AllowDesign.GetValueOrDefault(false);
			}
		}
	}
}
