namespace OBVATO.Core.CRM.Schemas {
    /// <summary>
    /// SQL scripts of one schema step, read from Scripts.resx; each member is one script.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Scripts {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Scripts() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("OBVATO.Core.CRM.Schemas.Scripts", typeof(Scripts).Assembly);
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
