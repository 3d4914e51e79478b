/*
 * Declares a disposable collection of CustomTaskPane objects that can be enumerated both
 * generically and non-generically, with a BeginInit and EndInit pair.
 */
namespace Microsoft.Office.Tools {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.InteropServices;
    
    
    [TypeIdentifierAttribute()]
    [DefaultMemberAttribute("Item")]
    [GuidAttribute("c3a84bf1-e95b-4d23-952d-59e35673958e")]
    [ComImportAttribute()]
    public interface CustomTaskPaneCollection : IEnumerable<CustomTaskPane>, IEnumerable, IDisposable {

        void BeginInit();
        
        void EndInit();
    }
}
