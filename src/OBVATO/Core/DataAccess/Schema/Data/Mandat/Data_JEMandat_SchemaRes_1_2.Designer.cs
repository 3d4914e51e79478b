namespace OBVATO.Core.DataAccess.Schema.Data.Mandat {
    /// <summary>
    /// SQL scripts of one schema step, read from Data_JEMandat_SchemaRes_1_2.resx; each member is one script.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Data_JEMandat_SchemaRes_1_2 {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Data_JEMandat_SchemaRes_1_2() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("OBVATO.Core.DataAccess.Schema.Data.Mandat.Data_JEMandat_SchemaRes_1_2", typeof(Data_JEMandat_SchemaRes_1_2).Assembly);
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
