/*
 * Declares the shell call SHGetFileInfo with its result structure and the flag and attribute
 * values passed to it; flags are combined with bitwise or.
 */
using System;
using System.Runtime.InteropServices;

namespace OBVATO.Utilities.Helpers
{
    /// <summary>
    /// The shell's file information call, that IconReader uses to get the icon of a file type or
    /// of a folder.
    /// </summary>
    public class Shell32
    {
        public const int MAX_PATH = 256;

        /// <summary>
        /// With SHGFI_ICON the call fills hIcon with a new icon handle, which the caller must
        /// release with DestroyIcon.
        /// </summary>
        public const uint SHGFI_ICON = 0x000000100;
        public const uint SHGFI_LINKOVERLAY = 0x000008000;
        public const uint SHGFI_OPENICON = 0x000000002;
        public const uint SHGFI_SMALLICON = 0x000000001;
        /// <summary>
        /// Makes the call use the given file attributes instead of reading the path, so an icon can
        /// be got for a path that need not exist.
        /// </summary>
        public const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;

        public const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        public const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

        /// <summary>
        /// CharSet.Auto matches the call's, so the structure and the call use the same character
        /// width; cbFileInfo takes Marshal.SizeOf of this structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("Shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(
                        string pszPath,
                        uint dwFileAttributes,
                        ref SHFILEINFO psfi,
                        uint cbFileInfo,
                        uint uFlags);
    }
}
