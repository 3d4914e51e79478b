namespace OBVATO.Core.DataAccess.Schema.Integrity {
    /// <summary>
    /// SQL scripts of one schema step, read from IntegritySchemaRes_1_3.resx; each member is one script.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class IntegritySchemaRes_1_3 {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal IntegritySchemaRes_1_3() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("OBVATO.Core.DataAccess.Schema.Integrity.IntegritySchemaRes_1_3", typeof(IntegritySchemaRes_1_3).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string function {
            get {
                return ResourceManager.GetString("function", resourceCulture);
            }
        }
    }
}
