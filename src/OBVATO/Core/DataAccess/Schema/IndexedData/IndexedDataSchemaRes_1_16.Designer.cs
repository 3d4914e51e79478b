namespace OBVATO.Core.DataAccess.Schema.IndexedData {
    /// <summary>
    /// SQL scripts of one schema step, read from IndexedDataSchemaRes_1_16.resx; each member is one script.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class IndexedDataSchemaRes_1_16 {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal IndexedDataSchemaRes_1_16() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("OBVATO.Core.DataAccess.Schema.IndexedData.IndexedDataSchemaRes_1_16", typeof(IndexedDataSchemaRes_1_16).Assembly);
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

        public static string createShareCategoryIndexes {
            get {
                return ResourceManager.GetString("createShareCategoryIndexes", resourceCulture);
            }
        }

        public static string createShareTransactionIndexes {
            get {
                return ResourceManager.GetString("createShareTransactionIndexes", resourceCulture);
            }
        }

        public static string deleteShareCategoryIndexes {
            get {
                return ResourceManager.GetString("deleteShareCategoryIndexes", resourceCulture);
            }
        }

        public static string deleteShareTransactionIndexes {
            get {
                return ResourceManager.GetString("deleteShareTransactionIndexes", resourceCulture);
            }
        }

        public static string tables {
            get {
                return ResourceManager.GetString("tables", resourceCulture);
            }
        }
    }
}
