namespace OBVATO.Core.DataAccess.Schema.Base {
    /// <summary>
    /// SQL scripts of one schema step, read from BaseSchemaRes_1_18.resx; each member is one script.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class BaseSchemaRes_1_18 {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal BaseSchemaRes_1_18() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("OBVATO.Core.DataAccess.Schema.Base.BaseSchemaRes_1_18", typeof(BaseSchemaRes_1_18).Assembly);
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
