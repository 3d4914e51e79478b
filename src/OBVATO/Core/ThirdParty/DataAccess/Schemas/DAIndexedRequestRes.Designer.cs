namespace OBVATO.Core.ThirdParty.DataAccess.Schemas {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class DAIndexedRequestRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DAIndexedRequestRes() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OBVATO.Core.ThirdParty.DataAccess.Schemas.DAIndexedRequestRes", typeof(DAIndexedRequestRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CREATE INDEX IF NOT EXISTS indexed_request_order_type_idx ON third_party.&quot;indexed_request&quot; (&quot;order_type&quot;); CREATE INDEX IF NOT EXISTS indexed_request_order_status_idx ON third_party.&quot;indexed_request&quot; (&quot;order_status&quot;); CREATE INDEX IF NOT EXISTS indexed_request_order_number_idx ON third_party.&quot;indexed_request&quot; (&quot;order_number&quot;); CREATE INDEX IF NOT EXISTS indexed_request_matter_id_idx ON third_party.&quot;indexed_request&quot; (&quot;matter_id&quot;); .
        /// </summary>
        internal static string CreateRequestIndexes {
            get {
                return ResourceManager.GetString("CreateRequestIndexes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DROP INDEX IF EXISTS third_party.indexed_request_order_type_idx; DROP INDEX IF EXISTS third_party.indexed_request_order_status_idx; DROP INDEX IF EXISTS third_party.indexed_request_order_number_idx; DROP INDEX IF EXISTS third_party.indexed_request_matter_id_idx; .
        /// </summary>
        internal static string DeleteRequestIndexes {
            get {
                return ResourceManager.GetString("DeleteRequestIndexes", resourceCulture);
            }
        }
    }
}
