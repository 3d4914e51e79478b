namespace OBVATO.Utilities.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using Extensions;
    using OBVATO.Utilities.Logging;
    using System.Management;

    public static class FileHelper
    {
        #region EXTERN

        /// <summary>
        /// Maximum path length constant
        /// </summary>
        public const Int32 MAX_PATH = 260;

        /// <summary>
        /// File name constant
        /// </summary>
        public const Int32 MAX_FILE = 255;

        /// <summary>
        /// Directory name constant
        /// </summary>
        public const Int32 MAX_DIRECTORY = 248;

        /// <summary>
        /// Type size constant
        /// </summary>
        public const Int32 MAX_TYPE = 80;

        /// <summary>
        /// Normal file attribute
        /// </summary>
        private const UInt32 FILE_ATTRIBUTE_NORMAL = 0x80;

        /// <summary>
        /// Retrieves the handle to the icon that represents the file and the index of the icon within the system image list.
        /// The handle is copied to the hIcon member of the structure specified by psfi, and the index is copied to the
        /// iIcon member.
        /// </summary>
        private const uint SHGFI_ICON = 0x000000100;

        /// <summary>
        /// Retrieves the display name for the file. The name is copied to the szDisplayName member of the structure
        /// specified by psfi. The returned display name uses the long file name, if there is one, rather than the
        /// 8.3 form of the file name.
        /// </summary>
        private const uint SHGFI_DISPLAYNAME = 0x000000200;

        /// <summary>
        /// Retrieves the string that describes the file's type. The string is copied to the szTypeName member of
        /// the structure specified by psfi.
        /// </summary>
        private const uint SHGFI_TYPENAME = 0x000000400;

        /// <summary>
        /// Retrieves the item attributes. The attributes are copied to the dwAttributes member of the structure
        /// specified by psfi. These are the same attributes that are obtained from IShellFolder::GetAttributesOf.
        /// </summary>
        private const uint SHGFI_ATTRIBUTES = 0x000000800;

        /// <summary>
        /// Retrieves the name of the file that contains the icon representing the file specified by pszPath, as
        /// returned by the IExtractIcon::GetIconLocation method of the file's icon handler. Also retrieves the icon
        /// index within that file. The name of the file containing the icon is copied to the szDisplayName member of
        /// the structure specified by psfi. The icon's index is copied to that structure's iIcon member.
        /// </summary>
        private const uint SHGFI_ICONLOCATION = 0x000001000;

        /// <summary>
        /// Retrieves the type of the executable file if pszPath identifies an executable file. The information is
        /// packed into the return value. This flag cannot be specified with any other flags.
        /// </summary>
        private const uint SHGFI_EXETYPE = 0x000002000;

        /// <summary>
        /// Retrieves the index of the icon. The index is copied to the iIcon member of the structure specified by psfi.
        /// The return value is the handle of the system image list. The hIcon member of psfi is not filled in. The image
        /// list is specified by the SHGFI_SYSICONINDEX value.
        /// </summary>
        private const uint SHGFI_SYSICONINDEX = 0x000004000;

        /// <summary>
        /// Version 5.0. Adds the shortcut overlay to the icon. This flag cannot be combined with SHGFI_SELECTED or
        /// SHGFI_OPENICON.
        /// </summary>
        private const uint SHGFI_LINKOVERLAY = 0x000008000;

        /// <summary>
        /// Version 5.0. Combines the icon with the icon for a selected file. Use SHGFI_SELECTED if the icon is in
        /// the selected state. You can use SHGFI_OPENICON instead of this flag. To achieve the effect of combining
        /// with both the open icon and the selected icon, use SHGFI_OPENICON with SHGFI_SELECTED. When combining
        /// SHGFI_OPENICON and SHGFI_SELECTED, note that SHGGI_SELECTED is not a flag. It represents FILE_ATTRIBUTE_SELECTED,
        /// whose value is 0x0000004000 and which has been missing from WinDef.h since Windows 2000.
        /// </summary>
        private const uint SHGFI_SELECTED = 0x000010000;

        /// <summary>
        /// Modifies SHGFI_SELECTED to indicate that only the icons of objects that are specified as FILE_ATTRIBUTE_SELECTED
        /// are to be combined with the icon for the selected file. Note that SHGGI_SELECTED is not a flag. It represents
        /// FILE_ATTRIBUTE_SELECTED, whose value is 0x0000004000 and which has been missing from WinDef.h since Windows 2000.
        /// For example, passing a flag value of (SHGFI_SELECTED | SHGFI_ATTR_SPECIFIED) will invoke shell32.dll to ask the
        /// file's codepath whether it should use the icon for the selected or non-selected case as opposed to just masking
        /// in the selected icon for all selected files.
        /// </summary>
        private const uint SHGFI_ATTR_SPECIFIED = 0x0000020000;

        /// <summary>
        /// Retrieves the large icon. The SHGFI_ICON flag must also be set; either SHGFI_LARGEICON or SHGFI_SMALLICON
        /// can be specified along with SHGFI_ICON. Also available by the practical defined SHGFI_ICONLARGE.
        /// </summary>
        private const uint SHGFI_LARGEICON = 0x000000000;

        /// <summary>
        /// Retrieves the small icon. The SHGFI_ICON flag must also be set; either SHGFI_LARGEICON or SHGFI_SMALLICON
        /// can be specified along with SHGFI_ICON. Also available by the practical defined SHGFI_ICONSMALL.
        /// </summary>
        private const uint SHGFI_SMALLICON = 0x000000001;

        /// <summary>
        /// Retrieves the open icon.
        /// </summary>
        private const uint SHGFI_OPENICON = 0x000000002;

        /// <summary>
        /// Version 4.71. Causes the function to use the size specified by SHGetImageList, instead of the size specified
        /// by the SHGFI_LARGEICON/SHGFI_SMALLICON flags. Availability depends on the value of dwVer in the SHELLSTATE
        /// structure, available (for Windows 4.71) by calling SHGetSetting.
        /// </summary>
        private const uint SHGFI_SHELLICONSIZE = 0x000000004;

        /// <summary>
        /// Indicates that pszPath points to a ITEMIDLIST structure rather than a path name.
        /// </summary>
        private const uint SHGFI_PIDL = 0x000000008;

        /// <summary>
        /// Indicates that psfi contains the attributes of an item without calling IShellFolder::GetAttributesOf. The
        /// struct should specify the item's attributes in the dwFileAttributes member. This works with the
        /// FILE_ATTRIBUTE_NORMAL and SFGAO_FOLDER or FILE_ATTRIBUTE_DIRECTORY flags only. This value cannot be combined
        /// with the SHGFI_ATTRIBUTES or SHGFI_EXETYPE values.
        /// </summary>
        private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;

        /// <summary>
        /// Version 5.0. Apply the appropriate overlays to the file's icon. The SHGFI_ICON flag must also be set.
        /// </summary>
        private const uint SHGFI_ADDOVERLAYS = 0x000000020;

        /// <summary>
        /// Version 5.0. Returns the index of the overlay icon. The value of the overlay index is returned in the upper
        /// eight bits of the iIcon member of the structure specified by psfi. This flag requires SHGFI_ICON to be set.
        /// </summary>
        private const uint SHGFI_OVERLAYINDEX = 0x000000040;

        #region _SHFILEINFO structure

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEINFO
        {
            /// <summary>
            /// A struct cannot have a parameterless constructor here, so the bool parameter only
            /// allows a call that sets the fields explicitly. Its value is ignored.
            /// </summary>
            public SHFILEINFO(bool b)
            {
                hIcon = IntPtr.Zero;
                iIcon = 0;
                dwAttributes = 0;
                szDisplayName = "";
                szTypeName = "";
            }

            /// <summary>
            /// Handle to the icon that represents the file. You are responsible for delting this icon when no
            /// longer needed.
            /// </summary>
            public IntPtr hIcon;

            /// <summary>
            /// Index of the icon within the image list.
            /// </summary>
            public int iIcon;

            /// <summary>
            /// Array of values that indicates the attributes of the file object. For information about these
            /// values, see the IShellFolder:GetAttributOf method reference page in the Platform SDK.
            /// </summary>
            public uint dwAttributes;

            /// <summary>
            /// String that contains the name of the file as it appears in the property shell (Windows Explorer),
            /// or the path ans file name of the file that contains the icon representing the file.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;

            /// <summary>
            /// string that describes the type of file file.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };

        #endregion

        #endregion

        #region Public methods

        /// <summary>
        /// With CharSet.Auto the marshalled struct size must match the native layout, which is why
        /// Marshal.SizeOf is passed as cbFileInfo.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool DestroyIcon(IntPtr handle);

        #region Icon

        /// <summary>
        /// Gets the file image icon associated with the file. Returned image is either large or small.
        /// </summary>
        /// <param name="strPath">Path to the file object</param>
        /// <param name="bSmall">True for small icon; false for large</param>
        /// <returns></returns>
        public static IntPtr GetIcon(string strPath, bool bSmall)
        {
            // USEFILEATTRIBUTES makes the shell use the extension and the NORMAL attribute without
            // touching the disk, so the path does not have to exist.
            var shinfo = new SHFILEINFO(true);
            int fileInfo = Marshal.SizeOf(shinfo);
            uint flags;
            if (bSmall)
                flags = SHGFI_USEFILEATTRIBUTES | SHGFI_SMALLICON | SHGFI_ICON;
            else
                flags = SHGFI_USEFILEATTRIBUTES | SHGFI_LARGEICON | SHGFI_ICON;
            SHGetFileInfo(strPath, FILE_ATTRIBUTE_NORMAL, ref shinfo, (uint)fileInfo, flags);
            // The caller owns this handle and must free it with DisposeIcon. It is IntPtr.Zero
            // when the lookup fails.
            return shinfo.hIcon;
        }

        public static bool DisposeIcon(IntPtr intPtr)
        {
            return DestroyIcon(intPtr);
        }

        /// <summary>
        /// Gets the type description for the file as registered in the system.
        /// </summary>
        /// <param name="strPath">Path to the file object</param>
        /// <returns>Type description of the file</returns>
        public static string GetFileType(string strPath)
        {
            var shinfo = new SHFILEINFO(true);
            int fileInfo = Marshal.SizeOf(shinfo);
            // The result depends only on the extension because of USEFILEATTRIBUTES, for example
            // every ".txt" gets the same registered description.
            uint flags = SHGFI_USEFILEATTRIBUTES | SHGFI_TYPENAME;
            SHGetFileInfo(strPath, FILE_ATTRIBUTE_NORMAL, ref shinfo, (uint)fileInfo, flags);
            return shinfo.szTypeName;
        }
        #endregion

        #region File management 

        private static Logger m_logger;
        /// <summary>
        /// Created lazily and not locked, so two threads may each create a logger on first use.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Utilities.Helpers.FileHelper");
                }
                return m_logger;
            }
        }

        /// <summary>
        /// Returns at once. The delete runs in the background after the delay, and errors reach
        /// only the log.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public static void DeleteOrRetry(string filename, int delay = 1000, int maxNumberOfAttempts = 20)
        {
            DeleteOrRetry(filename, delay, maxNumberOfAttempts, 1);
        }

        /// <summary>
        /// A file that no longer exists ends the chain without any log entry.
        /// </summary>
        private static void DeleteOrRetry(string filename, int delay, int maxNumberOfAttempts, int numberOfAttempts)
        {
            if (File.Exists(filename))
            {
                Task.Factory
                    .Delay(delay)
                    .ContinueWith(x =>
                    {
                        // Each attempt schedules the next one from a continuation. With the
                        // default 1000 ms and 20 attempts, giving up takes about 20 seconds.
                        DoDeleteOrRetry(filename, delay, maxNumberOfAttempts, numberOfAttempts);
                    });
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        private static void DoDeleteOrRetry(string filename, int delay, int maxNumberOfAttempts, int numberOfAttempts)
        {
            try
            {
                File.Delete(filename);
                filename = "";
            }
            catch (Exception ex)
            {
                // numberOfAttempts starts at 1, so maxNumberOfAttempts counts every delete
                // attempt, including the first.
                if (numberOfAttempts < maxNumberOfAttempts)
                {
                    DeleteOrRetry(filename, delay, maxNumberOfAttempts, ++numberOfAttempts);
                }
                else
                {
                    Log.Error(string.Format("Unable to delete {0} after {1} attempts.", filename, numberOfAttempts));
                    Log.Error(ex);
                }
            }
        }

        /// <summary>
        /// Determines whether the specified paths are identical.
        /// </summary>
        /// <param name="pathA">The first path.</param>
        /// <param name="pathB">The second path.</param>
        /// <returns><c>true</c> if the specified paths are identical; otherwise, <c>false</c>.</returns>
        public static bool IsSamePath(string pathA, string pathB)
        {
            // UNC paths that point to a local share are mapped to their local folder first, so
            // \\host\share\a and the share's local path compare as equal.
            if (IsUncPath(pathA))
                pathA = GetLocalPath(pathA);

            if (IsUncPath(pathB))
                pathB = GetLocalPath(pathB);

            // The comparison ignores case, in line with Windows file system behaviour.
            return Path.GetFullPath(pathA).Equals(Path.GetFullPath(pathB), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets a value indicating whether the provided input path is a UNC network path.
        /// </summary>
        public static bool IsUncPath(string inputPath)
        {
            // Throws on null. Forward-slash forms such as "//host/share" are not treated as UNC.
            return inputPath.StartsWith(@"\\");
        }

        /// <summary>
        /// Gets the local path for the specified UNC path if the UNC path points to a file share that is configured for the local computer.
        /// </summary>
        public static string GetLocalPath(string inputPath)
        {
            if (!IsUncPath(inputPath))
                return inputPath;

            try
            {
                // For example "\\srv\data\a\b" gives ["srv","data","a","b"], which is host, share
                // name and the remaining segments.
                string[] parts = inputPath.Substring(2).Replace("/", @"\").Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

                if (parts.Length < 2)
                    return inputPath;

                // This WMI query runs against the remote host named in the path, so it needs
                // network access and rights on that machine.
                ManagementScope scope = new ManagementScope(@"\\" + parts[0] + @"\root\cimv2");
                // Backslashes and quotes are escaped for WQL string literal syntax.
                string shareName = parts[1].Replace(@"\", @"\\").Replace("'", @"\'");
                SelectQuery query = new SelectQuery("Select * From Win32_Share Where Name = '" + shareName + "'");
                ManagementObjectSearcher mosShares = new ManagementObjectSearcher(scope, query);
                string path = string.Empty;

                // When no share matches, path stays empty and the input path is returned.
                foreach (ManagementObject mo in mosShares.Get())
                    path = mo["path"].ToString();

                if (string.IsNullOrEmpty(path))
                    return inputPath;

                if (parts.Length > 2)
                {
                    for (int i = 2; i < parts.Length; i++)
                    {
                        if (path.EndsWith(@"\"))
                            path += parts[i];
                        else
                            path += @"\" + parts[i];
                    }
                }

                return path;
            }
            catch
            {
                // Fall back to input path if something goes wrong during lookup.
                return inputPath;
            }
        }

        /// <summary>
        /// The Unicode CharSet is required so that the LPTStr parameters marshal as wide strings to
        /// match the entry point.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int WNetGetConnection([MarshalAs(UnmanagedType.LPTStr)] string localName, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder remoteName, ref int length);

        /// <summary>
        /// Converts a mapped drive path to its network form, for example "Z:\x" becomes
        /// "\\srv\share\x". Unmapped drives and other paths come back unchanged.
        /// </summary>
        public static string GetUNCPath(string originalPath)
        {
            StringBuilder sb = new StringBuilder(512);
            // This is in and out: on success WNetGetConnection writes the needed or used length
            // back into size.
            int size = sb.Capacity;

            // look for the {LETTER}: combination ...
            if (originalPath.Length > 2 && originalPath[1] == ':')
            {
                // don't use char.IsLetter here - as that can be misleading
                // the only valid drive letters are a-z && A-Z.
                char c = originalPath[0];
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
                {
                    int error = WNetGetConnection(originalPath.Substring(0, 2), sb, ref size);
                    if (error == 0)
                    {
                        DirectoryInfo dir = new DirectoryInfo(originalPath);

                        // This keeps the part after the root, for example "x\y" from "Z:\x\y". The
                        // drive root alone must be longer than 2 characters to reach this branch.
                        string path = Path.GetFullPath(originalPath)
                            .Substring(Path.GetPathRoot(originalPath).Length);
                        return Path.Combine(sb.ToString().TrimEnd(), path);
                    }
                }
            }

            return originalPath;
        }

        /// <summary>
        /// Any enumeration error, such as a missing folder or denied access, gives an empty list
        /// rather than an exception.
        /// </summary>
        public static List<string> EnumerateFiles(string path, string searchPattern, bool recurse, bool inclueHiddenFile, Predicate<FileInfo> validFunc)
        {
            try
            {
                IEnumerable<string> files = Directory.EnumerateFiles(path, searchPattern, recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);

                // Without filters the raw enumeration is returned. Otherwise each file is checked
                // one by one.
                if (!inclueHiddenFile || validFunc != null)
                {
                    List<string> filteredFiles = new List<string>();
                    foreach (string strFile in files)
                    {
                        // Paths at or over MAX_PATH are added without the hidden-file or predicate
                        // checks, because FileInfo may not open them.
                        if (strFile.Length < MAX_PATH)
                        {
                            try
                            {
                                FileInfo fi = new FileInfo(strFile);
                                if (fi != null)
                                {
                                    bool flagAccept = true;

                                    if (!inclueHiddenFile)
                                    {
                                        flagAccept = !(fi.Attributes.HasFlag(FileAttributes.Hidden) || fi.Attributes.HasFlag(FileAttributes.System));
                                    }

                                    if (flagAccept && validFunc != null)
                                    {
                                        flagAccept = validFunc(fi);
                                    }

                                    if (flagAccept)
                                    {
                                        filteredFiles.Add(strFile);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // Files whose attributes cannot be read are left out of the
                                // result.
                                Log.Warn("Long File Name detected : ", strFile);
                            }
                        }
                        else
                        {
                            filteredFiles.Add(strFile);
                        }
                    }
                    return filteredFiles;
                }
                else
                {
                    return files.ToList();
                }
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Uses the same filtering as EnumerateFiles, but stops at the first accepted file.
        /// </summary>
        public static bool DirectoryContainFile(string path, string searchPattern, bool recurse, bool inclueHiddenFile, Predicate<FileInfo> validFunc)
        {
            try
            {
                IEnumerable<string> files = Directory.EnumerateFiles(path, searchPattern, recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);

                // With no filters requested, any file found is enough.
                if (!inclueHiddenFile || validFunc != null)
                {
                    foreach (string strFile in files)
                    {
                        if (strFile.Length < MAX_PATH)
                        {
                            try
                            {
                                FileInfo fi = new FileInfo(strFile);
                                if (fi != null)
                                {
                                    bool flagAccept = true;

                                    if (!inclueHiddenFile)
                                    {
                                        flagAccept = !(fi.Attributes.HasFlag(FileAttributes.Hidden) || fi.Attributes.HasFlag(FileAttributes.System));
                                    }

                                    if (flagAccept && validFunc != null)
                                    {
                                        flagAccept = validFunc(fi);
                                    }

                                    if (flagAccept)
                                    {
                                        return true;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                Log.Warn("Long File Name detected : ", strFile);
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else
                {
                    return files.Any();
                }
            }
            catch (Exception)
            {
                // An enumeration error counts as "contains a file", the opposite of
                // EnumerateFiles.
                return true;
            }
        }

        public static string ReplaceInvalidFileNameCharacters(string fileName, string replaceBy = "_")
        {
            // check for invalid chars in file name
            string invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            // Both character sets are escaped into one character class, so every listed character
            // is replaced separately, for example "a?b" becomes "a_b".
            Regex removeFileNameInvalidChars = new Regex(string.Format("[{0}]", Regex.Escape(invalidChars)));
            fileName = removeFileNameInvalidChars.Replace(fileName, replaceBy);

            return fileName;
        }

        public static string ReplaceInvalidPathCharactersFromPath(string path, string folderSeparator = @"\")
        {
            // Separators are split out first so that they are not replaced as invalid name
            // characters. A drive colon such as "C:" does get replaced.
            string[] paths = path.Split(new char[] { '\\', '/' });

            string[] clearedPath = new string[paths.Length];
            for (int i = 0; i < paths.Length; i++)
            {
                clearedPath[i] = ReplaceInvalidFileNameCharacters(paths[i], "_");
            }

            return string.Join(folderSeparator, clearedPath);
        }

        public static string CreateTempFolder()
        {
            string tmpPath = Path.GetTempPath();
            string strTmpDir = string.Empty;

            do
            {
                // The loop repeats until it finds a folder name not already in the temp directory.
                // The check and the create are not atomic.
                strTmpDir = Path.Combine(tmpPath, NameGenerator.Generate("{dl,8}", true));

            } while (Directory.Exists(strTmpDir));

            Directory.CreateDirectory(strTmpDir);

            return strTmpDir;
        }

        /// <summary>
        /// Produces "name(1).ext", "name(2).ext" and so on, up to the first name that does not
        /// exist.
        /// </summary>
        public static string GetUniqueName(string fileName, bool cleanup = false)
        {
            string folder = Path.GetDirectoryName(fileName);
            string filenameWithoutExt = Path.GetFileNameWithoutExtension(fileName);
            string ext = Path.GetExtension(fileName);

            int i = 1;
            string tmpFile = fileName;
            while (File.Exists(tmpFile))
            {
                // With cleanup, an existing file is deleted and its name reused. If the delete
                // fails, the search moves on to the next numbered name.
                if (cleanup)
                {
                    try
                    {
                        File.Delete(tmpFile);
                        if (!File.Exists(tmpFile))
                        {
                            return tmpFile;
                        }
                    }
                    catch { }
                }

                tmpFile = Path.Combine(folder, string.Concat(new string[] { filenameWithoutExt, "(", (i++).ToString(), ")", ext }));
            }

            return tmpFile;
        }

        public static void Copy(string sourceDirectory, string targetDirectory, string fileExclusionPatterns = null)
        {
            DirectoryInfo diSource = new DirectoryInfo(sourceDirectory);
            DirectoryInfo diTarget = new DirectoryInfo(targetDirectory);

            CopyAll(diSource, diTarget, WildcardPatternToRegexes(fileExclusionPatterns));
        }

        /// <summary>
        /// Multiple patterns are separated by ';'. For example "*.tmp" becomes ^.*\.tmp$. Blank
        /// input returns null, meaning no exclusions.
        /// </summary>
        public static IEnumerable<Regex> WildcardPatternToRegexes(string patterns)
        {
            if (string.IsNullOrWhiteSpace(patterns)) return null;

            List<Regex> regexes = new List<Regex>();
            foreach (string pattern in patterns.Split(new char[] { ';' }))
            {
                regexes.Add(new Regex
                ("^"
                    + Regex.Escape(pattern.Replace("*.*", "*"))
                        .Replace(@"\*", ".*")
                        .Replace(@"\?", ".")
                    + "$"));
            }
            return regexes;
        }

        /// <summary>
        /// Existing target files are overwritten.
        /// </summary>
        private static void CopyAll(DirectoryInfo source, DirectoryInfo target, IEnumerable<Regex> fileExclusions = null)
        {
            Directory.CreateDirectory(target.FullName);

            // Copy each file into the new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                // Check filename
                if (fileExclusions.IsMatch(fi.Name)) continue;

                fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
            }

            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                DirectoryInfo nextTargetSubDir = new DirectoryInfo(Path.Combine(target.FullName, diSourceSubDir.Name));

                if (!nextTargetSubDir.Exists) nextTargetSubDir.Create();

                // Exclusions are passed down to every subfolder.
                CopyAll(diSourceSubDir, nextTargetSubDir, fileExclusions);
            }
        }

        /// <summary>
        /// Checks the string format only, not whether the path exists. A null path throws.
        /// </summary>
        public static bool IsValidPathFormat(string path, bool checkIdRooted = true)
        {
            // If first argument is true, the ID is intended to be checked if it's rooted
            if (checkIdRooted && !Path.IsPathRooted(path))
            {
                return false;
            }

            // Checks if the path is containing unnecessary chars
            if (path.IndexOfAny(Path.GetInvalidPathChars()) != -1)
            {
                return false;
            }

            // Checks if it's containing prohibeted chars
            int pos = path.IndexOf(':');
            // A colon is allowed only as a drive letter separator at index 1. Any later colon
            // fails.
            if (pos == 1)
            {
                if (!Regex.IsMatch(path, @"^[a-zA-Z]"))
                {
                    return false;
                }
                path = path.Substring(2);
            }
            else if (pos > 1)
            {
                return false;
            }

            if (path.IndexOfAny(new char[] { ':', '\"', '?', '*', '|', '<', '>' }) != -1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads both files fully into memory, so large files cost their combined size in RAM.
        /// </summary>
        public static bool AreIdentical(string firstFilename, string secondFilename)
        {
            try
            {
                FileInfo fileInfoFirst = new FileInfo(firstFilename);
                FileInfo fileInfoSecond = new FileInfo(secondFilename);

                // Do not check for file size. If one file is a symbolic link, if should be possible to make a match,
                // in case the file is not yet copied
                if (!fileInfoFirst.CouldBeASymbolicLink() && !fileInfoSecond.CouldBeASymbolicLink() && fileInfoFirst.Length != fileInfoSecond.Length)
                {
                    return false;
                }

                byte[] fileFirst = File.ReadAllBytes(firstFilename);
                byte[] fileSecond = File.ReadAllBytes(secondFilename);

                // The contents are compared by length first, since the size check above may be
                // skipped for reparse points.
                if (fileFirst.Length != fileSecond.Length)
                {
                    return false;
                }
                for (int i = 0; i < fileFirst.Length; i++)
                {
                    if (fileFirst[i] != fileSecond[i])
                    {
                        return false;
                    }
                }
            }
            catch
            {
                throw;
            }

            return true;
        }

        /// <summary>
        /// Reports any reparse point, which includes junctions and other kinds besides symbolic
        /// links.
        /// </summary>
        public static bool CouldBeASymbolicLink(this FileSystemInfo fileInfo)
        {
            return fileInfo.Attributes.HasFlag(FileAttributes.ReparsePoint);
        }

        /// <summary>
        /// Returns true when the file is already gone. A delay comes before every attempt except
        /// the first, and the default of 10 attempts waits at most about 9 seconds.
        /// </summary>
        public static bool DeleteOrRetrySync(string filename, int delay = 1000, int maxNumberOfAttempts = 10)
        {
            bool flagSucces = false;
            var remainingAttemps = 0;

            do
            {
                remainingAttemps++;
                try
                {
                    if (remainingAttemps > 1)
                    {
                        Thread.Sleep(delay);
                    }

                    if (!File.Exists(filename))
                    {
                        return true;
                    }

                    File.Delete(filename);
                    flagSucces = true;
                }
                catch (Exception ex)
                {
                    if (remainingAttemps == maxNumberOfAttempts)
                    {
                        Log.Error(string.Format("Unable to delete {0} after {1} attempts.", filename, remainingAttemps));
                        Log.Error(ex);
                    }
                }
            }
            while (!flagSucces && remainingAttemps < maxNumberOfAttempts);

            return flagSucces;
        }

        public delegate FileStream CreateFileStreamMethod();

        /// <summary>
        /// Only IOException triggers a retry. numberOfRetry counts total failures, so the default
        /// of 5 allows 5 attempts before the last error is thrown.
        /// </summary>
        public static FileStream CreateFSWithResiliency(CreateFileStreamMethod createMethod, int numberOfRetry = 5, int delayInMilliseconds = 2000)
        {
            var nbRetry = 0;
            FileStream fs = null;
            do
            {
                try
                {
                    fs = createMethod();
                }
                catch (IOException)
                {
                    nbRetry++;

                    if (nbRetry < numberOfRetry)
                    {
                        Thread.Sleep(delayInMilliseconds);
                    }
                    else
                    {
                        throw;
                    }
                }
                catch
                {
                    throw;
                }
            } while (fs == null);

            if (nbRetry > 0)
            {
                Log.Warn(string.Format("FileStream created after {0} tries", nbRetry));
            }

            return fs;
        }

        #endregion
        #endregion
    }
}
