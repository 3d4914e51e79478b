namespace OBVATO.Core.ThirdParty.DataAccess.Schemas {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ThirdPartyIndexedSchemaRes_1_0 {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ThirdPartyIndexedSchemaRes_1_0() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OBVATO.Core.ThirdParty.DataAccess.Schemas.ThirdPartyIndexedSchemaRes_1_0", typeof(ThirdPartyIndexedSchemaRes_1_0).Assembly);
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
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to -- ThirdPartyIndexedSchema_1_0: the request list, one row a request (same id) CREATE SCHEMA IF NOT EXISTS third_party; CREATE TABLE IF NOT EXISTS third_party.&quot;indexed_request&quot; (); ALTER TABLE third_party.&quot;indexed_request&quot; ADD COLUMN IF NOT EXISTS &quot;id&quot; integer PRIMARY KEY; ALTER TABLE third_party.&quot;indexed_request&quot; ADD COLUMN IF NOT EXISTS &quot;search_parts&quot; text[]; ALTER TABLE third_party.&quot;indexed_request&quot; ADD COLUMN IF NOT EXISTS &quot;search_string&quot; text; ALTER TABLE third_party.&quot;indexed_request&quot; ADD COLUMN IF NOT EXISTS &quot;order_by_actor_id&quot; integer; ALTER TABLE third_party.&quot;indexed_request&quot; ADD COLUMN IF NOT EXISTS &quot;order_date&quot; timestamp; ALTER TABLE third_party.&quot;indexed_request&quot; ADD COLUMN IF NOT EXISTS &quot;order_number&quot; text; ALTER TABLE third_party.&quot;indexed_request&quot; ADD COLUMN IF NOT EXISTS &quot;order_status&quot; integer; ALTER TABLE third_party.&quot;indexed_request&quot; ADD COLUMN IF NOT EXISTS &quot;order_type&quot; integer; ALTER TABLE third_party.&quot;indexed_request&quot; ADD COLUMN IF NOT EXISTS &quot;matter_id&quot; integer; .
        /// </summary>
        public static string tables {
            get {
                return ResourceManager.GetString("tables", resourceCulture);
            }
        }
    }
}
