namespace OBVATO.Core.ThirdParty.DataAccess.Schemas {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ThirdPartyIntegrationSchemaRes_1_0 {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ThirdPartyIntegrationSchemaRes_1_0() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OBVATO.Core.ThirdParty.DataAccess.Schemas.ThirdPartyIntegrationSchemaRes_1_0", typeof(ThirdPartyIntegrationSchemaRes_1_0).Assembly);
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
        ///   Looks up a localized string similar to -- ThirdPartyIntegrationSchema_1_0: the requests made to outside services CREATE SCHEMA IF NOT EXISTS third_party; CREATE TABLE IF NOT EXISTS third_party.&quot;data&quot; (); ALTER TABLE third_party.&quot;data&quot; ADD COLUMN IF NOT EXISTS &quot;id&quot; serial PRIMARY KEY; ALTER TABLE third_party.&quot;data&quot; ADD COLUMN IF NOT EXISTS &quot;deleted&quot; boolean NOT NULL DEFAULT false; ALTER TABLE third_party.&quot;data&quot; ADD COLUMN IF NOT EXISTS &quot;created_on&quot; timestamp DEFAULT now(); ALTER TABLE third_party.&quot;data&quot; ADD COLUMN IF NOT EXISTS &quot;created_by&quot; text; ALTER TABLE third_party.&quot;data&quot; ADD COLUMN IF NOT EXISTS &quot;modified_on&quot; timestamp DEFAULT now(); ALTER TABLE third_party.&quot;data&quot; ADD COLUMN IF NOT EXISTS &quot;modified_by&quot; text; ALTER TABLE third_party.&quot;data&quot; ADD COLUMN IF NOT EXISTS &quot;object_data&quot; text; ALTER TABLE third_party.&quot;data&quot; ADD COLUMN IF NOT EXISTS &quot;type&quot; integer; CREATE INDEX IF NOT EXISTS data_type_idx ON third_party.&quot;data&quot; (&quot;type&quot;); .
        /// </summary>
        public static string tables {
            get {
                return ResourceManager.GetString("tables", resourceCulture);
            }
        }
    }
}
