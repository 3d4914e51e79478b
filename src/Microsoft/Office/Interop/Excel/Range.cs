/*
 * Declares a COM interop view of an Excel range that is called through IDispatch. Each member is
 * invoked by its DispId rather than by vtable position, so the DispId values decide which Excel
 * member runs, not the declaration order. Values cross the boundary as VARIANTs
 * (UnmanagedType.Struct), which is why most members are typed object.
 */
namespace Microsoft.Office.Interop.Excel{using System;using System.ComponentModel;using System.Runtime.CompilerServices;using System.Runtime.InteropServices;using System.Runtime.InteropServices.ComTypes;using Excel = Microsoft.Office.Interop.Excel;
/// <summary>
/// TypeIdentifier together with this GUID lets the runtime treat this local declaration as
/// equivalent to other declarations of the same COM interface.
/// </summary>
[ComImport(), Guid("00020846-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeIdentifier()]
public interface Range
{

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(237)][return: MarshalAs(UnmanagedType.Struct)]
    object AutoFit();

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(111)][return: MarshalAs(UnmanagedType.Struct)]
    object Clear();

    [DispId(242)]
    object ColumnWidth
    {[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(242)][return: MarshalAs(UnmanagedType.Struct)]
        get;
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(242)]
        [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
    }

    [DispId(246)]
    Range EntireColumn
    {[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(246)][return: MarshalAs(UnmanagedType.Interface)]
        get;
    }

    [DispId(247)]
    Range EntireRow
    {[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(247)][return: MarshalAs(UnmanagedType.Interface)]
        get;
    }

    [DispId(146)]
    Font Font
    {[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(146)][return: MarshalAs(UnmanagedType.Interface)]
        get;
    }
    
    /// <summary>
    /// IndexerName gives the indexer the underlying property name Resize, so range[rows, cols]
    /// calls Resize under DispId 256; either size may be omitted.
    /// </summary>
    [IndexerName("Resize")]
    [DispId(256)]
    Range this[[In, Optional, MarshalAs(UnmanagedType.Struct)] object RowSize, 
               [In, Optional, MarshalAs(UnmanagedType.Struct)] object ColumnSize]
    {
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), 
      DispId(256)][return: MarshalAs(UnmanagedType.Interface)] get;
    } // Range
    
    /// <summary>
    /// The accessors use 0x104, which equals 260, so the property and its accessors share one
    /// dispatch ID.
    /// </summary>
    [DispId(260)]
    object Style
    {[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x104)][return: MarshalAs(UnmanagedType.Struct)]
        get;
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x104)]
        [param: In, MarshalAs(UnmanagedType.Struct)]
        set;
    }

    /// <summary>
    /// Value takes an optional data-type argument, so it is declared as explicit get_Value and
    /// set_Value methods sharing DispId 6. set_Value passes the new value in p1.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(6)][return: MarshalAs(UnmanagedType.Struct)]
    object get_Value([In, Optional, MarshalAs(UnmanagedType.Struct)] object RangeValueDataType);

      [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(6)]
       void set_Value([In, Optional, MarshalAs(UnmanagedType.Struct)] object RangeValueDataType, [In, Optional, MarshalAs(UnmanagedType.Struct)] object p1);

    }
}
