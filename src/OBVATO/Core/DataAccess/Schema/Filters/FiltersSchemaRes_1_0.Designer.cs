namespace OBVATO.Core.DataAccess.Schema.Filters {
    /// <summary>
    /// SQL scripts of one schema step, read from FiltersSchemaRes_1_0.resx; each member is one script.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class FiltersSchemaRes_1_0 {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal FiltersSchemaRes_1_0() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("OBVATO.Core.DataAccess.Schema.Filters.FiltersSchemaRes_1_0", typeof(FiltersSchemaRes_1_0).Assembly);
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

        public static string schema {
            get {
                return ResourceManager.GetString("schema", resourceCulture);
            }
        }

        public static string storedprocs {
            get {
                return ResourceManager.GetString("storedprocs", resourceCulture);
            }
        }

        public static string tables {
            get {
                return ResourceManager.GetString("tables", resourceCulture);
            }
        }
    }
}
