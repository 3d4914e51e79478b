namespace OBVATO.Core.MultiEntities.DataAccess.Schema {
    /// <summary>
    /// SQL scripts of one schema step, read from MultiEntitiesSchemaRes_1_18.resx; each member is one script.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class MultiEntitiesSchemaRes_1_18 {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal MultiEntitiesSchemaRes_1_18() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("OBVATO.Core.MultiEntities.DataAccess.Schema.MultiEntitiesSchemaRes_1_18", typeof(MultiEntitiesSchemaRes_1_18).Assembly);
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
