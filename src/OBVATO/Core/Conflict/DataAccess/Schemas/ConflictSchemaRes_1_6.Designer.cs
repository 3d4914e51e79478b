namespace OBVATO.Core.Conflict.DataAccess.Schemas
{
    /// <summary>
    /// The SQL scripts of a step of the conflict database (ConflictSchemaRes_1_6.resx).
    /// </summary>
    internal class ConflictSchemaRes_1_6
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("OBVATO.Core.Conflict.DataAccess.Schemas.ConflictSchemaRes_1_6", typeof(ConflictSchemaRes_1_6).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string tables
        {
            get { return ResourceManager.GetString("tables", resourceCulture); }
        }
    }
}
