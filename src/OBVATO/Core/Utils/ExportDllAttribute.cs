using System;
using System.Runtime.InteropServices;

namespace OBVATO.Core.Utils
{
    /// <summary>
    /// Marks a static method to be exported from the assembly as a native entry point under
    /// ExportName with the given calling convention. A post-build step of the native host's
    /// build reads it; the .NET runtime itself does nothing with it.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public sealed class ExportDllAttribute : System.Attribute
    {
        public ExportDllAttribute(string exportName)
            : this(exportName, CallingConvention.StdCall)
        {
        }

        public ExportDllAttribute(string exportName, CallingConvention callingConvention)
        {
            ExportName = exportName;
            CallingConvention = callingConvention;
        }

        public string ExportName { get; private set; }

        public CallingConvention CallingConvention { get; set; }
    }
}
