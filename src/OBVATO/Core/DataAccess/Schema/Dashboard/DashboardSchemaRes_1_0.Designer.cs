namespace OBVATO.Core.DataAccess.Schema.Dashboard {
    /// <summary>
    /// SQL scripts of one schema step, read from DashboardSchemaRes_1_0.resx; each member is one script.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class DashboardSchemaRes_1_0 {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal DashboardSchemaRes_1_0() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("OBVATO.Core.DataAccess.Schema.Dashboard.DashboardSchemaRes_1_0", typeof(DashboardSchemaRes_1_0).Assembly);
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

        public static string CreationTuilesDashboardSystems {
            get {
                return ResourceManager.GetString("CreationTuilesDashboardSystems", resourceCulture);
            }
        }
    }
}
