/*
 * An IUnknown-only COM interface, so calls bind through its vtable in declared order rather than
 * by DispId. It hands out a RibbonFactory and builds a CustomTaskPaneCollection.
 */
namespace Microsoft.Office.Tools {
    using Microsoft.Office.Tools.Ribbon;
    using System;
    using System.Runtime.InteropServices;
    
    
    [TypeIdentifierAttribute()]
    [GuidAttribute("857D6117-1E7B-422B-A9E3-F907304C709A")]
    [ComImportAttribute()]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    public interface Factory {

        RibbonFactory GetRibbonFactory();

        CustomTaskPaneCollection CreateCustomTaskPaneCollection(System.IServiceProvider serviceProvider, IHostItemProvider hostItemProvider, string primaryCookie, string identifier, object containerComponent);
    }
}
