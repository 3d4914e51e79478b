/*
 * Imports report-template libraries into stored ReportTemplate records and extracts their files
 * from the package zip. It also provides static helpers that read a report library config file,
 * auto-import zip packages dropped into a directory, check library licenses and filter licensed
 * content lists. ImportData must run before ImportFiles: it saves each template and adds (archive
 * name, target path) pairs to m_Files, and ImportFiles extracts those pairs. Template lookups
 * share one collection, which each importer instance loads only once. AutoImport claims packages
 * by renaming them under a storage lock, then tries the library importer and falls back to the
 * timetable importer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Help;
using OBVATO.Core.ModuleManagement;
using OBVATO.Core.Serialization;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using Logging = OBVATO.Utilities.Logging;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DocGenerator
{
    using Licensing = OBVATO.Licensing;
	 public class ReportLibraryImporter : LibraryImporter
	 {
		  /// <summary>
		  /// Holds every stored template. Get loads it on its first call and reuses it for all
		  /// templates of the library.
		  /// </summary>
		  ReportTemplateCollection m_ItemCollection = null;
		  /// <summary>
		  /// Stays Ok unless the collection load in Get fails. ImportReportTemplateData returns it
		  /// when Get yields null.
		  /// </summary>
		  Status m_LoadStatus = Status.Ok;

		  public ReportLibraryImporter(Library_2_0 library, Context context) : base(library, context)
		  {
				Context = context;
		  }

		  public override Status ImportData(Library_2_0 library)
		  {
				return ImportReportTemplateData(library.CastTo<ReportLibrary_1_0>());
		  }

		  Status ImportReportTemplateData(ReportLibrary_1_0 lib)
		  {
				Status status = Status.Ok;


				// Maps DocumentType classifications by Code. If the load fails the map stays
				// empty, so no classification is assigned. Items with empty codes are dropped.
				// Distinct keeps the first item per code, which stops ToDictionary from throwing
				// on a duplicate code.
				Dictionary<string, ClassificationItem> systemClassificationsDict = new Dictionary<string, ClassificationItem>();
				var systemClassifications = new ClassificationDef(Context);
				var criteria = new Filter.Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, 
					 ClassificationSystemIds.DocumentType, Filter.Criterion.Operators.Equals);
				if (systemClassifications.Load(criteria) == Status.Ok)
				{
					 systemClassificationsDict = systemClassifications.Items.Where(x => !string.IsNullOrEmpty(x.Code))
							.Distinct(new DelegateEquity<ClassificationItem>((x, y) => string.Equals(x.Code, y.Code),
									(x) => x.Code.GetHashCode()))
							.ToDictionary(x => x.Code);
				}
				foreach (var template in lib.Templates)
				{
					 ReportTemplate t = this.Get(template, lib.LibraryName);
					 // Get returns null only when the collection load failed. The import stops
					 // there, and templates saved earlier in the loop stay saved.
					 if (t == null)
					 {
						  return m_LoadStatus;
					 }

					 // An empty version gives null, and "2.1" gives 2.1. A malformed string makes
					 // Version.Parse throw.
					 t.Version = !string.IsNullOrEmpty(lib.Version) ? System.Version.Parse(lib.Version) : null;
					 t.LibraryName = lib.LibraryName;
					 // For an existing template, incoming language values overwrite matching keys
					 // and leave other languages in place.
					 if (t.Name == null)
					 {
						  t.Name = this.Convert(template.Name, "report_template_name");
					 }
					 else
					 {
						  foreach (var value in template.Name.Values)
						  {
								t.Name[value.Key] = value.Value;
						  }
					 }
					 if (template.Description != null)
					 {
						  if (t.Description == null)
						  {
								t.Description = this.Convert(template.Description, "report_template_description");
						  }
						  else
						  {
								foreach (var value in template.Description.Values)
								{
									 t.Description[value.Key] = value.Value;
								}

						  }
					 }
					 // These fields are overwritten on every import. Setting IsInactive to false
					 // reactivates a template that was deactivated.
					 t.SystemId = template.SystemId;
					 t.Filename = template.Filename;
					 t.IsInactive = false;
					 t.ViewSystemId = template.ViewSystemId ?? 0;
					 // The stored custom params are replaced only when the package has some.
					 // Otherwise existing params are kept.
					 if (template.CustomParams != null && template.CustomParams.Count > 0)
					 {
						  t.CustomParams = new ReportCustomParams();
						  t.CustomParams.Params = template.CustomParams;
					 }
					 t.ExportExcel = template.ExportExcel;
					 t.ExportWord = template.ExportWord;
					 // This runs before Save. For a new template AssignClassifications only adds
					 // the links to the collection and does not save them itself.
					 AssignClassifications(t, template.Classifications, systemClassificationsDict);

					 status = t.Save();
					 if (status != Status.Ok)
					 {
						  return status;
					 }
					 // A template with a file queues its archive name and its target under
					 // ModelPath/Report for ImportFiles. A template without a file instead gets a
					 // user-independent access row that makes it visible.
					 if (!string.IsNullOrEmpty(template.Filename))
					 {
						  m_Files.Add(new System.Tuple<string, string>(template.Filename, Path.Combine(ModelPath, "Report", template.Filename)));
					 }
					 else
					 {
						  var access = new ReportTemplateAccess(Context);
						  var criteria1 = new Filter.Criteria();
						  criteria1.Add(new Filter.Criterion(DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.ObjectClassId, t.ClassId, Filter.Criterion.Operators.Equals));
						  criteria1.Add(new Filter.Criterion(DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.ObjectId, t.Id, Filter.Criterion.Operators.Equals), Filter.Criteria.LogicalOperartors.And);
						  criteria1.Add(new Filter.Criterion(DocGeneratorEntity2.ReportTemplateAccess, ReportTemplateAccessAttributes.UserId, null, Filter.Criterion.Operators.IsNull), Filter.Criteria.LogicalOperartors.And);
						  // The row is created only when the lookup reports Absent. Any other
						  // non-Ok status skips the creation.
						  if (access.Load(criteria1) == Status.Absent)
						  {
								var a = new ReportTemplateAccess(Context) { ObjectId = t.Id, ObjectClassId = t.ClassId, UserId = null, IsVisible = true };
								status = a.Save();
								if (status != Status.Ok)
								{
									 return status;
								}
						  }
					 }


				}
				return status;
		  }

		  /// <summary>
		  /// Does nothing if the template already links to any DocumentType classification, so
		  /// imported codes never replace ones already set. Codes missing from the map are ignored.
		  /// A template that is not new has its classification collection saved at once.
		  /// </summary>
		  private void AssignClassifications(ReportTemplate c, List<string> list, Dictionary<string, ClassificationItem> systemClassificationsDict)
		  {
				bool needResave = false;
				if (c != null && list != null && list.Count > 0)
				{
					 var existingClassifications = c.Classifications.Where(x => systemClassificationsDict.Values.Any(y => y.Id == x.ClassificationItemId)).ToList();
					 if (existingClassifications.Any())
					 {
						  return;
					 }

					 foreach (var classification in list)
					 {
						  ClassificationItem referenceClassificationItem;

						  if (systemClassificationsDict.TryGetValue(classification, out referenceClassificationItem))
						  {
								var link = new ClassificationItemLink(Context);

								link.ClassificationItem = referenceClassificationItem;
								
								link.SyncWithRelatedObject(c, ClassificationItemLinkAttributes.ObjectId);
								c.Classifications.Add(link);
								needResave = true;
						  }
					 }
					 if (needResave && !c.IsNew)
					 {
						  c.Classifications.Save();
					 }
				}
				
		  }

		  /// <summary>
		  /// Matches on SystemId, library name and filename, ignoring case and treating null as
		  /// empty. Templates with custom params can share these keys, so their French name tells
		  /// them apart. When nothing matches it returns a new, unsaved template, which is why the
		  /// caller checks whether Name is null.
		  /// </summary>
		  private ReportTemplate Get(ReportTemplate_1_0 template, string libraryName)
		  {
				if (m_ItemCollection == null)
				{
					 m_ItemCollection = new ReportTemplateCollection(Context);
					 var status = m_ItemCollection.Load();
					 if (status != Status.Ok)
					 {
						  // A failed load returns null and keeps the load status for the caller.
						  m_LoadStatus = status;
						  return null;
					 }
				}

				ReportTemplate rt = null;
				var rts = m_ItemCollection.Where(x => x.SystemId == template.SystemId && (x.LibraryName ?? "").Equals(libraryName, StringComparison.InvariantCultureIgnoreCase) && (x.Filename ?? "").Equals(template.Filename ?? "", StringComparison.InvariantCultureIgnoreCase));
				if (template.CustomParams != null && template.CustomParams.Count > 0)
				{
					 rt = rts.FirstOrDefault(x => x.Name["fr"].Equals(template.Name.Values["fr"],StringComparison.OrdinalIgnoreCase));
				}
				else
				{
					 rt = rts.FirstOrDefault();
				}
				return rt ?? new ReportTemplate(Context);

		  }

		  public LocalizableString Convert(LocalizableString_2_0 localizableString, string type)
		  {
				LocalizableString ls = null;
				// A system string with a nonzero SystemId is fetched. Any other string is created.
				// In both cases the incoming values are then copied over the result.
				if (localizableString.IsSystem && localizableString.SystemId != 0)
				{
					 ls = LocalizableStringManager.Instance.GetLocalizableString(type, localizableString.SystemId, Context, true);
				}
				else
				{
					 ls = LocalizableStringManager.Instance.CreateLocalisableString(type, localizableString.Values, Context, localizableString.IsSystem, localizableString.SystemId);
				}
				if (ls != null)
				{
					 foreach (var item in localizableString.Values)
					 {
						  ls.Values[item.Key] = item.Value;
					 }
				}
				return ls;
		  }


		  /// <summary>
		  /// Each queued file is looked up as "Report/&lt;name&gt;", and missing entries are
		  /// skipped silently. A failure does not stop the loop. Status remains UnregisteredData
		  /// once set, so Ok is returned only when every found entry was extracted.
		  /// </summary>
		  public override Status ImportFiles(ZipFile zip)
		  {
				Status status = Status.Ok;
				ZipEntry entry;

				foreach (var file in m_Files)
				{

					 string filePackName = "Report/" + file.Item1;

					 entry = zip.Entries.FirstOrDefault(x => x.FileName == filePackName);
					 if (entry != null)
					 {
						  try
						  {
								// Targets that resolve outside the report folder are refused and
								// not written.
								if (!IsInReportFolder(file.Item2))
								{
									 status = Status.UnregisteredData;
									 continue;
								}
								// Any existing file is deleted before extraction, so the packaged
								// file replaces it.
								if (System.IO.File.Exists(file.Item2))
								{
									 System.IO.File.Delete(file.Item2);
								}
								using (FileStream fs = new FileStream(file.Item2, FileMode.Create))
								{
									 entry.Extract(fs);
								}
						  }
						  catch (Exception)
						  {
								status = Status.UnregisteredData;
						  }

					 }
				}

				return status;
		  }

		  /// <summary>
		  /// Both paths are normalised, so "Report/../x.rpt" resolves outside and is rejected. The
		  /// trailing separator stops a sibling such as "ReportOld" from passing the prefix test.
		  /// </summary>
		  private bool IsInReportFolder(string path)
		  {
				string baseDir = Path.GetFullPath(Path.Combine(ModelPath ?? "", "Report"));
				if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
				{
					 baseDir += Path.DirectorySeparatorChar;
				}
				string fullPath = Path.GetFullPath(path);
				return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
		  }
	 }


	 public static class LibraryHelper
	 {
		  const string c_ReportTemplateConfigName = "reportlibrary.cfg";
		  private static Logging.Logger m_logger = null;

		  #region Log
		  private static Logging.Logger Log
		  {
				get
				{
					 if (m_logger == null) m_logger = Logging.Logger.GetLogger("OBVATO.Core.DocGenerator.LibraryHelper");
					 return m_logger;
				}

		  }
		  #endregion Log
		  #region GetReportTemplatesConfigParams
		  /// <summary>
		  /// Returns false, with the defaults, if the Config directory or the file is missing.
		  /// Lines that do not split into exactly two parts are ignored, including values that
		  /// contain '='. Keys ignore case, and a later line overrides an earlier one.
		  /// </summary>
		  public static bool GetReportTemplatesConfigParams(Context context, out string name, out string license, out string repository, out Version version)
		  {
				name = "";
				license = "";
				repository = "";
				version = new Version(1, 0);

				string path = JCPathHelper.GetJcSrvPathFromContext(context, "Config");


				if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
				{
					 return false;

				}

				path = Path.Combine(path, c_ReportTemplateConfigName);

				if (!File.Exists(path))
				{
					 return false;
				}

				var lines = File.ReadAllLines(path);

				foreach (var line in lines)
				{
					 var items = line.Split('=');
					 if (items.Length == 2)
					 {
						  if (items[0].Equals("Name", StringComparison.OrdinalIgnoreCase))
						  {
								name = items[1];
						  }
						  else if (items[0].Equals("Repository", StringComparison.OrdinalIgnoreCase))
						  {
								repository = items[1];
						  }
						  else if (items[0].Equals("Version", StringComparison.OrdinalIgnoreCase))
						  {
								// On a parse failure TryParse sets version to null, replacing the
								// 1.0 default.
								Version.TryParse(items[1], out version);
						  }
						  else if (items[0].Equals("License", StringComparison.OrdinalIgnoreCase))
						  {
								license = items[1];
						  }
					 }
				}
				return true;
		  }
		  #endregion GetReportTemplatesConfigParams

		  #region AutoImport


		  /// <summary>
		  /// Only zips renamed by this call are imported. Files already ending in .IMPORT.Zip are
		  /// treated as claimed and skipped. Every claimed zip is deleted after the attempt,
		  /// whatever the outcome.
		  /// </summary>
		  public static void AutoImport(string directoryPath, Context context)
		  {

				using (var logger = Logging.LoggerHelper.CreateMethodLogger(Log, "AutoImport"))
				{
					 List<string> zipFiles = new List<string>();


					 if (!string.IsNullOrEmpty(directoryPath) && Directory.Exists(directoryPath))
					 {
						  var files = Directory.EnumerateFiles(directoryPath, "*.zip");

						  // The transaction and lock are used only when at least one unclaimed zip
						  // is present.
						  if (files.Any(x => !x.EndsWith(".IMPORT.Zip", StringComparison.OrdinalIgnoreCase)))
						  {
								// renommer le fichier dans une transaction
								// pour que d autre agent n essaye pas d importer le même en pararlles 
								context.Storage.Transaction(() =>
								{
									 try
									 {
										  if (context.Storage.SetLock("LibraryHelper.AutoImport", false) == Status.Ok)
										  {
												foreach (var file in files.ToList())
												{
													 if (!file.EndsWith(".IMPORT.Zip", StringComparison.OrdinalIgnoreCase))
													 {
														  // For example, "lib.zip" becomes "lib.IMPORT.Zip".
														  var destFile = Path.ChangeExtension(file, ".IMPORT.Zip");
														  try
														  {
																if (System.IO.File.Exists(destFile))
																	 System.IO.File.Delete(destFile);
																System.IO.File.Move(file, destFile);
																// Files that fail to rename are left out of the
																// import, because errors are swallowed.
																zipFiles.Add(destFile);
														  }
														  catch
														  {

														  }
													 }
												}
										  }
									 }
									 catch
									 {

									 }
									 // The transaction reports Ok even when the lock was not
									 // obtained or an error occurred.
									 return Status.Ok;
								});
						  }
					 }
					 foreach (var zipFile in zipFiles)
					 {
						  var importer = new LibraryImport(context);
						  var timetableImporter = new TimetableTemplateImportExport(context);
						  try
						  {
								var status = importer.ImportLibrary(zipFile, (library) =>
									 (LibraryHelper.ValidateImport(library, context))
								);
								// Any non-Ok status, including a license refusal from
								// ValidateImport, leads to a timetable import attempt on the same
								// file.
								if (status != Status.Ok)
								{
									 status = timetableImporter.Import(zipFile);
								}
						  }
						  catch
						  { }
						  try
						  {
								File.Delete(zipFile);
						  }
						  catch
						  {

						  }
					 }

				}
		  }

		  #endregion AutoImport

		  /// <summary>
		  /// Only DocLibrary_2_0 is checked. A library with no license, or with the current product
		  /// key, passes. Any other license must be registered for the client, or UnregisteredData
		  /// is returned.
		  /// </summary>
		  public static Status ValidateImport(Library_2_0 library, Context context)
		  {
				using (var logger = Logging.LoggerHelper.CreateMethodLogger(Log, "ValidateImport"))
				{
					 if (!(library is DocLibrary_2_0))
					 {
						  return Status.Ok;
					 }

					 if (!string.IsNullOrEmpty(library.License))
					 {
						  var licMod = Licensing.LicensingModule.GetLicensingModule(context);
						  if (licMod.LicensingProductKey == library.License)
						  {
								return Status.Ok;
						  }

						  if (!Licensing.LicensingModule.GetLicensingModule(licMod.Context).IsRegistered(library.License))
						  {
								Log.Info("Librarie commerciale non enregistré pour le client");
								return Status.UnregisteredData;
						  }
					 }
				}
				return Status.Ok;
		  }

		  /// <summary>
		  /// Removes items in place, iterating over a copy so removal is allowed. The licensing
		  /// context comes from the first item. Inactive items are dropped unless includeInactive
		  /// is set. An item whose licence code equals the client number is kept. Any other
		  /// licensed item is kept only if the rights check succeeds.
		  /// </summary>
		  public static void FilterContentList(IList<ContentBase> list, bool includeInactive = false)
		  {
				if (list != null && list.Any())
				{
					 var context = list[0].Context;
					 var lic = Licensing.LicensingModule.GetLicensingModule(context);
					 var cl = lic.RegClientNo;

					 foreach (var item in list.ToList())
					 {
						  bool retired = false;
						  // With includeInactive set, inactive items still go through the licence
						  // check below.
						  if (item.IsInactive && !includeInactive)
						  {
								retired = true;
						  }
						  else if (!string.IsNullOrEmpty(item.LicenceCode))
						  {
								if (!item.LicenceCode.Equals(cl, StringComparison.OrdinalIgnoreCase))
								{
									 if (!Licensing.LicensingRights.IsAllowed(item.LicenceCode, false, context).Successful)
									 {
										  retired = true;
									 }
								}
						  }
						  if (retired)
								list.Remove(item);
					 }
				}

		  }

	 }

}
