using System;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel{
	/// <summary>
	/// COM dispatch interface for spreadsheet font; only Bold is declared, with its dispatch id.
	/// </summary>
	[Guid("0002084D-0000-0000-C000-000000000046")]
	[ComImport(), TypeIdentifier()]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]	
	public interface Font
    {
        //
        // Summary:
        //     Gets or sets a System.Object instance with a Boolean value (or a tri-state value
        //     indicating whether the bold formatting should be applied). 
        // true if all of the cells in the specified range are formatted (with the entire
        //     cell content displayed in bold), false if none of the cells in the range are
        //     formatted, or a tri-state value indicating whether the bold formatting should
        //     be applied).
        [DispId(96)]
        object Bold
        {
            // Bold is passed as a variant because it can be true, false or a mixed value across a
            // range.
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(96)][return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(96)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }
}
