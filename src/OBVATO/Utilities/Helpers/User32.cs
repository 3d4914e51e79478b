/*
 * Imports the native DestroyIcon call, used to free icon handles once they are cloned.
 */
using System;
using System.Runtime.InteropServices;

namespace OBVATO.Utilities.Helpers
{
    public class User32
    {
        [DllImport("User32.dll")]
        public static extern int DestroyIcon(
                        IntPtr hIcon);
    }
}
