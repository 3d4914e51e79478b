namespace OBVATO.Core.DataAccess.Schema.Data.JE {
    /// <summary>
    /// SQL scripts of one schema step, read from Data_JEAvocat_SchemaRes_1_10.resx; each member is one script.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Data_JEAvocat_SchemaRes_1_10 {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Data_JEAvocat_SchemaRes_1_10() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("OBVATO.Core.DataAccess.Schema.Data.JE.Data_JEAvocat_SchemaRes_1_10", typeof(Data_JEAvocat_SchemaRes_1_10).Assembly);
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
