/*
 * Loads Stimulsoft report templates as compiled assemblies cached on disk and renders them to
 * Excel. GetCompiledReport compiles a template for a language into a temp DLL the first time.
 * Afterwards it reuses that file, or the assembly already loaded from it. GetExcelReport takes
 * that report, registers JSON data, fixes assembly references through CheckReferencedAssemblies,
 * and lets the builder adjust the report. It then renders the report and exports it to a stream.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Stimulsoft.Base;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Export;
using Stimulsoft.Report.Components;

using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Utils;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DocGenerator.BusinessTools;


namespace OBVATO.Reporting.BusinessTools
{
    public static class BTStiReport
    {
		/// <summary>
		/// Cached DLL path to the full name of the assembly loaded from it, so each file is loaded
		/// into the AppDomain once and later calls reuse the loaded assembly.
		/// </summary>
		static ConcurrentDictionary<string, string> m_AssemblyNames = new ConcurrentDictionary<string, string>();
        public static StiReport GetCompiledReport(string templateFileName, string languageCode)
        {
			if (!File.Exists(templateFileName))
				return null;

			StiReport report = null;

			string sTempDir = Path.GetTempPath();
			sTempDir = Path.Combine(sTempDir, "IxdeVex");
			sTempDir = Path.Combine(sTempDir, "CompiledReports");
			sTempDir = Path.Combine(sTempDir, RuntimeEnvironment.GetSystemVersion());
			// The cache folder depends on the runtime and executable versions, so upgrading either
			// compiles into a new folder.
			sTempDir = Path.Combine(sTempDir, JCVersionHelper.GetExeVersion().ToString(true));

			// The file name combines the template name, a CRC32 of its contents, the language code
			// and a fixed suffix, so editing the template or changing language produces a new DLL.
			string sTempFileName = Path.Combine(sTempDir, string.Format("{0}_{1}_{2}_v2023_1_8.dll", Path.GetFileNameWithoutExtension(templateFileName), Crc32.ComputeFromFile(templateFileName), string.IsNullOrWhiteSpace(languageCode) ? "" : languageCode));
	
			if (File.Exists(sTempFileName))
			{
				string assemblyName = null;
				Assembly assembly = null;
				
				if (m_AssemblyNames.TryGetValue(sTempFileName, out assemblyName))
				{
					assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => !x.IsDynamic && x.FullName.Equals(assemblyName));
				}

				if (assembly == null )
				{
					report = StiReport.GetReportFromAssembly(sTempFileName); // plante en mode web
					m_AssemblyNames.TryAdd(sTempFileName, report.GetType().Assembly.FullName);
				}
				else
				{
					report = StiReport.GetReportFromAssembly(assembly);
				}
			}
			else
			{
				report = new StiReport();
				report.Load(templateFileName);

				if (!Directory.Exists(sTempDir))
				{
					Directory.CreateDirectory(sTempDir);
				}

				if (!string.IsNullOrWhiteSpace(languageCode))
				{
					report.LocalizeReport(languageCode);
				}

				foreach (StiDataSource ds in report.DataSources)
				{
					foreach (StiDataColumn dc in ds.Columns)
					{
						// DateTime columns are switched to DateTime? before compiling;
						// GetExcelReport repeats this after synchronizing the dictionary with
						// data.
						if (dc.Type == typeof(DateTime))
							dc.Type = typeof(DateTime?);
					}
				}

				report.Compile(sTempFileName);
			}
			return report;
		}

		public static bool GetExcelReport(Context context, IReportBuilder builder, string jsonData, Stream outStream)
		{
			StiReport report = BTStiReport.GetCompiledReport(builder.TemplateFileName, builder.LanguageCode);

			// Data conversion, rendering and export all run under the culture built from the
			// context and the builder's language.
			using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(context, builder.LanguageCode)))
			{
				DataSet dataSet = StiJsonToDataSetConverter.GetDataSet(jsonData);

				// On le fait pour pallier les bugs, voir si trouvable dans report
				report.RegData(dataSet);
				// Synchronize aligns the dictionary with the registered DataSet, which is why
				// DateTime columns are made nullable again right after.
				report.Dictionary.Synchronize();
				foreach (StiDataSource ds in report.DataSources)
				{
					foreach (StiDataColumn dc in ds.Columns)
					{
						if (dc.Type == typeof(DateTime))
							dc.Type = typeof(DateTime?);
					}
				}

				CheckReferencedAssemblies(report);

				builder.InitCompiledReport(report);

				StiPage page = null;

				// Without a break, the last page named Excel wins when several match.
				foreach (StiPage aPage in report.Pages)
				{
					if (aPage.Name.Equals("Excel", StringComparison.OrdinalIgnoreCase))
					{
						page = aPage;
					}
				}

				// s'il existe une page [Excel] on veut generer que cette page
				if(page != null)
                {
					foreach (StiPage aPage in report.Pages)
                    {
						aPage.Enabled = aPage == page;
                    }
                }

				// Render is called with false, and the export keeps data with headers and footers
				// but drops object formatting and page breaks.
				report.Render(false);

				StiExcel2007ExportSettings settings = new StiExcel2007ExportSettings();
				settings.DataExportMode = StiDataExportMode.DataAndHeadersFooters;
				settings.ExportObjectFormatting = false;
				settings.ExportPageBreaks = false;
				
				try
				{
					report.ExportDocument(StiExportFormat.Excel2007, outStream, settings);
				}
				catch (Exception e)
				{
					throw;
				}
			}
			// Returns true whenever the export finishes; any export failure propagates to the
			// caller.
			return true;
		}

		public static void CheckReferencedAssemblies(StiReport report)
        {
			// A template that references OBVATO.Report.dll has its list replaced by the engine
			// defaults plus OBVATO.Reporting.dll.
			if (report.ReferencedAssemblies.Any(x => x.Equals("OBVATO.Report.dll", System.StringComparison.OrdinalIgnoreCase)))
			{
				var tmp = new List<string>();
				tmp.AddRange(StiOptions.Engine.ReferencedAssemblies);
				tmp.Add("OBVATO.Reporting.dll");
				report.ReferencedAssemblies = tmp.ToArray();
			}
		}

	}
}
