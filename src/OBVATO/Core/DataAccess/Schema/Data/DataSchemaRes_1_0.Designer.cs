namespace OBVATO.Core.DataAccess.Schema.Data {
    /// <summary>
    /// SQL scripts of one schema step, read from DataSchemaRes_1_0.resx; each member is one script.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class DataSchemaRes_1_0 {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal DataSchemaRes_1_0() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("OBVATO.Core.DataAccess.Schema.Data.DataSchemaRes_1_0", typeof(DataSchemaRes_1_0).Assembly);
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

        public static string req_2_0 {
            get {
                return ResourceManager.GetString("req_2_0", resourceCulture);
            }
        }

        public static string scian_2_0 {
            get {
                return ResourceManager.GetString("scian_2_0", resourceCulture);
            }
        }
    }
}
