/*
 * Gets Windows shell icons as managed Icon objects, either for a file name, for the generic
 * folder, or from a file on disk. Each method asks a native API for an icon handle, clones it into
 * an Icon the caller owns, and then releases the native handle through User32.DestroyIcon.
 */
using Microsoft.WindowsAPICodePack.Shell;
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace OBVATO.Utilities.Helpers
{
    public class IconReader
    {
        public enum IconSize
        {
            Large = 0,
            Small = 1,
        }

        public enum FolderType
        {
            Open = 0,
            Closed = 1,
        }

        /// <summary>
        /// With SHGFI_USEFILEATTRIBUTES the shell picks the icon from the name's extension and the
        /// normal-file attribute, so name need not point at an existing file; for example,
        /// "report.pdf" gets the PDF icon.
        /// </summary>
        public static Icon GetFileIcon(string name, IconSize size, bool linkOverlay)
        {
            Shell32.SHFILEINFO shfi32;
            shfi32 = new Shell32.SHFILEINFO();

            uint flags = Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES;

            if (linkOverlay == true)
            {
                flags += Shell32.SHGFI_LINKOVERLAY;
            }

            if (IconSize.Small == size)
            {
                // 1 is the small attribute
                flags += Shell32.SHGFI_SMALLICON;
            }
            else
            {
                // 0 is the large attribute
                flags = flags;
            }

            Shell32.SHGetFileInfo(name, Shell32.FILE_ATTRIBUTE_NORMAL, ref shfi32, (uint)Marshal.SizeOf(shfi32), flags);            

            // Icon.FromHandle does not own the handle, so the clone is taken as an independent
            // copy, which lets the handle be destroyed on the next line.
            Icon icon = (Icon)Icon.FromHandle(shfi32.hIcon).Clone();
            User32.DestroyIcon(shfi32.hIcon);

            return icon;
        }

        public static Icon GetFolderIcon(IconSize size, FolderType folderType)
        {
            uint flags = Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES;

            if (FolderType.Open == folderType)
            {
                // 2 = SHGFI_OPENICON
                flags += Shell32.SHGFI_OPENICON;
            }

            if (IconSize.Small == size)
            {
                // 1 is the small attribute
                flags += Shell32.SHGFI_SMALLICON;
            }
            else
            {
                // 0 is the large attribute
                flags = flags;
            }

            // Ask for the folder attribute
            Shell32.SHFILEINFO shfi32;
            shfi32 = new Shell32.SHFILEINFO();
            // A null path with the directory attribute asks the shell for the generic folder icon
            // rather than that of a real folder.
            Shell32.SHGetFileInfo(null, Shell32.FILE_ATTRIBUTE_DIRECTORY, ref shfi32, (uint)Marshal.SizeOf(shfi32),           flags);
            
            Icon.FromHandle(shfi32.hIcon);
            
            Icon icon = (Icon)Icon.FromHandle(shfi32.hIcon).Clone();
            User32.DestroyIcon(shfi32.hIcon);

            return icon;
        }

        /// <summary>
        /// Find an icon for a file extension
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static Icon ExtractAssociatedIcon(string filePath)
        {
            int index = 0;

            if (filePath == null)
            {
                throw new ArgumentException(string.Format("'{0}' is not valid for '{1}'", "null", "filePath"), "filePath");
            }

            // A relative path such as "docs\a.txt" makes the Uri constructor throw, so it is
            // resolved against the current directory and parsed again.
            Uri pathUri;
            try
            {
                pathUri = new Uri(filePath);
            }
            catch (UriFormatException)
            {
                // Be default filePath is relative, make it absolute
                filePath = Path.GetFullPath(filePath);
                pathUri = new Uri(filePath);
            }
            
            // Non-file URIs, such as http addresses, skip extraction and fall through to return
            // null.
            if (pathUri.IsFile)
            {
                if (File.Exists(filePath))
                {
                    // The buffer is sized to MAX_PATH because the native call can write the path
                    // of the file holding the icon back into it.
                    StringBuilder sb = new StringBuilder(Kernel32.MAX_PATH);
                    sb.Append(filePath);                    
                    IntPtr handle = IntPtr.Zero;
                    
                    // For executables the first embedded icon (index 0) is tried; a zero handle
                    // means there is none, and the associated-icon call below is used instead.
                    if( string.Compare(Path.GetExtension(sb.ToString()), ".exe", true) == 0)
                    {
                        handle = SafeNativeMethods.ExtractIcon(new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero), sb.ToString(), 0);
                    }

                    if (handle == System.IntPtr.Zero)
                    {
                        handle = SafeNativeMethods.ExtractAssociatedIcon(new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero), sb, ref index);
                    }
                    
                    if (handle != IntPtr.Zero)
                    {
                        // The returned Icon is a managed copy; the native handle is destroyed
                        // right after, as above.
                        Icon icon = (Icon)System.Drawing.Icon.FromHandle(handle).Clone();
                        User32.DestroyIcon(handle);
                        return icon;
                    }
                }
                else
                {
                    throw new FileNotFoundException(filePath);
                }
            }

            // Reached for non-file URIs or when neither native call returned a handle.
            return null;
        }
    }
}
