namespace OBVATO.Core.DataAccess.Schema.IndexedData {
    /// <summary>
    /// SQL scripts of one schema step, read from IndexedDataSchemaRes2_1_1.resx; each member is one script.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class IndexedDataSchemaRes2_1_1 {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal IndexedDataSchemaRes2_1_1() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("OBVATO.Core.DataAccess.Schema.IndexedData.IndexedDataSchemaRes2_1_1", typeof(IndexedDataSchemaRes2_1_1).Assembly);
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

        public static string data {
            get {
                return ResourceManager.GetString("data", resourceCulture);
            }
        }
    }
}
