/*
 * Static helpers for library features: a shared export command, the '+' convention that marks a
 * new content version, export to a zip or XML file, reading DocLibrary.cfg, and import.
 * ExportWithConfig reads the library name, version, repositories and licence from the config file,
 * selects contents without a library or with that library, asks whether the export is commercial,
 * raises the library version and stamps new items with it, asks for confirmation, saves, and
 * writes the zip. IsEditingLibrary reads the same file once and keeps the answer for the process
 * lifetime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Input;
using OBVATO.Core;
using OBVATO.Core.Commands;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Extensions;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.DocGenerator.Properties;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Navigation;
using OBVATO.Core.Utils;
using OBVATO.Core.Vdo.DataObjects;
using OBVATO.Licensing;
using OBVATO.Utilities;

namespace OBVATO.Business.UI.ValriRio
{
    #region class JDocLibraryManager
    /// <summary>
    /// Contains the tools to handle library specific features.
    /// </summary>
    public class JDocLibraryManager
    {
        #region Static fields
        /// <summary>
        /// Created on first read and shared by every model that exposes ExportLibraryCommand.
        /// </summary>
        static ICommand m_ExportLibraryCommand;
        #endregion Static fields

        #region Properties
        /// <summary>
        /// Gets the export library command.
        /// </summary>
        /// <value>The export library command.</value>
        public static ICommand ExportLibraryCommand
        {
            get
            {
                if (m_ExportLibraryCommand == null)
                    m_ExportLibraryCommand = new RelayCommand(ExecuteExportLibraryCommand, CanExecuteExportLibraryCommand);
                return m_ExportLibraryCommand;
            }
        }
        #endregion Properties

        #region Command methods
        static void ExecuteExportLibraryCommand(object parameter)
        {
            ExportWithConfig();
        }

        static bool CanExecuteExportLibraryCommand(object paramter)
        {
            return true;
        }
        #endregion Command methods

        #region IPartialContent utility methods
        public static bool GetContentVersionIsNew(ContentBase data)
        {
            // A version is new when null data is excluded and the string is empty or contains '+':
            // "1.2+" and "" are new, "1.2" is not.
            return data != null && (string.IsNullOrEmpty(data.Version) || data.Version.Contains('+'));
        }
        public static void SetContentVersionIsNew(ContentBase data, bool value)
        {
            if (data != null)
            {
                // An empty version starts at "1.0" before the marker is applied.
                if (string.IsNullOrEmpty(data.Version))
                    data.Version = "1.0";

                // Trim removes leading and trailing pluses before one is appended for true, so
                // repeated sets never stack: "1.2" with true gives "1.2+", and "1.2+" with false
                // gives "1.2".
                data.Version = data.Version.Trim('+') + (Convert.ToBoolean(value) ? "+" : "");
            }
        }
        #endregion IPartialcontent utility methods

        #region Export
        /// <summary>
        /// Computed on first read of IsEditingLibrary and never refreshed, so config edits are seen
        /// only after a restart.
        /// </summary>
        static bool? m_IsEditingLibrary;

        public static void ExportLibrary(string zipname, string name, string version, string license, IEnumerable<ContentBase> contents, IEnumerable<PluralForm> plurals)
        {
            DocLibraryExport export = new DocLibraryExport(null);
            export.ExportLibrary(zipname, name, version, license, contents, plurals);
            // Confirms the written zip path to the user once the export returns.
            JCMsgBox.ShowInfo(string.Format(JDUIStrings.TxtLibraryExportedFile, zipname));
        }

        public static void ExportXml(string xmlname, string name, string version, string license, IEnumerable<ContentBase> contents, IEnumerable<PluralForm> plurals)
        {
            DocLibraryExport export = new DocLibraryExport(null);
            // FileMode.Create overwrites an existing file, and the using block closes the stream
            // even if ExportData throws.
            using (FileStream fs = new FileStream(xmlname, FileMode.Create))
            {
                export.ExportData(fs, name, version, license, contents, plurals);
            }
        }

        public static void ExportWithConfig()
        {
            string libName = "";
            string repoBeta = "";
            string repoCom = "";
            string libLicense = "";

            // Default version
            Version libVersion = new Version(1, 0);
            // When the config directory or file is missing, the defaults stay in place and the
            // empty name stops the export below.
            string path = JCPathHelper.GetJcSrvPathFromContext(Singleton<Contexts>.Instance.CurrentContext, "Config");
            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
            {
                path = Path.Combine(path, "DocLibrary.cfg");

                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        // Only lines with exactly one '=' are read, so values containing '=' are
                        // ignored; keys match case-insensitively but are not trimmed, so "Name =
                        // X" is skipped. A later duplicate key overrides an earlier one, and an
                        // unparsable Version keeps 1.0.
                        string[] parts = line.Split('=');
                        if (parts.Length == 2)
                        {
                            if (parts[0].Equals("Name", StringComparison.OrdinalIgnoreCase))
                                libName = parts[1];
                            else if (parts[0].Equals("Version", StringComparison.OrdinalIgnoreCase))
                            {
                                Version parsedVersion;
                                if (Version.TryParse(parts[1], out parsedVersion))
                                    libVersion = parsedVersion;
                            }
                            else if (parts[0].Equals("RepoBeta", StringComparison.OrdinalIgnoreCase))
                                repoBeta = parts[1];
                            else if (parts[0].Equals("RepoCom", StringComparison.OrdinalIgnoreCase))
                                repoCom = parts[1];
                            else if (parts[0].Equals("License", StringComparison.OrdinalIgnoreCase))
                                libLicense = parts[1];
                        }
                    }
                }
            }
            if (string.IsNullOrEmpty(libName))
            {
                JCMsgBox.ShowInfo(JDUIStrings.WarnMajContentInvalidFile);
                return;
            }

            ContentBaseCollection coll = new ContentBaseCollection(null);
            coll.Load();

            // The query is deferred and re-evaluated on each enumeration; stamping below only sets
            // Library to libName, so the same items keep matching.
            IEnumerable<ContentBase> contents = coll.Where(x => string.IsNullOrEmpty(x.Library) || libName.Equals(x.Library, StringComparison.OrdinalIgnoreCase));
            int exportCount = contents.Count();
            if (exportCount == 0)
            {
                JCMsgBox.ShowInfo(string.Format(JDUIStrings.WarnMajContentNothingToExport, libName));
                return;
            }

            // Yes selects a commercial export, No a regular one, and any other answer cancels.
            var result = JCMsgBox.ShowYesNoCancel("Désirez-vous exporter une version COMMERCIALE ?", MessageBoxYesNoAction.No, "", System.Windows.MessageBoxImage.Question);
            if (result != System.Windows.MessageBoxResult.Yes && result != System.Windows.MessageBoxResult.No)
                return;

            bool isComExport = result == System.Windows.MessageBoxResult.Yes;

            // Check for unversioned or new version items
            bool hasNewVersions = false;
            int newItemCount = 0;
            foreach (var item in contents)
            {
                // An item is new when its version is empty or marked, or, for a commercial export,
                // when it has a build number above 0 and is at least the current library version.
                // The library version also rises to the highest item version: with config 1.2 and
                // items 1.2.3 and 1.1 it becomes 1.2.3.
                if (string.IsNullOrEmpty(item.Version) || item.Version.Contains('+') || (isComExport && item.VersionObj.Build > 0 && item.VersionObj >= libVersion))
                    hasNewVersions = true;

                if (item.VersionObj > libVersion)
                    libVersion = item.VersionObj;
            }

            if (hasNewVersions)
            {
                // A commercial export bumps the minor version and drops the build (1.2.3 becomes
                // 1.3); a regular one bumps the build, and Math.Max handles the -1 that
                // Version.Build holds when absent (1.2 becomes 1.2.1, 1.2.3 becomes 1.2.4).
                if (isComExport)
                    libVersion = new Version(libVersion.Major, libVersion.Minor + 1);
                else
                    libVersion = new Version(libVersion.Major, libVersion.Minor, Math.Max(libVersion.Build, 0) + 1);

                // New/unversioned versions
                foreach (var item in contents)
                {
                    // Unlike the detection loop, this test has no lower bound, so in a commercial
                    // export every item with a build above 0 is stamped.
                    if (string.IsNullOrEmpty(item.Version) || item.Version.Contains('+') || (isComExport && item.VersionObj.Build > 0))
                    {
                        // Update library name and version
                        item.Library = libName;
                        item.VersionObj = libVersion;
                        ++newItemCount;
                    }
                }
            }

            string msg = string.Format(JDUIStrings.TxtLibraryExportInfoName, libName);
            // For a commercial export, the version is wrapped in bold markup in the confirmation
            // message.
            string libString = libVersion.ToString();
            if (isComExport)
                libString = "<Bold>" + libString + " COMMERCIALE</Bold>";
            msg += Environment.NewLine + string.Format(JDUIStrings.TxtLibraryExportInfoVersion, libString);

            // Without new versions, the message notes that the current version is kept.
            if (!hasNewVersions)
                msg += JDUIStrings.TxtLibraryExportInfoVersionCurrent;
            msg += Environment.NewLine + string.Format(JDUIStrings.TxtLibraryExportInfoCount, exportCount) + (hasNewVersions ? string.Format(JDUIStrings.TxtLibraryExportInfoCountNew, newItemCount) : "");

            bool isContinue = JCMsgBox.ShowYesNo(msg) == System.Windows.MessageBoxResult.Yes;

            if (!isContinue) return;

            if (hasNewVersions)
            {
                // Save all the updated versions

                Status status = coll.Save();
                // Any status other than NoAction is treated as a failure and aborts before the zip
                // is written.
                if (status != Status.NoAction)
                {
                    JCMsgBox.ShowError(string.Format(OBVATO.Core.UI.UIStrings.ErrSaveStatus, CoreStringsHelper.GetStatusString(status)));
                    return;
                }
            }

            PluralFormCollection plurals = new PluralFormCollection(null);
            plurals.Load();

            // Destination: RepoCom for a commercial export when set, otherwise RepoBeta when set,
            // which also covers a commercial export with no RepoCom, otherwise the config
            // directory; CreateDirectory does nothing when the folder exists.
            if (isComExport && !string.IsNullOrEmpty(repoCom))
                path = repoCom;
            else if (!string.IsNullOrEmpty(repoBeta))
                path = repoBeta;
            else
                path = JCPathHelper.GetJcSrvPathFromContext(Singleton<Contexts>.Instance.CurrentContext, "Config");
            Directory.CreateDirectory(path);

            // Name and version are joined with no separator: "Lib" and 1.3 give "Lib1.3.zip".
            path = Path.Combine(path, libName + libVersion.ToString() + ".zip");
            ExportLibrary(path, libName, libVersion.ToString(), libLicense, contents, plurals);
        }
        #endregion Export

        #region Import
        /// <summary>
        /// Gets a value indicating whether connected user is currently
        /// administrator in edition mode.
        /// </summary>
        public static bool IsEditingLibrary
        {
            get
            {
                if (!m_IsEditingLibrary.HasValue)
                {
                    bool isEditingLibrary = false;
                    try
                    {
                        if (Singleton<Contexts>.Instance.CurrentContext != null)
                        {
                            string path = JCPathHelper.GetJcSrvPathFromContext(Singleton<Contexts>.Instance.CurrentContext, "Config");
                            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                            {
                                path = Path.Combine(path, "DocLibrary.cfg");

                                if (File.Exists(path))
                                {
                                    string[] lines = File.ReadAllLines(path);
                                    // Editing needs a line equal to "Editing=1" ignoring case,
                                    // with no spaces; any exception while reading leaves false,
                                    // which is then cached.
                                    if (lines.Length > 0 && lines.Any(x => x.Equals("Editing=1", StringComparison.OrdinalIgnoreCase)))
                                        isEditingLibrary = true;
                                }
                            }
                        }
                    }
                    catch
                    { }

                    m_IsEditingLibrary = isEditingLibrary;
                }
                return m_IsEditingLibrary.Value;
            }
        }

        public static Status ImportLibrary(string zipname, bool displayResult)
        {
            Status status = Status.Failed;
            LibraryImport import = new LibraryImport(null);
            try
            {
                // Each library in the zip is validated against the current context before import;
                // any exception is swallowed, so the caller receives Failed.
                status = import.ImportLibrary(zipname, delegate(Library_2_0 library)
                {
                    return LibraryHelper.ValidateImport(library, Singleton<Contexts>.Instance.CurrentContext);
                });
            }
            catch
            {
            }
            return status;
        }
        #endregion Import
    }
    #endregion class JDocLibraryManager
}
