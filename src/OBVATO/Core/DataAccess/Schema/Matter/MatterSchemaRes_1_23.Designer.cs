namespace OBVATO.Core.DataAccess.Schema.Matter {
    /// <summary>
    /// SQL scripts of one schema step, read from MatterSchemaRes_1_23.resx; each member is one script.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class MatterSchemaRes_1_23 {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal MatterSchemaRes_1_23() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("OBVATO.Core.DataAccess.Schema.Matter.MatterSchemaRes_1_23", typeof(MatterSchemaRes_1_23).Assembly);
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

        public static string judicial_districts1_23 {
            get {
                return ResourceManager.GetString("judicial_districts1_23", resourceCulture);
            }
        }

        public static string jurisdiction1_23 {
            get {
                return ResourceManager.GetString("jurisdiction1_23", resourceCulture);
            }
        }

        public static string tables {
            get {
                return ResourceManager.GetString("tables", resourceCulture);
            }
        }
    }
}
