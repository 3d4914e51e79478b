using System;
using System.Runtime.InteropServices;
using System.Text;

namespace OBVATO.Utilities.Helpers
{
    /// <summary>
    /// The shell's icon extraction calls that IconReader uses for a file's own or associated icon.
    /// </summary>
    internal static class SafeNativeMethods
    {
        [DllImport("Shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr ExtractIcon(HandleRef hInst, string lpszExeFileName, int nIconIndex);

        [DllImport("Shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr ExtractAssociatedIcon(HandleRef hInst, StringBuilder iconPath, ref int index);
    }
}
