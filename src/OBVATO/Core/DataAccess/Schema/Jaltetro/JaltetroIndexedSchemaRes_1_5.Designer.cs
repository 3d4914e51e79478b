namespace OBVATO.Core.DataAccess.Schema.Jaltetro {
    /// <summary>
    /// SQL scripts of one schema step, read from JaltetroIndexedSchemaRes_1_5.resx; each member is one script.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class JaltetroIndexedSchemaRes_1_5 {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal JaltetroIndexedSchemaRes_1_5() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("OBVATO.Core.DataAccess.Schema.Jaltetro.JaltetroIndexedSchemaRes_1_5", typeof(JaltetroIndexedSchemaRes_1_5).Assembly);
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

        public static string tables {
            get {
                return ResourceManager.GetString("tables", resourceCulture);
            }
        }
    }
}
